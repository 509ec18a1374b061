/*
 * Singleton that turns a resource id and a skeleton index into a ready character model. Load
 * queues a request and then answers it from an in-memory save-data cache or hands it to the
 * download manager. Both paths end in ProcessCacheLoadData, which spawns a pooled model and
 * skeleton and binds them to the save data. A bone-name-to-index table built in Awake puts each
 * spawned skeleton's transforms into the order the prefab's skinned mesh uses. Mesh loaders are
 * kept for each save data so that the cache's destroy callback can unload their asset bundles.
 */
using System.Collections.Generic;
using UnityEngine;
using dortelor.tech.ObjectPool;
using dalnevex.soccer;





namespace dortelor.tech
{
    public class CharacterModelManagerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// ApplyPlayerAttributesToMaterial divides decal positions by these values: with 4, a
        /// decalX of 2 becomes 0.5.
        /// </summary>
        public static float SDF_WIDTH = 4f;
        public static float SDF_HEIGHT = 4f;

        [SerializeField]
        private CharacterModel CharacterPrefab;


        [SerializeField]
        private Transform[] SkeletonPrefabs;

        /// <summary>
        /// Passed to the object cache constructor and used as the pool size of the model pool and
        /// of every skeleton pool.
        /// </summary>
        private const int POOL_COUNT = 31;
        private const bool SPAWN_AS_ACTIVE = true;
        private static CharacterModelManagerBehaviour _instance;
        private const string RESOURCES_PATH = "dortelor/characters/mesh/";
        private const string ROOT_JOINT_NAME = "root_JNT";
        private Material _renderTextureMaterial;
        private Material _interactivityMaterial;
        public bool BigHeadMode = false;

        private Texture2D _opponentTeamTexture;

        /// <summary>
        /// Save data keyed by resource id, with OnDestroyMesh registered as its destroy callback.
        /// </summary>
        private ObjectCache<string, CharacterModelSaveData> _objectCache;
        /// <summary>
        /// Tracks pending requests and their callbacks for each resource id, so repeated Load calls
        /// for one id share a single in-flight request.
        /// </summary>
        private CacheManager<string> _cacheMgr;
        /// <summary>
        /// Maps bone names to their index in the prefab skinned mesh's bones array. Awake fills it,
        /// and PopulateLoadData, LoadCharacterCached and GetTransform read it.
        /// </summary>
        private Dictionary<string, int> _boneIndexTable;
        private List<EventManager.EventListenerHandle> _eventlisteners;
        /// <summary>
        /// Filled when a download succeeds and emptied by OnDestroyMesh, so every asset bundle that
        /// was loaded can later be unloaded.
        /// </summary>
        private Dictionary<CharacterModelSaveData, PlayerMeshLoader> _playerMeshLoaders;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. Initialized reports whether an instance currently
        /// exists.
        /// </summary>
        public static CharacterModelManagerBehaviour Instance
        {
            get
            {
                return _instance;
            }
        }

        public static bool Initialized
        {
            get
            {
                return (_instance != null);
            }
        }

        public Material RenderTextureMaterial
        {
            get
            {
                return _renderTextureMaterial;
            }
        }

        public Material InteractivityMaterial
        {
            get
            {
                return _interactivityMaterial;
            }
        }

        public Texture2D GetEnemyTeamTexture()
        {
            Debug.Assert(Manager<GameStateManager>.Initialized, "Game State Manager not initialized!");
            GameStateManager gsm = Manager<GameStateManager>.Instance;
            ZendaTro.GameStateProxy gameState = gsm.GetGameStateProxy(ZendaTro.TeamType.Opponent);

            // A user team on the opponent side gets a freshly generated temporary texture.
            // Otherwise the baked fallback is used.
            if (gameState.userTeam != null)
            {
                return TeamTextureWrangler.getTemporaryTeamTexture(gameState.userTeam.textureId, gameState.userTeam.paletteId, gsm.tuning.texturedb);
            }
            else if (_opponentTeamTexture != null)
            {
                return _opponentTeamTexture;
            }

            // The baked texture is loaded on the first fallback and then reused from the field.
            _opponentTeamTexture = Resources.Load<Texture2D>("BakedTextures/OpponentTeam");

            return _opponentTeamTexture;
        }

