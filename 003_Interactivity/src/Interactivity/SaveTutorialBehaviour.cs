/*
 * Runs the save or defend tutorial overlay on a KickInterceptorGameScript. Awake caches the ball
 * mask, arrow mask and arrow parts by child name under TutorialRoot. TutorialRegister hooks the
 * game's events: a tutorial pause starts the overlay, a detected swipe ends it, and swipe
 * acceptance reads the tuning table for this moment. During instructions, UpdateInteraction fills
 * the solid arrow by how far the input has moved from the ball toward an end-of-swipe locator on
 * screen. When the outro finishes, the masks are hidden and the fill is cleared.
 */
using UnityEngine;
using System;

using Interactivity;
using ZendaTro;

namespace Interactivity
{
	public class SaveTutorialBehaviour : TutorialBehaviour
	{
		protected Vector3 v3TutorialSwipeStart;
		protected Vector3 v3TutorialSwipeEnd;

		[SerializeField]
		protected KickInterceptorGameScript ActiveGameScript;

		protected GameObject TutorialBallMask;
		protected GameObject TutorialArrowMask;
		protected GameObject ArrowHead;
		protected GameObject ArrowDashedLine;
		protected GameObject ArrowSolidLine;

		protected GameObject ArrowShadowHead;
		protected GameObject ArrowShadowDashedLine;
		protected GameObject ArrowShadowSolidLine;

		protected override void Awake()
		{
			// Lookups use fixed child names, so the tutorial prefab must contain them; they finish
			// before base.Awake runs, so base setup that calls the overrides below finds these
			// fields assigned.
			TutorialBallMask = TutorialRoot.transform.FindChildOnlyByName("BallMask").gameObject;
			TutorialArrowMask = TutorialRoot.transform.FindChildOnlyByName("ArrowMask").gameObject;
			Transform arrowTransform = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow");
			ArrowHead = arrowTransform.FindChildOnlyByName("Line_Arrow").gameObject;
			ArrowDashedLine = arrowTransform.FindChildOnlyByName("Line_Dashed").gameObject;
			ArrowSolidLine = arrowTransform.FindChildOnlyByName("Line_Solid").gameObject;

			Transform arrowShadowTransform = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow_Shadow");
			ArrowShadowHead = arrowShadowTransform.FindChildOnlyByName("Line_Arrow_Shadow").gameObject;
			ArrowShadowDashedLine = arrowShadowTransform.FindChildOnlyByName("Line_Dashed_Shadow").gameObject;
			ArrowShadowSolidLine = arrowShadowTransform.FindChildOnlyByName("Line_Solid_Shadow").gameObject;

			base.Awake();
		}

		protected override void SetMeshObjectAlpha(float alpha, bool onlyOverlay = false)
		{
			// The mask gets half the given alpha (1 gives 0.5). The six arrow parts get the full
			// alpha only when onlyOverlay is false.
			SetMaterialAlpha(TutorialMask, "_TintColor", alpha * 0.5f);
			if (!onlyOverlay)
			{
				SetMaterialAlpha(ArrowHead, "_TintColor", alpha);
				SetMaterialAlpha(ArrowDashedLine, "_TintColor", alpha);
				SetMaterialAlpha(ArrowSolidLine, "_TintColor", alpha);
				SetMaterialAlpha(ArrowShadowHead, "_TintColor", alpha);
				SetMaterialAlpha(ArrowShadowDashedLine, "_TintColor", alpha);
				SetMaterialAlpha(ArrowShadowSolidLine, "_TintColor", alpha);
			}
		}

		protected override MatchFlowData.Moment GetMoment()
		{
			// Save by default; a DefendingGameScript, or any subtype, gives Defend. The result's
			// name keys the tuning table read in OnIsSwipeAcceptable.
			MatchFlowData.Moment moment = MatchFlowData.Moment.Save;

			if (ActiveGameScript is DefendingGameScript)
			{
				moment = MatchFlowData.Moment.Defend;
			}

			return moment;
		}

		protected override void TutorialRegister()
		{
			// Handlers that drive the instructional overlay are attached only in the Instructions
			// state; attempt-over and congratulation handlers are attached in every state.
			if (mTutorialState == TutorialState.Instructions)
			{
				ActiveGameScript.OnSwipeDetected += Tutorial_End;
				ActiveGameScript.OnTutorialPause += Tutorial_Begin;
				ActiveGameScript.IsSwipeAcceptable += OnIsSwipeAcceptable;
			}

			ActiveGameScript.OnAttemptOver += OnAttemptOver;
			ActiveGameScript.OnTutorialCongratulation += CongratulationsSetup;
		}

