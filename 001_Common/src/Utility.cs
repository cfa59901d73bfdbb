/*
 * Static helpers for checking cameras. GetIPandPort takes the host and port from an RTSP URL, and
 * CheckCamStatus probes them with a short TCP connect. ParseHealthCheck turns probe, schedule and
 * segment flags into a health value. Other helpers expand CIDR blocks and fetch the remote time or
 * a token.
 */
namespace Common;

using Common.Repositories.Models;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Buffers.Binary;
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class Utility
{
    public static ExecutionClientInterface ExecutionClient { get; set; }
    public static string YYYYMMDDHHMMSS => DateTime.Now.ToString("yyyyMMddHHmmss");

    public static (string ip, int port) GetIPandPort(Camera camera)
    {
        if (camera.RtspUrl.IsNotNullOrEmpty())
        {
            string m = camera.RtspUrl.Split("@").Last();
            m = m.Replace("rtsp://", "").Replace("?", ":").Replace(@"\", ":").Replace("/", ":");
            return (m.Split(':')[0], int.Parse(m.Split(":")[1]));
        }
        else
        {
            // A missing RtspUrl yields a fixed fallback address with port 0.
            return ("255.255.255.254", 0);
        }
    }
    public static bool CheckCamStatus(Camera camera)
    {
        var (ip, port) = GetIPandPort(camera);
        return TelnetCheck(ip, port);
    }

    public static bool TelnetCheck(string ip, int port, int timeout = 500)
    {
        using var client = new TcpClient();
        try
        {
            // Waits at most timeout milliseconds, and Connected stays false if the connect has not
            // finished by then. A faulted connect throws, and the catch turns that into false.
            client.ConnectAsync(ip, port).Wait(timeout);
            return client.Connected;
        }
        catch { return false; }

    }


    public static bool CheckCamStatus(string rtspUrl)
    {
        return CheckCamStatus(new Camera() { RtspUrl = rtspUrl });
    }

    public static CamHealthResultType ParseHealthCheck(bool TcpOnline, bool TimeBoundary, bool LastSegmentTrue, int CurrentOfflineMinutes, int ThresholdOfflineMinute)
    {
        if (!TcpOnline)
        {
            return CamHealthResultType.Offline;
        }
        if (TcpOnline && !TimeBoundary)
        {
            return CamHealthResultType.TimeOff;
        }
        // The comparison is strict: 12 offline minutes against a threshold of 10 gives Offline,
        // while exactly 10 gives PoorConnectivity.
        if (TcpOnline && TimeBoundary && !LastSegmentTrue && CurrentOfflineMinutes > ThresholdOfflineMinute)
        {
            return CamHealthResultType.Offline;
        }
        if (TcpOnline && TimeBoundary && !LastSegmentTrue)
        {
            return CamHealthResultType.PoorConnectivity;
        }
        if (TcpOnline && TimeBoundary && LastSegmentTrue)
        {
            return CamHealthResultType.Online;
        }
        return CamHealthResultType.Offline;
    }

    public static List<string> GetIPRange(string cidr)
    {
        var parts = cidr.Split('/');
        uint address = BinaryPrimitives.ReadUInt32BigEndian(IPAddress.Parse(parts[0]).GetAddressBytes());
        // Without a prefix the block is treated as /32, so the list holds one address.
        int hostBits = 32 - (parts.Length > 1 ? int.Parse(parts[1]) : 32);
        ulong first = hostBits == 32 ? 0 : address >> hostBits << hostBits;
        var range = new List<string>();
        for (ulong i = 0; i < 1UL << hostBits; i++)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, (uint)(first + i));
            range.Add(new IPAddress(bytes).ToString());
        }
        return range;
    }
    public static async Task<DateTime> ServerTime(string TimeZone = "Asia/Kolkata")
    {
        // Other client types, and any non-success response, fall back to the local clock.
        if (ExecutionClient is ExecutionClientInterface.API)
        {
            var url = "https://time-bridge.example/timezone/" + TimeZone;
            var res = await url.AllowAnyHttpStatus().GetAsync();
            if (res.ResponseMessage.IsSuccessStatusCode)
            {
                var jobj = (await res.GetJsonAsync<JsonObject>());
                return DateTime.Parse(jobj["datetime"].ToString());
            }
        }

        return DateTime.Now;
    }

    public static async Task<string> GetEzvizToken(string appKey, string appSecret)
    {
        var res = await "https://isgpopen.ezvizlife.com/api/lapp/token/get".WithHeader("Content-Type", @"application/x-www-form-urlencoded").PostUrlEncodedAsync(new
        {
            appKey = appKey,
            appSecret = appSecret,
        }).ReceiveJson<JsonObject>();

        return res["data"]["accessToken"].ToString();

    }
}
