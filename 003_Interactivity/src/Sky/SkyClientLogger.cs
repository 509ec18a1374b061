/*
 * Writes diagnostic copies of Sky requests and responses under the application's temporary cache
 * folder. The constructor creates the log folder and empties both log files, so each new instance
 * starts a fresh session log. For every completed tracker that SkyClient passes in,
 * LogRequestComplete mirrors the URL path as folders and writes pretty-printed request and
 * response JSON there. It also appends both to a verbose log that GetDebugLogContents reads back.
 * All file writes for completed requests run on a Loom background thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.game;

namespace Sky
{
    public class SkyClientLogger : IDebugLogger
    {
        private string logpath;
        private string logfile;
        private string logfileVerbose;
        private bool _firstLog = true;

        public SkyClientLogger()
        {
            logpath = Application.temporaryCachePath + "/SkyApi/log/";
            logfile = logpath + "requests.txt";
            logfileVerbose = logpath + "session.verbose.log";
            Debug.Log("Created SkyClient");
            if (!Directory.Exists(logpath)) {
                Directory.CreateDirectory (logpath);
            }
            // Truncates any logs left over from earlier runs.
            File.WriteAllText (logfile, string.Empty);
            File.WriteAllText (logfileVerbose, string.Empty);
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_LOGGER_ACTIVE is defined.
        /// </summary>
        [Conditional("DEBUG_LOGGER_ACTIVE")]
        public void LogRequestSend(string url)
        {
            dortelor.tech.Loom.RunAsync(() => {
                File.AppendAllText(logfile, string.Format("{0}\t{1}\n", DateTime.Now.ToString(), url));
            });
        }

        public void LogRequestComplete(SkyRequestTracker request)
        {
            dortelor.tech.Loom.RunAsync(() => {
                // Example: the local path "/api/Generic_v1/HiIAmNewHere" splits into "", "api",
                // "Generic_v1" and "HiIAmNewHere". The last part becomes the file name, and the
                // rest joins back to "/api/Generic_v1", which is appended to logpath.
                List<string> parts = new List<string>(request.mHttpRequest.CurrentUri.LocalPath.Split(new char[] { '/' }));
                string filename = parts[parts.Count - 1];
                parts.RemoveAt(parts.Count - 1);

                string path = String.Join("/", parts.ToArray());
                path = logpath + path + "/";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Round-trips the posted body through a generic object so it can be written again
                // with indentation.
                object stuff = JsonConvert.DeserializeObject(request.mPostRequestData);
                string requestString = JsonConvert.SerializeObject(stuff, Formatting.Indented, SkySerializer.WriterSettings);
                string responseString = JsonConvert.SerializeObject(request.mResponseNode, Formatting.Indented, SkySerializer.WriterSettings);

                File.WriteAllText(path + filename + ".request.json", requestString.Replace("Assembly-CSharp-firstpass", "ZendaTro")
                    .Replace("Version=0.0.0.0", "Version=" + BuildConfig.ZendaTroAssemblyVersion)
                    );
                File.WriteAllText(path + filename + ".response.json", responseString);

                // Entries after the first are prefixed with a comma, so the file's contents form
                // the inside of a JSON object, with "path_request" and "path_response" pairs but
                // no surrounding braces.
                File.AppendAllText(logfileVerbose, string.Format("{0}\"{1}_request\":{2},\n\"{3}_response\":{4}\n",
                       _firstLog ? string.Empty : ",",
                        request.mPath,
                        requestString,
                        request.mPath, responseString));
                _firstLog = false;
            });
        }

        public string GetDebugLogFilename() {
            return logfileVerbose;
        }

        /// <summary>
        /// Returns an empty string when the file is missing or unreadable. Read errors are logged,
        /// not thrown.
        /// </summary>
        public string GetDebugLogContents() {
            string result = string.Empty;
            if (!string.IsNullOrEmpty (logfileVerbose) && File.Exists (logfileVerbose)) {
                try {
                    result = File.ReadAllText (logfileVerbose);
                } catch (Exception e) {
                    Debug.LogError (string.Format ("Exception while trying to read debug log file '{0}': '{1}'", logfileVerbose, e.ToString ()));
                }
            }
            return result;
        }

    }
}
