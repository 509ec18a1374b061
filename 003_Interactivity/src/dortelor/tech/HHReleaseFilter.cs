using PelveVio;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Filter of the game's logger: release builds keep every message, whatever its tag or type.
    /// </summary>
    public class HHReleaseFilter : IFilter
    {
        public bool CanDisplayMessage(string tag, LogType type, string message)
        {
            return true;
        }
    }
}
