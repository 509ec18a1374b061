/*
 * Two event-system input modules that extend the standard and touch modules. Each has a public
 * flag that, when false, skips the base Process call, so no input events are sent that frame.
 */
using UnityEngine;

[AddComponentMenu("Event/Custom Standalone Input Module")]
public class CustomStandaloneInputModule : UnityEngine.EventSystems.StandaloneInputModule
{
    public bool processEvents = true;

    public override void Process()
    {
        if (processEvents)
        {
            base.Process();
        }
    }
}

[AddComponentMenu("Event/Custom Touch Input Module")]
public class CustomTouchInputModule : UnityEngine.EventSystems.TouchInputModule
{
    public bool enableMultiTouch = false;
    public bool processTouches = true;

    /// <summary>
    /// Multi-touch is turned off for the whole app before the base Awake runs.
    /// </summary>
    protected override void Awake()
    {
        // disable multitouch in unity
        Input.multiTouchEnabled = false;
        // make sure to initialize the base class awake function
        base.Awake();
    }

    public override void Process()
    {
        if (processTouches)
        {
            base.Process();
        }
    }
}