        public Texture2D GetPlayerTeamTexture()
        {
            Debug.Assert(Manager<GameStateManager>.Initialized, "Game State Manager not initialized!");
            GameStateManager gsm = Manager<GameStateManager>.Instance;
            ZendaTro.TeamData playerTeam = gsm.GetMyTeamData();

            return TeamTextureWrangler.getLocalTeamTexture(playerTeam.textureId, playerTeam.paletteId, gsm.tuning.texturedb);
        }

        public static void GetPlayerNumberFloatsFromInt(int number, out float digit1, out float digit2)
        {
            // Takes the first two decimal digits as tenths. 23 gives 0.2 and 0.3, 7 gives 0 and
            // 0.7, and 123 uses only the "1" and "2".
            string playerNumStr = number.ToString();
            digit1 = 0;
            digit2 = 0;

            if (playerNumStr.Length > 1 && playerNumStr[0] <= '9' && playerNumStr[0] >= '0' && playerNumStr[1] <= '9' && playerNumStr[1] >= '0')
            {
                int ascii0 = (int)playerNumStr[0];
                int ascii1 = (int)playerNumStr[1];

                // Subtracting the character code of '0' turns a digit character into its value.
                int digitInt0 = ascii0 - 48;
                int digitInt1 = ascii1 - 48;

                digit1 = (float)digitInt0 / 10f;
                digit2 = (float)digitInt1 / 10f;
            }
            else if (playerNumStr.Length > 0)
            {
                int ascii0 = (int)playerNumStr[0];
                int digitInt1 = ascii0 - 48;

                digit2 = (float)digitInt1 / 10f;

            }
        }

        public static void ApplyPlayerAttributesToMaterial(ZendaTro.PlayerData player, Material material)
        {
            if (player != null && material != null)
            {
                float playerNumberFloat1;
                float playerNumberFloat2;

                GetPlayerNumberFloatsFromInt(player.number, out playerNumberFloat1, out playerNumberFloat2);

                // Each digit becomes a tenth in the offset while the scale is 10, so one step of a
                // digit moves the mask by a tenth of the texture.
                material.SetTextureOffset("_MaskTex", new Vector2(playerNumberFloat1, playerNumberFloat2));
                material.SetTextureScale("_MaskTex", new Vector2(10, 10));
                material.SetColor("_NumColor", new Color(1, 1, 1));
                // The first two components hold the SDF size. The last two hold the decal position
                // divided by that size.
                material.SetVector("_SDFVars", new Vector4(CharacterModelManagerBehaviour.SDF_WIDTH, CharacterModelManagerBehaviour.SDF_HEIGHT,
                    player.decalX / CharacterModelManagerBehaviour.SDF_WIDTH, player.decalY / CharacterModelManagerBehaviour.SDF_HEIGHT));
                material.SetColor("_SDFCol", player.decalColor.ToUnityColor());
            }
        }

        /// <summary>
        /// Per-request state passed through the cache manager and the download manager. Load
        /// supplies templateId and skeletonIndex. The model, skeleton, bones and mesh loader are
        /// filled in later.
        /// </summary>
        public class LoadData
        {
            public CharacterModel model;
            public Transform skeleton;
            public Transform[] bones;
            public string templateId;
            public int skeletonIndex;
            public PlayerMeshLoader meshLoader;
            public LoadData()
            {
                Reset();
            }

            /// <summary>
            /// Passing clearId false keeps templateId, which OnCharacterModelDownloaded still needs
            /// to find the callbacks after a failed download.
            /// </summary>
            public void Reset(bool clearId = true)
            {
                model = null;
                skeleton = null;
                bones = null;
                if (clearId)
                {
                    templateId = string.Empty;
                }

                skeletonIndex = -1;
                meshLoader = null;
            }
        }

