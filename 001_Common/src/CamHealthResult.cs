/*
 * Three enums list camera health states, kinds of execution client interface, and units of file
 * age.
 */
namespace Common;
public enum CamHealthResultType
{
    Online,
    Offline,
    TimeOff,
    PoorConnectivity
}

public enum ExecutionClientInterface
{
    StreamProxyClient,
    StreamProxyServer,
    API,
    NoAuth
}

public enum FileAgeType
{
    Minutes,
    Hours,
    Days,
    Weeks,
    Months,
    Years
}
