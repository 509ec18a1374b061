using UnityEngine;

public class AndroidImmersiveMode : MonoBehaviour
{
    private AndroidJavaObject immersiveModeManager = null;
    private bool keyboardVisible = false;

    void Start()
    {
        // init the java plugin (immersive mode manager is the name of it)
        immersiveModeManager = new AndroidJavaObject("net.agasper.immersivemodeplugin.ImmersiveActivity");
    }

    void TurnImmersiveModeOn()
    {
        // call the static function which sets the immersive mode
        immersiveModeManager.CallStatic("GoImmersiveDelay", 0L);
    }

    void OnDestroy()
    {
        // Throws if Start never created the object.
        immersiveModeManager.Dispose();
    }

    /// <summary>
    /// Reapplies immersive mode when the on-screen keyboard closes, because showing the keyboard
    /// can bring back the system bars.
    /// </summary>
    void Update()
    {
        if (TouchScreenKeyboard.visible && !keyboardVisible)
        {
            keyboardVisible = true;
        }
        else if (!TouchScreenKeyboard.visible && keyboardVisible)
        {
            keyboardVisible = false;
            TurnImmersiveModeOn();
        }
    }
}