        public void Load(string resourceId, int skeletonIndex, CacheManager<string>.LoadCompleteCallback cb)
        {
            LoadData loadData = new LoadData();
            loadData.templateId = resourceId;
            loadData.skeletonIndex = skeletonIndex;

            // Read before queuing. If a request for this id is already pending, the new callback
            // joins it and no second cache lookup or download starts.
            bool wasLoaded = _cacheMgr.GetIsLoadRequestPending(resourceId);

            _cacheMgr.QueueLoadRequest(resourceId, cb, loadData);
            if (!wasLoaded)
            {
                CharacterModelSaveData saveData = _objectCache.Get(resourceId);
                bool dataCached = (saveData != null);

                if (dataCached)
                {
                    // On a cache hit, the callbacks queued for this id run at once, and
                    // ProcessCacheLoadData builds each model.
                    _cacheMgr.CallAndClearCallbacks(resourceId, saveData, _objectCache, ProcessCacheLoadData, false, false);
                }
                else
                {
                    CharacterModelDownloadManagerBehaviour.DownloadPriority priority = CharacterModelDownloadManagerBehaviour.DownloadPriority.High;
                    // On a cache miss, the download is registered, and OnCharacterModelDownloaded
                    // finishes the request later.
                    CharacterModelDownloadManagerBehaviour.Instance.RegisterDownload(loadData, OnCharacterModelDownloaded, priority);
                }
            }

        }

        public void Release(CharacterModel character)
        {
            // The entry is removed from the cache before the model and its root bone go back to
            // their pools.
            _objectCache.ForceRemove(character.cacheName);
            RecycleHelper(character, character.rootBone);
        }

        public Transform GetTransform(Transform[] bones, string name)
        {
            Transform retBone = null;

            // Returns null when the name is unknown or its index falls outside the given bones
            // array.
            if (_boneIndexTable.ContainsKey(name))
            {
                int boneIndex = _boneIndexTable[name];
                if (boneIndex >= 0 && boneIndex < bones.Length) retBone = bones[boneIndex];
            }

            return retBone;
        }

        /// <summary>
        /// Called when the object cache drops save data. It unloads the matching asset bundle, or
        /// only warns if no loader was stored.
        /// </summary>
        private void OnDestroyMesh(CharacterModelSaveData saveData)
        {
            if (_playerMeshLoaders.ContainsKey(saveData))
            {
                _playerMeshLoaders[saveData].UnloadAssetBundle();
                _playerMeshLoaders.Remove(saveData);
            }
            else
            {
                Debug.LogWarning("Could not find PlayerMeshLoader for Character Model Save Data: " + saveData.name + ". Unable to unload asset bundle!");
            }
        }


        private void Awake()
        {
            // Only one instance is expected. A second Awake asserts and then replaces _instance.
            Debug.Assert(_instance == null, "Attempting to create Character Model Manager multiple times!");
            _instance = this;


            _cacheMgr = new CacheManager<string>(0L, Application.temporaryCachePath, CacheManager<string>.SortType.None, false);
            _objectCache = new ObjectCache<string, CharacterModelSaveData>(POOL_COUNT, OnDestroyMesh);


            _boneIndexTable = new Dictionary<string, int>();
            // Add throws ArgumentException if two prefab bones share a name, so bone names must be
            // unique.
            for (int i = 0, count = CharacterPrefab.skinnedMesh.bones.Length; i < count; ++i)
            {
                _boneIndexTable.Add(CharacterPrefab.skinnedMesh.bones[i].name, i);
            }

            // Clear to make sure that Prefabs don't render when building the skinned asset bundles!
            CharacterPrefab.skinnedMesh.sharedMesh = null;
            CharacterPrefab.skinnedMesh.rootBone = null;

            {
                // One pool for the model prefab, whose create, spawn and recycle hooks come from
                // CharacterModel.
                CharacterModel prefab = CharacterPrefab;
                ObjectPool.ObjectPool.LifetimeRules rules = new ObjectPool.ObjectPool.LifetimeRules();
                rules.poolSize = POOL_COUNT;
                rules.spawnAsActive = SPAWN_AS_ACTIVE;
                rules.prefabOnCreate = CharacterModel.sOnModelCreate;
                rules.prefabOnSpawn = CharacterModel.sOnModelSpawn;
                rules.prefabOnRecycle = CharacterModel.sOnModelRecycle;

                ObjectPool.ObjectPool.CreatePool(prefab, rules);
            }

            // One pool for each skeleton prefab. The skeletonIndex in a request picks the prefab
            // later.
            for (int k = 0, kCount = SkeletonPrefabs.Length; k < kCount; ++k)
            {
                Transform prefab = SkeletonPrefabs[k];
                ObjectPool.ObjectPool.LifetimeRules rules = new ObjectPool.ObjectPool.LifetimeRules();
                rules.poolSize = POOL_COUNT;
                rules.spawnAsActive = SPAWN_AS_ACTIVE;
                rules.prefabOnCreate = CharacterModel.sOnSkeletonCreate;
                rules.prefabOnSpawn = CharacterModel.sOnSkeletonSpawn;
                rules.prefabOnRecycle = CharacterModel.sOnSkeletonRecycle;

                ObjectPool.ObjectPool.CreatePool<Transform>(prefab, rules);
            }
            
            _interactivityMaterial = Resources.Load<Material>("dortelor/characters/shader/BRDF_Cube_Character_Interactivity");
            _renderTextureMaterial = Resources.Load<Material>("dortelor/characters/shader/BRDF_Cube_Character_Render_Texture");
            Debug.Assert(_interactivityMaterial != null && _renderTextureMaterial != null, "Could not create both character materials!");

            _eventlisteners = new List<EventManager.EventListenerHandle>();
            _playerMeshLoaders = new Dictionary<CharacterModelSaveData, PlayerMeshLoader>();

            RegisterEventListeners();
        }

