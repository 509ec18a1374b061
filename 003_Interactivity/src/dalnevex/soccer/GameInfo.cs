/*
 * Builds on-screen debug info from small entry objects. Each GameInfoEntry keeps one text line in
 * _message and is driven through OnStart, OnUpdate, OnRepeat and OnDestroy, with Enabled and
 * Visualize as per-entry flags. The GameInfo component holds the list of entries, a separate
 * memory entry, layout constants and a repeat interval. Subclasses refresh their text either in
 * OnUpdate or in the less frequent OnRepeat.
 */
using UnityEngine;
using System.Collections.Generic;

namespace dalnevex.soccer
{
    public class GameInfo : MonoBehaviour
    {
        private const float PANEL_PADDING = 2.5f;
        private const float ENTRY_TEXT_HEIGHT = 17.5f;
        private const float ENTRY_START_PERCENTAGE = 0.8625f;
        private const float WIDTH = 350f;

        /// <summary>
        /// Static, so this flag is shared by every GameInfo component; it defaults to true.
        /// </summary>
        public static bool ShowPanel = true;

        /// <summary>
        /// Private but serialized, so it is set from the inspector only.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool GCBeforeSample;
        /// <summary>
        /// The inspector limits the repeat interval to 0.1 to 10 seconds.
        /// </summary>
        [Range(0.1f, 10.0f)]
        [UnityEngine.SerializeField]
        private float RepeatFrequency = 0.5f;

        private List<GameInfoEntry> _entries;
        private GameInfoMemoryEntry _memEntry;
        private Rect _rect = new Rect();
        private string _message = string.Empty;

        private void Awake()
        {
        }

        void Start()
        {
        }

        void OnDestroy()
        {
        }
    }

    /// <summary>
    /// In the base class the hooks do nothing and Enabled and Visualize are always true. Their
    /// setters ignore the value, so subclasses change the flags only by overriding the getter.
    /// Message stays null until a subclass assigns _message.
    /// </summary>
    public class GameInfoEntry
    {
        protected string _message;

        public string Message
        {
            get { return _message; }
        }

        public virtual bool Enabled
        {
            get { return true; }
            set { }
        }

