/*
 * Loads one player's CharacterModelSaveData from a per-platform asset bundle on the CDN. The model
 * name picks bundle info from the game state tuning for the running platform, and the info's MD5
 * forms the file URL. AssetBundleLoader then downloads the bundle or reuses the cached copy.
 * LoadAsync drives a callback chain, bundle first and then asset, that sets PlayerSaveData and
 * moves the state to Success or Error.
 */
using UnityEngine;
using System.Collections;
using ZendaTro;
using Newtonsoft.Json;
using dortelor.tech;

namespace dalnevex.soccer
{
    public class PlayerMeshLoader
    {
        ///
        /// Temporary VERSION
        ///
        private const int VERSION = 1;

        ///
        /// PlayerSaveData - the character save data asset
        /// both the edited save data or original save data
        ///
        public CharacterModelSaveData PlayerSaveData;

        /// enum LoadState - NONE, LOADING, SUCCESS, ERROR
        public enum LoadState
        {
            None,
            Loading,
            Success,
            Error,
        };
        
        /// <summary>
        /// One loader per instance, reused by every LoadAsync call.
        /// </summary>
        private AssetBundleLoader _loader = new AssetBundleLoader();

        private string _modelName;
        /// <summary>
        /// Stays None until the first LoadAsync.
        /// </summary>
        private LoadState _state;

        public PlayerMeshLoader()
        {

        }

        //if the data is already cached, it will load from that cache
        //otherwise it will download then load, and cache the data when done
        //once loaded you can access the CharacterPrefab from the PlayerMeshLoaderComponent
        public static bool GetIsVersionCached(string modelName)
        {
            // Builds the URL exactly as LoadAsync does and checks it with the same VERSION, so
            // true means a LoadAsync for this model would find the cached bundle.
            Platform platform;
            AssetBundleInfo assetBundleInfo = GetAssetBundleInfo(modelName, out platform);
            string url = GetURL(assetBundleInfo, platform);
            return Caching.IsVersionCached(url, VERSION);
        }

        public LoadState GetState()
        {
            return _state;
        }

        public IEnumerator LoadAsync(string modelName)
        {
            // Set before the request starts, so the wait loop below sees Loading until a callback
            // replaces it.
            _state = LoadState.Loading;
            _modelName = modelName;

            Platform platform;
            AssetBundleInfo assetBundleInfo = GetAssetBundleInfo(modelName, out platform);
            string url = GetURL(assetBundleInfo, platform);
            _loader.LoadBundleAsync(url, VERSION, assetBundleInfo.CRC, new AssetBundleLoader.LoadBundleCallback(LoadBundleCallback));

            // Yielding one frame at a time, this finishes only once a callback has set Success or
            // Error.
            while (_state == LoadState.Loading)
            {
                yield return null;
            }
        }

        private void LoadBundleCallback(string error)
        {
            if (error == null)
            {
                // The asset inside the bundle is looked up by the same model name, as a
                // CharacterModelSaveData.
                _loader.LoadAssetAsync(_modelName, typeof(CharacterModelSaveData), new AssetBundleLoader.LoadAssetCallback(LoadAssetCallback));
            }
            else
            {
                Debug.LogError(">>> " + error);
                _state = LoadState.Error;
            }
        }

        private void LoadAssetCallback(UnityEngine.Object asset)
        {
            // Unloading with false frees the bundle but keeps the loaded asset. Because the bundle
            // is dropped here, each LoadAsync fetches it again from the cache or the CDN.
            _loader.UnloadBundle(false);

            bool success = null != asset;

            if (success)
            {
                PlayerSaveData = (CharacterModelSaveData)asset;
            }
            else
            {
                Debug.LogError(">>> Where's the Save Data?");
            }

            // Setting the state last is what ends the wait loop in LoadAsync.
            _state = success ? LoadState.Success : LoadState.Error;
        }

        public void UnloadAssetBundle()
        {
            if (_loader != null)
            {
                // Passing true also destroys objects loaded from a bundle that is still held.
                _loader.UnloadBundle(true);
            }
        }

        private static AssetBundleInfo GetAssetBundleInfo(string modelName, out Platform platform)
        {
            platform = ZendaTro.Util.Platform.ConvertRuntimePlatform(Application.platform);

			JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.ReaderSettings);
			// The tuning entry for modelName is converted with the reader settings into a
			// per-platform dictionary, which is then indexed by the current platform.
			AssetBundleInfoPlatformDict assetBundleInfoPlatformDict = Manager<GameStateManager>.Instance.tuning.playermeshes.ByModelName[modelName].ToObject<AssetBundleInfoPlatformDict>(serializer);
            AssetBundleInfo assetBundleInfo = assetBundleInfoPlatformDict[platform];
            return assetBundleInfo;
        }

        private static string GetURL(AssetBundleInfo assetBundleInfo, Platform platform)
        {
            string fileName = "character_" + assetBundleInfo.MD5 + ".unity3d";
            // cdnHost is filled by BuildConfig.Load from CdnHost. For example, an MD5 of "1f2e"
            // gives cdnHost + "character_1f2e.unity3d".
            string url = SkyConfig.cdnHost + fileName;
            return url;
        }
    }
}
