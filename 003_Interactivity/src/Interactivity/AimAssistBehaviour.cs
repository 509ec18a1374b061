/*
 * Drives an aim-assist ring that shrinks as a swipe nears the target and shows whether a predicted
 * shot hits. Awake walks up the parent chain to the first KickingGameScript and subscribes to its
 * swipe events. SwipeStart places and shows the ring and measures its radius in screen pixels.
 * SwipeUpdate turns the input's screen distance from the target into a capped target scale.
 * FixedUpdate keeps a short history of that scale: the inner radius eases toward the newest entry
 * and the outer toward the oldest, so the outer ring trails. SwipeReset rebuilds both smoothers,
 * and smoothing only starts after the first reset.
 */
using UnityEngine;
using Interactivity;

/// <summary>
/// Picks how PredictShotLocation draws the feedback. ShowRadius rings the target with the predicted
/// miss distance, ShowPosition puts a small marker at the predicted point, and ShowRadiusAlt rings
/// the target but switches to the marker on a predicted hit.
/// </summary>
public enum AimFeedbackMode { ShowRadius, ShowRadiusAlt, ShowPosition }

namespace Interactivity
{
	public class AimAssistBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Renderer feedback = null;
		[SerializeField]
		private Color OuterColor = new Color(255f / 255f, 0f / 255f, 0f / 255f, (15f / 100f));
		[SerializeField]
		private Color InnerColor = new Color(00f / 255f, 255f / 255f, 00f / 255f, (55f / 100f));

		/// <summary>
		/// Static, so every instance shares one mode.
		/// </summary>
		static public AimFeedbackMode sAimAssistMode = AimFeedbackMode.ShowRadius;

		private BallKicker2 kicker;
		Material feedbackMaterial;

		static float MAX_TARGET_SIZE = 3.5f;
		/// <summary>
		/// World-space distance from the target to the ring's edge, used only to measure the ring's
		/// on-screen radius in SwipeStart.
		/// </summary>
		static float world_radius = 12.25f;

		[SerializeField]
		float innerRadiusSeek = 0.9f, outerRadiusSeek = 0.7f;
		[SerializeField]
		float outerRadiusDelta = 0.3f;
		[SerializeField]
		int NUM_ITEMS = 20;

		SmoothFloat inner, outer;

		void Awake()
		{
			kicker = GetComponent<BallKicker2>();

			// Find KickingGameScript in my parent hierarchy:
			for (Transform parent = this.transform; parent != null; parent = parent.parent)
			{
				KickingGameScript k = parent.GetComponent<KickingGameScript>();
				if (k != null)
				{
					k.OnSwipeUpdate += this.SwipeUpdate;
					k.OnWaitForSwipeStart_Begin += this.SwipeStart;
					k.OnReset += this.SwipeReset;
					break;
				}
			}



			// Reading .material gives this renderer its own material instance, so the shader
			// values set later affect only this feedback.
			feedbackMaterial = feedback.gameObject.GetComponentInChildren<Renderer>().material;
			feedback.gameObject.SetActive(false);

			radii = new System.Collections.Generic.LinkedList<float>();
		}


		/// <summary>
		/// Starts at the maximum so the ring is fully open until a swipe or prediction shrinks it.
		/// </summary>
		float fTargetScale = MAX_TARGET_SIZE;

		void FixedUpdate()
		{
			// inner and outer are created only in SwipeReset, so nothing is smoothed before the
			// first reset.
			if (inner != null)
			{
				// Newest scale goes first and the list is trimmed to NUM_ITEMS, so with 20 items
				// the last entry is the scale from 19 steps earlier.
				radii.AddFirst(fTargetScale);
				if (radii.Count > NUM_ITEMS)
				{
					radii.RemoveLast();
				}


				inner.SetTarget(radii.First.Value);
				// The delta keeps the outer ring wider than the delayed scale, e.g. 1.5 + 0.3 =
				// 1.8.
				outer.SetTarget(radii.Last.Value + outerRadiusDelta);

				inner.FixedUpdate();
				outer.FixedUpdate();
			}

		}

		void SwipeReset()
		{
			BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
			BallLogger.LogStep("kicker_KickSwipeReset");



			// Both smoothers start with target and actual at MAX_TARGET_SIZE, so the rings begin
			// fully open; each callback writes the eased value into its shader property.
			inner = new SmoothFloat(MAX_TARGET_SIZE, innerRadiusSeek, (float v) =>
			 {
				 feedbackMaterial.SetFloat("_InnerScale", v);
			 });

			outer = new SmoothFloat(MAX_TARGET_SIZE, outerRadiusSeek, (float v) =>
			 {
				 feedbackMaterial.SetFloat("_OuterScale", v);
			 });

			feedback.gameObject.SetActive(false);
			fTargetScale = MAX_TARGET_SIZE;
		}