        private void RegisterEventListeners()
        {
            _eventlisteners.Add(EventManager.AddListener<RebootEvent>(OnReboot));
        }

        private void OnReboot(RebootEvent e, object target)
        {
            // Drops pending requests on reboot, so their callbacks are no longer kept.
            _cacheMgr.ClearPendingLoadData();
        }

        private void UnregisterEventListeners()
        {
            foreach (EventManager.EventListenerHandle listener in _eventlisteners)
            {
                listener.Remove();
            }
            _eventlisteners.Clear();
        }

        private void OnDestroy()
        {
            UnregisterEventListeners();
            // Clearing _instance makes Initialized false and lets a later instance pass the assert
            // in Awake.
            _instance = null;
        }

        private void ProcessCacheLoadData(object pendingLoadData, CharacterModelSaveData saveData)
        {
            LoadData loadData = pendingLoadData as LoadData;
            // With null save data, nothing is spawned and the LoadData's model stays null.
            if (saveData != null)
            {
                PopulateLoadData(ref loadData);

                // The model is bound through the child named ROOT_JOINT_NAME found under the
                // spawned skeleton.
                loadData.model.Set(saveData, loadData.skeleton.FindChildByName(ROOT_JOINT_NAME), _boneIndexTable, loadData.bones);
            }
        }

        private void PopulateLoadData(ref LoadData loadData)
        {
            CharacterModel model = CharacterPrefab.Spawn();

            string resourceId = loadData.templateId;
            int skeletonIndex = loadData.skeletonIndex;

            model.name = resourceId;
            model.cacheName = resourceId;
            model.skeletonIndex = skeletonIndex;

            // Destroys any prefab root on the spawned model so that only the pooled skeleton is
            // attached.
            if (model.prefabRoot != null)
            {
                GameObject.DestroyImmediate(model.prefabRoot.gameObject);
                model.prefabRoot = null;
            }

            model.animator.updateMode = AnimatorUpdateMode.Normal;
            model.animator.applyRootMotion = true;
            model.animator.enabled = true;

            Debug.Assert(skeletonIndex >= 0 && skeletonIndex < SkeletonPrefabs.Length, "Invalid skeleton index (" + skeletonIndex + ") provided!");
            // An index outside SkeletonPrefabs fails the assert and then throws on the array
            // access.
            Transform skeleton = SkeletonPrefabs[skeletonIndex].Spawn();
            skeleton.name = ROOT_JOINT_NAME;
            skeleton.gameObject.SetActive(true);
            Transform[] transformChildren = skeleton.GetComponentsInChildren<Transform>();
            int childCount = transformChildren.Length;
            var bones = new Transform[childCount];
            // Places each transform at its bone's index so the array lines up with the mesh bones.
            // A transform name missing from _boneIndexTable throws KeyNotFoundException.
            for (int i = 0; i < childCount; ++i)
            {
                Transform bone = transformChildren[i];
                int index = _boneIndexTable[bone.name];

                bones[index] = bone;
            }


            // The skeleton is parented under the model's skeleton holder, so it moves with the
            // model.
            skeleton.transform.parent = model.skeleton;

            loadData.model = model;
            loadData.skeleton = skeleton;
            loadData.bones = bones;
        }