		protected override void TutorialUnregister()
		{
			// Removes every handler whatever the state; removing a delegate that was never added
			// leaves the event's invocation list unchanged.
			ActiveGameScript.OnSwipeDetected -= Tutorial_End;
			ActiveGameScript.OnTutorialPause -= Tutorial_Begin;
			ActiveGameScript.IsSwipeAcceptable -= OnIsSwipeAcceptable;
			ActiveGameScript.OnAttemptOver -= OnAttemptOver;
			ActiveGameScript.OnTutorialCongratulation -= CongratulationsSetup;
		}

		protected bool OnIsSwipeAcceptable(BallShotDirection predictedResult)
		{
			// The predicted direction's integer value indexes OverrideSaveHints for this moment,
			// and a nonzero entry allows the swipe. Even so, the result is true only while the
			// overlay is in InteractionUpdating.
			bool val = (Util.WelcomeTuning.interactiveTutorials[GetMoment().ToString()].OverrideSaveHints[(int)predictedResult] != 0 ? true : false);
			return mState == OverlayState.InteractionUpdating && val;
		}

		protected override void Tutorial_Begin(Action onComplete)
		{
			base.Tutorial_Begin(onComplete);

			var ball = Ball.GetInstance();
			var interactivityCamera = ActiveGameScript.GetInteractivityCamera();
			// Maps the ball's position as seen by the interactivity camera into tutorial-camera
			// space, so the mask covers the ball on screen.
			TutorialBallMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(interactivityCamera, ball.transform.position, TutorialCamera, TutorialBallMask.transform.position);
			TutorialBallMask.SetActive(true);
			TutorialArrowMask.SetActive(true);
		}

		public override void TutorialIntroFinished()
		{
			base.TutorialIntroFinished();

			// The state test runs after base.TutorialIntroFinished, so it sees the state the base
			// leaves. From WaitForInteraction in Instructions, it shows the overlay, plays the
			// main animation and starts interaction updates.
			if (mState == OverlayState.WaitForInteraction)
			{
				if (mTutorialState == TutorialState.Instructions)
				{
					SetMeshObjectAlpha(1f, OverlayOnly);
					mTutorialAnim.Play(sTutorialMain);
					mState = OverlayState.InteractionUpdating;
				}
			}
		}

		public override void CongratulationsSetup(Action continueCallBack, bool lastTutorial, bool success)
		{
			base.CongratulationsSetup(continueCallBack, lastTutorial, success);

			TutorialArrowMask.SetActive(false);
			TutorialBallMask.SetActive(false);
		}

		protected override void UpdateInteraction()
		{
			if (mTutorialState == TutorialState.Instructions)
			{
				// Only update when input is relevant
				if (SoccerUtil.IsInputAvailable())
				{
					// Set up our positions so we can share calculations
					Transform locator = ActiveGameScript.HintsParent.transform.FindChildOnlyByName("TutorialEndOfSwipePosition");
					Vector3 locatorPos = locator.position;
					// The start point is the KickInterceptor's transform, not the Ball instance
					// used in Tutorial_Begin.
					Vector3 ballPos = ActiveGameScript.KickInterceptor.transform.position;
					var interactivityCamera = ActiveGameScript.GetInteractivityCamera();
					Vector3 ballScreenPos = interactivityCamera.WorldToScreenPoint(ballPos);
					Vector3 locatorScreenPos = interactivityCamera.WorldToScreenPoint(locatorPos);
					Vector3 inputPos = Util.GetInputPosition();

					// Get vectors for ball->locator and ball->input
					Vector3 ballLocator = locatorScreenPos - ballScreenPos;
					Vector3 ballInput = inputPos - ballScreenPos;
					float swipeDistance = ballLocator.magnitude;

					// DotZeroOne will give us a number on [0,1] that is an amount of how much we have 'filled the bar'
					float projLen = Vector3.Dot(ballInput, ballLocator.normalized);
					// This projects the input onto the ball-to-locator direction and divides by
					// the locator distance. With the locator 200 px away and the input projecting
					// 50 px, fill is 0.25, so _FillAmount is 25. Input behind the ball clamps to
					// 0, and input past the locator clamps to 100.
					float dotZeroOne = Mathf.Clamp((projLen / swipeDistance), 0f, 1f);

					ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", dotZeroOne * 100);
					ArrowShadowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", dotZeroOne * 100);
				}
			}
		}

		protected void Tutorial_End(BallShotDirection swipeDir)
		{
			// Ignored once in SwipeComplete; otherwise control is returned before the outro
			// animation plays.
			if (mState != OverlayState.SwipeComplete)
			{
				ReturnControl();

				mState = OverlayState.OutroOverlay;
				mTutorialAnim.Play(sTutorialOutro);
			}
		}

		public override void TutorialOutroFinished()
		{
			// Hides both masks and empties the solid arrow's fill so a later run starts from zero,
			// then lets the base finish the outro.
			TutorialBallMask.SetActive(false);
			TutorialArrowMask.SetActive(false);

			ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", 0.0f);
			base.TutorialOutroFinished();
		}
	}
}
