/*
 * Renders objects through a cloned card camera into render textures, copies the pixels into
 * Texture2D objects and keeps the results in an in-memory object cache and as PNG files in one of
 * two disk caches. Callers call GetCachedRenderTexture or run the RenderCamera coroutine. Both
 * register a callback under the texture's filename with a CacheManager, and CallAndClearCallbacks
 * later delivers the texture to every callback waiting on that name. Awake builds the caches and
 * the singleton. Start creates the TextureManager pools and the camera, and rendering depends on
 * both. A shared pending-render counter decides when the camera goes back to its original active
 * state.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using dortelor.tech;
using UnityEngine;

namespace dalnevex.soccer
{
    public class CardRenderManagerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Each read of CardCamPosition adds this step to the camera x. Because
        /// currentCameraPosition starts at -CAM_X_DELTA, the first read returns x = 0.
        /// </summary>
        private const float CAM_X_DELTA = 20;
        /// <summary>
        /// When the next stepped x would pass this limit, CardCamPosition wraps x back to
        /// DEFAULT_CAMERA_X_POS.
        /// </summary>
        private const float MAX_CAMERA_X_POS = 500000;
        private const float DEFAULT_CAMERA_X_POS = 0;
        private const string _defaultCameraTargetTextureName = "CameraTargetTexture";
        private const int _rtDepthBufferPrecision = 8;
        private const bool _rtAutoGenMips = false;
        private const bool _rtCreateHWTex = true;
        private const TextureFormat _format = TextureFormat.ARGB32;
        
        [SerializeField] private CardCamera OriginalCardCamera;
        [SerializeField] private LightProbes LightProbe;
        
        private readonly RenderTextureFormat[] _rtFormats = { RenderTextureFormat.ARGB32, RenderTextureFormat.ARGB4444 };

        private CardCamera _cardCam;
        private Vector3 currentCameraPosition = new Vector3(-CAM_X_DELTA, 0, 0);
        
        /// <summary>
        /// Disk cache for non-custom renders: a 40 MB limit in the temporary cache folder, sorted
        /// by creation time.
        /// </summary>
        private CacheManager<string> _texCacheMgr;
        /// <summary>
        /// Disk cache for custom renders, selected by GetCacheManager when a key has Custom set.
        /// </summary>
        private CacheManager<string> _customTexCacheMgr;
        /// <summary>
        /// In-memory textures keyed by PNG filename. It is built with OnTextureDestroyed, which
        /// hands a texture back to TextureManager.
        /// </summary>
        private ObjectCache<string, Texture> _objectCache;

        private GameObject _playerStadiumLocation; // DEPRECATED - To remove with Texture Version 2
        private GameObject _rootStadium;

        /// <summary>
        /// Reused by every GetTexture2D call instead of allocating new search criteria each time.
        /// </summary>
        private RenderTextureSearchData _cachedSearchData;
        /// <summary>
        /// Reused by PopulateTexture2D as the ReadPixels source rectangle.
        /// </summary>
        private Rect _cachedTexSourceRect = new Rect();
        
        #region Public Classes

        /// <summary>
        /// Describes one render. The filename it produces is the lookup key in both the disk caches
        /// and the object cache, so two keys with equal fields share one texture.
        /// </summary>
        public class RenderTextureUniqueKey
        {
            public string ItemName;
            public string MaterialId;
            public bool Custom;
            private TextureManager.TextureSize _texSize;
            
            public RenderTextureUniqueKey()
            {
                _texSize = TextureManager.TextureSize.Large;
                ItemName = string.Empty;
                MaterialId = string.Empty;
                Custom = false;
            }

            public RenderTextureUniqueKey(TextureManager.TextureSize texSize)
            {
                _texSize = texSize;
                ItemName = string.Empty;
                MaterialId = string.Empty;
                Custom = false;
            }
            
            /// <summary>
            /// RenderCamera copies the caller's key before it yields. Later changes to the caller's
            /// key object therefore cannot alter the filename or size used after the yield.
            /// </summary>
            public RenderTextureUniqueKey(RenderTextureUniqueKey prevKey)
            {
                _texSize = prevKey._texSize;
                
                ItemName = string.IsNullOrEmpty(prevKey.ItemName) ? string.Empty : string.Copy(prevKey.ItemName);
                MaterialId = string.IsNullOrEmpty(prevKey.MaterialId) ? string.Empty : string.Copy(prevKey.MaterialId);
                Custom = prevKey.Custom;
            }
            
            /// <summary>
            /// Because of Conditional("FALSE"), calls to Validate are compiled only where a FALSE
            /// symbol is defined, so these asserts normally never run.
            /// </summary>
            [Conditional("FALSE")]
            public void Validate()
            {
                // Only validate Non-Custom, as we don't have knowledge of all Custom
                // items, i.e. Coins have no "MaterialId"
                if (!Custom)
                {
                    Debug.Assert(!string.IsNullOrEmpty(ItemName), "Invalid item name for texture key!");
                    Debug.Assert(!string.IsNullOrEmpty(MaterialId), "Invalid material ID for texture key!");
                }
                
                Debug.Assert(_texSize != TextureManager.TextureSize.Count, "Invalid texture size for texture key!");
            }
            
            public string GetTextureFileNameNoValidate()
            {
                return GetTextureFileNameHelper(false);
            }

            public string GetTextureFileName()
            {
                return GetTextureFileNameHelper();
            }
            
            /// <summary>
            /// Custom keys use ItemName + ".png". Other keys also encode the size enum name and the
            /// material, e.g. ItemName "p12", Large, MaterialId "m3" gives "p12_Large_m3.png".
            /// </summary>
            private string GetTextureFileNameHelper(bool validate = true)
            {
                if (validate)
                {
                    Validate();
                }

                if (Custom)
                {
                    return ItemName + ".png";
                }

                return ItemName + "_" + _texSize.ToString() + "_" + MaterialId + ".png";
            }

            /// <summary>
            /// Custom keys ignore the stored size: they are Large, or Small on HD displays.
            /// Non-custom keys return the stored _texSize.
            /// </summary>
            public TextureManager.TextureSize GetSize()
            {
                TextureManager.TextureSize texSize = TextureManager.TextureSize.Large;

                if (Custom)
                {
                    if (PlatformSettings.GetDisplayQuality() == PlatformSettings.DisplayQuality.HD)
                    {
                        texSize = TextureManager.TextureSize.Small;
                    }
                }
                else
                {
                    texSize = _texSize;
                }
                
                return texSize;
            }
            
            public void SetSize(TextureManager.TextureSize texSize)
            {
                Debug.Assert(texSize != TextureManager.TextureSize.Count, "Invalid Texture size provided to RenderTextureUniqueKey!");
                
                _texSize = texSize;   
            }
        }

        /// <summary>
        /// Passed to QueueLoadRequest together with each callback. ProcessCacheLoadData fills in
        /// tex and name on objects of this type when the callbacks fire.
        /// </summary>
        public class RenderTextureLoadData
        {
            public string name;
            public Texture tex;

            public RenderTextureLoadData(string texName)
            {
                name = texName;
                tex = null;
            }
        }
        
        #endregion

        #region Load Data Classes

        /// <summary>
        /// Criteria for GetIsMatchingTexture. The Count values set by the default constructor mark
        /// the fields as not yet chosen.
        /// </summary>
        private class RenderTextureSearchData
        {
            public TextureManager.TextureType TexType;
            public TextureManager.TextureSize TexSize;

            public RenderTextureSearchData()
            {
                TexType = TextureManager.TextureType.Count;
                TexSize = TextureManager.TextureSize.Count;
            }

            public RenderTextureSearchData(TextureManager.TextureType texType, TextureManager.TextureSize texSize)
            {
                TexType = texType;
                TexSize = texSize;
            }
        }

        #endregion
        
        /// <summary>
        /// Sets the singleton before anything else, so a component added through the instance
        /// getter registers itself during AddComponent.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            
            // 40 Megabyte cache for saved PNGs
            _texCacheMgr = new CacheManager<string>(CacheManager<int>.MBtoBytes(40), Path.Combine(Application.temporaryCachePath, "RenderTextures"), CacheManager<string>.SortType.CreationTime);
            // Custom renders use their own relative folder, with a size argument of 0 and no sort
            // order.
            _customTexCacheMgr = new CacheManager<string>(0, "bbsoccer/CustomPlayerRenders", CacheManager<string>.SortType.None, true);

            // Stay below 2GB for 32-bit support. 31 MB should be safe.
            // Arrays of 64 x 98 RGBA32 textures take about 45 bytes in Editor and iOS
            // Arrays of 128 x 196 RGBA32 textures take about 130 bytes in Editor and iOS
            const int capacity = 31;
            // OnTextureDestroyed is the removal callback that returns textures to TextureManager.
            _objectCache = new ObjectCache<string, Texture>(capacity, OnTextureDestroyed);
            EventManager.AddListener<BootCompleteEvent>(OnBootComplete);
            _cachedSearchData = new RenderTextureSearchData();
        }
        
        /// <summary>
        /// Start sets up the TextureManager pools and the card camera. RenderCamera needs both, so
        /// it cannot run before Start.
        /// </summary>
        private void Start()
        {
            var isHD = PlatformSettings.GetDisplayQuality() == PlatformSettings.DisplayQuality.HD;
            // Small textures get a capacity of 10 on HD displays and 0 otherwise. HD is also when
            // custom keys switch to Small in GetSize.
            int downscaleCount = isHD ? 10 : 0;
            
            // The array is indexed by TextureSize value and sized by Count. Only Mini, Small and
            // Large are filled, and any other slot below Count stays null.
            TextureManager.TextureDim[] tDims = new TextureManager.TextureDim[(int)TextureManager.TextureSize.Count];
            // Each size doubles the one before: 64x98, 128x196, 256x392.
            tDims[(int)TextureManager.TextureSize.Mini] = new TextureManager.TextureDim(64, 98);
            tDims[(int)TextureManager.TextureSize.Small] = new TextureManager.TextureDim(128, 196);
            tDims[(int)TextureManager.TextureSize.Large] = new TextureManager.TextureDim(256, 392);

            TextureManager.InitParams initParams = new TextureManager.InitParams(
                dimensionsSD: tDims,
                depthBufferPrecision: _rtDepthBufferPrecision,
                autoGenMips: _rtAutoGenMips,
                createHWTex: _rtCreateHWTex,
                format: _format,
                rtformats: _rtFormats,
                readWrite: RenderTextureReadWrite.Default);
            
            // This is a tweak balancing performance vs. 1440x2560 collection card translation issues
            // We need to find a cleaner way to synchronize with the GL thread.
            initParams.SetCapacity(TextureManager.TextureSize.Mini, 29); // MW2B Collection, Pack, Misc
            initParams.SetCapacity(TextureManager.TextureSize.Small, downscaleCount);
            initParams.SetCapacity(TextureManager.TextureSize.Large, 10);
            
            // TextureManager.Instance is used by GetTexture2D, GetCachedRenderTexture's disk path
            // and RenderCamera, so it must be created before any of them run.
            TextureManager.Create(initParams);

            _texCacheMgr.Populate();
            _customTexCacheMgr.Populate();

            // _cardCam stays null until this call, and RenderCamera dereferences it immediately.
            SetupCamera();
        }

        private void OnBootComplete(BootCompleteEvent e, object target)
        {
        }

        #region Render Data

        /// <summary>
        /// Picks the custom or standard disk cache by the key's Custom flag. RenderCamera still
        /// writes its PNG through _texCacheMgr.
        /// </summary>
        private CacheManager<string> GetCacheManager(bool isCustom)
        {
            CacheManager<string> currentCacheMgr = null;

            if (isCustom)
            {
                currentCacheMgr = _customTexCacheMgr;
            }
            else
            {
                currentCacheMgr = _texCacheMgr;
            }
            return currentCacheMgr;
        }

        /// <summary>
        /// Callback given to CallAndClearCallbacks. It copies the texture and filename into a
        /// RenderTextureLoadData payload and ignores payloads of any other type.
        /// </summary>
        private void ProcessCacheLoadData(object pendingLoadData, Texture tex, string texName)
        {
            RenderTextureLoadData currLoadData = pendingLoadData as RenderTextureLoadData;
            if (currLoadData != null)
            {
                currLoadData.tex = tex;
                currLoadData.name = texName;
            }
        }

        /// <summary>
        /// Returns true when the texture can be delivered without rendering. It returns false only
        /// when no callback is given or the file is neither pending, in the object cache, nor on
        /// disk. In that case the caller must render.
        /// </summary>
        public bool GetCachedRenderTexture(RenderTextureUniqueKey key, CacheManager<string>.LoadCompleteCallback callback)
        {
            bool validCB = callback != null;
            Debug.Assert(validCB, "No callback provided to manage resulting Texture2D!  Please see Morgan!");
            if (!validCB)
            {
                return false;
            }
            
            key.Validate();

            string filename = key.GetTextureFileName();
            TextureManager.TextureSize texSize = key.GetSize();
            bool isCustom = key.Custom;

            CacheManager<string> currentCacheMgr = GetCacheManager(isCustom);

            // Checking for a pending load first lets a second request for the same file join the
            // load already in progress instead of starting another read.
            bool pendingTextureLoad = currentCacheMgr.GetIsLoadRequestPending(filename);
            RenderTextureLoadData loadData = new RenderTextureLoadData(filename);

            bool available = true;
            
            if (pendingTextureLoad)
            {
                currentCacheMgr.QueueLoadRequest(filename, callback, loadData);
            }
            else
            {
                Texture cachedTex = _objectCache.Get(filename);
                
                // First, check the object cache
                if (cachedTex != null)
                {
                    currentCacheMgr.QueueLoadRequest(filename, callback, loadData);
                    // The texture is already in memory, so the callback queued just above fires at
                    // once.
                    currentCacheMgr.CallAndClearCallbacks(filename, cachedTex, _objectCache, ProcessCacheLoadData, false, false, 0);
                }
                else
                {
                    // Didn't find it in the object cache, must go to file system
                    // then load it into object cache
                    bool isCached = currentCacheMgr.GetIsCached(filename);

                    if (isCached)
                    {
                        currentCacheMgr.QueueLoadRequest(filename, callback, loadData);
                        // The disk read completes asynchronously. The lambda captures texSize and
                        // the chosen cache manager for use when the bytes arrive.
                        currentCacheMgr.RetrieveData(filename, (FileRW.Error error, byte[] bytes) =>
                        {
                            Debug.Assert(error == FileRW.Error.None, "Error Reading Render Texture: " + error.ToString());
                            
                            // GetTexture2D may evict an object-cache entry to obtain a texture of
                            // this size. If it still returns null, the callbacks fire with null.
                            Texture2D texture2D = GetTexture2D(texSize);
                            if (texture2D != null)
                            {
                                bool success = texture2D.LoadImage(bytes);
                                Debug.Assert(success,"Failed to Load Bytes into Texture2D");

                                bool mipmap = TextureManager.Instance.GetInitParams().GetAutoGenMips();
                                // Apply(mipmap, true) uploads the decoded pixels and makes the
                                // texture non-readable, dropping its CPU-side copy.
                                texture2D.Apply(mipmap, true);
                            }

                            currentCacheMgr.CallAndClearCallbacks(filename, texture2D, _objectCache, ProcessCacheLoadData, true, true, 0);
                        });
                    }
                    else
                    {
                        available = false;
                    }
                }
            }

            return available;
        }

        
        /// <summary>
        /// Coroutine that must be started with StartCoroutine. It activates the object and camera,
        /// binds a throwaway temporary target for one frame, and then either reuses a cached
        /// texture or renders one. A fresh render is read back into a Texture2D, stored in the
        /// object cache, encoded to PNG and written to disk, and the callbacks fire once the write
        /// reports back.
        /// </summary>
        public IEnumerator RenderCamera(
            GameObject go, 
            Vector3 camLocalPos, 
            CardCamera.LocatorType locType, 
            RenderTextureUniqueKey key,
            CacheManager<string>.LoadCompleteCallback cb)
        {
            bool validCB = cb != null;
            Debug.Assert(validCB, "No callback provided to manage resulting Texture2D!  Please see Morgan!");
            if (!validCB)
            {
                yield break;
            }

            bool validGo = go != null;
            if (validGo)
            {
                go.SetActive(true);
            }

            // Activate cardcam if not active
            if (_pendingRenderCount == 0)
            {
                _cardCamOriginallyActive = _cardCam.theCamera.gameObject.activeSelf;
            }
            _cardCam.theCamera.gameObject.SetActive(true);
            // Copy key constructor for multiple rendering 
            RenderTextureUniqueKey keyCopy = new RenderTextureUniqueKey(key);

            // Setup camera's rendering texture.
            TextureManager.InitParams texInitParams = TextureManager.Instance.GetInitParams();
            TextureManager.TextureDim dim = texInitParams.GetDimension(keyCopy.GetSize());
            RenderTexture tempTexture = RenderTexture.GetTemporary(dim.width, dim.height, texInitParams.GetDepthBufferPrecision(), texInitParams.GetRTFormat());
            _cardCam.theCamera.targetTexture = tempTexture;

            // Every path after this point decrements the counter exactly once. The early yield
            // break above returns before the increment.
            _pendingRenderCount++;

            // Hackery #42: this works around rendering shenanigans that prevent the texture from being
            // written if the first generated texture wasn't render to by the camera.  In short, at least
            // one texture has to be rendered to via the camera first for this to work properly from then
            // on out.
            yield return null;
            
            RenderTexture.ReleaseTemporary(tempTexture);
            _cardCam.theCamera.targetTexture = null;
            
            if (validGo)
            {
                // Move off screen before getting disabled
                go.transform.parent = _cardCam.theCamera.gameObject.transform;
                // The object is parked at the locator under the camera before the cache check, so
                // it is placed even if a cached texture is used.
                go.transform.SetPRS(_cardCam.GetLocatorTransform(locType));
            }

            // Check to cache any new textures
            bool reusedTexture = GetCachedRenderTexture(keyCopy, cb);
            if (reusedTexture)
            {
                Debug.Log("<b><color=green>RenderCamera: Cached File: " + keyCopy.GetTextureFileName() + "</color></b>");
                // Disable camera if coroutines are empty
                _pendingRenderCount--;
                _cardCam.theCamera.gameObject.SetActive(_pendingRenderCount == 0 ? _cardCamOriginallyActive : true);

                if (validGo)
                {
                    go.SetActive(false);
                    go.transform.parent = null;
                    go.transform.SetPRS(Vector3.zero, Quaternion.identity, Vector3.one);
                }
            }
            else
            {
                string filename = keyCopy.GetTextureFileName();
                Debug.Log("<b><color=green>RenderCamera: File: " + filename + "</color></b>", "cardrender");

                _cardCam.theCamera.transform.localPosition = camLocalPos;

                CacheManager<string> currentCacheMgr = GetCacheManager(keyCopy.Custom);
                // The callback is queued before rendering. GetCachedRenderTexture calls for this
                // file while the PNG is still being written see a pending load and join it.
                currentCacheMgr.QueueLoadRequest(filename, cb, new RenderTextureLoadData(filename));

                float nearClipPlane;
                float farClipPlane;
                _cardCam.GetClipPlaneData(locType, out nearClipPlane, out farClipPlane);
                _cardCam.theCamera.nearClipPlane = nearClipPlane;
                _cardCam.theCamera.farClipPlane = farClipPlane;

                _cardCam.EnableLocator(locType, true);

                if (validGo)
                {
                    // Puts the object on the same layer as the locator for this locator type.
                    LayerChanger.MoveToLayer(go, _cardCam.GetLocatorTransform(locType).gameObject.layer, false);
                }

                RenderTexture rTex = TextureManager.Instance.GetTexture<RenderTexture>(keyCopy.GetSize());
                _cardCam.theCamera.targetTexture = rTex;
                Debug.Assert(TextureManager.Instance.GetIsCreated(_cardCam.theCamera.targetTexture),
                    "Card Render Manager RT isn't created! Please see Morgan.");

                // ReadPixels in PopulateTexture2D reads from RenderTexture.active. The camera
                // target therefore stays active until the readback is done, and the previous
                // target is restored afterwards.
                RenderTexture prevRT = RenderTexture.active;
                RenderTexture.active = _cardCam.theCamera.targetTexture;
                GL.Clear(true, true, Color.clear);
                _cardCam.theCamera.Render();

                byte[] rTexData = null;
                Texture2D tex = PopulateTexture2D(keyCopy.GetSize());
                Debug.Assert(tex != null, "Failed to create texture of size " + keyCopy.GetSize().ToString());
                if (tex != null)
                {
                    // Encoding must come before Apply(mipmap, true), because that call makes the
                    // texture non-readable.
                    rTexData = tex.EncodeToPNG();
                    
                    bool mipmap = TextureManager.Instance.GetInitParams().GetAutoGenMips();
                    tex.Apply(mipmap, true);

                    _objectCache.AddWithRef(filename, tex);
                }

                RenderTexture.active = prevRT;
                // The render target is only needed for the readback, so it goes back to
                // TextureManager right away.
                TextureManager.Instance.ReleaseTexture(rTex);
                _cardCam.theCamera.targetTexture = null;

                // Disable camera if coroutines are empty
                _pendingRenderCount--;
                _cardCam.theCamera.gameObject.SetActive(_pendingRenderCount == 0 ? _cardCamOriginallyActive : true);

                if (validGo)
                {
                    var plrAttachScript = go.GetComponent<Interactivity.AttachObjectScript>();
                    if (plrAttachScript != null)
                    {
                        plrAttachScript.DestroyAll();
                    }

                    go.SetActive(false);
                    go.transform.parent = null;
                    go.transform.SetPRS(Vector3.zero, Quaternion.identity, Vector3.one);
                }
            
                // If tex could not be created, rTexData is null. The callbacks run only after the
                // write callback, whatever error it reports, and they receive tex.
                _texCacheMgr.CacheData(rTexData, filename, (FileRW.Error error) => 
                {
                    bool success = error == FileRW.Error.None;
                    Debug.Assert(success, "Error Writing Render Texture: " + error.ToString());

                    currentCacheMgr.CallAndClearCallbacks(filename, tex, _objectCache, ProcessCacheLoadData, true, true, 0);
                });
            }
        }

        /// <summary>
        /// Drops only the in-memory copy. The PNG stays in the disk cache for later
        /// GetCachedRenderTexture calls.
        /// </summary>
        public void ReleaseTexture(RenderTextureUniqueKey key)
        {
            ReleaseTexture(key.GetTextureFileName());
        }
        
        public void ReleaseTexture(string filename)
        {
            _objectCache.Remove(filename);
        }
        
        #endregion

        /// <summary>
        /// Predicate for FindAndRemoveObject. It casts obj to RenderTextureSearchData and matches
        /// both the size and the type that TextureManager reports for tex.
        /// </summary>
        private bool GetIsMatchingTexture(object obj, Texture tex)
        {
            Debug.Assert(TextureManager.ValidInstance);
            
            TextureManager mgr = TextureManager.Instance;
            RenderTextureSearchData data = obj as RenderTextureSearchData;

            var texSize = mgr.GetTextureSize(tex);
            var texType = mgr.GetTextureType(tex);

            return data.TexSize == texSize && data.TexType == texType;
        }
        
        /// <summary>
        /// When TextureManager reports no Texture2D of this size, one matching object-cache entry
        /// is removed before the texture is requested.
        /// </summary>
        private Texture2D GetTexture2D(TextureManager.TextureSize texSize)
        {
            _cachedSearchData.TexType = TextureManager.GetTextureType<Texture2D>();
            _cachedSearchData.TexSize = texSize;
            
            if (!TextureManager.Instance.GetHasTexture<Texture2D>(texSize))
            {
                _objectCache.FindAndRemoveObject(_cachedSearchData, GetIsMatchingTexture);
            }

            Texture2D texture = TextureManager.Instance.GetTexture<Texture2D>(texSize);

            return texture;
        }

        /// <summary>
        /// Removal callback of the object cache. It returns the texture to TextureManager and
        /// asserts if that fails.
        /// </summary>
        private void OnTextureDestroyed(Texture tex)
        {
            bool releasedTex = TextureManager.Instance.ReleaseTexture(tex);
            Debug.Assert(releasedTex, "Unable to release texture: " + tex.ToString());
        }

        /// <summary>
        /// Copies the full texture rectangle from RenderTexture.active into a pooled Texture2D at
        /// 0,0. The caller must set the active render texture first.
        /// </summary>
        private Texture2D PopulateTexture2D(TextureManager.TextureSize texSize)
        {
            Texture2D texture = GetTexture2D(texSize);
            if (texture != null)
            {
                _cachedTexSourceRect.Set(0, 0, texture.width, texture.height);

                // Populate texture
                texture.ReadPixels(_cachedTexSourceRect, 0, 0);
            }

            return texture;
        }
        
        /// <summary>
        /// Clones the camera prefab at the origin with no parent, turns off every locator, uses the
        /// full viewport and leaves the camera inactive until a render needs it.
        /// </summary>
        private void SetupCamera()
        {
            GameObject go = (GameObject)Instantiate(OriginalCardCamera.gameObject, Vector3.zero, Quaternion.identity);
            go.transform.parent = null;
            _cardCam = go.GetComponent<CardCamera>();
            _cardCam.DisableLocators();

            Camera cam = _cardCam.theCamera;
            cam.rect = new Rect(0, 0, 1, 1);
            _cardCam.gameObject.SetActive(false);
        }
        
        #region Camera Position

        // Valid camera position get
        public Vector3 CardCamPosition
        {
            get
            {
                float newXPos = currentCameraPosition.x + CAM_X_DELTA;
                if (newXPos > MAX_CAMERA_X_POS)
                {
                    Debug.LogWarning("Resetting Card Cam X val back to " + DEFAULT_CAMERA_X_POS + " because new X " + newXPos + " exceeds max X " + MAX_CAMERA_X_POS);
                    currentCameraPosition.x = DEFAULT_CAMERA_X_POS;
                }
                else
                {
                    currentCameraPosition.x = newXPos;
                }
                return currentCameraPosition;
            }
        }

        #endregion

        // Setup for singleton
        #region Singleton
        private static CardRenderManagerBehaviour _instance;

        /// <summary>
        /// Creates a new manager object when none exists. AddComponent runs Awake at once, but
        /// Start, and with it the camera and texture pools, runs later.
        /// </summary>
        public static CardRenderManagerBehaviour instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                
                GameObject managerObject = new GameObject("_CardRenderManager");
                managerObject.transform.localPosition = Vector3.zero;
                _instance = managerObject.AddComponent<CardRenderManagerBehaviour>();
                return _instance;
            }
        }
        public CardCamera CardCam { get { return _cardCam; } }
        #endregion

        // We use this to disable the Card Cam after rendering
        private int _pendingRenderCount = 0;
        private bool _cardCamOriginallyActive = false;
    }
}
