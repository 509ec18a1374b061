/*
 * Runs the shoot or pass tutorial overlay on a KickingGameScript. Awake caches a target mask, a
 * ball mask and curved arrow parts by child name under TutorialRoot. While in the Instructions
 * state, the registered handlers keep the attempt from failing, pause until the kick and accept
 * only swipes predicted to succeed. The end of the preamble starts the overlay, and the end of the
 * intro returns control and plays the main animation. UpdateInteraction then fills the arrow by
 * the input's progress from ball to target on screen, and a completed swipe plays the outro.
 * TutorialFinished hides the masks and clears the fill.
 */
using UnityEngine;
using System;

using Interactivity;
using ZendaTro;

namespace Interactivity
{
	public class SwipeTutorialBehaviour : TutorialBehaviour
	{
		protected Vector3 v3TutorialSwipeStart;
		protected Vector3 v3TutorialSwipeEnd;

		[SerializeField]
		protected KickingGameScript ActiveGameScript;

		protected GameObject TargetMask;
		protected GameObject TutorialBallMask;
		protected GameObject ArrowHead;
		protected GameObject ArrowDashedLine;
		protected GameObject ArrowSolidLine;

		protected GameObject ArrowShadowHead;
		protected GameObject ArrowShadowDashedLine;
		protected GameObject ArrowShadowSolidLine;

		protected override void Awake()
		{
			// Lookups use fixed child names and finish before base.Awake, as in the save tutorial.
			TargetMask = TutorialRoot.transform.FindChildOnlyByName("TargetMask").gameObject;
			TutorialBallMask = TutorialRoot.transform.FindChildOnlyByName("BallMask").gameObject;
			Transform arrowTransform = TutorialRoot.transform.FindChildOnlyByName("locator_ShotArrow");
			ArrowHead = arrowTransform.FindChildOnlyByName("LineCurved_Arrow").gameObject;
			ArrowDashedLine = arrowTransform.FindChildOnlyByName("LineCurved_Dashed").gameObject;
			ArrowSolidLine = arrowTransform.FindChildOnlyByName("LineCurved_Solid").gameObject;

			Transform arrowShadowTransform = TutorialRoot.transform.FindChildOnlyByName("locator_ShotArrow_Shadow");
			ArrowShadowHead = arrowShadowTransform.FindChildOnlyByName("LineCurved_Arrow_Shadow").gameObject;
			ArrowShadowDashedLine = arrowShadowTransform.FindChildOnlyByName("LineCurved_Dashed_Shadow").gameObject;
			ArrowShadowSolidLine = arrowShadowTransform.FindChildOnlyByName("LineCurved_Solid_Shadow").gameObject;

			base.Awake();
		}

		protected override void SetMeshObjectAlpha(float alpha, bool onlyOverlay = false)
		{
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
			MatchFlowData.Moment moment = MatchFlowData.Moment.Shoot;

			// Shoot by default; a PassingGameScript, or any subtype, gives Pass.
			if (ActiveGameScript is PassingGameScript)
			{
				moment = MatchFlowData.Moment.Pass;
			}

			return moment;
		}

		protected override void TutorialRegister()
		{
			// Handlers that change game rules or drive the overlay are attached only during
			// instructions; attempt-over and congratulation handlers are attached in every state.
			if (mTutorialState == TutorialState.Instructions)
			{
				ActiveGameScript.OnSwipeComplete += SwipeComplete;
				ActiveGameScript.OnPreambleEnd += Tutorial_Begin;
				ActiveGameScript.OnWaitForSwipeStart_Begin += Tutorial_InteractionBegin;
				ActiveGameScript.CanFail += OnCanFail;
				ActiveGameScript.IsSwipeAcceptable += OnIsSwipeAcceptable;
				ActiveGameScript.ShouldPauseTillKick += OnShouldPauseTillKick;
			}
			ActiveGameScript.OnAttemptOver += OnAttemptOver;
			ActiveGameScript.OnTutorialCongratulation += CongratulationsSetup;
		}

		protected override void TutorialUnregister()
		{
			ActiveGameScript.OnSwipeComplete -= SwipeComplete;
			ActiveGameScript.OnPreambleEnd -= Tutorial_Begin;
			ActiveGameScript.OnWaitForSwipeStart_Begin -= Tutorial_InteractionBegin;
			ActiveGameScript.CanFail -= OnCanFail;
			ActiveGameScript.IsSwipeAcceptable -= OnIsSwipeAcceptable;
			ActiveGameScript.ShouldPauseTillKick -= OnShouldPauseTillKick;
			ActiveGameScript.OnAttemptOver -= OnAttemptOver;
			ActiveGameScript.OnTutorialCongratulation -= CongratulationsSetup;
		}

