/*
 * Caps the screen's longest side near 1000 pixels, turns off vSync, sets a 30 FPS target and the
 * physics step, and exposes itself through a static accessor set in Awake. When it downscales,
 * Awake switches the camera off and Start turns it back on one frame later.
 */
using UnityEngine;
using System.Collections;

public class TargetFrameRate : MonoBehaviour
{
	private const int MaxAndroidResolution = 1000;
	[SerializeField]
	private Camera camera;
	private static TargetFrameRate _instance;
	private int TargetFPS = 60;

	public static TargetFrameRate instance() {
		return _instance;
	}

	public int GetTargetFPS() {
		return TargetFPS;
	}

	void Awake()
	{
		_instance = this;

		float Ratio = 1.0f;
		int activeResolution = 1;
		int width = 1;
		int height = 1;

		if (Screen.width > Screen.height) 
		{
			activeResolution = Screen.width;
		} 
		else 
		{
			activeResolution = Screen.height;
		}

		// For example, a longest side of 2000 gives Ratio 0.5, halving the current resolution; a
		// side of 1000 or less leaves it unchanged.
		Ratio = (float)MaxAndroidResolution / (float)activeResolution;

		if (Ratio < 1.0f) 
		{
			width = (int)(Screen.currentResolution.width * Ratio);
			height = (int)(Screen.currentResolution.height * Ratio);

			camera.gameObject.SetActive (false); 
			Screen.SetResolution (width, height, true);
		}

		TargetFPS = 30;
		dortelor.tech.PlatformSettings.SetScreenDim(Screen.width, Screen.height);
		
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = TargetFPS;

		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = FIXED_DELTA;
	}

	void Start(){
		if (camera.gameObject.activeSelf == false) {
			StartCoroutine (EnableCamera ());				
		}
	}

	public static float FIXED_DELTA = 0.02f;

	IEnumerator EnableCamera(){
		yield return null;
		camera.gameObject.SetActive (true);
	}

}
