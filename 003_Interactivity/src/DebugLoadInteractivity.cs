/*
 * Scene-switch buttons for debug builds. Each public method stops every coroutine run through
 * CoroutineManager and then loads one named scene. The two test loaders also turn off the boot
 * camera when a Root_Boot object exists.
 */
using UnityEngine;
using dalnevex.soccer;

public class DebugLoadInteractivity : UnityEngine.MonoBehaviour
{
    public DebugLoadInteractivity()
    {
    }

    void Start()
    {
        // do nothing
    }

    public void LoadInteractivity()
    {
        // Stopping coroutines first keeps work started from the current scene, such as asset
        // bundle loads, from running on after the scene changes.
        CoroutineManager.StopAllCoroutines();

        Application.LoadLevel("ballplaysim");
    }

    public void LoadTestInteractivity()
    {
        CoroutineManager.StopAllCoroutines();

        GameObject root_boot = GameObject.Find("Root_Boot");
        if (root_boot != null)
        {
            root_boot.transform.FindChildOnlyByName("Camera").gameObject.SetActive(false);
        }

        // This is set before LoadLevel, so the flag is already false when the Interactivity scene
        // starts.
        MatchFlowBehaviour.MatchFlowControlledInteractivity = false;

        Application.LoadLevel("Interactivity");
    }

    public void LoadTestCharacter()
    {
        CoroutineManager.StopAllCoroutines();

        Application.LoadLevel("character");
    }

    public void LoadTestNISViewer()
    {
        CoroutineManager.StopAllCoroutines();

        GameObject root_boot = GameObject.Find("Root_Boot");
        if (root_boot != null)
        {
            root_boot.transform.FindChild("Camera").gameObject.SetActive(false);
        }

        Application.LoadLevel("NISViewer");
    }

    void Update()
    {
        // do nothing
    }
}
