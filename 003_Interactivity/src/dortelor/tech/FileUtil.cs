using System.IO;
using UnityEngine;

namespace dortelor.tech
{
    public static class FileUtil
    {
        /// <summary>
        /// Reads a text file under Application.streamingAssetsPath, e.g. "bbsoccer/BuildConfig.json";
        /// returns null when the file is missing.
        /// </summary>
        public static string LoadStreamingAssetsText(string subpath)
        {
            string path = Path.Combine(Application.streamingAssetsPath, subpath);
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllText(path);
        }
    }
}
