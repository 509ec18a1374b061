using PelveVio;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Log line format of the game: frame number, type and tag before the message, e.g.
    /// "[  120][Warning][tracker] Request Failed".
    /// </summary>
    public class HHReleaseFormatter : IFormatter
    {
        public string FormatMessage(string tag, string message, LogType type)
        {
            return string.Format("[{0,5}][{1}][{2}] {3}", Time.frameCount, type, tag, message);
        }
    }
}
