using UnityEngine;

public class DebugButton : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Removed outside the dev server so players never see it.
		if(!SkyConfig.isDevServer)	{
			Destroy(gameObject);
		}
	}
}
