/*
 * Wraps one Unity asset bundle at a time. LoadBundleAsync fetches it from cache or by download,
 * LoadAssetAsync then pulls a named asset from it, and UnloadBundle releases it. Both loads run as
 * coroutines on CoroutineManager and report through callbacks. They call back at once when the
 * bundle state makes the work unnecessary or impossible.
 */
using UnityEngine;
using System.Collections;

namespace dalnevex.soccer
{
    public class AssetBundleLoader
    {
        private AssetBundle mAssetBundle;

        public delegate void LoadBundleCallback(string error);

        public delegate void LoadAssetCallback(Object asset);

        public AssetBundleLoader()
        {
        }

        public void LoadBundleAsync(string url, int version, uint crc, LoadBundleCallback callback)
        {
            // With a bundle already held, success is reported synchronously with a null error and
            // nothing is downloaded, whatever url is passed.
            if (null == mAssetBundle)
            {
                CoroutineManager.StartCoroutine(_LoadAssetBundleAsync(url, version, crc, callback));
            }
            else
            {
                callback(null);
            }
        }

        public void LoadAssetAsync(string name, System.Type type, LoadAssetCallback callback)
        {
            if (null != mAssetBundle)
            {
                CoroutineManager.StartCoroutine(_LoadAssetAsync(name, type, callback));
            }
            else
            {
                // Without a loaded bundle the callback gets null immediately, the same value it
                // would get for a missing asset.
                callback(null);
            }
        }

        public void UnloadBundle(bool unloadAllLoadedObjects = false)
        {
            if (null != mAssetBundle)
            {
                // Passing true also destroys objects already loaded from the bundle; false keeps
                // them.
                mAssetBundle.Unload(unloadAllLoadedObjects);
                mAssetBundle = null;
            }
        }

        private IEnumerator _LoadAssetBundleAsync(string url, int version, uint crc, LoadBundleCallback callback)
        {
            // LoadFromCacheOrDownload needs the cache to be ready, so this waits one frame at a
            // time.
            while (!Caching.ready)
            {
                yield return null;
            }

            // version and crc go with the url to the cache; a different version number makes Unity
            // download the bundle again.
            WWW www = WWW.LoadFromCacheOrDownload(url, version, crc);

            yield return www;

            string result = www.error;

            if (null != result)
            {
                Debug.Log("WWW download had an error:" + result);
            }
            else
            {
                mAssetBundle = www.assetBundle;
            }

            www.Dispose();

            callback(result);
        }

        private IEnumerator _LoadAssetAsync(string name, System.Type type, LoadAssetCallback callback)
        {
            // Only started when mAssetBundle is non-null, as checked in LoadAssetAsync.
            AssetBundleRequest request = mAssetBundle.LoadAsync(name, type);

            yield return request;

            callback(request.asset);
        }
    }
}