		/// <summary>
		/// These three answers apply only while registered: failure is reported as impossible, the
		/// game is asked to pause until the kick, and a swipe is accepted exactly when its
		/// predicted result is true.
		/// </summary>
		protected bool OnCanFail()
		{
			return false;
		}

		protected bool OnShouldPauseTillKick()
		{
			return true;
		}

		protected bool OnIsSwipeAcceptable(bool predictedResult)
		{
			return predictedResult;
		}

		protected override void Tutorial_Begin(Action onComplete)
		{
			base.Tutorial_Begin(onComplete);

			var interactivityCamera = ActiveGameScript.GetInteractivityCamera();

			var target = ActiveGameScript.GetTarget();
			// Target and ball positions from the interactivity camera are mapped into
			// tutorial-camera space so each mask covers its object on screen.
			TargetMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(interactivityCamera, target.transform.position, TutorialCamera, TargetMask.transform.position);
			TargetMask.SetActive(true);
			var ball = Ball.GetInstance();
			TutorialBallMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(interactivityCamera, ball.transform.position, TutorialCamera, TutorialBallMask.transform.position);
			TutorialBallMask.SetActive(true);
			// Clearing OverlayOnly makes the SetMeshObjectAlpha call in TutorialIntroFinished fade
			// in the arrow parts as well as the mask.
			OverlayOnly = false;
		}

		public override void TutorialIntroFinished()
		{
			// Here the state test runs before base.TutorialIntroFinished. From IntroOverlay in
			// Instructions, control is returned and the main animation starts, and only then does
			// the base run.
			if (mState == OverlayState.IntroOverlay)
			{
				if (mTutorialState == TutorialState.Instructions)
				{
					ReturnControl();
					SetMeshObjectAlpha(1f, OverlayOnly);
					mTutorialAnim.Play(sTutorialMain);
				}
			}

			base.TutorialIntroFinished();
		}

		public override void CongratulationsSetup(Action continueCallBack, bool lastTutorial, bool success)
		{
			base.CongratulationsSetup(continueCallBack, lastTutorial, success);

			TargetMask.SetActive(false);
			TutorialBallMask.SetActive(false);
		}

		protected override void UpdateInteraction()
		{
			// Updates only in Instructions and InteractionUpdating. When input becomes
			// unavailable, the state drops to WaitForInteraction, and this method stops filling
			// until the state is set back.
			if (mTutorialState == TutorialState.Instructions && mState == OverlayState.InteractionUpdating)
			{
				// Only update when input is relevant
				if (SoccerUtil.IsInputAvailable())
				{
					// Set up our positions so we can share calculations
					Vector3 ballPos = Ball.GetInstance().transform.position;
					// The target comes from SoccerUtil.GetActiveTargetPos, not from the game
					// script's GetTarget used in Tutorial_Begin.
					Vector3 targetPos = SoccerUtil.GetActiveTargetPos();
					var interactivityCamera = ActiveGameScript.GetInteractivityCamera();
					Vector3 ballScreenPos = interactivityCamera.WorldToScreenPoint(ballPos);
					Vector3 targetScreenPos = interactivityCamera.WorldToScreenPoint(targetPos);
					Vector3 inputPos = Util.GetInputPosition();

					// Get vectors for ball->target and ball->input
					Vector3 ballTarget = targetScreenPos - ballScreenPos;
					Vector3 ballInput = inputPos - ballScreenPos;
					float swipeDistance = ballTarget.magnitude;

					// Dot Product will give us a number on [0,1] that is an amount of how much we have 'filled the bar'
					float projLen = Vector3.Dot(ballInput, ballTarget.normalized);
					// With the target 300 px from the ball and the input projecting 150 px toward
					// it, fill is 0.5, so _FillAmount is 50. Projections outside 0 to 300 clamp to
					// 0 or 100.
					float dotZeroOne = Mathf.Clamp((projLen / swipeDistance), 0f, 1f);

					ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", dotZeroOne * 100);
					ArrowShadowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", dotZeroOne * 100);
				}
				else
				{
					mState = OverlayState.WaitForInteraction;
				}
			}
		}

		protected void SwipeComplete()
		{
			// Control was already returned when the intro finished, so no ReturnControl call is
			// made here; a call in SwipeComplete state is ignored.
			if (mState != OverlayState.SwipeComplete)
			{
				mState = OverlayState.OutroOverlay;
				mTutorialAnim.Play(sTutorialOutro);
			}
		}

		protected override void TutorialFinished()
		{
			// Hides both masks and resets the solid arrow's fill before base.TutorialFinished
			// runs.
			TargetMask.SetActive(false);
			TutorialBallMask.SetActive(false);

			ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", 0.0f);
			base.TutorialFinished();
		}
	}
}