		private void SwipeStart(Vector3 worldTargetPos, Camera camera)
		{
			BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
			BallLogger.LogStep("kicker_KickSwipeStart");
			feedback.transform.position = worldTargetPos;
			feedback.gameObject.SetActive(true);
			screenTargetPoint = camera.WorldToScreenPoint(worldTargetPos);
			// Projects a point world_radius along the ring's right axis, so screenRadius is the
			// ring's radius in screen pixels.
			Vector3 sPointOnEdge = camera.WorldToScreenPoint(worldTargetPos + feedback.transform.right * world_radius);
			screenRadius = (sPointOnEdge - screenTargetPoint).magnitude;
		}

		private void SwipeUpdate(Ball ball, Vector3 inputPosition)
		{
			if (ball != null)
			{

				Vector3 dir = screenTargetPoint - inputPosition;
				// Scale is the input's screen distance relative to the ring's screen radius: with
				// screenRadius 200 and input 100 px away, 3.5 * 100 / 200 = 1.75; at 400 px it is
				// 7, which the next line caps at 3.5.
				float fDesiredScale = MAX_TARGET_SIZE * dir.magnitude / (screenRadius);
				Debug.Log("desiredScale = " + fDesiredScale + "target = " + screenTargetPoint.ToString() + "input = " + inputPosition.ToString());
				float fScale = Mathf.Min(MAX_TARGET_SIZE, fDesiredScale);

				SetTargetScale(fScale);
			}

		}

		Vector3 screenTargetPoint;
		float screenRadius;

		void SetTargetScale(float fScale)
		{
			fTargetScale = fScale;

		}

		/// <summary>
		/// Positions and tints the feedback from the kicker's predicted shot, choosing placement by
		/// sAimAssistMode.
		/// </summary>
		void PredictShotLocation(Ball ball)
		{

			BallKicker2.ShotLocation shotLocation = kicker.PredictShotLocation(ball);

			Transform trans = feedback.transform;
			if (sAimAssistMode == AimFeedbackMode.ShowRadius || sAimAssistMode == AimFeedbackMode.ShowRadiusAlt)
			{
				trans.position = shotLocation.v3TargetPos;

				// The ring radius is the distance between the target and the predicted point in
				// the net plane, capped at MAX_TARGET_SIZE.
				Vector3 difference = (shotLocation.v3TargetPos - shotLocation.v3PointInNetPlane);
				float fScale = Mathf.Min(MAX_TARGET_SIZE, difference.magnitude);

				SetTargetScale(fScale);
			}
			else if (sAimAssistMode == AimFeedbackMode.ShowPosition)
			{
				float fScale = 0.2f;
				SetTargetScale(fScale);
				trans.position = shotLocation.v3PointInNetPlane;
			}



			// A predicted hit tints with InnerColor and a miss with OuterColor; in ShowRadiusAlt a
			// hit also replaces the ring with the small marker.
			if (shotLocation.isTargetHit)
			{
				if (sAimAssistMode == AimFeedbackMode.ShowRadiusAlt)
				{
					float fScale = 0.2f;
					SetTargetScale(fScale);
					trans.position = shotLocation.v3PointInNetPlane;
				}
				feedbackMaterial.SetColor("_TintColor", InnerColor);
			}
			else
			{
				feedbackMaterial.SetColor("_TintColor", OuterColor);
			}

			BallLogger.Log("bFound {0}, v3PointInNetPlane {1}, HitTarget {2}", shotLocation.found, shotLocation.v3PointInNetPlane, (shotLocation.isTargetHit));
			Color color = (shotLocation.isTargetHit) ? Color.blue : Color.red;

			// The debug line lasts 5 seconds and is drawn only when the prediction found a point.
			if (shotLocation.found)
			{
				Debug.DrawLine(ball.transform.position, shotLocation.v3PointInNetPlane, color, 5);
			}
		}

		System.Collections.Generic.LinkedList<float> radii;

		// An object to help smooth the update of a value
		private class SmoothFloat
		{
			float target, actual;
			float rate;
			System.Action<float> onFixedUpdate;

			public SmoothFloat(float _initial, float _rate, System.Action<float> update)
			{
				this.target = _initial;
				this.actual = _initial;
				this.rate = _rate;
				this.onFixedUpdate = update;
			}


			/// <summary>
			/// Moves actual by rate times the remaining gap, then reports it: from 3.5 toward 1
			/// with rate 0.9, one step gives 3.5 - 0.9 * 2.5 = 1.25, the next 1.025.
			/// </summary>
			public void FixedUpdate()
			{
				float diff = target - actual;

				// If we are aiming for a target, we set the ACTUAL size to be slightly closer to that target.
				actual = actual + diff * rate;

				onFixedUpdate(actual);
			}

			public void SetTarget(float v)
			{
				target = v;
			}
		}
	}
}
