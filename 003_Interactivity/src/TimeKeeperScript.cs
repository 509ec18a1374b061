/*
 * Blends Unity's global time scale toward a target over a span of unscaled real time, keeping the
 * fixed physics step proportional to it. SetTimeScale records the start and target values and
 * either applies the target at once or arms LateUpdate, which adds real elapsed time each frame,
 * interpolates, and fires the queued completion callbacks once the blend ends. Update keeps
 * real-time stamps so that realDeltaTime still works while time is frozen. Get finds the component
 * on a tagged object and caches it. Destroying the component restores normal speed.
 */
using UnityEngine;
using Interactivity;
using System;

public class TimeKeeperScript : MonoBehaviour
{
	/// <summary>
	/// Callbacks from blend requests are combined here; the field is cleared before they are
	/// invoked, so a callback can start a new blend without being called again.
	/// </summary>
	private event Action onSetTimeBlendComplete;

	// Use this for initialization
	void Awake ()
	{
		fNewTimeScale = Time.timeScale;
		bBlendActive = false;
	}

	void Update()
	{
		prevRealTime = thisRealTime;
		thisRealTime = UnityEngine.Time.realtimeSinceStartup;
	}
	
	public static TimeKeeperScript Get()
	{
		if (sInstance == null)
		{
			GameObject[] instances = GameObject.FindGameObjectsWithTag("GameScriptObject");
			foreach (GameObject go in instances)
			{
				sInstance = go.GetComponent<TimeKeeperScript>();
				if (sInstance != null)
				{
					break;

				}
			}
			Debug.Assert (sInstance, "GameScriptObject must have a TimeKeeperScript Component");
		}
		return sInstance;
	}
	
	void LateUpdate()
	{
		if(bBlendActive)
		{
			fRealTimeElapsed += realDeltaTime;
			// For example, 0.25 s elapsed of a 0.5 s blend gives 0.5, which is halfway between the
			// start and target scales.
			float fBlendInterpolator = fRealTimeElapsed/fRealTimeBlendTime;
			Action onComplete = null;
			if(fRealTimeBlendTime == 0 || fBlendInterpolator > 1)
			{
				fBlendInterpolator = 1;
				bBlendActive = false;

				if (onSetTimeBlendComplete != null)
				{
					onComplete = onSetTimeBlendComplete;
					onSetTimeBlendComplete = null;
				}
			}
			
			Time.timeScale = Mathf.Lerp(fStartTimeScale, fNewTimeScale, fBlendInterpolator);
			Time.fixedDeltaTime = Time.timeScale * TargetFrameRate.FIXED_DELTA;

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
	
	public void SetTimeScale(float timeScale, float realBlendTime = 0, Action onBlendComplete = null)
	{
		// Requests made while interactivity is paused are ignored, and so are their callbacks.
		if (!InteractivityManager.Get().IsInteractivityPaused())
		{
			bBlendActive = true;
			fStartTimeScale = UnityEngine.Time.timeScale;
			fNewTimeScale = timeScale;
			fRealTimeBlendTime = realBlendTime;
			fRealTimeElapsed = 0;

			if (fRealTimeBlendTime == 0)
			{
				Time.timeScale = fNewTimeScale;
				Time.fixedDeltaTime = Time.timeScale * TargetFrameRate.FIXED_DELTA;
				bBlendActive = false;
				
				if(onBlendComplete != null)
				{
					onBlendComplete();
				}
			}
			else
			{
				if(onBlendComplete != null)
				{
					onSetTimeBlendComplete += onBlendComplete;
				}
			}

		}
	}

	void OnDestroy()
	{
		Time.timeScale = 1;
		Time.fixedDeltaTime = 1 * TargetFrameRate.FIXED_DELTA;
	}

	public float realDeltaTime {
		get {
			if (Time.timeScale > 0)
			{
				// This undoes the scaling: a deltaTime of 0.01 at scale 0.5 gives 0.02 real
				// seconds.
				return Time.deltaTime/Time.timeScale;
			}
			else
			{
				// At scale zero, deltaTime carries no time, so the real time stored one frame
				// earlier is used instead.
				return UnityEngine.Time.realtimeSinceStartup-prevRealTime;
			}
		}
	}

	private float prevRealTime;
	private float thisRealTime;
	private float fNewTimeScale;
	private float fRealTimeBlendTime;
	private float fRealTimeElapsed;
	private float fStartTimeScale;
	private bool bBlendActive;
	private static TimeKeeperScript sInstance;
}
