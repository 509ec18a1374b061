/*
 * Tracks one press-and-drag flick at a time and reports it through the callbacks in
 * FlickParameters. A press counts only if it lands inside the ValidStart rectangle. The flick
 * starts once the drag leaves DeadZoneRadius and reports progress each frame. It ends on release,
 * on passing MaxTime, or when input is disabled mid-flick, and then calls OnFlickComplete once.
 * SetSwipeParameters must run before input is enabled, and Reset before the next flick.
 */
using System;
using UnityEngine;

namespace Interactivity
{

public class FlickScript: MonoBehaviour
{
	public enum FlickEndReason
	{
		None,
		TimeOut,
		LengthExceeded,
		PlayerCompleted,
		ExternalEnd
	}

	/// <summary>
	/// Compared squared: with 10, the drag must move more than 10 units from the start before the
	/// flick begins.
	/// </summary>
	public float DeadZoneRadius;

	private float fFlickStartTime;
	private float fFlickEndTime;

	private Vector3 v3InputStart;
	private Vector3 v3InputEnd;

	private bool bHaveStartPos;
	private bool bFlickStarted;
	private bool bFlickFinished;
	private bool bInputEnabled;

	private Vector3 v2ValidInputStartRangeMin;
	private Vector3 v2ValidInputStartRangeMax;

	private FlickEndReason EndReason;
	private FlickParameters FlickParams;

	public FlickScript()
	{
	}
	
	void Start ()
	{
		SetInputEnabled(false);
	}

	/// <summary>
	/// Without this, a finished flick blocks all further tracking; input enabling and times are
	/// left alone.
	/// </summary>
	public void Reset()
	{
		bFlickStarted = false;
		bFlickFinished = false;
		bHaveStartPos = false;
	}

	public void SetSwipeParameters(FlickScript.FlickParameters flickparams)
	{
		FlickParams = flickparams;
	}

	public FlickEndReason GetResult(out Vector3 startPoint, out Vector3 endPoint, out float flickTime)
	{
		startPoint = v3InputStart;
		endPoint = v3InputEnd;

		flickTime = fFlickEndTime - fFlickStartTime;
		return EndReason;
	}

	public void SetInputEnabled(bool enabled)
	{
		// Disabling during an active flick ends it as ExternalEnd before input stops.
		if (!enabled && bFlickStarted && !bFlickFinished)
		{
			EndFlick(FlickEndReason.ExternalEnd);
		}

		bInputEnabled = enabled;
	}

	void Update()
	{
		if (bInputEnabled) 
		{

			if (Input.GetMouseButton (0)) 
			{
				Vector3 v3InputPos = Util.GetInputPosition();
				// While the press is held outside the rectangle, the start is retried each frame,
				// so dragging into the rectangle starts the flick there.
				if (!bHaveStartPos) 
				{
					if (IsValidStartPos (v3InputPos)) {
						v3InputStart = Util.GetInputPosition();
						bHaveStartPos = true;
					}
				}

				if (bHaveStartPos && !bFlickFinished) 
				{
					v3InputEnd = v3InputPos;

					if (!bFlickStarted) 
					{
						if ((v3InputEnd - v3InputStart).sqrMagnitude > DeadZoneRadius * DeadZoneRadius) 
						{
							bFlickStarted = true;
							fFlickStartTime = Time.realtimeSinceStartup;
						}
					}

					if (bFlickStarted) 
					{
						fFlickEndTime = Time.realtimeSinceStartup;
			
						if (FlickParams.OnActiveFlickUpdate != null) 
						{
							FlickParams.OnActiveFlickUpdate (v3InputStart, 
							                                v3InputEnd,
							                                fFlickEndTime - fFlickStartTime);
						}

						if (fFlickEndTime - fFlickStartTime > FlickParams.MaxTime) 
						{
							EndFlick (FlickEndReason.TimeOut);
						}
					}
				}
			} 
			else if (bFlickStarted && !bFlickFinished) 
			{
				EndFlick (FlickEndReason.PlayerCompleted);
			}
			else if (!bFlickStarted)
			{
				bHaveStartPos = false;
			}
		}
	}

	private void EndFlick(FlickEndReason reason) {
		if (bFlickStarted && !bFlickFinished) 
		{
			bFlickFinished = true;
			fFlickEndTime = Time.realtimeSinceStartup;
			EndReason = reason;
						
			// True only on the frame the press began.
			if (Input.GetMouseButtonDown (0)) 
			{
				v3InputEnd = Util.GetInputPosition ();
			}

			FlickParams.OnFlickComplete (v3InputStart, 
			                            v3InputEnd, 
			                            fFlickEndTime - fFlickStartTime,
			                            EndReason);
		}
	}

	private bool IsValidStartPos(Vector3 inputPos)
	{
		// Bounds are inclusive and z is ignored.
		bool isValid = !(inputPos.x < FlickParams.ValidStartMin.x ||
		                 inputPos.x > FlickParams.ValidStartMax.x ||
		                 inputPos.y < FlickParams.ValidStartMin.y ||
		                 inputPos.y > FlickParams.ValidStartMax.y);

		return isValid;
	}

	public class FlickParameters
	{
		public Vector3 ValidStartMin;
		public Vector3 ValidStartMax;

		public float MinLength;
		public float MaxTime;	

		public Action<Vector3, Vector3, float, FlickScript.FlickEndReason> OnFlickComplete;
		public Action<Vector3, Vector3, float> OnActiveFlickUpdate;
	}
}
}
