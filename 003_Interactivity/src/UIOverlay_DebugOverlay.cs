/*
 * Runs the base screen preparation, then deactivates every direct child, so the overlay starts
 * with all of its content hidden.
 */
using UnityEngine;

public class UIOverlay_DebugOverlay : UIOverlay
{
    protected override void Awake() 
	{
		base.Awake ();
		
        for(int i=0;i<gameObject.transform.childCount;i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            child.SetActive(false);
        }
	}
}
