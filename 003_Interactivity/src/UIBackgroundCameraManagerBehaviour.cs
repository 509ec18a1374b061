/*
 * Switches the UI between a plain background and a 3D stadium view during screen transitions.
 * Awake records the root camera settings and the main camera's active state, and
 * OnScreenManagerSetupComplete records the background, stadium and boot canvas states.
 * UpdateVisibility either overrides all of these or restores the recorded values. Pre-transition
 * calls raise and lower a counter, and a reboot clears it.
 */
using UnityEngine;

public class UIBackgroundCameraManagerBehaviour : MonoBehaviour
{
    private const string ROOT_BACKGROUND_NAME = "CanvasRoot/Root_Background";
    private const string ROOT_CAMERA_NAME = "Root_Boot/Camera";

    /// <summary>
    /// Fixed culling mask used while the 3D view is up; the 3DGUI layer is added to it at runtime.
    /// </summary>
    private const int CAMERA_CULLING_MASK = 32;
    private const CameraClearFlags CAMERA_CLEAR_FLAGS = CameraClearFlags.Depth;

#region Inspector

    [SerializeField]
    private Camera _rootCamera;

    [SerializeField]
    private Camera _mainCamera;

#endregion

    private GameObject _backgroundGo;
    private GameObject _stadiumGo;
    private Canvas _bootCanvas;

    private bool _backgroundGoActive;
    private bool _mainCameraGoActive;
    private CameraClearFlags _clearFlags;
    private int _cullingMask;
    private bool _stadiumActive;
    private bool _canvasEnabled;

    /// <summary>
    /// Set by the latest Awake, so a second instance replaces the first.
    /// </summary>
    private static UIBackgroundCameraManagerBehaviour _instance = null;
    public static UIBackgroundCameraManagerBehaviour Instance { get { return _instance; } }

    private int activeCount;

    /// <summary>
    /// The values recorded here are the ones restored when no transition is active.
    /// </summary>
    void Awake()
    {
        _instance = this;

        _mainCameraGoActive = _mainCamera.gameObject.activeSelf;
        _clearFlags = _rootCamera.clearFlags;
        _cullingMask = _rootCamera.cullingMask;
    }

    /// <summary>
    /// Subscribes in Start, so the screen manager must already be initialized; the setup handler
    /// fills fields that UpdateVisibility relies on, so UpdateVisibility must not run before it.
    /// </summary>
    void Start()
    {
        Debug.Assert(ScreenManager.Initialized);
        ScreenManager.Instance.OnSetupComplete += OnScreenManagerSetupComplete;
        EventManager.AddListener<RebootEvent>(OnReboot);
    }

    public void OnScreenManagerSetupComplete()
    {
        _backgroundGo = GameObject.Find(ROOT_BACKGROUND_NAME);
        _backgroundGoActive = _backgroundGo.activeSelf;
        // The stadium may be absent, which is why later uses check it for null.
        _stadiumGo = dalnevex.soccer.MatchFlowBehaviour.StadiumRootObject;
        if (_stadiumGo != null)
        {
            _stadiumActive = _stadiumGo.activeSelf;
        }
        _bootCanvas = ScreenManager.Instance.BootCanvas;
        _canvasEnabled = _bootCanvas.enabled;
    }

    /// <summary>
    /// Counts in-transitions: two in calls and one out call leave 1, so UpdateVisibility keeps the
    /// 3D view.
    /// </summary>
    public void OnPreTransitionIn ()
    {
        activeCount++;
    }
    public void OnPreTransitionOut ()
    {
        // Floored at zero so that surplus out calls cannot cancel a later in call.
        activeCount--;
        if ( activeCount < 0 ) activeCount = 0;
    }
    public void OnReboot (RebootEvent e, object target)
    {
        activeCount = 0;
    }

    /// <summary>
    /// While any transition is active, it shows the stadium and main camera and hides the boot
    /// canvas and background; otherwise it restores the recorded states, and forceInactive keeps
    /// the stadium and canvas off.
    /// </summary>
    public void UpdateVisibility(bool forceInactive = false)
    {
        if (activeCount > 0)
        {
            if (_stadiumGo != null) _stadiumGo.SetActive(true);
            _bootCanvas.enabled = false;

            _backgroundGo.SetActive(false);
            _mainCamera.gameObject.SetActive(true);
            // The root camera clears only depth, keeping the colour already rendered, and draws
            // only the fixed mask plus the 3DGUI layer.
            _rootCamera.clearFlags = CAMERA_CLEAR_FLAGS;
            _rootCamera.cullingMask = CAMERA_CULLING_MASK;
            // NameToLayer gives a layer index, and masking it with 31 keeps the shift within the
            // 32 bits of the mask.
            _rootCamera.cullingMask |= 1 << (LayerMask.NameToLayer("3DGUI") & 31);
        }
        else
        {
            if (_stadiumGo != null)
                _stadiumGo.SetActive(
                    forceInactive
                        ? false
                        : _stadiumActive
                );
            _bootCanvas.enabled = 
                forceInactive 
                    ? false 
                    : _canvasEnabled
            ;

            _backgroundGo.SetActive(_backgroundGoActive);
            _mainCamera.gameObject.SetActive(_mainCameraGoActive);
            _rootCamera.clearFlags = _clearFlags;
            _rootCamera.cullingMask = _cullingMask;
        }
    }
}
