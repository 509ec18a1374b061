using System;
using System.IO;
using System.Text;
using UnityEngine;

public class DebugLogger : IDebugLogger
{
    // Public Methods
    public void LogLine(string message)
    {
        // The path is built only on the first call. Once it is set, a failed open is never
        // retried, and after HaltLogging every later line is dropped.
        if (String.IsNullOrEmpty(mLogFilePath))
        {
            // Take the game's folder name from the data path
            String[] pathNames = Application.dataPath.Split(GetPathSeparator());
            if (String.IsNullOrEmpty(logFilename))
            {
                // Uses the second-to-last path segment, so "/Games/My Game/Data" gives "My Game",
                // then "My_Game". With fewer than two segments the name is empty.
                logFilename = pathNames.Length >= 2 ? pathNames[pathNames.Length - 2] : String.Empty;
                logFilename = logFilename.Replace(" ", "_");
            }

            // Create the path to our log file
            mLogFilePath = String.Format("{0}{1}{2}", Application.temporaryCachePath, GetPathSeparator(), logFilename);

            // Open the log file
            try
            {
                // FileMode.Create empties any log from an earlier run. FileShare.Read lets the
                // file be read while it is still being written, and the final true enables the
                // async BeginWrite below.
                mDebugFile = new FileStream(mLogFilePath, FileMode.Create, FileAccess.Write, FileShare.Read, kLogBufferSize, true);
                if (mDebugFile != null)
                {
                    Debug.Log(String.Format("Logging debug messages to: {0}", mLogFilePath));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(String.Format("Exception raised while creating debug log file '{0}': {1}", mLogFilePath, e.ToString()));
            }
        }

        if (mDebugFile != null)
        {
            // Convert string to byte array
            string lineWithCR = String.Format("{0}{1}", message, Environment.NewLine);
            // UTF-16 with no byte-order mark. GetDebugLogContents must decode with the same
            // Encoding.Unicode.
            byte[] bytes = Encoding.Unicode.GetBytes(lineWithCR);

            // Add it to the log file if it's safe to do so
            if (bytes.Length > 0)
            {
                // let anyone know that the debug log has received a new line
                if (OnLineLogged != null)
                {
                    // Listeners hear about the line before the write is queued, even if the write
                    // then fails.
                    OnLineLogged(lineWithCR);
                }

                try
                {
                    mDebugFile.BeginWrite(bytes, 0, bytes.Length, delegate(IAsyncResult asyncResult)
                    {
                        mDebugFile.EndWrite(asyncResult);
                    }, null);
                }
                catch (System.Exception e)
                {
                    // close the file because we might have gotten an error because it was closed already
                    HaltLogging();

                    // log again to let the user know that we just stopped logging
                    Debug.LogError(String.Format("Exception raised while writing to debug log file: '{0}'", e.ToString()));
                }
            }
        }
    }

    public string GetDebugLogContents()
    {
        string logFileContents = String.Empty;

        // Closing the stream first pushes pending writes to disk before the read. Logging stays
        // stopped afterwards.
        HaltLogging();

        if (!String.IsNullOrEmpty(mLogFilePath) && File.Exists(mLogFilePath))
        {
            try
            {
                // Smush everything into a single string
                logFileContents = Encoding.Unicode.GetString(File.ReadAllBytes(mLogFilePath));
            }
            catch (System.Exception e)
            {
                Debug.LogError(String.Format("Exception while trying to read debug log file '{0}': '{1}'", mLogFilePath, e.ToString()));
            }
        }

        return logFileContents;
    }

    public string GetDebugLogFilename()
    {
        return mLogFilePath;
    }

    public void HaltLogging()
    {
        try
        {
            if (mDebugFile != null)
            {
                mDebugFile.Close();
            }
        }
        catch
        {
            // do nothing because we were done with the file
        }
        // Cleared even when Close throws, so later calls skip writing.
        mDebugFile = null;
    }


    // Constants
    public const string kDebugLogFileName = "debug.txt";


    // Private Methods
    private char GetPathSeparator()
    {
        if (Application.temporaryCachePath.Contains("/"))
        {
            return '/';
        }
        if (Application.temporaryCachePath.Contains("\\"))
        {
            return '\\';
        }
        return Path.PathSeparator;
    }


    // Private Members
    private const int kLogBufferSize = 4096;
    private FileStream mDebugFile;
    public Action<string> OnLineLogged;
    private string mLogFilePath = String.Empty;
    private string logFilename = null;

    private static DebugLogger instance = null;

    private DebugLogger(string logFilename)
    {
        this.logFilename = logFilename;
    }

    public static void Init(string logFilename)
    {
        // Init subscribes the single instance to the Debug events. A second call changes nothing.
        Debug.Assert(instance == null);//don't attempt to init more than once
        if (instance == null)
        {
            instance = new DebugLogger(logFilename);
            Debug.OnHaltLogging += instance.HaltLogging;
            Debug.OnLog += instance.LogLine;
        }
    }
}