        public virtual bool Visualize
        {
            get { return true; }
            set { }
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnRepeat()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    public class GameInfoGameStateEntry : GameInfoEntry
    {
        private const string DEFAULT_GAME_STATE = "Game State ?";
        private const string GAME_STATE_FORMAT = "Game State v{0}";

        /// <summary>
        /// -1 is a sentinel covering both an uninitialized GameStateManager and a negative version.
        /// For example, version 7 shows "Game State v7"; otherwise the text is "Game State ?".
        /// </summary>
        public override void OnUpdate()
        {
            int gameStateVersion = -1;
            if (Manager<GameStateManager>.Initialized)
            {
                gameStateVersion = Manager<GameStateManager>.Instance.GetDataVersion();
            }
            if (gameStateVersion < 0)
            {
                _message = DEFAULT_GAME_STATE;
            }
            else
            {
                _message = string.Format(GAME_STATE_FORMAT, gameStateVersion);
            }
        }
    }

    public class GameInfoLocalTuningEntry : GameInfoEntry
    {
        private const string LOCAL_TUNING_FORMAT = "Using Local Tuning";

        /// <summary>
        /// Both flags are fixed to false, whatever is assigned.
        /// </summary>
        public override bool Enabled
        {
            get { return false; }
            set { }
        }

        public override bool Visualize
        {
            get { return false; }
            set { }
        }

        public override void OnStart()
        {
            _message = LOCAL_TUNING_FORMAT;
        }
    }

    public class GameInfoVersionEntry : GameInfoEntry
    {
        /// <summary>
        /// VERSION_NUMBER is formatted as a float, so 0.5 shows as "Build v0.5", using the current
        /// culture's decimal separator.
        /// </summary>
        private const float VERSION_NUMBER = 0.5f;
        private const string VERSION_FORMAT = "Build v{0}";

        public override void OnStart()
        {
            _message = string.Format(VERSION_FORMAT, VERSION_NUMBER);
        }
    }

    public class GameInfoCLEntry : GameInfoEntry
    {
        private const string CL_FORMAT = "CL {0}"; //e.g: CL 492150

        /// <summary>
        /// P4ChangeList reads BuildConfig's loaded data, so BuildConfig.Load must have read its
        /// JSON before the first repeat.
        /// </summary>
        public override void OnRepeat()
        {
            _message = string.Format(CL_FORMAT, dortelor.game.BuildConfig.P4ChangeList);
        }
    }

    public class GameInfoTextureManager : GameInfoEntry
    {
        private readonly string[] TYPE_NAMES = new string[] { "RT", "2D" };
        private readonly string[] SIZE_NAMES = new string[] { "M", "S", "L" };

        public override void OnUpdate()
        {
            _message = string.Empty;

            // Loops over 2 texture types and 3 sizes and casts the indexes straight to the
            // TextureManager enums, so the enum order must match TYPE_NAMES and SIZE_NAMES.
            int types = 2;
            int sizes = 3;
            for (int i = 0; i < types; ++i)
            {
                dortelor.tech.TextureManager.TextureType type = (dortelor.tech.TextureManager.TextureType)i;
                for (int j = 0; j < sizes; ++j)
                {
                    dortelor.tech.TextureManager.TextureSize size = (dortelor.tech.TextureManager.TextureSize)j;
                    int capacity, usage;
                    dortelor.tech.TextureManager.Instance.GetUsageAndCapacity(type, size, out capacity, out usage);
                    // A space follows every pair except the last one (i = 1, j = 2), giving six
                    // entries from "RT-M: ..." to "2D-L: ..." with no trailing space.
                    string separator = i != (types - 1) || j != (sizes - 1) ? " " : string.Empty;
                    // Capacity is printed before usage.
                    _message += TYPE_NAMES[i] + "-" + SIZE_NAMES[j] + ": " + capacity + "/" + usage + separator;
                }
            }
        }
    }

    public class GameInfoMemoryEntry : GameInfoEntry
    {
        private const string MEMORY_FORMAT = "Mono HS: {0}; Mono US: {1}; Count: {2}";

        private uint _prevMonoHeapSizeKB;
        private uint _currentMonoHeapSizeKB;
        private uint _monoHeapIncreaseCount;

        private bool _gcBeforeSample;

        public bool GCBeforeSample
        {
            get { return _gcBeforeSample; }
            set { _gcBeforeSample = value; }
        }

        /// <summary>
        /// Integer division truncates, so 1536 bytes gives 1 KB.
        /// </summary>
        private static uint KB(uint bytes)
        {
            return bytes / 1024;
        }

        public override void OnRepeat()
        {
            // The previous sample starts at 0, so the first repeat counts as an increase whenever
            // the heap is non-zero. After that, only growth since the last repeat is counted,
            // never shrinkage.
            _prevMonoHeapSizeKB = _currentMonoHeapSizeKB;
            _currentMonoHeapSizeKB = KB(UnityEngine.Profiler.GetMonoHeapSize());
            if (_currentMonoHeapSizeKB > _prevMonoHeapSizeKB)
            {
                _monoHeapIncreaseCount++;
            }

            // The collection runs after the heap-size sample and before the used-size sample, so
            // only the used figure reflects it.
            if (_gcBeforeSample)
            {
                System.GC.Collect();
            }

            uint monoUsedSizeKB = KB(UnityEngine.Profiler.GetMonoUsedSize());
            // For example: "Mono HS: 2048; Mono US: 1500; Count: 3".
            _message = string.Format(MEMORY_FORMAT, _currentMonoHeapSizeKB, monoUsedSizeKB, _monoHeapIncreaseCount);
        }
    }

    public class GameInfoSmokeTestEntry : GameInfoEntry
    {
        private const string SMOKE_TEST_STATE_FORMAT = "Smoke Test Step {0}: {1}";

        /// <summary>
        /// Both flags follow SmokeTestManager.IsEnabled at the moment they are read.
        /// </summary>
        public override bool Enabled
        {
            get { return SmokeTestManager.IsEnabled; }
            set { }
        }

        public override bool Visualize
        {
            get { return SmokeTestManager.IsEnabled; }
            set { }
        }

        public override void OnUpdate()
        {
        }
    }

    public class GameInfoScreenEntry : GameInfoEntry
    {
        private const string DEFAULT_SCREEN_NAME = "No Screen (Boot?)";

        /// <summary>
        /// Shows "No Screen (Boot?)" until ScreenManager is initialized, then the current screen's
        /// ToString on every update.
        /// </summary>
        public override void OnUpdate()
        {
            _message = DEFAULT_SCREEN_NAME;
            if (ScreenManager.Initialized)
            {
                _message = ScreenManager.Instance.CurrentScreen.ToString();
            }
        }
    }
}
