// Stand-in for the BestHTTP plugin's AuthenticationTypes (namespace BestHTTP.Authentication), used by the
// project's BestHTTP/Authentication/Credentials.cs.
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        /// <summary>The type is taken from the server's challenge.</summary>
        Unknown
    }
}
