/// <summary>
/// Where and as what the client talks to the server. The hosts and the dev-server flag come from
/// BuildConfig.json through dortelor.game.BuildConfig.Load; the rest is fixed for this build.
/// </summary>
public static class SkyConfig
{
    public static string skyHost = string.Empty;
    public static string skyEventsHost = string.Empty;
    public static string cdnHost = string.Empty;
    public static bool isDevServer = false;

    /// <summary>
    /// Prefix of the sports requests, e.g. apiPath + "GetServerGameState".
    /// </summary>
    public static string apiPath = "api/Sports_v1/";
    public static string gameID = "bbsoccer";
    public static string version = "1.0.2";
    public static string vendor = "GooglePlay";
}
