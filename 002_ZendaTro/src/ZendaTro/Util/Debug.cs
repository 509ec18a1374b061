using System;

namespace ZendaTro.Util
{
    /// <summary>
    /// The game state library's own log. Lines go to whoever listens on output (the client
    /// forwards them to its log), or to the console when nobody does, as on the server.
    /// </summary>
    public static class Debug
    {
        public static event Action<string> output;

        public static void Log(string format, params object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            Action<string> handler = output;
            if (handler != null)
            {
                handler(message);
            }
            else
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// Logs the message when the condition fails; the caller carries on.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Log("Assert failed: " + message);
            }
        }
    }
}
