/*
 * Writes text lines to one file in an ObjectTracker subfolder of the temporary cache folder. The
 * constructor empties the file, then each LogLine appends to it. Failures only log a warning, so
 * neither call throws to its caller.
 */
using System;
using System.IO;
using UnityEngine;

namespace dortelor.tech.ObjectTracker
{
    /// <summary>
    /// Appends lines to a log file in the temporary cache folder; the file is started afresh for
    /// each logger.
    /// </summary>
    public class ObjectTrackerLogger
    {
        private readonly string _name;
        private readonly string _path;

        public ObjectTrackerLogger(string name, string fileName)
        {
            _name = name;
            string folder = Path.Combine(Application.temporaryCachePath, "ObjectTracker");
            _path = Path.Combine(folder, fileName);

            try
            {
                Directory.CreateDirectory(folder);
                // Writing an empty text truncates a file left over from an earlier logger with the
                // same file name.
                File.WriteAllText(_path, string.Empty);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ObjectTrackerLogger " + _name + ": cannot create " + _path + ": " + e.Message);
            }
        }

        public void LogLine(string line)
        {
            try
            {
                // Each call opens, appends and closes the file, so every line is on disk as soon
                // as the call returns.
                File.AppendAllText(_path, line + Environment.NewLine);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ObjectTrackerLogger " + _name + ": cannot write " + _path + ": " + e.Message);
            }
        }
    }
}
