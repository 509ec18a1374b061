/*
 * Runs one kicking attempt as a Unity coroutine. It first places the camera, target, wind and
 * defenders, then waits through an optional card battle and preamble. It then reads the swipe in
 * stages: finger down, an upward start near the ball, a minimum swipe height, and a follow-through
 * until the kicker fires. After that it waits for the ball to pass the target and plays cutscenes,
 * a fade and cleanup. The swipe stages share screen-space thresholds recomputed each frame and a
 * real-time countdown in KickTimerUpdate; running out of time or losing input marks the kick
 * flubbed and calls FailAttempt. Aim data reaches listeners through UpdateKickParams, and the
 * outcome is recorded by BallJustPastTarget or DefenderTouchedBall, then reported by
 * SendAnalyticsEvents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace Interactivity
{
	/// <summary>
	/// Subclasses must supply GetShotDistanceValue, GetShotAngleValue and GetShotSpeed; the attempt
	/// flow, input stages, timer and result handling all come from this class and from
	/// SoccerGameScript.
	/// </summary>
	public abstract class KickingGameScript : SoccerGameScript
	{
		public bool DEBUG_SPEW = false;
		public float ballCrossThreshold = 0.005f;

		/// <summary>
		/// Prefab instantiated once per attempt at one of the TargetPositions children;
		/// setTargetSeeTrough writes to the shared materials of this prefab's renderers.
		/// </summary>
		public  GameObject Target;
		/// <summary>
		/// Its child transforms are the candidate target spots, and its Collider, when present, is
		/// the only surface the aim raycasts test against.
		/// </summary>
		public  GameObject TargetPositions;
		public GameObject  DefenderPrefab;

		/// <summary>
		/// Hidden and parked at y -500 in SetupNewAttempt, and switched on again only when
		/// BallJustPastTarget records a miss.
		/// </summary>
		[SerializeField] public GameObject BallHitDecalObj = null;
		/// <summary>
		/// Follows the finger during the min-swipe and follow-through stages, placed through
		/// orthoCamera at a depth of 20 units.
		/// </summary>
		public GameObject touchTrail;
		public Camera orthoCamera;
		public bool        CelebrationOnly	= false;			// simply plays the celebration cutscene
		
		/// <summary>
		/// When set, WaitForMinSwipe_End extends the swipe line up to the net's centre height on
		/// screen and aims at that point instead of the raw swipe end.
		/// </summary>
		public bool AIM_ADJUST = false;

		public bool     DebugDisableWind             = false;

		/// <summary>
		/// Fraction of screen height added above the ball's screen position to give mBallTopY; for
		/// example a 1080 px screen with the ball at y 300 gives 300 + 64.8 = 364.8.
		/// </summary>
		public float BallTop = 0.06f;
		/// <summary>
		/// Same idea for mMinSwipeY; with the numbers above, 0.16 * 1080 = 172.8, so the finger
		/// must rise above y 472.8 to end the min-swipe stage.
		/// </summary>
		public float MinSwipe = 0.16f;
		/// <summary>
		/// Upper cap on the grey amount passed to BloomAndDOF, so even a full blend never exceeds
		/// this value.
		/// </summary>
		public float GreyScaleMax = 0.7f;
		/// <summary>
		/// Vignette scale reached at the end of the blend-in and used as the base around which the
		/// heartbeat pulse oscillates.
		/// </summary>
		public float VignetteMinScale = 0.65f;
		public float VingetteBlockRotateSpeed = 2f;
		public float VingetteLinesRotateSpeed = -4f;
		public float VingettePulseScale = 0.01f;
		public float VingettePulseSpeed = 0.05f;
		/// <summary>
		/// Sampled at fPulseRealTime * VingettePulseSpeed, scaled by VingettePulseScale and added
		/// to VignetteMinScale once the blend-in is over.
		/// </summary>
		public AnimationCurve VingetteHeartBeatCurve;

		/// <summary>
		/// Together with v3MomentOrigin it orients both the temporary and the interactivity camera
		/// in SetupNewAttempt.
		/// </summary>
		protected Vector3 v3KickToPos;
		/// <summary>
		/// Ground origin of the moment; camera placement, wind direction and every defender
		/// position are measured from it.
		/// </summary>
		protected Vector3 v3MomentOrigin;
		protected Vector3 v3PrevMousePosition;
		/// <summary>
		/// World point under the swipe start; it is left unchanged when the raycast hits nothing.
		/// </summary>
		protected Vector3 v3PreBallWorldPosition;
		protected Vector3 v3PostBallWorldPosition;
		/// <summary>
		/// Flattened to the ground plane (y = 0) and passed unchanged to every UpdateKickParams
		/// call after the min swipe.
		/// </summary>
		protected Vector3 v3KickDirection;
		/// <summary>
		/// Screen positions of the kicker's max-height and bottom-height objects, captured once per
		/// finger placement; they map finger height to fKickHeightFactor.
		/// </summary>
		protected Vector3 v3MaxNetScreenPos;
		protected Vector3 v3LowNetScreenPos;
		/// <summary>
		/// Last aim point sent to listeners; SendAnalyticsEvents measures its distance to the
		/// target.
		/// </summary>
		protected Vector3       v3WorldInputPosition              = Vector3.zero;
		protected   Vector2 v2MainSwipeStart;
	protected	Vector2 v2MainSwipeFinish;
	/// <summary>
	/// Normalised 0..1 height of the finger between the low and max net screen heights.
	/// </summary>
	protected	float fKickHeightFactor = 0.0f;
	protected	float fSwipeStartTime	= -1;

	/// <summary>
	/// Screen-space thresholds recomputed every frame while waiting for the finger and then reused
	/// by the swipe-start and min-swipe stages.
	/// </summary>
	protected	float mBallTopY;
	protected	float mMinSwipeY;
	protected 	float mBallXMax;
	protected 	float mBallXMin;
	
	/// <summary>
	/// Set when time runs out or input is lost; while true, UpdateKickParams no longer forwards aim
	/// data and later swipe stages are skipped.
	/// </summary>
	protected	bool  mKickFlubbed	= false;
	
	protected	GameObject					targetInstance;
	protected	CameraBlend					mCameraBlender;
	protected	UnityEngine.RectTransform	TimerSprite;
	/// <summary>
	/// Real seconds counted by KickTimerUpdate, reset in WaitForPlaceFinger_Begin;
	/// fTimeRemainingToAct can go negative after expiry.
	/// </summary>
	protected	float						fTimerRealTimeElapsed = 0.0f;
	protected	float						fTimeRemainingToAct	= 0.0f;
	protected   float						fTimeSwipeEnds		= 0.0f;
	/// <summary>
	/// Reset to 0 per placement, zeroed when input survives to the kick, and rewritten by
	/// OnBallKicked; AttemptOver treats a value of 0 or less on a miss as a swipe timeout.
	/// </summary>
	protected   float						fTimeRemainingToSwipe = 0.0f;
	/// <summary>
	/// Keeps the expiry beep to one play per finger placement.
	/// </summary>
	protected 	bool						playedTimerFinishedAudio = false;
	
	//----------------
	public 	Func<bool> ShouldPauseTillKick = null;
		/// <summary>
		/// Passed to NetTrigger.TargetSetup each time the target is refreshed.
		/// </summary>
		protected bool restrictTargetToNet = true;
		
		/// <summary>
		/// Reset to false in SetupNewAttempt; BallJustPastTarget reads it to choose between hit and
		/// miss.
		/// </summary>
		protected bool  mBallOnTarget = false;
	/// <summary>
	/// Signed wind amount; the sign picks which side of the shot line the wind pushes toward, and 0
	/// means no wind and no indicator.
	/// </summary>
	protected int   mWindStrength = 0;
	protected bool  mDefenderHasTouchedBall = false;
	/// <summary>
	/// Index of the first player who touched the ball: defenders use 0..n-1, team players follow,
	/// offset by the defender count; -1 means none.
	/// </summary>
	protected int   DefenderHit = -1;
	/// <summary>
	/// Key into Util.Tuning.KickingGames.DefendingScenarios chosen in SetupNewAttempt.
	/// </summary>
	private string          DefenderScenarioName          = "none";
	protected float           fShotAngle                    = 0.0f;
	protected float         GUI_OFFSET = 0.0f;

		protected GameObject WindIndicator = null;
		protected GameObject WindEffects = null;

		/// <summary>
		/// Counts passes through the swipe loop in GameFlow and is reported as AttemptCount.
		/// </summary>
		private int TutorialAttemptCount = 0;
		
		// Analytics data
		protected SoccerAnalytics_Result.ResultType ResultForAnalytics = SoccerAnalytics_Result.ResultType.Success;
		/// <summary>
		/// Kicking-specific scenario fields, created by InitializeAnalyticsData and filled in
		/// SendAnalyticsEvents.
		/// </summary>
		public class SoccerAnalytics_ScenarioData_Kicking : SoccerAnalytics_ScenarioData
		{
			public ZendaTro.ShotAngles ShotAngle;
			public ZendaTro.ShotDistances ShotDistance;
			public string DefendingScenario;
			public float WindStrength;
			public Vector3 TargetLocation;
			public float TargetSize;
		}
		/// <summary>
		/// Kicking-specific result fields; DefenderHit uses the same indexing as the DefenderHit
		/// field above.
		/// </summary>
		public class SoccerAnalytics_Result_Kicking : SoccerAnalytics_Result
		{
			public float DistanceFromTarget;
			public float TimeRemainingToAct;
			public float TimeRemainingToSwipe;
			public int DefenderHit;
			public Vector3 InitialKickDirection;
			public int AttemptCount;
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Events
		//////////////////////////////////////////////////////////////////////////

		public event Action OnWaitForPlaceFinger;
		public event Action<Vector3, Camera> OnWaitForSwipeStart_Begin;
		public event Action<Ball, Vector3> OnSwipeUpdate;
		public event Action OnMinSwipeEnd;
		public event Action OnSwipeComplete;
		/// <summary>
		/// Arguments are curve force, kick direction, height factor and aim world point; it is
		/// raised only while the kick is not flubbed.
		/// </summary>
		public event Action<float, Vector3, float, Vector3> OnCurveForceChangeRequired;
		/// <summary>
		/// The handler receives a callback it must invoke to resume GameFlow; time runs at
		/// NEARLY_ZERO until then.
		/// </summary>
		public event Action<Action> OnPreambleEnd;
		public event Action OnPreambleEnd_Update;
		/// <summary>
		/// Arguments: the resume callback, whether the tutorial config has no next tutorial, and
		/// whether the attempt succeeded.
		/// </summary>
		public event Action<Action, bool, bool> OnTutorialCongratulation;
		/// <summary>
		/// When a handler is set and returns false, FailAttempt does nothing.
		/// </summary>
		public event Func<bool> CanFail;
		/// <summary>
		/// Receives WillSucceed(); returning false repeats the whole swipe sequence from finger
		/// placement.
		/// </summary>
		public event Func<bool, bool> IsSwipeAcceptable;

		//////////////////////////////////////////////////////////////////////////
		// Overrides
		//////////////////////////////////////////////////////////////////////////

		protected override void Awake()
		{
			base.Awake();

			// The timer bar, wind indicator and wind effects are found once by child name; later
			// methods use these references directly.
			TimerSprite = InteractiveHUD.transform.FindChildByName("TimerSprite").GetComponent<UnityEngine.RectTransform>();
			Debug.Assert(TimerSprite != null);
			
			//set the scenario name
			iOverrideScenarioName = string.Empty;
			
			WindIndicator = InteractiveHUD.transform.FindChildByName("WindIndicator").gameObject;
			Debug.Assert(WindIndicator != null);

			WindEffects = InteractivityCamera.transform.FindChildByName("Windfx").gameObject;
			Debug.Assert(WindEffects != null);
		}

		protected override void Start ()
		{
			base.Start();
		}

		public override void EndGame()
		{
			TimerSprite.gameObject.SetActive(false);

			base.EndGame();
		}
		
		/// <summary>
		/// Registers event listeners that, by default are "allowed to be registered" for the duration of the shot
		/// (i.e. some listeners may not be registered with events at the start of the shot, so this function is capable
		/// of performing such an operation mid-game/in a way that is compatible with the GameObject/GameObject.animation system).
		/// </summary>
		protected override void RegisterEvents()
		{
			base.RegisterEvents();
			// OnBallKicked stays attached for the whole shot; players are moved below ground at y
			// -5 until SetupNewAttempt places them.
			BallKicker2 scr = Kicker.GetComponent<BallKicker2>();
			if (scr != null)
			{
				scr.SetCamera(InteractivityCamera);
				scr.BallKickedEvent += OnBallKicked;
			}

			// during the course of the shot, we will need to know if/when the defenders touch the ball. 
            for (int i = 0; i < allDefenderInstances.Count; i++)
            {
                allDefenderInstances[i].transform.position = new Vector3(0, -5, 0); //hide them off screen
                DefenderScript defenderScr = allDefenderInstances[i].GetComponent<DefenderScript>() as DefenderScript;
                if (defenderScr != null)
                {
                    defenderScr.TouchBallEvent += DefenderTouchedBall;
                }
            }

			for (int i = 0; i < allTeamPlayerInstances.Count; i++)
			{
				allTeamPlayerInstances[i].transform.position = new Vector3(0, -5, 0); //hide them off screen
				DefenderScript defenderScr = allTeamPlayerInstances[i].GetComponent<DefenderScript>() as DefenderScript;
				if (defenderScr != null)
				{
					defenderScr.TouchBallEvent += DefenderTouchedBall;
				}
			}
		}
		
		protected override void UnRegisterEvents()
		{
			base.UnRegisterEvents();

			// Remove instance specific events
			BallKicker2 scr = Kicker.GetComponent<BallKicker2>();
			if (scr != null)
			{
				scr.SetCamera(InteractivityCamera);
				scr.BallKickedEvent -= OnBallKicked;
			}
			UnregisterDefenderTouchedBall();
		}
		
		/// <summary>
		/// Moves each player in defenderInstances and allTeamPlayerInstances to y -5 and detaches
		/// DefenderTouchedBall from each one that has a DefenderScript.
		/// </summary>
		private void UnregisterDefenderTouchedBall()
		{
			// no longer need to know if/when the defenders touch the ball.
            for (int i = 0; i < defenderInstances.Count; i++)
            {
                defenderInstances[i].transform.position = new Vector3(0, -5, 0); //hide them off screen
                DefenderScript defenderScr = defenderInstances[i].GetComponent<DefenderScript>() as DefenderScript;
                if (defenderScr != null)
                {
                    defenderScr.TouchBallEvent -= DefenderTouchedBall;
                }
            }

			for (int i = 0; i < allTeamPlayerInstances.Count; i++)
			{
				allTeamPlayerInstances[i].transform.position = new Vector3(0, -5, 0); //hide them off screen
				DefenderScript defenderScr = allTeamPlayerInstances[i].GetComponent<DefenderScript>() as DefenderScript;
				if (defenderScr != null)
				{
					defenderScr.TouchBallEvent -= DefenderTouchedBall;
				}
			}
		}
		
		/// <summary>
		/// Slow-motion visuals are advanced after all Update calls each frame, using real delta
		/// time so they keep moving while time is scaled down.
		/// </summary>
		private void LateUpdate()
		{
			UpdateSlowMotionEffects();
		}
		
		protected override void Update()
		{
			base.Update();
		}
		
		protected override IEnumerator GameFlow()
		{
			// Yields one frame before any setup, so all objects have finished their own startup
			// first.
			yield return null;

			bool okayToContinue = true;
			// One flag and callback are shared by the card battle, preamble pause and tutorial
			// congratulation; each clears the flag, hands out the callback and spins until it is
			// called.
			Action allowContinue = () => { okayToContinue = true; };

			// The camera stays off during setup and is switched back on when the card battle
			// transition begins, or unconditionally after the battle.
			Action transitionStarted = () => { base.InteractivityCamera.enabled = true; };

			Debug.Log("Start of GameFlow - " + this.ToString(), "Interactivity");

			//reset current shot shot and angle
			eCurrentShotDistance = ZendaTro.ShotDistances.Invalid;
			eCurrentShotAngle = ZendaTro.ShotAngles.Invalid;

			SetupNewAttempt();
			InteractivityCamera.enabled = false;

			PostSetupNewAttempt();

			Debug.Log("Finished Setup", "Interactivity");

			BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
			Debug.Assert(ballKickerScript != null, "No ballkicker script found, can't perform the passing game without one!");

			var parameters = GetCommonCardBattleParams();
			parameters.CardBattleEndCB = allowContinue;
			parameters.TransitionStartCB = transitionStarted;
			parameters.RelevantGameObjects.Add(CardBattleFlow.BattleParams.RelevantGameObjectTypes.Target, targetInstance);

			// In match flow, time is frozen (scale 0) while the card battle runs, and the loop
			// waits for CardBattleEndCB.
			if(mInputData.IsFromMatchFlow)
			{
				SetTimeScale(0.0f, 0.0f, null);

				okayToContinue = false;
				CardBattle_Start?.Invoke(parameters);
				while (!okayToContinue)
				{
					yield return null;
				}
			}

			InteractivityCamera.enabled = true;

			// Every object registered for the card battle, including the target, is switched back
			// on before play.
			foreach (var objectKeyPair in parameters.RelevantGameObjects)
			{
				objectKeyPair.Value.SetActive(true);
			}

			RefreshTarget();

			DisplayWindForce(mWindStrength);

			SetTimeScale(1.0f, 0.0f, null);
			Debug.Log("End CardBattle, Moment Starts for real", "Interactivity");
			//---------------------------------------------------------------
			// Start
			AudioController.Play("Chant_PreMoment");
			Kicker.GetComponent<BallKicker2>().AttachBall();

			// Preamble.....
			Debug.Log("Start Preamble", "Interactivity");
			// Preamble_Update returns true while the preamble is still running; the yield happens
			// only in that case, so the flow continues in the same frame the preamble ends.
			bool bInPreamble = true;
			while (bInPreamble)
			{
				bInPreamble = Preamble_Update();
				if (bInPreamble)
				{
					yield return null;
				}
			}
			
			// Preamble_End takes timeScaleCB, and the flow waits until it fires before reading
			// input.
			bool bWaitingForPreambleTimeScale = true;
			Action timeScaleCB = () => { bWaitingForPreambleTimeScale = false; };

			EnableSlowMotionEffects(true, TimeScaleBlendInTime);
			Preamble_End(timeScaleCB);

			// Cleared here so that only events from this attempt can set the result.
			InteractiveGameSuccess.Clear();

			Debug.DrawLine(Ball.GetInstance().transform.position, Ball.GetInstance().transform.position + Vector3.up, Color.blue, 10.0f);

			while (bWaitingForPreambleTimeScale)
			{
				yield return null;
			}

			Debug.Assert(ballKickerScript.gameObject.transform.GetComponentInChildren<Collider>() == null,
				"Collider found on kicker, this may make the ball go in strange directions");

			// Optional pause: time is nearly frozen and OnPreambleEnd_Update is pumped each frame
			// until the handler calls allowContinue.
			if (OnPreambleEnd != null)
			{
				Debug.Log("Pause at End of preamble - likely tutorial only", "Interactivity");
				okayToContinue = false;
				OnPreambleEnd(allowContinue);
				SetTimeScale(NEARLY_ZERO, 0f, null);
				while (!okayToContinue)
				{
					if (OnPreambleEnd_Update != null)
					{
						OnPreambleEnd_Update();
					}

					yield return null;
				}
			}
			//---------------------------------------------------------------
			// look for swipe

			// Wait for a swipe...
			Debug.Log("Start Waiting for Swipe", "Interactivity");
			bool bWaitingForStartOfSwipe = true;
			TutorialAttemptCount = 0; // reset attempt count
			bool bWaitingForKickStart;
			// Each pass runs finger placement, swipe start, min swipe and follow-through; the pass
			// repeats only while IsSwipeAcceptable rejects the predicted outcome.
			do
			{
				TutorialAttemptCount += 1;
				{
					// Begin resets the timer and flub state; Update returns false on the frame the
					// mouse button goes down or when time runs out.
					bool waitingForPlaceFinger = WaitForPlaceFinger_Begin();
					while (waitingForPlaceFinger)
					{
						waitingForPlaceFinger = WaitForPlaceFinger_Update();
						if (OnWaitForPlaceFinger != null) 
						{
							OnWaitForPlaceFinger();
						}
						
						if (waitingForPlaceFinger)
						{
							yield return null;
						}
					}
				}

				// If time ran out while placing the finger, the swipe stages are skipped and only
				// the loop condition is evaluated.
				if (mKickFlubbed == false)
				{
					bWaitingForStartOfSwipe = WaitForSwipeStart_Begin();
					if (OnWaitForSwipeStart_Begin != null)
					{
						OnWaitForSwipeStart_Begin(targetInstance.transform.position, InteractivityCamera);
					}

					while (bWaitingForStartOfSwipe && SoccerUtil.IsInputAvailable())
					{
						bWaitingForStartOfSwipe = WaitForSwipeStart_Update();
						if (bWaitingForStartOfSwipe)
						{
							yield return null;
						}
					}

					WaitForSwipeStart_End();

					// Losing input during the swipe start flubs the kick; the log line appears
					// only when the kick was not already flubbed.
					if (!SoccerUtil.IsInputAvailable())
					{
						if (!mKickFlubbed)
						{
							Debug.Log("KickingGameScript: GameFlow: Lost input unexpectedly, flubbing kick!");
						}

						mKickFlubbed = true;
						FailAttempt();
					}
					else
					{
						{
							// Waits until the finger rises past mMinSwipeY; the end is recorded
							// only if input is still present.
							bool waitingForMinSwipe = true;
							while (waitingForMinSwipe && SoccerUtil.IsInputAvailable())
							{
								waitingForMinSwipe = WaitForMinSwipe_Update();
								if (waitingForMinSwipe)
								{
									yield return null;
								}
							}

							if (SoccerUtil.IsInputAvailable())
							{
								WaitForMinSwipe_End(Util.GetInputPosition());
							}
							else
							{
								mKickFlubbed = true;
								FailAttempt();
								Debug.Log("KickingGameScript: GameFlow: Lost input while waiting for min swipe, flubbing kick!");
							}
						}

						{
							// A local handler on BallKickedEvent ends this wait; it is removed
							// afterwards so it affects only this pass. Each frame updates the aim
							// and the height factor.
							bWaitingForKickStart = true;
							Action<Vector3, float> ballKicked = (x, y) => { bWaitingForKickStart = false; };
							ballKickerScript.BallKickedEvent += ballKicked;

							while (bWaitingForKickStart && SoccerUtil.IsInputAvailable())
							{
								WaitForSwipeComplete_Update();
								yield return null;
							}

							// Input still present here means the kick event ended the wait rather
							// than loss of input.
							if (SoccerUtil.IsInputAvailable())
							{
								fTimeRemainingToSwipe = 0;
							}

							// Real time at which the follow-through wait ended; OnBallKicked
							// subtracts this value from the current time.
							fTimeSwipeEnds = Time.realtimeSinceStartup;

							ballKickerScript.BallKickedEvent -= ballKicked;
						}
					}
				}
			}
			while (IsSwipeAcceptable != null && IsSwipeAcceptable(WillSucceed()) == false);

			// Restores normal time over 0.1 s, then hides the timer, slow-motion effects and
			// feedback label.
			WaitForSwipeComplete_End();
			OnSwipeComplete?.Invoke();
			Debug.Log("Swipe finish, swipe result = " + (WillSucceed() ? "Success" : "Fail"), "Interactivity");

			TimerSprite.gameObject.SetActive(false);
			EnableSlowMotionEffects(false, timeToFade);
			FeedbackLabel.gameObject.SetActive(false);

			// now wait until the attempt is complete, and all the goalie/kicker has had a chance to react
			bool bInAttempt = true;
			// Cleared so the attempt wait starts fresh; CheckBallPastTarget can push it forward
			// once the ball overshoots.
			fTimeElapsed = 0.0f;
			while (bInAttempt)
			{
				bInAttempt = WaitForAttemptFinish_Update();
				yield return null;
			}

			AnnounceResult();

			// The wind indicator plays a hide animation; the do-while yields at least one frame
			// before checking whether it is still playing.
			WindIndicatorControl windScript = WindIndicator.GetComponent<WindIndicatorControl>();
			windScript.DisplayWind(false);

			do
			{
				yield return null;
			}
			// wait for the animation
			while (WindIndicator.animation.isPlaying);

			Debug.Log("Attempt over, Begin NIS's", "Interactivity");
			//---------------------------------------------------------------
			// finish, wait around for any outstanding animations.

			if (!CelebrationOnly)
				PlayCutscene(InteractiveGameSuccess.DidSucceed() ? NISPlayer.NISType.Success : NISPlayer.NISType.Miss);

			// Interactive characters are hidden only when a cutscene actually started.
			if (cutscenePlayer.IsNISPlaying())
			{
				EnableAllInteractiveCharacters(false);
			}

			while (cutscenePlayer.IsNISPlaying())
			{
				yield return null;
			}

			// reset all the NIS objects before any other flow control can possibly be called
			cutscenePlayer.ResetNISObjects();

			
			// On success the celebration cutscene plays; score and goal text appear only outside
			// tutorials.
			if (InteractiveGameSuccess.DidSucceed())
			{
				if (!IsTutorial())
				{
					ScoreDisplay.text = GetScore();
					ScoreDisplay.gameObject.SetActive(true);

					FeedbackLabel.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_GOAL");
					FeedbackLabel.gameObject.SetActive(true);
				}

				PlayCutscene(NISPlayer.NISType.Celebration);
			}

			// The fade starts once, when the cutscene has less than timeToFade left; if there is
			// no cutscene or that point never comes, it runs after the loop.
			bool faded = false;

			if (cutscenePlayer.IsNISPlaying())
			{
				EnableAllInteractiveCharacters(false);
			}

			while (cutscenePlayer.IsNISPlaying())
			{
				yield return null;

				if (cutscenePlayer.GetCutsceneTimeRemaining() < timeToFade && !faded)
				{
					yield return GameScriptCoroutine("KickBlend1", Fade(true, timeToFade));
					faded = true;
				}
			}

			if (!faded)
			{
				yield return GameScriptCoroutine("KickBlend2", Fade(true, timeToFade));
			}

			ScoreDisplay.gameObject.SetActive(false);
			FeedbackLabel.gameObject.SetActive(false);

			// In a tutorial with a listener, time nearly stops until the listener calls
			// allowContinue.
			if (OnTutorialCongratulation != null && IsTutorial())
			{
				okayToContinue = false;
				OnTutorialCongratulation(allowContinue, 
				                         string.IsNullOrEmpty(mTutorialConfig.NextTutorial), 
				                         InteractiveGameSuccess.DidSucceed());
				SetTimeScale(NEARLY_ZERO, 0f, null);
				while (!okayToContinue)
				{
					yield return null;
				}
			}

			// Restores time, resets NIS objects, re-enables characters, ends the attempt and
			// forces a garbage collection.
			SetTimeScale(1f, 0f, null);

			Debug.Log("NIS over, Begin final cleanUp", "Interactivity");
			cutscenePlayer.ResetNISObjects();
			EnableAllInteractiveCharacters(true);
			AttemptOver();
			GC.Collect();

			Debug.Log("End Moment", "Interactivity");
			yield break;
		}
		#region Cutscene Code

		/// <summary>
		/// On a successful celebration the SimPresMute category is silenced and the goal clips
		/// play; EndCutscene sets that volume back to 1.
		/// </summary>
		protected override void PlayCutscene(NISPlayer.NISType type)
		{
			base.PlayCutscene(type);

			//Play camera flash FXs
			if ((type == NISPlayer.NISType.Celebration) && InteractiveGameSuccess.DidSucceed())
			{
				TriggerCameraFlashes(true);

				//Play Goal audio
				var simPresMuteAudio = AudioController.GetCategory("SimPresMute");

				if (simPresMuteAudio != null)
				{
					simPresMuteAudio.Volume = 0f;

					AudioController.Play("GoalPresentation");
					AudioController.Play("GoalPresentationPlayer");
				}
			}
		}

		/// <summary>
		/// Restores the muted audio category, hides the feedback label and stops the flash particle
		/// systems.
		/// </summary>
		public override void EndCutscene()
		{
			base.EndCutscene();

			var simPresMuteAudio = AudioController.GetCategory("SimPresMute");

			if (simPresMuteAudio != null)
			{
				simPresMuteAudio.Volume = 1f;
			}

			FeedbackLabel.gameObject.SetActive(false);

			TriggerCameraFlashes(false);
		}

		/// <summary>
		/// Looks up tagged objects on every call; objects without a ParticleSystem are skipped.
		/// </summary>
		private void TriggerCameraFlashes(bool activate)
		{
			var cameraObjects = GameObject.FindGameObjectsWithTag("CameraFlashes");

			if (cameraObjects.Length > 0)
			{
				for (int i = 0; i < cameraObjects.Length; i++)
				{
					var particleSys = cameraObjects[i].GetComponent<ParticleSystem>();

					if (particleSys != null)
					{
						if (activate)
						{
							particleSys.Play();
						}
						else
						{
							particleSys.Stop();
						}
					}
				}
			}
		}
		#endregion
		
		///////////////////////////////////////////////////////////////////////
		// Stages to a MOMENT
		///////////////////////////////////////////////////////////////////////

		protected bool WaitForPlaceFinger_Begin()
		{
			// Net heights are captured on screen at this moment. Timer, flub and beep flags are
			// reset, and the method always returns true so at least one Update runs.
			BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
			GameObject  maxHeightObject  = ballKickerScript.maxHeightObject;
			GameObject  bottomHeightObject  = ballKickerScript.bottomHeightObject;

			v3MaxNetScreenPos = InteractivityCamera.WorldToScreenPoint(maxHeightObject.transform.position);
			v3LowNetScreenPos = InteractivityCamera.WorldToScreenPoint(bottomHeightObject.transform.position);

			fTimerRealTimeElapsed		= 0.0f;
			fTimeRemainingToAct			= 0.0f;
			fTimeRemainingToSwipe		= 0.0f;

			mKickFlubbed = false;

			playedTimerFinishedAudio = false;

			return true;
		}

		protected bool WaitForPlaceFinger_Update()
		{
			// All thresholds follow the ball's current screen position, so camera movement during
			// the blend is accounted for; debug lines are drawn at depth 1.
			GameObject ball = Ball.GetInstance();
			Vector3 v3BallScreenPosition = InteractivityCamera.WorldToScreenPoint(ball.transform.position);

			mBallTopY = v3BallScreenPosition.y + (Screen.height * BallTop);

			Vector3 v3BallSwipeStart = InteractivityCamera.ScreenToWorldPoint(new Vector3(0, mBallTopY, 1));
			Vector3 v3BallSwipeEnd   = InteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, mBallTopY, 1));

			Debug.DrawLine(v3BallSwipeStart, v3BallSwipeEnd, Color.blue);

			mMinSwipeY = v3BallScreenPosition.y + (Screen.height * MinSwipe);

			Vector3 v3MinSwipeStart = InteractivityCamera.ScreenToWorldPoint(new Vector3(0, mMinSwipeY, 1));
			Vector3 v3MinSwipeEnd = InteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, mMinSwipeY, 1));
						
			Debug.DrawLine(v3MinSwipeStart, v3MinSwipeEnd, Color.yellow);

			// Horizontal window of ±5 % of screen width; a 1920 px screen with the ball at x 960
			// gives 864..1056.
			mBallXMax = v3BallScreenPosition.x + (Screen.width * 0.05f);

			Vector3 v3MinBallXMax = InteractivityCamera.ScreenToWorldPoint(new Vector3(mBallXMax, 0, 1));
			Vector3 v3MaxBallXMax = InteractivityCamera.ScreenToWorldPoint(new Vector3(mBallXMax, Screen.height, 1));

			Debug.DrawLine(v3MinBallXMax, v3MaxBallXMax, Color.blue);

			mBallXMin = v3BallScreenPosition.x - (Screen.width * 0.05f);

			Vector3 v3MinBallXMin = InteractivityCamera.ScreenToWorldPoint(new Vector3(mBallXMin, 0, 1));
			Vector3 v3MaxBallXMin = InteractivityCamera.ScreenToWorldPoint(new Vector3(mBallXMin, Screen.height, 1));

			Debug.DrawLine(v3MinBallXMin, v3MaxBallXMin, Color.blue);

			// GetMouseButtonDown is true only on the frame the button is pressed, so a finger
			// already held down does not end this wait.
			bool bWaitingForFingerPlacement = (Input.GetMouseButtonDown(0) == false);

			// An expired timer overrides the wait, flubs the kick and ends placement.
			bool bTimerUpdate = KickTimerUpdate();
			if (bTimerUpdate)
			{
				Debug.Log("Kicking:WaitForFinger: out of time, kick is flubbed");
				mKickFlubbed = true;
				FailAttempt();
				bWaitingForFingerPlacement = false;
			}

			return bWaitingForFingerPlacement;
		}

		protected bool WaitForSwipeStart_Begin()
		{
			// Starting at the top-right corner means the first sample cannot pass the start test
			// while the ball window lies inside the screen.
			v3PrevMousePosition = new Vector3(Screen.width, Screen.height, 0);
			return true;
		}

		protected bool WaitForSwipeStart_Update()
		{
			bool bWaitingForUserInput = true;
			Vector3 v3MousePosition = Util.GetInputPosition();

			Ball ballScript = Ball.GetInstance().GetComponent<Ball>();
			OnSwipeUpdate?.Invoke(ballScript, v3MousePosition);

			// The start counts when the previous sample was below the ball-top line and inside the
			// horizontal window, and this frame moved upward faster than the tuning threshold.
			// Speed is delta length divided by screen height, e.g. 40 px on 1080 is about 0.037.
			if (v3PrevMousePosition.y < mBallTopY &&
			    v3MousePosition.y > v3PrevMousePosition.y &&
			    v3PrevMousePosition.x < mBallXMax &&
			    v3PrevMousePosition.x > mBallXMin)
			{
				Vector3 v3MouseDelta = v3MousePosition - v3PrevMousePosition;

				float speed = v3MouseDelta.magnitude / Screen.height;
				if (v3MouseDelta.y > 0.0f &&
				    speed > Util.Tuning.KickingGames.MinSwipeSpeedCrossThreshold)
				{
					bWaitingForUserInput = false;
				}
			}
			// Stored every frame, so the next test compares against this sample and
			// WaitForSwipeStart_End reads the last one.
			v3PrevMousePosition = v3MousePosition;

			bool bTimerUpdate = KickTimerUpdate();
			if (bTimerUpdate)
			{
				Debug.Log("Kicking:WaitForStatSwipe: out of time, kick is flubbed");
				mKickFlubbed = true;
				FailAttempt();
				bWaitingForUserInput = false;
			}

			return bWaitingForUserInput;
		}

		protected void WaitForSwipeStart_End()
		{
			// Records the last sampled point as the swipe start, clears the kick parameters and
			// stamps the real start time.
			v2MainSwipeStart = v3PrevMousePosition;
			UpdateKickParams(0.0f, new Vector3(0.0f, 0.0f, 0.0f), 0.0f, new Vector3(0.0f, 0.0f, 0.0f));

			fSwipeStartTime = Time.realtimeSinceStartup;

			Ray ray = InteractivityCamera.ScreenPointToRay(v3PrevMousePosition);
			Debug.DrawRay(ray.origin, ray.direction, Color.cyan, 5.0f);

			RaycastHit hitInfo;
			// On a miss the previous world position is kept.
			if (Physics.Raycast(ray, out hitInfo))
			{
				v3PreBallWorldPosition = hitInfo.point;
			}

            TimerSprite.gameObject.SetActive(false);
		}

		/// <summary>
		/// Once a kick is flubbed its aim data stays frozen; listeners hear nothing further.
		/// </summary>
		protected void UpdateKickParams(float newCurveForce, Vector3 newKickDirection, float newKickHeightFactor, Vector3 inputPosition)
		{
			if (!mKickFlubbed)
			{
				v3WorldInputPosition = inputPosition;
                OnCurveForceChangeRequired?.Invoke(newCurveForce, newKickDirection, newKickHeightFactor, inputPosition);
            }
		}
		
		protected bool WaitForMinSwipe_Update()
		{
			bool bStillWaitingForMinswipe = true;
			Vector3 v3MousePosition = Util.GetInputPosition();

			Ball ballScript = Ball.GetInstance().GetComponent<Ball>();
			OnSwipeUpdate?.Invoke(ballScript, v3MousePosition);

			if(touchTrail != null)
            {
				Vector3 touchTrailPos = v3MousePosition;
				touchTrailPos.z = 20;
				touchTrail.transform.position = orthoCamera.ScreenToWorldPoint(touchTrailPos);
			}

			// Only rising above mMinSwipeY ends the wait; a finger moving back down keeps waiting.
			bStillWaitingForMinswipe = (v3MousePosition.y <= mMinSwipeY);

			v3PrevMousePosition = v3MousePosition;

			bool bTimerUpdate = KickTimerUpdate();
			if (bTimerUpdate)
			{
				Debug.Log("Kicking:WaitForMinSwipe: out of time, kick is flubbed");
				mKickFlubbed = true;
				FailAttempt();
				bStillWaitingForMinswipe = false;
			}

			return bStillWaitingForMinswipe;
		}

		protected void WaitForMinSwipe_End(Vector3 inputPosition)
		{
			BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
			GameObject centreHeightObject = ballKickerScript.centreHeightObject;

			v2MainSwipeFinish = inputPosition;

			Ray ray = InteractivityCamera.ScreenPointToRay((Vector3)v2MainSwipeFinish);
			RaycastHit hitInfo;
			Physics.Raycast(ray, out hitInfo);
			v3PostBallWorldPosition = hitInfo.point;

			// Kick direction runs from the pre-swipe to the post-swipe world point, flattened to
			// the ground.
			v3KickDirection = v3PostBallWorldPosition - v3PreBallWorldPosition;
			v3KickDirection.y = 0;

			fKickHeightFactor = 0.0f;


			Vector2 swipeVector = v2MainSwipeFinish - (Vector2)v2MainSwipeStart;

			// Fits y = m x + c through swipe start and end and solves x at the net centre's screen
			// y. Start (500,200) and end (600,400) give m 2 and c -800; net y 700 gives x 750. A
			// vertical swipe keeps the start x.
			if (AIM_ADJUST)
			{
				Vector3 v3NetScreen = InteractivityCamera.WorldToScreenPoint(centreHeightObject.transform.position);

				float x = v2MainSwipeStart.x;

				if(swipeVector.x != 0)
				{
					float m = swipeVector.y / swipeVector.x;
					float c = v2MainSwipeStart.y - (m * v2MainSwipeStart.x);

					x = (v3NetScreen.y - c) / m;
				}

				ray = InteractivityCamera.ScreenPointToRay(new Vector3(x, v3NetScreen.y, 1));
				Physics.Raycast(ray, out hitInfo);
				v3PostBallWorldPosition = hitInfo.point;
				v3KickDirection = v3PostBallWorldPosition - v3PreBallWorldPosition;
				v3KickDirection.y = 0;

			}

			// The aim point is tested against the TargetPositions collider within 1000 units when
			// one exists, otherwise against the whole scene.
			ray = InteractivityCamera.ScreenPointToRay(inputPosition);

			Collider toCheck = TargetPositions.GetComponent<Collider>();
			if(toCheck != null)
				toCheck.Raycast(ray, out hitInfo, 1000);
			else
				Physics.Raycast(ray, out hitInfo);

			Vector3 v3TargetPosition = hitInfo.point;
			
			UpdateKickParams(0.0f, v3KickDirection, fKickHeightFactor, v3TargetPosition);
			// Good input is reported as long as the kick was not flubbed during the earlier
			// stages.
			AttemptStarted(!mKickFlubbed);

			OnMinSwipeEnd?.Invoke();
		}

		/// <summary>
		/// Called every frame of the follow-through and always returns true; the caller leaves only
		/// on the kick event or loss of input.
		/// </summary>
		protected bool WaitForSwipeComplete_Update()
		{
			BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
			Ball ballScript = Ball.GetInstance().GetComponent<Ball>();
			GameObject highHeightObject = ballKickerScript.highHeightObject;

			Vector3 v3MousePosition = Util.GetInputPosition();

			OnSwipeUpdate?.Invoke(ballScript, v3MousePosition);

			Ray ray;
			RaycastHit hitInfo;

			Vector2 v2NewPosition = v3MousePosition;
			Vector3 v3NetTarget = (highHeightObject.transform.position - ballScript.transform.position);
			v3NetTarget.Normalize();

			// Find height above low net
			fKickHeightFactor = (v2NewPosition.y - v3LowNetScreenPos.y) / (v3MaxNetScreenPos.y - v3LowNetScreenPos.y);
			fKickHeightFactor = Mathf.Clamp(fKickHeightFactor, 0.0f, 1.0f);

			if(touchTrail != null)
            {
				Vector3 touchTrailPos = v3MousePosition;
				touchTrailPos.z = 20;
				touchTrail.transform.position = orthoCamera.ScreenToWorldPoint(touchTrailPos);
			}

			ray = InteractivityCamera.ScreenPointToRay(v3MousePosition);

			Collider toCheck = TargetPositions.GetComponent<Collider>();
			if(toCheck != null)
				toCheck.Raycast(ray, out hitInfo, 1000);
			else
				Physics.Raycast(ray, out hitInfo);

			Vector3 v3TargetPosition = hitInfo.point;
			
			UpdateKickParams(0.0f, v3KickDirection, fKickHeightFactor, v3TargetPosition);

			// The expiry result is ignored here; the call only advances the bar, the flashing and
			// the beep.
			KickTimerUpdate();

			return true;
		}

		/// <summary>
		/// Returns true once elapsed real time reaches the difficulty's total. When the tutorial
		/// disables the timer, nothing advances and false is returned.
		/// </summary>
		protected  bool KickTimerUpdate()
		{
			bool bOutOfTime = false;

			if (!tut_IsTimerDisabled())
			{
				float kTotalTimeTime = Util.Tuning.KickingGames.TimerTotalTime[Util.TranslateDifficultyLevelToArrayIndex(GetDifficultyLevel())];

				// Real delta time is used, so slow motion does not stretch the countdown.
				fTimerRealTimeElapsed += TimeKeeperScript.Get().realDeltaTime;
				bOutOfTime = (fTimerRealTimeElapsed >= kTotalTimeTime);
				fTimeRemainingToAct = kTotalTimeTime - fTimerRealTimeElapsed;

				const float kMaxWidth = 250;
				float minWidth = TimerSprite.rect.height;

				bool displayFrame = false;
				bool flash = false;

				// Within the last TimerFlashTime seconds the bar turns red and flickers every
				// tenth of a second. Elapsed 4.37 gives x 3.7, 3 frames, an odd count, so the bar
				// is hidden that frame.
				if (kTotalTimeTime - fTimerRealTimeElapsed <= Util.Tuning.KickingGames.TimerFlashTime)
				{
					flash = true;
					UnityEngine.UI.Image sprite = TimerSprite.GetComponent<UnityEngine.UI.Image>();
					sprite.color = new Color32(255, 13, 13, 255);

					float x = 10.0f * (fTimerRealTimeElapsed - Mathf.Floor(fTimerRealTimeElapsed));
					int flickerFrames = (int)x;

					if (flickerFrames % 2 == 1)
					{
						displayFrame = true;
					}
				}

				// The alert sound plays whenever the bar reappears during flashing, which happens
				// on each flicker.
				if (!displayFrame)
				{
					if (!TimerSprite.gameObject.activeInHierarchy && flash)
					{
						AudioController.Play("ShotTimerAlert");
					}

					TimerSprite.gameObject.SetActive(true);

					// Width is measured against the hard-level total so every level empties at the
					// same rate. With hard total 6, current total 4 and elapsed 1: 250 * (1 - 3/6)
					// = 125.
					float kMaxTotalTime = Util.Tuning.KickingGames.TimerTotalTime[Util.TranslateDifficultyLevelToArrayIndex(ZendaTro.DifficultyLevel.HARD)]; // use actual hard difficulty
					float difficultyTimeOffset = kMaxTotalTime - kTotalTimeTime; //any reduction in time will be offset here so that the bar always comes down in the same total time.

					float newWidth = kMaxWidth * (1 - ((fTimerRealTimeElapsed + difficultyTimeOffset) / kMaxTotalTime));

					// At minimum width a scale tween to zero over the remaining time starts once;
					// setting the width to the minimum below stops later frames from restarting
					// it.
					if (newWidth < minWidth)
					{
						newWidth = minWidth;
					}

					if (newWidth <= minWidth)
					{
						if (TimerSprite.rect.width > minWidth)
						{
							Tweens.TweenScale(this, TimerSprite.gameObject, (kTotalTimeTime - fTimerRealTimeElapsed), new Vector3(0.0f, 0.0f, 0.0f));
						}
					}
					else
					{
						// While above minimum width the scale is held at 1, undoing any earlier
						// tween.
						TimerSprite.gameObject.transform.localScale = new Vector3(1, 1, 1);
					}

					TimerSprite.sizeDelta = new Vector2(newWidth, TimerSprite.rect.height);
				}
				else
				{
					TimerSprite.gameObject.SetActive(false);
				}
			}

			// The expiry beep plays on the first expired frame only.
			if (bOutOfTime && !playedTimerFinishedAudio)
			{
				playedTimerFinishedAudio = true;
				AudioController.Play("ShotTimerExpireBeep");
			}

			return bOutOfTime;
		}

		protected void WaitForSwipeComplete_End()
		{
			SetTimeScale(1.0f, 0.1f, null);
		}

		/// <summary>
		/// Base result unchanged; each frame also checks whether the ball has gone past the target.
		/// </summary>
		protected override bool WaitForAttemptFinish_Update()
		{
			bool bResult = base.WaitForAttemptFinish_Update();

			CheckBallPastTarget();
			return bResult;
		}


		/// <summary>
		/// Completion callback handed to CameraBlend.SetupBlend; it has no body.
		/// </summary>
		public void CameraBlendOver()
		{
		}

		///////////////////////////////////////////////////////////////////////////////////////////////
		// Ball Direction and Shot distance help
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		private string GetDefenderScenarioName()
		{
			ZendaTro.DifficultyLevel difficultyLevel = GetDifficultyLevel();

			string scenario = random.DiscretePDF(Util.Tuning.KickingGames.DefenderDifficultyTuning[difficultyLevel], 1)[0];
			
			return scenario;
		}

		/// <summary>
		/// Writes to the prefab's shared materials, so every renderer using them, the spawned
		/// instance included, sees the change: 1 while aiming, 0 from AttemptStarted on.
		/// </summary>
		private void setTargetSeeTrough(bool enabled)
		{
			float onOrOff = (enabled) ? 1 : 0;
			if(Target)
			{
				Renderer[] rends = Target.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer r in rends)
				{
					r.sharedMaterial.SetFloat("_SecondTarget", onOrOff);
				}
			}
		}
		
		/// <summary>
		/// Good input slows time to 0.3 for the flight, bad input runs at normal speed; both blend
		/// over TimeScaleBlendOutTime.
		/// </summary>
		protected override void AttemptStarted(bool bGoodUserInput)
		{
			if(ShouldPauseTillKick == null || !ShouldPauseTillKick())
			{
				if (bGoodUserInput)
				{
					SetTimeScale(0.3f, TimeScaleBlendOutTime, null);
				}
				else
				{
					SetTimeScale(1f, TimeScaleBlendOutTime, null);
				}

				base.AttemptStarted(bGoodUserInput);

				setTargetSeeTrough(false);
			}
		}

		/// <summary>
		/// Resets per-kick result flags, restores the timer bar to full scale and blue, and hides
		/// the hit decal before building the scene.
		/// </summary>
		protected override void SetupNewAttempt()
		{
			base.SetupNewAttempt();
			// Reset things from the previous kick
			ResultForAnalytics = SoccerAnalytics_Result.ResultType.Success;
			mDefenderHasTouchedBall = false;
			DefenderHit = -1;
			mBallOnTarget = false;
			bBallPastTarget = false;

			TimeToSlowTime = Util.Tuning.KickingGames.TimeToSlowTime;

			// Clear timer
			TimerSprite.gameObject.SetActive(false);
			TimerSprite.gameObject.transform.localScale = new Vector3(1, 1, 1);
			var sprite = TimerSprite.GetComponent<UnityEngine.UI.Image>();
			sprite.color = new Color32(16, 85, 201, 255);

			// Clear 3D Ball Hit Decal
			BallHitDecalObj.SetActive(false);
			BallHitDecalObj.transform.position = new Vector3(0, -500, 0);
			
			mCameraBlender = InteractivityCamera.GetComponent<CameraBlend>();
			//------------------------------MAIN BATTLE CAMERA-----------------------------------------
			// move the beginning camera to wrap around the player

			GameObject tempCamera = new GameObject("TempCamera");
			tempCamera.transform.parent = tempObjects;
			tempCamera.transform.position = v3MomentOrigin;
			tempCamera.transform.LookAt(v3KickToPos);

			Vector3 v = new Vector3(Util.Tuning.KickingGames.CameraOffset[0],
			                        Util.Tuning.KickingGames.CameraOffset[1],
			                        Util.Tuning.KickingGames.CameraOffset[2]);
			Vector3 offVector = tempCamera.transform.rotation * v;
			tempCamera.transform.position += offVector;

			Vector3 la = new Vector3(Util.Tuning.KickingGames.CameraLookAtOffset[0],
			                         Util.Tuning.KickingGames.CameraLookAtOffset[1],
			                         Util.Tuning.KickingGames.CameraLookAtOffset[2]);
			tempCamera.transform.LookAt(v3MomentOrigin + la);

			//------------------------------MAIN BATTLE CAMERA-----------------------------------------

			// Get into alignment for camera blending
			InteractivityCamera.transform.position = v3MomentOrigin;
			InteractivityCamera.transform.LookAt(v3KickToPos);
			
			v = new Vector3(Util.Tuning.KickingGames.PreCameraOffset[0],
			                Util.Tuning.KickingGames.PreCameraOffset[1],
			                Util.Tuning.KickingGames.PreCameraOffset[2]);
			Vector3 preOffset = InteractivityCamera.transform.rotation * v;
			InteractivityCamera.transform.position += preOffset;

			InteractivityCamera.transform.LookAt(v3MomentOrigin + la);

			mCameraBlender.SetupBlend(tempCamera.transform, CameraBlendOver, Util.Tuning.KickingGames.PreCameraBlendTime);
			Destroy(tempCamera);

			
			// Integer Random.Range excludes the upper bound, so any child index can be drawn; a
			// tutorial override of 0 or more wins.
			int displayIndex = UnityEngine.Random.Range(0, TargetPositions.transform.childCount);
			int overrideIndex = tut_GetOverrideTargetIndex();
			if (overrideIndex >= 0)
			{
				displayIndex = overrideIndex;
			}

			Vector3 v3TargetPos = TargetPositions.transform.GetChild(displayIndex).transform.position;
			targetInstance = (GameObject)UnityEngine.Object.Instantiate(Target, v3TargetPos, Quaternion.identity);
			targetInstance.transform.parent = tempObjects;
			setTargetSeeTrough(true);
			// A vanish roll per difficulty; a vanishing target disappears after TargetWhenToVanish
			// and also rules out wind below.
			bool bTargetVanishesBeforeKick = UnityEngine.Random.value < Util.Tuning.KickingGames.TargetVanishChance[Util.TranslateDifficultyLevelToArrayIndex(GetDifficultyLevel())];

			if (bTargetVanishesBeforeKick)
			{
				NetTrigger netTrigger = targetInstance.GetComponent<NetTrigger>();
				netTrigger.VanishWithDelay(Util.Tuning.KickingGames.TargetWhenToVanish);
			}
			
			RefreshTarget();

			//------------------------------------------
			// Wind / curve
			Vector3 v3TargetGroundPos = new Vector3(targetInstance.transform.position.x, 0, targetInstance.transform.position.z);
			Vector3 v3BallToTarget = v3TargetGroundPos - v3MomentOrigin;
			Vector3 v3BallToTargetCross = Vector3.Cross(v3BallToTarget, Vector3.up);

			// A target that vanishes before the kick never gets wind.
			mWindStrength = 0;
			if (!bTargetVanishesBeforeKick)
			{
				bool bShouldIHaveWind = UnityEngine.Random.value < Util.Tuning.KickingGames.WindChance[Util.TranslateDifficultyLevelToArrayIndex(GetDifficultyLevel())];
				if (bShouldIHaveWind)
				{
					int minWind = Util.Tuning.KickingGames.WindStrengthRange[GetDifficultyLevel()][0];
					int maxWind = Util.Tuning.KickingGames.WindStrengthRange[GetDifficultyLevel()][1];

					// Random sign times a magnitude drawn from the difficulty's min..max range; a
					// tutorial then overrides the result with its own wind value.
					mWindStrength = ((UnityEngine.Random.value < 0.5f) ? -1 : 1) * Util.RangedInt(minWind, maxWind);
				}
				else
				{
					mWindStrength = 0;
				}

				if (IsTutorial())
				{
					mWindStrength = mTutorialConfig.OverrideKickWind;
				}

				if (mWindStrength != 0)
				{
					Vector3 v3WindForce = v3BallToTargetCross.normalized * mWindStrength;
					Ball scr = Ball.GetInstance().GetComponent<Ball>();
					scr.SetWindForce(v3WindForce);
				}
			}

			//------------------------------------------

			DefenderScenarioName = GetDefenderScenarioName();

			//check if the tutorial overrides the scenario
			string iTutOverrideScenario = tut_GetDefenderScenario();
			if (iTutOverrideScenario != string.Empty)
			{
				DefenderScenarioName = iTutOverrideScenario;
			}

			// This is specifically a setting from the moment viewer
			if (iOverrideScenarioName != string.Empty)
			{
				DefenderScenarioName = iOverrideScenarioName;
			}

			// All defenders start as extras; those used as shot-blockers are subtracted.
			int numExtrasInstanced = defenderInstances.Count;
			List<Dictionary<string, float>> shotBlockerScenario = Util.Tuning.KickingGames.DefendingScenarios[DefenderScenarioName];
			if (shotBlockerScenario != null)
			{
				// defenders not used as shot-blockers by the scenario are placed as extras below
				numExtrasInstanced = numExtrasInstanced - shotBlockerScenario.Count;

				// The blocker wall sits DefenderWallDist along the shot line. Each blocker is
				// offset sideways by x * DefenderSpacing and along the line by y; x -1 with
				// spacing 1.2 puts it 1.2 units to one side.
				Vector3 v3DefenderWallOrigin = v3MomentOrigin + (v3BallToTarget.normalized * Util.Tuning.KickingGames.DefenderWallDist);
				Debug.DrawLine(v3DefenderWallOrigin, v3DefenderWallOrigin + Vector3.up, Color.red, 1);

				for (int i = 0; i < shotBlockerScenario.Count && i < defenderInstances.Count; i++ )
				{
					Vector3 v3DefenderTarget = v3DefenderWallOrigin 
						+ (v3BallToTargetCross.normalized * (shotBlockerScenario[i]["x"] * Util.Tuning.KickingGames.DefenderSpacing))
						+ (v3BallToTarget.normalized * shotBlockerScenario[i]["y"]);
					v3DefenderTarget.y = 0;

					Debug.DrawLine(v3DefenderWallOrigin, v3DefenderTarget, Color.red, 3);

					GameObject dude = defenderInstances[i] as GameObject;
					DefenderScript dudeScr = dude.GetComponent<DefenderScript>() as DefenderScript;
					dudeScr.Reset(v3DefenderTarget, new Vector3(v3MomentOrigin.x, 0, v3MomentOrigin.z));
					dudeScr.SetIsShotBlocker(true);
				}

				
				Debug.DrawLine(v3TargetGroundPos, v3MomentOrigin, Color.yellow, 5);
			}
			

			// Two extras normally, one when the shot is shorter than the Near distance, none in
			// tutorials.
			int extrasAllowed = 2;
			if (v3BallToTarget.magnitude < Util.Tuning.ShootingGame.ShotDistanceValues[ZendaTro.ShotDistances.Near]) //a shot must be "near" to have 1 defender.
			{
				extrasAllowed = 1;
			}

			if (IsTutorial())
			{
				extrasAllowed = 0;
			}

			// Index of the first defender not used as a shot-blocker.
			int groupOffset = defenderInstances.Count - numExtrasInstanced;
            
			// Extras alternate sides, even i on the negative side, at a random fraction of the
			// shot length. Each randomly faces a point back toward the ball or the origin. A team
			// player is set back from it, away from the target, with a similar random facing.
			for (int i = 0; i < numExtrasInstanced && i < extrasAllowed; i++)
			{
				float distSide = UnityEngine.Random.Range(Util.Tuning.KickingGames.ExtrasMinDistSide, Util.Tuning.KickingGames.ExtrasMaxDistSide);
				if (i % 2 == 0)
				{
					distSide *= -1;
				}

				float distBall = UnityEngine.Random.Range(Util.Tuning.KickingGames.ExtrasMinDistBall, Util.Tuning.KickingGames.ExtrasMaxDistBall);

				Vector3 pivotPos = v3MomentOrigin + (v3BallToTarget.normalized * (v3BallToTarget.magnitude * distBall));
				Vector3 dudePos = pivotPos + (v3BallToTargetCross.normalized * distSide);
				dudePos.y = 0;

				Vector3 dudeLookTarget = pivotPos + (v3BallToTarget.normalized * -2);

				Vector3 guy2LookTarget = new Vector3(v3MomentOrigin.x, 0, v3MomentOrigin.z);
                GameObject dude = defenderInstances[groupOffset + i]  as GameObject;
				dude.transform.position = dudePos;
				Vector3 lookTarget = Util.RandBool() ? dudeLookTarget : guy2LookTarget;

				dude.transform.LookAt(lookTarget);

				GameObject coverPlayer = teamPlayerInstances[i] as GameObject;

				Vector3 vAngled = targetInstance.transform.position - dudePos;
				vAngled.y = 0;
				Vector3 spawnPoint = dudePos - vAngled.normalized * UnityEngine.Random.Range(Util.Tuning.KickingGames.DefenderToMarkSpacingMin, Util.Tuning.KickingGames.DefenderToMarkSpacingMax);

				dudeLookTarget = spawnPoint - (v3BallToTargetCross.normalized * distSide);

				coverPlayer.transform.position = spawnPoint;
				lookTarget = Util.RandBool() ? dudeLookTarget : guy2LookTarget;
				coverPlayer.transform.LookAt(lookTarget);
			}
		}
		
		/// <summary>
		/// Stops camera tracking and settles the analytics reason. A failure with no reason becomes
		/// Fail_UnknownReason; a miss with no swipe time left becomes Fail_SwipeOutOfTime.
		/// </summary>
		protected override void AttemptOver()
		{
			CameraTracking camTrack = InteractivityCamera.GetComponent<CameraTracking>();
			if(camTrack)
			{
				camTrack.StopTracking();
			}

			if(InteractiveGameSuccess.DidSucceed())
			{
				ResultForAnalytics = SoccerAnalytics_Result.ResultType.Success;
			}
			else
			{
				if(ResultForAnalytics == SoccerAnalytics_Result.ResultType.Success)
				{
					ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_UnknownReason;
				}
				else if(fTimeRemainingToSwipe <= 0 && ResultForAnalytics == SoccerAnalytics_Result.ResultType.Fail_Missed)
				{
					// Was it the slow swipe that got us the miss?
					ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_SwipeOutOfTime;
				}
			}
			
			base.AttemptOver();
		}
		
		/// <summary>
		/// A flubbed kick is aimed 20 degrees left or right of the ball-to-target line at random,
		/// with time restored at once; Fail_Invalid is set only if no reason was recorded yet.
		/// </summary>
		protected override void FailAttempt()
		{
			if (CanFail == null || CanFail())
			{
				BallKicker2 script = Kicker.GetComponent<BallKicker2>();

				if (script != null)
				{
					if (ResultForAnalytics == SoccerAnalytics_Result.ResultType.Success)
					{
						ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_Invalid;
					}

					Vector3 ballKickDirection = (targetInstance.transform.position - Ball.GetInstance().transform.position);
					float angle = (Util.RandBool()) ? -20.0f : 20.0f;

					ballKickDirection = Quaternion.Euler(0, angle, 0) * ballKickDirection;
					SetTimeScale(1, 0, null);
					script.FlubKick(ballKickDirection);
				}
			}
		}
		
		/// <summary>
		/// Debug buttons appear only outside match flow when SkyConfig.isDevServer is set; each
		/// press stops all coroutines and ends the attempt to restart it.
		/// </summary>
		protected override void OnGUI()
		{
			if (bGameRunning && mInputData != null && mInputData.IsFromMatchFlow == false)
			{
				base.OnGUI();

				float guiOffset = 0.0f;
				float fButtonHeight = Screen.height * 0.075f;
				float fButtonHeight2 = Screen.height * 0.05f;
				float fButtonWidth3 = Screen.width * 0.2f;

				GUI_OFFSET = fButtonHeight * 2;
				
				if (!mInputData.IsFromMatchFlow && SkyConfig.isDevServer)
				{
					string btnTextScenario = "Scenario: '" + iOverrideScenarioName + "' (+)";
					if (iOverrideScenarioName == string.Empty)
					{
						btnTextScenario = "Scenario: Default (+)";
					}

					if (GUI.Button(new Rect(0, guiOffset + GUI_OFFSET, fButtonWidth3, fButtonHeight2), btnTextScenario))
					{
						//iterate over the keys to find the next value
						bool isOurKeyNext = false;
						// Cycling works like this: empty picks the first key, a known key picks
						// the one after it, and the last key wraps back to empty.
						if (iOverrideScenarioName == string.Empty)
						{
							isOurKeyNext = true;
						}

						foreach (var scenarioKey in Util.Tuning.KickingGames.DefendingScenarios.Keys)
						{
							if (isOurKeyNext)
							{
								iOverrideScenarioName = scenarioKey;
								isOurKeyNext = false;
								break;
							}

							if (scenarioKey == iOverrideScenarioName)
							{
								isOurKeyNext = true;
							}
						}

						//if we have reached the end, reset to default
						if (isOurKeyNext)
						{
							iOverrideScenarioName = string.Empty;
						}

						StopAllCoroutines();
						AttemptOver();
					}

					GUI_OFFSET += fButtonHeight;

					//shot distance
					if (GUI.Button(new Rect(0, guiOffset + GUI_OFFSET, fButtonWidth3, fButtonHeight2), "Distance: " + eOverrideShotDistance.ToString() + " (+)"))
					{
						// Adds one to the integer value and wraps after 3 back to 0; the angle
						// button below wraps after 5.
						eOverrideShotDistance = (ZendaTro.ShotDistances)((((int)eOverrideShotDistance) + 1) % 4);

						StopAllCoroutines();
						AttemptOver();
					}

					GUI_OFFSET += fButtonHeight;

					//shot angle
					if (GUI.Button(new Rect(0, guiOffset + GUI_OFFSET, fButtonWidth3, fButtonHeight2), "Angle: " + eOverrideShotAngle.ToString() + " (+)"))
					{
						eOverrideShotAngle = (ZendaTro.ShotAngles)((((int)eOverrideShotAngle) + 1) % 6);

						StopAllCoroutines();
						AttemptOver();
					}

					GUI.skin.button.normal.textColor = Color.white;
					GUI.skin.label.normal.textColor = Color.white;
				}
			}
		}

		protected override void RefreshDisplay()
		{
			base.RefreshDisplay();
			RefreshTarget();
		}

		/// <summary>
		/// Does nothing when the target has no NetTrigger.
		/// </summary>
		protected virtual void RefreshTarget()
		{
			NetTrigger netTrigger = targetInstance.GetComponent<NetTrigger>();
			if(netTrigger)
				netTrigger.TargetSetup(GetDifficultyLevel(), GetPercentIntoDifficulty(), restrictTargetToNet);

		}
		
		// a chance to apply any physics/animations before the result object is popped to screen:
		protected virtual void BallJustPastTarget()
		{
			if(mBallOnTarget && !InteractiveGameSuccess.HaveResult())
			{
				InteractiveGameSuccess.SetResult(true);
			
				NetTrigger netTrigger = targetInstance.GetComponent<NetTrigger>();
				if(netTrigger)
				{
					netTrigger.PlayHit();
				}


				BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
				ballKickerScript.EmoteResult(true);

				for (int i = 0; i < teamPlayerInstances.Count; i++)
				{
					GameObject teamGuy = teamPlayerInstances[i] as GameObject;
					DefenderScript teamScript = teamGuy.GetComponent<DefenderScript>() as DefenderScript;
					teamScript.EmoteResult(InteractiveGameSuccess.DidSucceed());
				}
			}
			else
			{
				BallHitDecalObj.SetActive(true);

				BallKicker2 ballKickerScript = Kicker.GetComponent<BallKicker2>();
				ballKickerScript.EmoteResult(false);

				InteractiveGameSuccess.SetResult(false);
				if(ResultForAnalytics == SoccerAnalytics_Result.ResultType.Success)
				{
					// Not already set to something
					ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_Missed;
				}
			}

			// do this before the ending sequence begins.
			for (int i = 0; i < defenderInstances.Count; i++)
			{
				DefenderScript defenderScript = defenderInstances[i].GetComponent<DefenderScript>() as DefenderScript;

				// show a hit/miss emote based on the results of the kick
				defenderScript.EmoteResult(!InteractiveGameSuccess.DidSucceed());
			}
		}


		/// <summary>
		/// Reset in SetupNewAttempt; it limits BallJustPastTarget to one call per attempt.
		/// </summary>
		private bool bBallPastTarget = false;
		/// <summary>
		/// The ball counts as past once it is over 10 units from the kicker and its predicted next
		/// position is farther from the target. On a failure, an overshoot beyond
		/// BallPastTargetCutOff adds AttemptTimeOutTime to fTimeElapsed each frame;
		/// kicker-to-target 20 with ball at 23 is an overshoot of 3.
		/// </summary>
		private void CheckBallPastTarget()
		{
			GameObject thisball = Ball.GetInstance();
			Vector3 f = targetInstance.transform.position - thisball.transform.position;
			float distFromTargetMagnitude = f.magnitude;

			Vector3 v3NextPosition = thisball.transform.position + (thisball.rigidbody.velocity * Time.deltaTime);
			Vector3 v3FutureOffset = targetInstance.transform.position - v3NextPosition;
			float futureDistMagnitude = v3FutureOffset.magnitude;

			Vector3 v3KickerOffset = thisball.transform.position - Kicker.transform.position;
			float kickerDistMagnitude = v3KickerOffset.magnitude;

			Vector3 v3KickToNet = targetInstance.transform.position - Kicker.transform.position;
			float kickDistance = v3KickToNet.magnitude;

			float fPastKickerThreshold = 10.0f;

			if (kickerDistMagnitude > fPastKickerThreshold && futureDistMagnitude > distFromTargetMagnitude)
			{
				if (!InteractiveGameSuccess.DidSucceed() && (kickerDistMagnitude - kickDistance) > Util.Tuning.KickingGames.BallPastTargetCutOff)
				{
					fTimeElapsed += Util.Tuning.AttemptTimeOutTime;
				}

				if (bBallPastTarget == false)
				{
					BallJustPastTarget();

					bBallPastTarget = true;
				}
			}
		}


		///////////////



		protected virtual void TrajectoryPredicted(TrajectoryPredictor3D trajPredictorScript)
		{
		}


		/// <summary>
		/// Only the first touch sets the failure, plays the sound, makes every player emote and
		/// stores DefenderHit; later touches just keep the flag set.
		/// </summary>
		protected virtual void DefenderTouchedBall(GameObject me, GameObject ball, Vector3 hitPos)
		{
			Debug.Log("Defender touched ball callback");
			if (!mDefenderHasTouchedBall)
			{
				InteractiveGameSuccess.SetResult(false);
				ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_DefenderHit;
				AudioController.Play("Shock");

				for (int i = 0; i < defenderInstances.Count; i++)
				{
					DefenderScript defenderScript = defenderInstances[i].GetComponent<DefenderScript>() as DefenderScript;

					// show a hit/miss emote based on the results of the kick
					defenderScript.EmoteResult(false);
					
					if (defenderInstances[i] == me)
					{
						DefenderHit = i;
					}
				}

				for (int i = 0; i < teamPlayerInstances.Count; i++)
				{
					DefenderScript defenderScript = teamPlayerInstances[i].GetComponent<DefenderScript>() as DefenderScript;

					// show a hit/miss emote based on the results of the kick
					defenderScript.EmoteResult(false);

					if (teamPlayerInstances[i] == me)
					{
						DefenderHit = i + defenderInstances.Count;
					}
				}
			}

			mDefenderHasTouchedBall = true;
		}

		/// <summary>
		/// Stores the time between fTimeSwipeEnds and the kick and restores normal time
		/// immediately.
		/// </summary>
		virtual protected void OnBallKicked( Vector3 forceDirection, float force )
		{
			fTimeRemainingToSwipe = Time.realtimeSinceStartup - fTimeSwipeEnds;
			
			SetTimeScale(1.0f, 0.0f, null);
		}

		/// <summary>
		/// Predicts success from the kicker's state: not flubbed and SoccerUtil.IsTargetHit
		/// returning 0 or more for the desired hit position.
		/// </summary>
		protected bool WillSucceed()
		{
			BallKicker2 scr = Kicker.GetComponent<BallKicker2>();
			bool bWillSucceed = (scr.bFlubKick == false && SoccerUtil.IsTargetHit(scr.v3DesiredHitPosition) >= 0);
			return bWillSucceed;
		}
		
		private void OnDrawGizmos()
		{
			Gizmos.DrawWireSphere(v3PreBallWorldPosition, timeToFade);
			Gizmos.DrawSphere(v3PostBallWorldPosition, 0.5f);
		}

		protected abstract float GetShotDistanceValue();

		protected ZendaTro.ShotDistances eCurrentShotDistance = ZendaTro.ShotDistances.Invalid;
		protected ZendaTro.ShotDistances eOverrideShotDistance = ZendaTro.ShotDistances.Invalid;
		/// <summary>
		/// Rolled once and cached until GameFlow resets it to Invalid; a tutorial override beats
		/// the roll, and the debug override beats both.
		/// </summary>
		protected ZendaTro.ShotDistances GetShotDistance()
		{
			//--save the shot distance for the duration of the kick
			//--since we are triing to track when the ball passes it.
			if (eCurrentShotDistance == ZendaTro.ShotDistances.Invalid)
			{
				//get a random distance
				eCurrentShotDistance = random.DiscretePDF(Util.Tuning.KickingGames.ShotDistance[GetDifficultyLevel()], 1)[0];

				if ( tut_GetOverrideShotDistance() != ZendaTro.ShotDistances.Invalid)
				{
					eCurrentShotDistance = tut_GetOverrideShotDistance();
				}

				if (eOverrideShotDistance != ZendaTro.ShotDistances.Invalid)
				{
					eCurrentShotDistance = eOverrideShotDistance;
				}
			}

			return eCurrentShotDistance;
		}


		protected abstract float GetShotAngleValue();

		protected ZendaTro.ShotAngles eCurrentShotAngle = ZendaTro.ShotAngles.Invalid;
		protected ZendaTro.ShotAngles eOverrideShotAngle = ZendaTro.ShotAngles.Invalid;
		/// <summary>
		/// Same caching and precedence as GetShotDistance.
		/// </summary>
		protected ZendaTro.ShotAngles GetShotAngle()
		{
			//--save the shot angle for the duration of the kick
			if (eCurrentShotAngle == ZendaTro.ShotAngles.Invalid)
			{
				eCurrentShotAngle = random.DiscretePDF(Util.Tuning.KickingGames.ShotAngle[GetDifficultyLevel()], 1)[0];

				if (tut_GetOverrideShotAngle() != ZendaTro.ShotAngles.Invalid)
				{
					eCurrentShotAngle = tut_GetOverrideShotAngle();
				}

				if (eOverrideShotAngle != ZendaTro.ShotAngles.Invalid)
				{
					eCurrentShotAngle = eOverrideShotAngle;
				}
			}

			return eCurrentShotAngle;
		}

		protected abstract float GetShotSpeed();

		/// <summary>
		/// With zero wind the indicator is left as it is, so it stays hidden.
		/// </summary>
		protected void DisplayWindForce(int windStrength)
		{
			if (windStrength != 0)
			{
				WindIndicatorControl windScript = WindIndicator.GetComponent<WindIndicatorControl>();
				windScript.InitPropeller(windStrength, WindEffects);
				windScript.DisplayWind(true);
			}
		}

		public GameObject GetTarget()
		{
			return targetInstance;
		}
		
		// Just to be flashy and to enhance the experience all around
		// there are some effects we might as well use.

		protected bool SlowMotionEnabled;
		protected bool BlendingOut;
		protected float fPulseRealTime;
		protected float fRealTimeElapsed;
		protected float fBlendTime;

		/// <summary>
		/// Disabling starts a blend-out only if the effect was on. Either call restarts the blend
		/// clock with the new blend time.
		/// </summary>
		protected void EnableSlowMotionEffects(bool enable, float blendTime)
		{
			if (enable)
			{
				BlendingOut = false;
			}
			else
			{
				BlendingOut = SlowMotionEnabled;
			}

			SlowMotionEnabled = enable;
			fBlendTime = blendTime;
			fRealTimeElapsed = 0.0f;
		}

		protected void UpdateSlowMotionEffects()
		{
			if (SlowMotionEnabled || BlendingOut)
			{
				TimeKeeperScript timeKeeper = InteractivityManager.Get().gameObject.GetComponent<TimeKeeperScript>();
				float deltaTime = timeKeeper.realDeltaTime;

				// True only on the frame that crosses fBlendTime; it restarts the pulse clock and
				// ends a blend-out.
				bool justFinishedEffect = fRealTimeElapsed < fBlendTime && (fRealTimeElapsed + deltaTime) >= fBlendTime;

				fRealTimeElapsed += deltaTime;
				fPulseRealTime += deltaTime;

				if (justFinishedEffect)
				{
					fPulseRealTime = 0.0f;
				}

				float start = BlendingOut ? 1.0f : 0.0f;
				float end = BlendingOut ? 0.0f : 1.0f;
				
				// Lerp clamps its fraction, so the blend stays at its end value after fBlendTime.
				// With blend 0.5 s and 0.25 s elapsed while blending in: 0.5, giving grey 0.5 and
				// vignette scale 0.825 from 1 toward 0.65.
				float iBlend = Mathf.Lerp(start, end, fRealTimeElapsed / fBlendTime);

				Camera cam = GetInteractivityCamera();
				BloomAndDOF bloomControl = cam.GetComponent<BloomAndDOF>();

				if (cam != null && bloomControl != null)
				{
					//Fade grey screen effect
					float grey = Mathf.Min(iBlend, GreyScaleMax);
					
					bloomControl.GreyAmount = grey;

					Transform vignetteObj = cam.transform.FindChildByName("SlomoVignette");

					if (vignetteObj != null)
					{
						vignetteObj.gameObject.SetActive(true);

						Transform geo = vignetteObj.FindChildByName("SlomoGeo");

						if (geo != null)
						{
							// On the blend-out's final frame the vignette is hidden and
							// BlendingOut cleared, which stops further updates.
							if (BlendingOut && justFinishedEffect)
							{
								vignetteObj.gameObject.SetActive(false);
								BlendingOut = false;
							}

							//fade scale blending in
							if (fRealTimeElapsed < fBlendTime)
							{
								float vignetteScale = Mathf.Lerp(1f, VignetteMinScale, iBlend);
								geo.localScale = new Vector3(vignetteScale, vignetteScale, 1f);
							}
							else //pulse it
							{
								float vignetteScale = VingettePulseScale * VingetteHeartBeatCurve.Evaluate(fPulseRealTime * VingettePulseSpeed) + VignetteMinScale;
								geo.localScale = new Vector3(vignetteScale, vignetteScale, 1f);
							}

							//rotate the slomo block
							Transform spinner = geo.FindChildByName("Slomo_block");

							if (spinner != null)
							{
								spinner.Rotate(new Vector3(0f, 0f, 1f), deltaTime * VingetteBlockRotateSpeed);
							}

							//rotate the slomo lines
							Transform spinner2 = geo.FindChildByName("Slomo_Lines");

							if (spinner2 != null)
							{
								spinner2.Rotate(new Vector3(0f, 0f, 1f), deltaTime * VingetteLinesRotateSpeed);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the kicking subclasses so the casts in SendAnalyticsEvents succeed.
		/// </summary>
		protected override void InitializeAnalyticsData()
		{
			AnalyticsData = new SoccerAnalytics_Data();
			AnalyticsData.ScenarioData = new SoccerAnalytics_ScenarioData_Kicking();
			AnalyticsData.Result = new SoccerAnalytics_Result_Kicking();
		}
		
		protected override void SendAnalyticsEvents()
		{
			// GetShotAngle and GetShotDistance may roll new values here if they are still Invalid.
			SoccerAnalytics_ScenarioData_Kicking ScenarioData = AnalyticsData.ScenarioData as SoccerAnalytics_ScenarioData_Kicking;
			ScenarioData.ShotAngle = GetShotAngle();
			ScenarioData.ShotDistance = GetShotDistance();
			ScenarioData.DefendingScenario = DefenderScenarioName;
			ScenarioData.WindStrength = mWindStrength;
			ScenarioData.TargetLocation = targetInstance.transform.position;
			ScenarioData.TargetSize = targetInstance.transform.lossyScale.x; // All moments will have identically shaped targets...
			
			SoccerAnalytics_Result_Kicking Results = AnalyticsData.Result as SoccerAnalytics_Result_Kicking;
			Results.DistanceFromTarget = (v3WorldInputPosition - targetInstance.transform.position).magnitude;
			Results.TimeRemainingToAct = fTimeRemainingToAct;
			Results.TimeRemainingToSwipe = fTimeRemainingToSwipe;
			Results.DefenderHit = DefenderHit;
			Results.InitialKickDirection = Kicker.GetComponent<BallKicker2>().v3KickDirection;
			Results.AttemptCount = TutorialAttemptCount;
			// Success overrides any stored reason; otherwise the reason chosen during the attempt
			// is sent.
			Results.Result = InteractiveGameSuccess.DidSucceed() ? SoccerAnalytics_Result.ResultType.Success : ResultForAnalytics;
			
			base.SendAnalyticsEvents();
		}
		
		/// <summary>
		/// Scenario forced from the moment viewer or debug GUI; empty means none.
		/// </summary>
		private string iOverrideScenarioName;
		}
}
