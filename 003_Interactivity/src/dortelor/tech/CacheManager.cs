using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Tracks load requests per key and the files kept for them in one folder. Requests for a key
    /// are queued until CallAndClearCallbacks answers them all at once, so only the first request
    /// starts the load. With a size limit, the files over the limit are deleted in SortType order
    /// (oldest first); a limit of 0 keeps everything. A read-only cache lists a folder under
    /// StreamingAssets and never writes to it.
    /// </summary>
    public class CacheManager<T>
    {
        public enum SortType
        {
            None,
            CreationTime
        }

        public delegate void LoadCompleteCallback(object loadData);

        private class LoadRequest
        {
            public LoadCompleteCallback callback;
            public object loadData;
        }

        private class CachedFile
        {
            public string name;
            public long size;
            public DateTime creationTime;
        }

        private readonly long _maxBytes;
        private readonly string _path;
        private readonly SortType _sortType;
        private readonly bool _readOnly;
        private readonly Dictionary<T, List<LoadRequest>> _pendingLoads = new Dictionary<T, List<LoadRequest>>();
        private readonly Dictionary<string, CachedFile> _files = new Dictionary<string, CachedFile>();
        private long _usedBytes;

        public CacheManager(long maxBytes, string path, SortType sortType, bool readOnly = false)
        {
            _maxBytes = maxBytes;
            _sortType = sortType;
            _readOnly = readOnly;
            _path = readOnly ? Path.Combine(Application.streamingAssetsPath, path) : path;
        }

        public static long MBtoBytes(int megabytes)
        {
            return megabytes * 1024L * 1024L;
        }

        public static void DeleteFiles(string path)
        {
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Lists the files already in the folder, then trims the folder to the size limit.
        /// </summary>
        public void Populate()
        {
            _files.Clear();
            _usedBytes = 0;

            if (!Directory.Exists(_path))
            {
                if (!_readOnly)
                {
                    Directory.CreateDirectory(_path);
                }
                return;
            }

            foreach (string file in Directory.GetFiles(_path))
            {
                FileInfo info = new FileInfo(file);
                AddFile(info.Name, info.Length, info.CreationTimeUtc);
            }

            Trim();
        }

        public bool GetIsCached(T key)
        {
            return _files.ContainsKey(key.ToString());
        }

        public bool GetIsLoadRequestPending(T key)
        {
            return GetPendingLoadCount(key) > 0;
        }

        public int GetPendingLoadCount(T key)
        {
            List<LoadRequest> requests;
            return _pendingLoads.TryGetValue(key, out requests) ? requests.Count : 0;
        }

        public void QueueLoadRequest(T key, LoadCompleteCallback callback, object loadData)
        {
            List<LoadRequest> requests;
            if (!_pendingLoads.TryGetValue(key, out requests))
            {
                requests = new List<LoadRequest>();
                _pendingLoads.Add(key, requests);
            }
            requests.Add(new LoadRequest { callback = callback, loadData = loadData });
        }

        /// <summary>
        /// Drops every queued request without calling it.
        /// </summary>
        public void ClearPendingLoadData()
        {
            _pendingLoads.Clear();
        }

        public void RetrieveData(T key, Action<FileRW.Error, byte[]> callback)
        {
            FileRW.Read(Path.Combine(_path, key.ToString()), callback);
        }

        public void CacheData(byte[] data, T key, Action<FileRW.Error> callback)
        {
            if (_readOnly || data == null)
            {
                if (callback != null)
                {
                    callback(FileRW.Error.WriteFailed);
                }
                return;
            }

            string name = key.ToString();
            FileRW.Write(Path.Combine(_path, name), data, (FileRW.Error error) =>
            {
                if (error == FileRW.Error.None)
                {
                    RemoveFile(name);
                    AddFile(name, data.LongLength, DateTime.UtcNow);
                    Trim();
                }

                if (callback != null)
                {
                    callback(error);
                }
            });
        }

        public void CallAndClearCallbacks<V>(T key, V data, ObjectCache<T, V> cache, Action<object, V> processLoadData, bool addToCache, bool addRefs) where V : class
        {
            CallAndClearCallbacks(key, data, cache, (object loadData, V value, T k) =>
            {
                if (processLoadData != null)
                {
                    processLoadData(loadData, value);
                }
            }, addToCache, addRefs, 0);
        }

        /// <summary>
        /// Answers every request queued for key with data: processLoadData fills each request's
        /// load data, then its callback runs. With addToCache the data goes into the object cache;
        /// with addRefs each answered request past the first refsHeld takes a reference on it. A
        /// null data answers the requests without caching anything.
        /// </summary>
        public void CallAndClearCallbacks<V>(T key, V data, ObjectCache<T, V> cache, Action<object, V, T> processLoadData, bool addToCache, bool addRefs, int refsHeld) where V : class
        {
            List<LoadRequest> requests;
            if (!_pendingLoads.TryGetValue(key, out requests))
            {
                return;
            }
            // Removed before the callbacks run, so a callback may queue a new request for the key.
            _pendingLoads.Remove(key);

            bool valid = data != null && cache != null;
            if (valid && addToCache)
            {
                cache.Add(key, data);
            }

            for (int i = 0; i < requests.Count; ++i)
            {
                if (valid && addRefs && i >= refsHeld)
                {
                    cache.AddWithRef(key, data);
                }

                if (processLoadData != null)
                {
                    processLoadData(requests[i].loadData, data, key);
                }

                if (requests[i].callback != null)
                {
                    requests[i].callback(requests[i].loadData);
                }
            }
        }

        private void AddFile(string name, long size, DateTime creationTime)
        {
            _files[name] = new CachedFile { name = name, size = size, creationTime = creationTime };
            _usedBytes += size;
        }

        private void RemoveFile(string name)
        {
            CachedFile file;
            if (_files.TryGetValue(name, out file))
            {
                _files.Remove(name);
                _usedBytes -= file.size;
            }
        }

        private void Trim()
        {
            if (_readOnly || _maxBytes <= 0 || _usedBytes <= _maxBytes)
            {
                return;
            }

            List<CachedFile> files = new List<CachedFile>(_files.Values);
            if (_sortType == SortType.CreationTime)
            {
                files.Sort((a, b) => a.creationTime.CompareTo(b.creationTime));
            }

            for (int i = 0; i < files.Count && _usedBytes > _maxBytes; ++i)
            {
                string path = Path.Combine(_path, files[i].name);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                RemoveFile(files[i].name);
            }
        }
    }
}
