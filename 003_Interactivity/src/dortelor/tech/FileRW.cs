/*
 * Reads and writes whole files from disk or StreamingAssets and turns any failure into an Error
 * code passed to an optional callback. Read and ReadFromStreamingAssets share one existence check
 * and read. Write creates missing folders first. Failures are also logged to the Unity console.
 */
using System;
using System.IO;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Whole-file reads and writes that report through a callback with an error code instead of
    /// throwing. The callback runs before the call returns.
    /// </summary>
    public static class FileRW
    {
        public enum Error
        {
            None,
            NotFound,
            ReadFailed,
            WriteFailed
        }

        public static void Read(string path, Action<Error, byte[]> callback)
        {
            Error error = Error.None;
            byte[] bytes = null;

            // File.Exists also returns false for a null or invalid path or one the process may not
            // read, so those cases report NotFound rather than ReadFailed.
            if (!File.Exists(path))
            {
                error = Error.NotFound;
            }
            else
            {
                try
                {
                    bytes = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    Debug.LogError("FileRW.Read failed for " + path + ": " + e.Message);
                    error = Error.ReadFailed;
                }
            }

            // The callback runs outside the try, so an exception it throws reaches the caller
            // instead of becoming an error code; bytes is null for every error.
            if (callback != null)
            {
                callback(error, bytes);
            }
        }

        public static void Write(string path, byte[] bytes, Action<Error> callback)
        {
            Error error = Error.None;

            try
            {
                // A bare file name such as "save.dat" has an empty directory, so no folder is
                // created; a null bytes array makes WriteAllBytes throw and gives WriteFailed.
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllBytes(path, bytes);
            }
            catch (Exception e)
            {
                Debug.LogError("FileRW.Write failed for " + path + ": " + e.Message);
                error = Error.WriteFailed;
            }

            if (callback != null)
            {
                callback(error);
            }
        }

        /// <summary>
        /// fileName is relative to the StreamingAssets folder.
        /// </summary>
        public static void ReadFromStreamingAssets(string fileName, Action<Error, byte[]> callback)
        {
            Read(Path.Combine(Application.streamingAssetsPath, fileName), callback);
        }
    }
}
