// Stand-in for the maker's AppLogger library (no registry serves it): written from its caller,
// Logger.cs, it sends each logged object as one GELF 1.1 message in a UDP datagram.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AppLogger;

public class GelfLogger
{
    readonly UdpClient client = new UdpClient();
    readonly IPEndPoint endPoint;

    public GelfLogger(string host, int port)
    {
        try
        {
            var address = IPAddress.TryParse(host, out var ip) ? ip : Dns.GetHostAddresses(host).First(m => m.AddressFamily == AddressFamily.InterNetwork);
            endPoint = new IPEndPoint(address, port);
        }
        catch { }
    }

    public void Log(object message)
    {
        if (endPoint == null) return;
        var gelf = new JsonObject
        {
            ["version"] = "1.1",
            ["host"] = Environment.MachineName,
            ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0
        };
        foreach (var (key, value) in JsonSerializer.SerializeToNode(message).AsObject())
        {
            gelf[key == "message" ? "short_message" : "_" + key] = value?.DeepClone();
        }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(gelf.ToJsonString());
            client.Send(bytes, bytes.Length, endPoint);
        }
        catch { }
    }
}
