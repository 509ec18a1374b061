using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Values are fixed at construction, because the setters are private.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// Preferred and supported way of constructing an instance. This way the type of the authentication is unknown, and will be determined from the server's response.
        /// </summary>
        public Credentials(string userName, string password)
            :this(AuthenticationTypes.Unknown, userName, password)
        {}

        /// <summary>
        /// Use this overload to force a specific authentication type instead of waiting for the
        /// server to pick one.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// The requested authentication type.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// The user's name that will be sent to the server.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// The password that will be sent to the server.
        /// </summary>
        public string Password { get; private set; }
    }
}
