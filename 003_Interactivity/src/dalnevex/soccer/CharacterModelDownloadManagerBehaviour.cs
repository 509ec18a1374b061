/*
 * Loads player mesh data in the background from a queue of template IDs. Two ProcessDownloads
 * coroutines drain the queue, each loading one mesh at a time through PlayerMeshLoader and handing
 * the loader to every callback registered for that ID through RegisterDownload. On boot every
 * player in the tuning database is queued, then the user's inventory and lineup players are moved
 * to the front. Pause and resume events and memory warnings change a pause counter that stops
 * background caching but not registered requests. A reboot bumps a generation number so that
 * running coroutines stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ZendaTro;

using dortelor.tech;

namespace dalnevex.soccer
{
    public class CharacterModelDownloadManagerBehaviour : MonoBehaviour
    {
        static CharacterModelDownloadManagerBehaviour _instance = null;
        /// <summary>
        /// Only asserts that Awake has run. Without an instance it returns null.
        /// </summary>
        public static CharacterModelDownloadManagerBehaviour Instance
        {
            get
            {
                Debug.Assert(_instance != null);
                return _instance;
            }
        }

        public enum DownloadPriority
        {
            None = 0,
            High,
        }

        /// <summary>
        /// Number of ProcessDownloads coroutines started by OnBootComplete, so at most this many
        /// loads run at once.
        /// </summary>
        const int MAX_PARALLEL_DOWNLOAD_COUNT = 2;

        List<EventManager.EventListenerHandle> _eventlisteners;

        /// <summary>
        /// The front is downloaded next. High-priority IDs are placed at the front and normal ones
        /// at the back.
        /// </summary>
        LinkedList<string> _queuedDownloads;

        bool _processDownloads;

        /// <summary>
        /// Each coroutine captures this value when it starts and exits once it changes. Coroutines
        /// from before a reboot therefore stop even after the next boot sets _processDownloads
        /// again.
        /// </summary>
        int _downloadGeneration;

        /// <summary>
        /// Callbacks waiting on each template ID. An entry is removed only after a successful load.
        /// </summary>
        Dictionary<string, List<DownloadData>> _activeRequests;

        /// <summary>
        /// While above zero, IDs with no registered request are not downloaded.
        /// </summary>
        int _pauseRequestCount;

        List<Coroutine> _activeCoroutines;


        #region Download Data
        class DownloadData
        {
            public CharacterModelManagerBehaviour.LoadData LoadData;
            public System.Action<CharacterModelManagerBehaviour.LoadData> OnDownloadComplete;

            public DownloadData()
            {

            }

            public void IssueCallback()
            {
                if (OnDownloadComplete != null)
                {
                    OnDownloadComplete(LoadData);
                }
            }
        }
        #endregion


        #region MonoBehavior Implementation
        void Awake()
        {
            Debug.Assert(_instance == null);
            _instance = this;

            _eventlisteners = new List<EventManager.EventListenerHandle>();
            _queuedDownloads = new LinkedList<string>();
            _activeRequests = new Dictionary<string, List<DownloadData>>();

            _activeCoroutines = new List<Coroutine>();
        }

        void Start()
        {
            RegisterEventListeners();
        }

        /// <summary>
        /// Clearing the list only drops the handles. The coroutines stop because _processDownloads
        /// is now false.
        /// </summary>
        void OnApplicationQuit()
        {
            _processDownloads = false;
            _activeCoroutines.Clear();

            UnregisterEventListeners();
        }

        #endregion


        #region Event Listeners
        void RegisterEventListeners()
        {
            _eventlisteners.Add(EventManager.AddListener<PauseCharacterModelDownloadsEvent>(OnPause));
            _eventlisteners.Add(EventManager.AddListener<ResumeCharacterModelDownloadsEvent>(OnResume));

            _eventlisteners.Add(EventManager.AddListener<ReceivedMemoryWarningEvent>(OnReceivedMemoryWarning));
            _eventlisteners.Add(EventManager.AddListener<RebootEvent>(OnReboot));
            _eventlisteners.Add(EventManager.AddListener<BootCompleteEvent>(OnBootComplete));
        }

        void UnregisterEventListeners()
        {
            foreach (EventManager.EventListenerHandle handle in _eventlisteners)
            {
                handle.Remove();
            }

            _eventlisteners.Clear();
        }

        /// <summary>
        /// Clearing the list does not stop running coroutines; the generation bump does, at their
        /// next loop check. The pause count also starts again from zero.
        /// </summary>
        void OnReboot(RebootEvent e, object target)
        {
            _activeCoroutines.Clear();
            _processDownloads = false;
            _downloadGeneration++;
            _pauseRequestCount = 0;
        }
        

        void OnBootComplete(BootCompleteEvent evt, object target)
        {
            // Set up data download requests
            Debug.Assert(Manager<GameStateManager>.Initialized);
            GameStateManager gsm = Manager<GameStateManager>.Instance;
            
            // Clearing here drops any callbacks registered before boot completed.
            _activeRequests.Clear();
            _queuedDownloads.Clear();

            // Queue ALL player mesh downloads first
            foreach (var entry in gsm.tuning.playerdb.ByID)
            {
                // Normal priority appends each ID only once; duplicates are logged and skipped.
                QueueDownload(entry.Key, DownloadPriority.None);
            }



            // Higher priority downloads
            GameStateProxy gameState = gsm.GetGameStateProxy(TeamType.User);

            TeamData userTeamData = gameState.userTeam;
            List<string> userPlayerIDs = new List<string>();

            userPlayerIDs.AddRange(userTeamData.inventory.players);
            userPlayerIDs.AddRange(userTeamData.lineup.players);

            for (int i = 0; i < userPlayerIDs.Count; ++i)
            {
                PlayerData pd = gameState.players[userPlayerIDs[i]];
                // Each High entry goes to the front, so later IDs end up ahead. Example: inventory
                // [a,b] and lineup [c] give a queue that starts c, b, a.
                QueueDownload(pd.templateId, DownloadPriority.High);
            }


            _processDownloads = true;
            Debug.Assert(0 == _activeCoroutines.Count,
                string.Format("{0} Coroutines already running! Spawning {1} more!", _activeCoroutines.Count, MAX_PARALLEL_DOWNLOAD_COUNT));

            // Spawn as many coroutines as we can to download as quickly as possible
            for (int i = 0; i < MAX_PARALLEL_DOWNLOAD_COUNT; ++i)
            {
                Coroutine cr = CoroutineManager.StartCoroutine(ProcessDownloads());
                _activeCoroutines.Add(cr);
            }
        }
        

        /// <summary>
        /// Each pause event raises the counter by one, and each resume lowers it by one.
        /// </summary>
        void OnPause(PauseCharacterModelDownloadsEvent evt, object target)
        {
            _pauseRequestCount++;
        }

        /// <summary>
        /// The counter never goes below zero. An unmatched resume is logged and ignored.
        /// </summary>
        void OnResume(ResumeCharacterModelDownloadsEvent evt, object target)
        {
            if (_pauseRequestCount > 0)
            {
                _pauseRequestCount--;
            }
            else
            {
                Debug.LogError("Resuming Character Downloads when no existing pause requests exist! Ignoring request to keep count at 0!");
            }
        }

        /// <summary>
        /// A memory warning counts as a pause request. Only a later resume event lowers it again.
        /// </summary>
        void OnReceivedMemoryWarning(ReceivedMemoryWarningEvent evt, object target)
        {
            Debug.LogWarning(string.Format("CharacterModelDownloadManagerBehaviour - Received Memory Warning!"));

            _pauseRequestCount++;
        }
        #endregion


        #region Helpers
        /// <summary>
        /// Normal priority adds the ID at the back only if it is absent. High priority removes any
        /// existing occurrence and adds the ID at the front. Both paths keep each ID in the queue
        /// at most once.
        /// </summary>
        void QueueDownload(string templateId, DownloadPriority priority)
        {
            switch (priority)
            {
                case DownloadPriority.None:
                {
                    if (!_queuedDownloads.Contains(templateId))
                    {
                        _queuedDownloads.AddLast(templateId);
                    }
                    else
                    {
                        Debug.Log("Template ID: " + templateId + " is already queued for download");
                    }
                    break;
                }
                case DownloadPriority.High:
                {
                    _queuedDownloads.Remove(templateId);
                    _queuedDownloads.AddFirst(templateId);

                    break;
                }
                default:
                {
                    Debug.LogError("Unsupported priority: " + priority);
                    break;
                }
            }
        }


        /// <summary>
        /// Several registrations for one ID share a single load and are all called back.
        /// Registering again after a completed load queues the ID again.
        /// </summary>
        public void RegisterDownload(CharacterModelManagerBehaviour.LoadData loadData, System.Action<CharacterModelManagerBehaviour.LoadData> downloadCompleteCB, DownloadPriority priority = DownloadPriority.None)
        {
            // Queue Download
            QueueDownload(loadData.templateId, priority);

            // Generate request data
            if (!_activeRequests.ContainsKey(loadData.templateId))
            {
                _activeRequests.Add(loadData.templateId, new List<DownloadData>());
            }

            DownloadData dd = new DownloadData();
            dd.LoadData = loadData;
            dd.OnDownloadComplete = downloadCompleteCB;

            _activeRequests[loadData.templateId].Add(dd);
        }
        #endregion


        #region Download Coroutine
        IEnumerator ProcessDownloads()
        {
            int generation = _downloadGeneration;
            while (true == _processDownloads && generation == _downloadGeneration)
            {
                // Process queued downloads until done, then yield
                while (_queuedDownloads.Count > 0 && generation == _downloadGeneration)
                {
                    string templateId = _queuedDownloads.First.Value;
                    _queuedDownloads.RemoveFirst();


                    bool validRequest = _activeRequests.ContainsKey(templateId);
                    // A load runs when someone registered for the ID, or when its version is not
                    // cached and nothing has paused downloads. Pausing therefore blocks only
                    // background caching.
                    bool versionCached = PlayerMeshLoader.GetIsVersionCached(templateId);

                    // Cache if there's no model yet and if we're NOT paused.
                    bool cacheMesh = !versionCached && 0 == _pauseRequestCount;

                    // Correct to check against templateId, because if we queue Download with a different templateID
                    // and it fails to find data, we'd crash
                    if (validRequest || cacheMesh)
                    {
                        PlayerMeshLoader meshLoader = new PlayerMeshLoader();
                        // While this coroutine waits, the other coroutine can take the next ID
                        // from the queue.
                        yield return StartCoroutine(meshLoader.LoadAsync(templateId));

                        PlayerMeshLoader.LoadState loadState = meshLoader.GetState();
                        Debug.Assert(loadState == PlayerMeshLoader.LoadState.Error ||
                            loadState == PlayerMeshLoader.LoadState.Success,
                            string.Format("Unsupported Player Mesh Loader State '{0}' - Defaulting to Error flow!", loadState));


                        // Only issue callback if successful load, otherwise we issue an error prompt
                        if (loadState == PlayerMeshLoader.LoadState.Success)
                        {
                            // Registrations can arrive while the load runs, so the request table
                            // is checked again here rather than reusing validRequest.
                            if (_activeRequests.ContainsKey(templateId))
                            {
                                List<DownloadData> templateData = _activeRequests[templateId];
                                for (int i = 0; i < templateData.Count; ++i)
                                {
                                    templateData[i].LoadData.meshLoader = meshLoader;
                                    templateData[i].IssueCallback();
                                }

                                templateData.Clear();
                                _activeRequests.Remove(templateId);
                            }
                            else
                            {
                                // No caller is waiting for this mesh, so the asset bundle is
                                // unloaded once the load completes.
                                meshLoader.UnloadAssetBundle();
                            }
                        }
                        else
                        {
                            // On failure no callbacks fire, the ID is not queued again and its
                            // request entry stays in the table.
                            ModalDialogManager.Instance.ShowCharacterDownloadErrorDialog();
                        }
                    }
                }

                // Yields one frame per pass. An empty queue is polled again each frame until boot
                // or reboot ends the loop.
                yield return null;
            }
        }
        #endregion
    }
}