        private void OnCharacterModelDownloaded(LoadData loadData)
        {
            // Stores the loader only when it produced save data, so OnDestroyMesh can unload its
            // bundle later.
            if (loadData.meshLoader.PlayerSaveData != null)
            {
                _playerMeshLoaders.Add(loadData.meshLoader.PlayerSaveData, loadData.meshLoader);
            }
            else
            {
                Debug.LogError("Could not save data: " + loadData.templateId);
                loadData.Reset(false);
            }

            // Runs the queued callbacks even after a failure. In that case null save data is
            // passed, and ProcessCacheLoadData then builds no model.
            _cacheMgr.CallAndClearCallbacks(loadData.templateId,
                                            loadData.meshLoader != null ? loadData.meshLoader.PlayerSaveData : null,
                                            _objectCache, ProcessCacheLoadData, true, true);
        }

        /// <summary>
        /// Synchronous version of the cached path. It spawns the model and skeleton first and
        /// returns null if a request for the id is still pending or the cache has no save data.
        /// </summary>
        public CharacterModel LoadCharacterCached(string resourceId, int skeletonIndex)
        {
            Debug.Log("LoadCharacterCached for ResourceId = " + resourceId, "CharacterCache");
            CharacterModel model = CharacterPrefab.Spawn();
            model.name = resourceId;
            model.cacheName = resourceId;
            model.skeletonIndex = skeletonIndex;

            if (model.prefabRoot != null)
            {
                GameObject.DestroyImmediate(model.prefabRoot.gameObject);
                model.prefabRoot = null;
            }

            model.animator.updateMode = AnimatorUpdateMode.Normal;
            model.animator.applyRootMotion = true;
            model.animator.enabled = true;

            Debug.Assert(skeletonIndex >= 0 && skeletonIndex < SkeletonPrefabs.Length);
            Transform skeleton = SkeletonPrefabs[skeletonIndex].Spawn();
            skeleton.name = ROOT_JOINT_NAME;
            skeleton.gameObject.SetActive(true);
            List<Transform> transformChildren = new List<Transform>();
            // Unlike PopulateLoadData, this also collects inactive child transforms.
            skeleton.GetComponentsInChildren<Transform>(true, transformChildren);
            int childCount = transformChildren.Count;
            var bones = new Transform[childCount];
            for (int i = 0; i < childCount; ++i)
            {
                Transform bone = transformChildren[i];
                int index = _boneIndexTable[bone.name];

                bones[index] = bone;
            }

            skeleton.transform.parent = model.skeleton;

            bool wasLoaded = _cacheMgr.GetIsLoadRequestPending(resourceId);
            Debug.Assert(!wasLoaded, "Trying to load a cached model (" + resourceId + " - " + _cacheMgr.GetPendingLoadCount(resourceId) + ") that isn't loaded");

            CharacterModel retCharacter = null;

            // A pending request means the data is not ready, so the spawned model and skeleton go
            // straight back to their pools.
            if (wasLoaded)
            {
                RecycleHelper(model, skeleton);
            }
            else
            {
                CharacterModelSaveData saveData = _objectCache.Get(resourceId);
                Debug.Assert(saveData != null, "Couldn't get cached character model for resourceId: " + resourceId);

                if (saveData != null)
                {
                    model.Set(saveData, skeleton, _boneIndexTable, bones);
                    retCharacter = model;
                }
            }

            return retCharacter;

        }

        /// <summary>
        /// Returns the skeleton and the model to their pools. Release passes the model's rootBone
        /// as the skeleton.
        /// </summary>
        private void RecycleHelper(CharacterModel character, Transform skeleton)
        {
            Debug.Log("RecycleHelper for character = " + character.name, "CharacterCache");
            skeleton.Recycle();
            character.Recycle();
        }
    }
}
