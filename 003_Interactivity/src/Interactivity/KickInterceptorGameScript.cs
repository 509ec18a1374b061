/*
 * Runs one defending moment of a soccer minigame. It places a kicker, a ball, an interceptor and
 * extra players around a target plane, picks which of five shot zones are shown as hints and which
 * one the ball goes to, then waits for the player to swipe toward a zone before the ball arrives.
 * GameFlow is the coroutine that drives the sequence: setup, an optional card battle, a slowed
 * preamble, the wait for the kick with DetectSwipe running beside it, the outcome, and the result
 * cutscenes. The outcome comes from two physics callbacks: InterceptorTouchedBall records a save,
 * and PlaneHitByBall grades a miss from the stored swipe direction and time. GameFlow polls
 * SaveAttemptResult until one of them sets it, while dev GUI buttons can force hint time, speed
 * and direction, and subclasses supply the kick distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Interactivity;
using UnityEngine;
using dalnevex.soccer;

namespace Interactivity
{
    public abstract class KickInterceptorGameScript : SoccerGameScript
    {
        /// <summary>
        /// Number of shot zones and hints. Zone index i maps directly to (BallShotDirection)i in
        /// ChooseZone and DetectSwipe, and the zone and hint arrays below are sized by it.
        /// </summary>
        protected const int NUM_ZONES = 5;

        /// <summary>
        /// Resources paths for the kicker's two looks. TrySetKickerMaterial swaps in the outline
        /// variant and ResetKickerMaterial restores the plain one; Awake loads both once.
        /// </summary>
        private const string OUTLINE_MATERIAL_PATH = "dortelor/characters/shader/BRDF_Cube_Character_Interactivity_Outlines";
        private const string ORIGINAL_MATERIAL_PATH = "dortelor/characters/shader/BRDF_Cube_Character_Interactivity";

        /// <summary>
        /// Shader property names read from each kicker renderer's current material and written onto
        /// the outline material, so the outlined kicker keeps its textures, tint and SDF settings.
        /// </summary>
        private const string MAIN_TEX_NAME = "_MainTex";
        private const string BRDF_TEX_NAME = "_MainTex";
        private const string MASK_TEX_NAME = "_MainTex";
        private const string FRESNEL_STRENGTH_NAME = "_FresnelStrength";
        private const string MIP_LEVEL_NAME = "_MipLevel";
        private const string SDF_PARAMS_NAME = "_SDFParams";
        private const string NUM_COLOR_NAME = "_NumColor";
        private const string SDF_COLOR_NAME = "_SDFCol";
        private const string SDF_VARIATIONS_NAME = "_SDFVars";
        /// <summary>
        /// Outline-only shader properties. They are set after the material swap and are not copied
        /// from the previous material.
        /// </summary>
        private const string OUTLINE_COLOR_NAME = "_OutlineCol";
        private const string OUTLINE_ANIMATION_SPEED_NAME = "_OutlineAnimSpeed";
        private const string OUTLINE_AMOUNT_MAX_NAME = "_OutlineAmtMax";
        private const string OUTLINE_AMOUNT_MIN_NAME = "_OutlineAmtMin";

        /// <summary>
        /// Values written to the outline shader for every outlined renderer. OUTLINE_AMOUNT_MIN
        /// (0.1) is also the fraction of screen width a drag must exceed in DetectSwipe to count as
        /// a swipe.
        /// </summary>
        private const float OUTLINE_ANIMATION_SPEED = 20.0f;
        private const float OUTLINE_AMOUNT_MAX = 0.25f;
        private const float OUTLINE_AMOUNT_MIN = 0.1f;

        /// <summary>
        /// Object carrying the BallSaver whose touch event decides a save. SetupNewAttempt moves it
        /// onto the line between the target plane centre and the kicker's spawn point.
        /// </summary>
        public GameObject KickInterceptor;
        public GameObject AIGoalie;
        /// <summary>
        /// Optional object moved to follow the finger while dragging. OrthoCamera converts the
        /// screen position to a world point at depth 20.
        /// </summary>
        public GameObject TouchTrail;
        public Camera OrthoCamera;

        /// <summary>
        /// Parent of the children named Hint0 to Hint4 that Awake collects. Each attempt moves and
        /// rotates it onto the interceptor.
        /// </summary>
        public GameObject HintsParent;

        /// <summary>
        /// Reference point for the whole layout: its position and rotation define where the kicker,
        /// interceptor and hints go. Its child named TargetPlane carries the NetPlane whose hit
        /// event means the ball got past.
        /// </summary>
        public GameObject TargetPlaneCentreObject;

        /// <summary>
        /// Seconds added by WaitForKick_Update since the attempt started, compared against
        /// TimeBetweenShots to time the hints, the speed outline and the end of the wait.
        /// SetupNewAttempt and WaitForKick_End reset it to zero.
        /// </summary>
        protected float fPreAttemptTimeElapsed;
        

        /// <summary>
        /// Shot angle in degrees around the target plane's forward axis. SetupNewAttempt chooses it
        /// and SendAnalyticsEvents reports it.
        /// </summary>
        protected float fShotAngle;
        protected float fShotDistance;


        /// <summary>
        /// Raised once by DetectSwipe with the chosen direction, after any IsSwipeAcceptable check
        /// has passed.
        /// </summary>
        public event Action<BallShotDirection> OnSwipeDetected;
        /// <summary>
        /// Raised in GameFlow when a tutorial is configured and the ball comes within PauseDistance
        /// of the interceptor. The handler receives a callback it must invoke, because GameFlow
        /// waits on it with time nearly stopped.
        /// </summary>
        public event Action<Action> OnTutorialPause;

        /// <summary>
        /// OnDetectSwipe_Begin fires when DetectSwipe starts and OnSwipeUpdate on every frame it
        /// samples input. OnSwipeEnd fires when GameFlow closes the swipe phase after the outcome
        /// is known.
        /// </summary>
        public event Action OnDetectSwipe_Begin;
        public event Action OnSwipeUpdate;
        public event Action OnSwipeEnd;
        /// <summary>
        /// Raised at the end of a tutorial moment with three arguments: a continue callback,
        /// whether no further tutorial follows, and whether the attempt succeeded. GameFlow waits
        /// until the callback runs.
        /// </summary>
        public event Action<Action,bool,bool> OnTutorialCongratulation;
        /// <summary>
        /// Optional veto on a detected swipe. When it returns false, DetectSwipe discards the swipe
        /// and waits for a new one. With several handlers, C# returns only the last handler's
        /// result.
        /// </summary>
        public event Func<BallShotDirection, bool> IsSwipeAcceptable;


        public float SaveUpThreshold = .35f;
        public float SaveAngleThreshold = .9f;
        /// <summary>
        /// Time scale applied during the preamble. KickEvent and WaitForKick_End bring it back to
        /// 1.
        /// </summary>
        public float TimeScaleInPreamble = 0.5f;

        /// <summary>
        /// Outcome of the current attempt. It stays NONE until InterceptorTouchedBall or
        /// PlaneHitByBall sets it, and GameFlow waits for that change. It also indexes
        /// sRESULT_STRINGS.
        /// </summary>
        protected KickInterceptorGameScript.ResultFeedback SaveAttemptResult;
        /// <summary>
        /// Cleared by KickEvent when the shooter kicks, which ends the first wait loop in GameFlow.
        /// SetupNewAttempt sets it back to true.
        /// </summary>
        protected bool bWaitingForKick = true;

        /// <summary>
        /// Which of the five zones are offered this attempt. SelectActiveZones fills it, and
        /// ChooseZone, the hint display, the swipe gates and analytics read it. A scenario from
        /// SelectActiveZonesVariations replaces the array itself.
        /// </summary>
        private bool[] bActiveZones = new bool[NUM_ZONES];
        /// <summary>
        /// Guards AnimateHints so highlights start once per attempt. GameFlow also reads it to
        /// start DetectSwipe as soon as the hints begin animating.
        /// </summary>
        private bool HintsAnimating = false;

        /// <summary>
        /// Hint transforms indexed by zone, filled in Awake from the children named Hint0 to Hint4.
        /// </summary>
        private Transform[] Hints = new Transform[NUM_ZONES];

        private int[] iNumZones = new int[] { 5, 4, 3, 2, 1 };   // One zone is where they will shoot, the other zones fill the other options
        private int iSameVsSameIndex = 2;   // The index that offsets difficulty for defending

        protected SoccerAIShooter AIShooterScript;
        protected DefenderScript AIChaserScript;

        /// <summary>
        /// Dev override for the hint lead time. A negative value means GetHintTime is used.
        /// </summary>
        private float fOverrideHintTime;
        /// <summary>
        /// Speed and direction chosen for the current shot. The Override pair holds the dev GUI
        /// choices, where BallSpeed.Count and BallShotDirection.None mean no override.
        /// </summary>
        private ZendaTro.BallSpeed eCurrentBallSpeed;
        private BallShotDirection eCurrentBallDirection;
        private ZendaTro.BallSpeed eOverrideBallSpeed;
        private BallShotDirection eOverrideBallDirection;

        /// <summary>
        /// Outline colours that show the ball speed. White is used for any speed without its own
        /// case, Count included.
        /// </summary>
        private readonly Color OUTLINE_SLOW_COLOR = new Color(0, .84f, 1f, 1f);
        private readonly Color OUTLINE_MEDIUM_COLOR = new Color(1f, .89f, 0f, 1f);
        private readonly Color OUTLINE_FAST_COLOR = new Color(1f, 0f, 0f, 1f);
        private readonly Color OUTLINE_INVALID_COLOR = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// fTimeElapsed at the moment a drag crossed the swipe threshold. SetupNewAttempt seeds it
        /// with 10000 so it lies far ahead until a swipe is seen.
        /// </summary>
        private float fTimeOfValidSwipe;
        /// <summary>
        /// Zone the player swiped toward, or None. Once set, it stops hint animation in
        /// WaitForKick_Update, and PlaneHitByBall compares it with eCurrentBallDirection when
        /// grading a miss.
        /// </summary>
        private BallShotDirection eValidSwipeDirection;

        /// <summary>
        /// Localized feedback texts indexed by ResultFeedback. Awake leaves the NONE slot unset.
        /// </summary>
        private string[] sRESULT_STRINGS;

        /// <summary>
        /// True once the kicker wears the outline with a valid speed colour. TrySetKickerMaterial
        /// does nothing while it is true, and ResetKickerMaterial clears it.
        /// </summary>
        bool bSetValidOutlineState = false;

        Material mDefaultPlayerMaterial;
        Material mOutlinePlayerMaterial;

        // Analytics Data Types
        #region Analytics Data Struct
        [Serializable]
        public class SoccerAnalytics_Result_Defend : SoccerAnalytics_Result
        {
            /// <summary>
            /// Defend-specific result fields filled in SendAnalyticsEvents: the swiped zone, the
            /// zone the ball was sent to, and the swipe time in fTimeElapsed units.
            /// </summary>
            public BallShotDirection UserSwipeDirection;
            public BallShotDirection BallShotDirection;
            public float TimeOfSwipe;
        }

        [Serializable]
        public class SoccerAnalytics_ScenarioData_Defend : SoccerAnalytics_ScenarioData
        {
            /// <summary>
            /// Scenario fields set in SendAnalyticsEvents. SaveHintsDisplayed lists the indices of
            /// the active zones.
            /// </summary>
            public float ShotAngle;
            public float ShotDistance;
            public ZendaTro.BallSpeed ShotSpeed;
            public List<int> SaveHintsDisplayed;
        }
        #endregion
        /// <summary>
        /// Awake turns each value from SAVE up to COUNT into a localization term by its name, so
        /// renaming a value changes the term looked up. COUNT only sizes the string array.
        /// </summary>
        protected enum ResultFeedback
        {
            NONE,
            SAVE,
            DEFEND,
            NOSWIPE,
            TOOEARLY,
            TOOLATE,
            WRONGDIRECTION,
            COUNT
        }

        /// <summary>
        /// Distance from the target plane centre to the kicker's spawn point, supplied by each
        /// subclass. A tutorial override above zero replaces it in SetupNewAttempt.
        /// </summary>
        public abstract float GetKickDistance();

        protected override void Awake()
        {
            for (int i = 0; i < Hints.Length; i++)
            {
                // Builds names Hint0 to Hint4, so HintsParent must have one child per zone under
                // those names.
                Hints[i] = HintsParent.transform.FindChildByName("Hint" + i);
            }

            AIShooterScript = Kicker.GetComponent<SoccerAIShooter>() as SoccerAIShooter;  // Get the script from the kicker.
            // The shooter aims relative to the same centre object that the layout in
            // SetupNewAttempt uses.
            AIShooterScript.SetTargetCentreObject(TargetPlaneCentreObject);

            sRESULT_STRINGS = new string[(int)ResultFeedback.COUNT];
            // Starts at SAVE, so NONE gets no text. In a DefendingGameScript the NOSWIPE entry
            // uses the term with the _DEFEND suffix. For example, TOOLATE looks up
            // Interactivity/INTERACTIVITY_FEEDBACK_TOOLATE.
            for (int i = (int)ResultFeedback.SAVE; i < (int)ResultFeedback.COUNT; i++)
            {
                if (i == (int)ResultFeedback.NOSWIPE && this is DefendingGameScript)
                {
                    sRESULT_STRINGS[i] = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_" + ((ResultFeedback)i).ToString() + "_DEFEND");
                }
                else
                {
                    sRESULT_STRINGS[i] = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_" + ((ResultFeedback)i).ToString());
                }
            }

            bSetValidOutlineState = false;

            // Loaded once per instance. TrySetKickerMaterial writes the kicker's current property
            // values into the outline material before assigning it.
            mDefaultPlayerMaterial = Resources.Load<Material>(ORIGINAL_MATERIAL_PATH);
            mOutlinePlayerMaterial = Resources.Load<Material>(OUTLINE_MATERIAL_PATH);

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Hooks the two outcome callbacks. UnRegisterEvents removes the same handlers from the
        /// same objects, found the same way.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            var interceptor = KickInterceptor.GetComponent<BallSaver>();

            if (interceptor != null)
            {
                interceptor.TouchBallEvent += InterceptorTouchedBall;
            }

            // Requires a child named TargetPlane carrying a NetPlane component. The Find and
            // GetComponent results are used directly, unlike the BallSaver lookup above.
            Transform netPlaneTransform = TargetPlaneCentreObject.transform.Find("TargetPlane");
            NetPlane netPlane = netPlaneTransform.gameObject.GetComponent<NetPlane>();
            netPlane.NetPlaneHitByBallEvent += PlaneHitByBall;
        }

        protected override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
            var interceptor = KickInterceptor.GetComponent<BallSaver>();

            if (interceptor != null)
            {
                interceptor.TouchBallEvent -= InterceptorTouchedBall;
            }

            Transform netPlaneTransform = TargetPlaneCentreObject.transform.Find("TargetPlane");
            NetPlane netPlane = netPlaneTransform.gameObject.GetComponent<NetPlane>();
            netPlane.NetPlaneHitByBallEvent -= PlaneHitByBall;
        }

        /// <summary>
        /// Clears the dev overrides at the start of each game: -1 hint time, Count speed and None
        /// direction all mean the normal choice is used.
        /// </summary>
        public override void StartGame(InteractivityInputData inputData)
        {
            base.StartGame(inputData);

            fOverrideHintTime = -1.0f;
            eOverrideBallSpeed = ZendaTro.BallSpeed.Count;
            eOverrideBallDirection = BallShotDirection.None;
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// When enabled with a ball present, turns on the trail and outlines the kicker in the
        /// colour for eCurrentBallSpeed. Otherwise it applies the outline with the white colour for
        /// Count, which leaves bSetValidOutlineState false so a later call can still set the real
        /// colour. Once a valid colour is set, repeated calls do nothing.
        /// </summary>
        void SetBallVisualization(bool enable)
        {
            Ball ballScript = GetBallScript();
            if (ballScript != null && enable == true)
            {
                ballScript.bTrailOn = true;
                TrySetKickerMaterial(eCurrentBallSpeed);
            }
            else
            {
                TrySetKickerMaterial(ZendaTro.BallSpeed.Count);
            }
        }

        /// <summary>
        /// Drives one attempt from setup to cleanup, each phase a loop that yields one frame at a
        /// time. The card battle, tutorial pause and tutorial congratulation return control through
        /// the local okayToContinue flag. Before each hand-off it is reset to false, and the
        /// allowContinue callback sets it back to true.
        /// </summary>
        protected override IEnumerator GameFlow()
        {
            yield return null;

            bool okayToContinue = true;
            System.Action allowContinue = () => { okayToContinue = true; };
            System.Action transitionStarted = () => { InteractivityCamera.enabled = true; };

            Debug.Log("Start of GameFlow - " + this);

            SetupNewAttempt();
            // The camera stays off through setup and the card battle. The battle's transition
            // callback or the later enable turns it back on.
            InteractivityCamera.enabled = false;
            PostSetupNewAttempt();

            CardBattleFlow.BattleParams parameters = GetCommonCardBattleParams();
            parameters.CardBattleEndCB = allowContinue;
            parameters.TransitionStartCB = transitionStarted;
            parameters.SelectedBallSpeed = eCurrentBallSpeed;
            parameters.RelevantGameObjects.Add(CardBattleFlow.BattleParams.RelevantGameObjectTypes.Ball, Ball.GetInstance());
            parameters.RelevantGameObjects.Add(CardBattleFlow.BattleParams.RelevantGameObjectTypes.Hints, HintsParent);

            // In match flow, time is stopped and the card battle runs. The flow resumes only after
            // the battle invokes CardBattleEndCB, which is allowContinue.
            if (mInputData.IsFromMatchFlow)
            {
                BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
                BallLogger.LogStep("Begin CardBattle");
                SetTimeScale(0.0f);
                okayToContinue = false;
                if (CardBattle_Start != null) CardBattle_Start(parameters);
                while(!okayToContinue) { yield return null; }
                BallLogger.LogStep("End CardBattle");
                BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            }

            // Outlines the kicker in the speed colour straight away when the speed is knowable.
            // Otherwise it stays white until WaitForKick_Update reaches the per-difficulty speed
            // hint time.
            SetBallVisualization(ShouldShowCorrectBall());
            InteractivityCamera.enabled = true;

            // Enable all relevant objects in parameters - this needs to happen after the card battle
            foreach (var obj in parameters.RelevantGameObjects.Values)
            {
                obj.SetActive(true);
            }

            //Preamble
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Preamble");
            // The preamble runs at TimeScaleInPreamble. Preamble_Update returns false when it is
            // done, and the loop skips the yield on that last call.
            SetTimeScale(TimeScaleInPreamble);
            AudioController.Play("Chant_PreMoment");

            bool inPreamble = true;
            while (inPreamble)
            {
                inPreamble = Preamble_Update();

                if (inPreamble)
                {
                    yield return null;
                }
            }

            Preamble_End(null);
            // Clears the previous result so InterceptorTouchedBall's HaveResult check starts false
            // for this shot.
            InteractiveGameSuccess.Clear();

            // The ball is attached to the shooter only after the preamble has finished.
            AIShooterScript.AttachBall();

            BallLogger.LogStep("End Preamble");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            //Waiting for Swipe
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Swipe");

            // Handle to the DetectSwipe coroutine. It is started at most once, either when the
            // hints begin animating or right after the kick wait ends, and stopped once an outcome
            // exists.
            Edelweiss.Coroutine.SafeCoroutine detectSwipeCoroutine = null;

            // keepUpdatingKick turns false when WaitForKick_Update's timer reaches
            // TimeBetweenShots. haveCalledKickEnd makes sure WaitForKick_End runs exactly once,
            // whichever later loop reaches that point first.
            bool keepUpdatingKick = true;
            bool haveCalledKickEnd = false;
            // Ends on KickEvent (bWaitingForKick false) or on the timer. If the kick came first,
            // the later loops keep advancing the timer until it runs out.
            while (bWaitingForKick && keepUpdatingKick == true)
            {
                keepUpdatingKick = WaitForKick_Update();

                if (HintsAnimating && detectSwipeCoroutine == null)
                {
                    detectSwipeCoroutine = GameScriptCoroutine("DetectSwipe", DetectSwipe());
                }

                yield return null;
            }
            if (detectSwipeCoroutine == null)
            {
                detectSwipeCoroutine = GameScriptCoroutine("DetectSwipe", DetectSwipe());
            }

            if (keepUpdatingKick == false && haveCalledKickEnd == false)
            {
                haveCalledKickEnd = true;
                WaitForKick_End();
            }

            // pause going through this interactivity moment for a tutorial
            if (mTutorialConfig != null && OnTutorialPause != null)
            {
                // Keeps running kick updates frame by frame until the ball is within PauseDistance
                // of the interceptor, then hands off with time nearly stopped. With a
                // PauseDistance of 3, a ball 3.5 away keeps looping and one 2.9 away pauses. A
                // PauseDistance of zero or less never pauses, hence the assert.
                Vector3 ballPos = Ball.GetInstance().transform.position;
                Vector3 interceptorToBall = ballPos - KickInterceptor.transform.position;
                float distInterceptorToBall = interceptorToBall.magnitude;
                Debug.Assert(mTutorialConfig.PauseDistance > 0, "Attempting to pause a defend game without a proper pause distance, this moment will never finish");

                while (distInterceptorToBall > mTutorialConfig.PauseDistance)
                {
                    if (keepUpdatingKick == true)
                    {
                        keepUpdatingKick = WaitForKick_Update();
                    }
                    else if (haveCalledKickEnd == false)
                    {
                        haveCalledKickEnd = true;
                        WaitForKick_End();
                    }

                    yield return null;

                    ballPos = Ball.GetInstance().transform.position;
                    interceptorToBall = ballPos - KickInterceptor.transform.position;
                    distInterceptorToBall = interceptorToBall.magnitude;
                }

                // Reset before raising the event, so the handler's call to allowContinue releases
                // the wait below even if it happens immediately.
                okayToContinue = false;
                OnTutorialPause(allowContinue);
                SetTimeScale(NEARLY_ZERO);

                while (!okayToContinue) { yield return null; }

                SetTimeScale(1.0f);
            }

            // Waits for an outcome while still advancing the kick timer, calls WaitForKick_End if
            // it has not run yet, then keeps waiting for an outcome without further updates.
            while (SaveAttemptResult == ResultFeedback.NONE && keepUpdatingKick == true)
            {
                keepUpdatingKick = WaitForKick_Update();
                yield return null;
            }
            if (haveCalledKickEnd == false)
            {
                haveCalledKickEnd = true;
                WaitForKick_End();
            }

            while (SaveAttemptResult == ResultFeedback.NONE)
            {
                yield return null;
            }

            // Swipe input stops once the outcome is known. The hints are hidden and the localized
            // feedback for SaveAttemptResult is shown.
            if (detectSwipeCoroutine != null)
            {
                GameScriptCoroutineStop(detectSwipeCoroutine);
            }
            ActivateHints(false);

            ShowSaveAttemptResult();

            GetBallScript().bTrailOn = false;

            if (OnSwipeEnd != null)
            {
                OnSwipeEnd();
            }

            BallLogger.LogStep("End Kick");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Attempt");
            //Waiting For Attempt to Finish
            bool inAttempt = true;
            // Restarts fTimeElapsed so the attempt timeout below counts from the end of the kick
            // phase.
            fTimeElapsed = 0.0f;

            bool announceRequired = true;
            while (inAttempt)
            {
                // this is a bit of a hack, but it fixes the bug where the touch to defend tutorial was showing whether the player
                // successfully defended or not one frame before IDO has begun moving to his final spot
                if (announceRequired && Util.Tuning.AttemptTimeOutTime - fTimeElapsed < Util.Tuning.KickInterceptorGames.TimeBeforeEndToUpdateTutorialIndicators)
                {
                    announceRequired = false;
                    AnnounceResult();
                }

                // WaitForAttemptFinish_Update ends the loop. AnnounceResult runs exactly once:
                // early, when the time left before AttemptTimeOutTime drops below the tutorial
                // indicator margin, or after the loop. For example, with a timeout of 4 and a
                // margin of 0.5, the announcement happens once fTimeElapsed passes 3.5.
                inAttempt = WaitForAttemptFinish_Update();
                yield return null;
            }

            if (announceRequired)
            {
                announceRequired = false;
                AnnounceResult();
            }

            BallLogger.LogStep("End Attempt");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Result");
            // On a failed, non-tutorial attempt the fail cutscene from GetNISType plays first,
            // then the score and goal label show with the Celebration cutscene. Interactive
            // characters are hidden while either cutscene plays.
            if (!InteractiveGameSuccess.DidSucceed() && !IsTutorial())
            {
                PlayCutscene(GetNISType());
            }

            if (cutscenePlayer.IsNISPlaying())
            {
                EnableAllInteractiveCharacters(false);
            }

            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;
            }

            cutscenePlayer.ResetNISObjects();

            if (!InteractiveGameSuccess.DidSucceed() && !IsTutorial())
            {
                ScoreDisplay.text = GetScore();
                ScoreDisplay.gameObject.SetActive(true);
                FeedbackLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_GOAL");
                FeedbackLabel.gameObject.SetActive(true);
                PlayCutscene(NISPlayer.NISType.Celebration);
            }

            // Starts a 0.25 s fade once less than 0.25 s of cutscene remains and waits for it. If
            // no cutscene played, or the check never fired, the fade runs after the loop instead.
            bool faded = false;
            if (cutscenePlayer.IsNISPlaying())
            {
                EnableAllInteractiveCharacters(false);
            }

            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;

                if (cutscenePlayer.GetCutsceneTimeRemaining() < 0.25f && !faded)
                {
                    yield return GameScriptCoroutine("DefendBlend1", Fade(true, 0.25f));
                    faded = true;
                }
            }

            if (!faded)
            {
                yield return GameScriptCoroutine("DefendBlend2", Fade(true, 0.25f));
            }

            ScoreDisplay.gameObject.SetActive(false);
            FeedbackLabel.gameObject.SetActive(false);

            if (OnTutorialCongratulation != null && IsTutorial())
            {
                okayToContinue = false;
                // An empty NextTutorial tells the handler that no further tutorial follows this
                // one.
                OnTutorialCongratulation(allowContinue, String.IsNullOrEmpty(mTutorialConfig.NextTutorial), InteractiveGameSuccess.DidSucceed());
                SetTimeScale(NEARLY_ZERO);

                while (!okayToContinue) { yield return null; }
            }

            cutscenePlayer.ResetNISObjects();

            EnableAllInteractiveCharacters(true);
            BallLogger.LogStep("End Result");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            // AttemptOver stops camera tracking and restores the kicker's plain material before
            // the base cleanup.
            AttemptOver();

            System.GC.Collect();

            BallLogger.LogStep("End Interactive Moment");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            yield break;
        }

        /// <summary>
        /// Picks the cutscene for the outcome; subclasses may override it.
        /// </summary>
        protected virtual NISPlayer.NISType GetNISType()
        {
            return InteractiveGameSuccess.DidSucceed() ? NISPlayer.NISType.SaveSuccess : NISPlayer.NISType.SaveFail;
        }

        /// <summary>
        /// For a Celebration after a failed save, mutes the SimPresMute audio category and plays
        /// the opponent goal sound. Both happen only if that category exists.
        /// </summary>
        protected override void PlayCutscene(NISPlayer.NISType type)
        {
            base.PlayCutscene(type);
            if (type == NISPlayer.NISType.Celebration && !InteractiveGameSuccess.DidSucceed())
            {
                AudioCategory simPres = AudioController.GetCategory("SimPresMute");
                if (simPres != null)
                {
                    simPres.Volume = 0f;
                    AudioController.Play("GoalPresentationOpponent");
                }
            }
        }

        /// <summary>
        /// Per-frame kick countdown. With TimeBetweenShots 3 and a hint time of 1, once the elapsed
        /// time passes 2 the time until the kick is under 1, so the hints animate unless a swipe
        /// was already taken. The speed outline appears when the time until the kick falls under
        /// the difficulty's TimeForBallSpeedHintByDifficulty entry. The method returns false from
        /// an elapsed time of 3 onward.
        /// </summary>
        protected bool WaitForKick_Update()
        {
            bool bKeepWaitingForKick = true;
            fPreAttemptTimeElapsed += TimeKeeperScript.Get().realDeltaTime;

            bool bShouldAnimateHints = false;
            float fTimeUntilKick = Util.Tuning.KickInterceptorGames.TimeBetweenShots - fPreAttemptTimeElapsed;
            float fHintTime = GetHintTime();
            // The dev override replaces GetHintTime whenever it is zero or more.
            if (fOverrideHintTime >= 0.0f)
            {
                fHintTime = fOverrideHintTime;
            }
            if (fTimeUntilKick < fHintTime)
            {
                bShouldAnimateHints = true;
            }
            if (fTimeUntilKick < Util.Tuning.KickInterceptorGames.TimeForBallSpeedHintByDifficulty[(int)Util.TranslateDifficultyLevelToArrayIndex(GetDifficultyLevel())])
            {
                SetBallVisualization(true);
            }
            bShouldAnimateHints = bShouldAnimateHints && (eValidSwipeDirection == BallShotDirection.None);
            if (bShouldAnimateHints)
            {
                AnimateHints();
            }

            bKeepWaitingForKick = fPreAttemptTimeElapsed < Util.Tuning.KickInterceptorGames.TimeBetweenShots;

            return bKeepWaitingForKick;
        }

        /// <summary>
        /// Shows or hides the hints for active zones. Inactive zones are hidden whatever the
        /// argument.
        /// </summary>
        public void ActivateHints(bool bHintsOn)
        {
            for (int i = 0; i < NUM_ZONES; i++)
            {
                if (bActiveZones[i] == true)
                {
                    Hints[i].gameObject.SetActive(bHintsOn);
                }
                else
                {
                    // inactive zones get hidden
                    Hints[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Starts the highlight on each active hint's DefendingArrow_Animated child, at most once
        /// until SetupNewAttempt clears HintsAnimating.
        /// </summary>
        public void AnimateHints()
        {
            if (!HintsAnimating)
            {
                HintsAnimating = true;
                for (int i = 0; i < NUM_ZONES; i++)
                {
                    if (bActiveZones[i] == true)
                    {
                        var hint = Hints[i].transform.FindChildByName("DefendingArrow_Animated").GetComponent<DefenderHint>();
                        hint.ActivateHighlight(true);
                    }
                }
            }
        }


        /// <summary>
        /// Ends the kick wait: sets the time scale back to 1 (passing 0.25 as the second argument),
        /// resets the timer, and fires the BallKicked trigger on the last team player.
        /// SetupNewAttempt places that player as the kicker chaser.
        /// </summary>
        protected void WaitForKick_End()
        {
            SetTimeScale(1.0f, 0.25f);
            fPreAttemptTimeElapsed = 0.0f;

            //Start the kick
            GameObject DefenderZero = teamPlayerInstances[teamPlayerInstances.Count - 1];
            Animator animator = DefenderZero.GetComponent<Animator>();
            animator.SetTrigger("BallKicked");
        }

        protected void ShowSaveAttemptResult()
        {
            // Called only after SaveAttemptResult has left NONE, so the unset NONE slot is never
            // shown.
            FeedbackLabel.text = sRESULT_STRINGS[(int)SaveAttemptResult];
            FeedbackLabel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Lays out a new shot. Zones must be selected before ChooseZone reads them, and the speed
        /// before SetupKickParams receives it. The interceptor, defenders and chaser are placed
        /// relative to the kicker's spawn point, so that point is computed first.
        /// </summary>
        protected override void SetupNewAttempt()
        {
            base.SetupNewAttempt();

            // A far-future sentinel until DetectSwipe records a real swipe time.
            fTimeOfValidSwipe = 10000.0f;

            SaveAttemptResult = ResultFeedback.NONE;

            TimeToSlowTime = Util.Tuning.KickInterceptorGames.TimeToSlowTime;
            fPreAttemptTimeElapsed = 0.0f;

            //Calculate Kick Angle and Distance and set Kicker position
            float fBallKickDistance = GetKickDistance();

            // The angle's size lies between InsideAngle and OutsideAngle, and a coin flip picks
            // the side. With a range of 20 to 40, a roll of 30 and sign -1 gives -30.
            float fRandSign = Util.RandBool() ? -1.0f : 1.0f;
            fShotAngle = fRandSign * UnityEngine.Random.Range(Util.Tuning.KickInterceptorGames.InsideAngle, Util.Tuning.KickInterceptorGames.OutsideAngle);

            float overrideShotAngle = tut_GetOverrideSaveAngle();
            // 100000 marks that no tutorial override angle is set.
            if (overrideShotAngle != 100000.0f)
            {
                fShotAngle = overrideShotAngle;
            }


            // static distance
            float fOverrideDistance = tut_GetOverrideSaveShotDistance();
            if (fOverrideDistance > 0.0f)
            {
                fBallKickDistance = fOverrideDistance;
            }

            // Converts distance and angle into an offset in the target plane's frame, with angle 0
            // straight along its forward axis. A distance of 20 at 30 degrees gives x = 10 and z ≈
            // 17.32. The height of half the ball's scale is dropped when the start position is
            // flattened.
            float fModifiedDistX = fBallKickDistance * Mathf.Sin(Mathf.Deg2Rad * fShotAngle);
            float fModifiedDistZ = fBallKickDistance * Mathf.Cos(Mathf.Deg2Rad * fShotAngle);
            Vector3 v3KickVector = TargetPlaneCentreObject.transform.rotation * (new Vector3(fModifiedDistX, BallPrefab.transform.lossyScale.x / 2.0f, fModifiedDistZ));

            Vector3 v3ModifiedPos = TargetPlaneCentreObject.transform.position + v3KickVector;

            Vector3 v3StartingPosition = new Vector3(v3ModifiedPos.x, 0.0f, v3ModifiedPos.z);
            Kicker.transform.position = v3StartingPosition;
            Kicker.transform.LookAt(TargetPlaneCentreObject.transform.position);

            Debug.DrawLine(v3StartingPosition, v3StartingPosition + Vector3.up, Color.red, 5.0f);  // Spawn location
            Debug.DrawLine(v3StartingPosition, TargetPlaneCentreObject.transform.position, Color.red, 5.0f);

            Debug.Log("Kicker start position: " + v3StartingPosition, "Interactivity");
            Debug.Log("Kicker start lookat: " + TargetPlaneCentreObject.transform.position, "Interactivity");

            // KickerOffset is read as x, y, z and rotated into the kicker's facing, so it is
            // relative to the line toward the target. The kicker is re-aimed afterward.
            Vector3 v3KickerOffset = new Vector3(Util.Tuning.KickInterceptorGames.KickerOffset[0], Util.Tuning.KickInterceptorGames.KickerOffset[1], Util.Tuning.KickInterceptorGames.KickerOffset[2]);
            Vector3 v3OffsetKicker = Kicker.transform.rotation * v3KickerOffset;
            Vector3 v3FinalKickerPos = v3StartingPosition + v3OffsetKicker;
            Kicker.transform.position = v3FinalKickerPos;
            Kicker.transform.LookAt(TargetPlaneCentreObject.transform.position);

            Debug.DrawLine(v3FinalKickerPos, v3FinalKickerPos + Vector3.up, Color.magenta, 5.0f);
            Debug.DrawLine(v3FinalKickerPos, TargetPlaneCentreObject.transform.position, Color.magenta, 5.0f);

            Debug.Log("Kicker start position: " + v3StartingPosition, "Interactivity");

            // The ball spawns at the kicker's final position and is parented under tempObjects.
            UnityEngine.Object.Instantiate(BallPrefab, v3FinalKickerPos, Quaternion.identity);
            GameObject ball = Ball.GetInstance();

            ball.transform.parent = tempObjects;

            Ball ballComponent = ball.GetComponent<Ball>();
            // Subscribes TrajectoryPredicted on the new ball; it is empty here and meant for
            // subclasses.
            ballComponent.TrajectoryPredictedEvent += TrajectoryPredicted;

            //Raking Set
            SelectActiveZones(ref bActiveZones);

            //Ball Speed
            eCurrentBallSpeed = SelectBallSpeed();

            // Ball Direction
            eCurrentBallDirection = ChooseZone(bActiveZones);

            eValidSwipeDirection = BallShotDirection.None;

            AIShooterScript.Reset();
            AIShooterScript.SetupKickParams(eCurrentBallDirection, eCurrentBallSpeed);
            AIShooterScript.OnKick += KickEvent;

            // The goalie target is the spawn point before the kicker offset. The interceptor sits
            // InterceptorDistOffTargetPlane from the target centre along the direction to that
            // point, so with a spawn 20 units away and an offset of 2 it is a tenth of the way
            // out.
            Vector3 v3GoaliePos = v3ModifiedPos;
            Vector3 v3TargetToInterceptor = (v3ModifiedPos - TargetPlaneCentreObject.transform.position);
            Debug.DrawLine(TargetPlaneCentreObject.transform.position, v3ModifiedPos, Color.yellow, 5.0f);  // Spawn location

            Vector3 v3IneterceptorPos = TargetPlaneCentreObject.transform.position + v3TargetToInterceptor.normalized * Util.Tuning.KickInterceptorGames.InterceptorDistOffTargetPlane;

            var ballSaver = KickInterceptor.GetComponent<BallSaver>();
            if (ballSaver != null)
            {
                ballSaver.InitPosition(v3IneterceptorPos, v3GoaliePos);
            }
            KickInterceptor.transform.position = v3IneterceptorPos;
            KickInterceptor.transform.rotation = TargetPlaneCentreObject.transform.rotation;

            Debug.DrawLine(KickInterceptor.transform.position, (KickInterceptor.transform.position + (KickInterceptor.transform.forward * 10.0f)), Color.green, 5.0f);

            HintsParent.transform.position = v3IneterceptorPos;
            HintsParent.transform.rotation = TargetPlaneCentreObject.transform.rotation;

            // Horizontal axis perpendicular to the target-to-spawn line, used as the sideways
            // direction for defenders and the chaser.
            Vector3 v3Perp = Vector3.Cross(v3TargetToInterceptor, Vector3.up);  // Distance to Right.

            // Defenders
            for (int i = 0; i < 2; ++i)
            {
                // Two defenders: i = 0 goes to the negative side and i = 1 to the positive side.
                // Each is offset sideways by ExtrasMin/MaxDistSide and along the spawn direction
                // by ExtrasMin/MaxDistBall from the kicker's start, then flattened and clamped
                // into play.
                float fDistance = UnityEngine.Random.Range(Util.Tuning.KickInterceptorGames.ExtrasMinDistSide, Util.Tuning.KickInterceptorGames.ExtrasMaxDistSide);

                if ((i % 2) == 0) { fDistance *= -1.0f; }

                float fPlaneDistance = UnityEngine.Random.Range(Util.Tuning.KickInterceptorGames.ExtrasMinDistBall, Util.Tuning.KickInterceptorGames.ExtrasMaxDistBall);

                Vector3 v3DefenderPos = v3StartingPosition + (v3Perp.normalized * fDistance) + (v3TargetToInterceptor.normalized * fPlaneDistance);
                v3DefenderPos.y = 0.0f;
                Util.EnforcePositionInPlay(ref v3DefenderPos);
                GameObject defender = defenderInstances[i];

                // Facing argument: a point one unit from the defender toward the target plane
                // side.
                Vector3 defDirection = v3DefenderPos - v3TargetToInterceptor.normalized;

                DefenderScript defenderScript = defender.GetComponent<DefenderScript>();
                defenderScript.Reset(v3DefenderPos, defDirection);

                // Teammate
                GameObject teammate = teamPlayerInstances[i];
                // The teammate marks the defender. It is placed from the defender toward the
                // kicker at a random spacing between DefenderToMarkSpacingMin and
                // DefenderToMarkSpacingMax, flattened and clamped.
                Vector3 v3KickToDef = Kicker.transform.position - v3DefenderPos;
                v3KickToDef.y = 0.0f;
                Vector3 v3TeammatePos = v3DefenderPos + v3KickToDef.normalized * (UnityEngine.Random.Range(Util.Tuning.KickInterceptorGames.DefenderToMarkSpacingMin, Util.Tuning.KickInterceptorGames.DefenderToMarkSpacingMax));
                v3TeammatePos.y = 0.0f;
                Util.EnforcePositionInPlay(ref v3TeammatePos);
                defDirection = v3TeammatePos - v3TargetToInterceptor.normalized;

                defenderScript = teammate.GetComponent<DefenderScript>();
                defenderScript.Reset(v3TeammatePos, defDirection);
            }

            // The chaser is the last team player, set 2.5 units to the positive side of the
            // kicker's start and KickerChaserDistance along the spawn direction, facing the start.
            // InterceptorTouchedBall uses its script for the save emote.
            float fConst = 2.5f;
            Vector3 v3KickerChaserPos = v3StartingPosition + (v3Perp.normalized * fConst) + (v3TargetToInterceptor.normalized * Util.Tuning.KickInterceptorGames.KickerChaserDistance);
            v3KickerChaserPos.y = 0.0f;

            GameObject kickerChaser = teamPlayerInstances[teamPlayerInstances.Count - 1];
            AIChaserScript = kickerChaser.GetComponent<DefenderScript>();
            kickerChaser.transform.position = v3KickerChaserPos;
            kickerChaser.transform.LookAt(v3StartingPosition);

            // Clearing HintsAnimating lets AnimateHints run again. The false-then-true pair leaves
            // exactly the active hints visible.
            HintsAnimating = false;
            ActivateHints(false); ActivateHints(true);
            bWaitingForKick = true;

            Debug.Log("GoalieGameScenerio:");
            Debug.Log("  BallSpeed = " + eCurrentBallSpeed);
            Debug.Log("  ShotDirection = " + eCurrentBallDirection);
            Debug.Log("  ShotAngle = " + fShotAngle);
            Debug.Log("  ShotDistance = " + fBallKickDistance);
        }

        /// <summary>
        /// A random normalized start time gives each player a different point in the jog cycle.
        /// </summary>
        protected override void PostSetupNewAttempt()
        {
            base.PostSetupNewAttempt();

            foreach (GameObject go in defenderInstances)
            {
                go.GetComponent<Animator>().Play("Jog", 0, UnityEngine.Random.value);
            }
            foreach (GameObject go in teamPlayerInstances)
            {
                go.GetComponent<Animator>().Play("Jog", 0, UnityEngine.Random.value);
            }
        }

        /// <summary>
        /// Picks the k-th active zone in index order for a random k. For zones {on, off, on, off,
        /// on} and step 2, chosenZone goes -1 → 0 (active, step 1) → 1 (skipped) → 2 (active, step
        /// 0), so the result is zone 2.
        /// </summary>
        private BallShotDirection ChooseZone(bool[] activeZones)
        {
            int numActiveZones = 0;
            for (int i = 0; i < activeZones.Length; ++i)
            {
                if (activeZones[i])
                {
                    ++numActiveZones;
                }
            }
            int step = Util.RangedInt(1, numActiveZones);
            int chosenZone = -1;
            while (step > 0)
            {
                chosenZone = (chosenZone + 1) % activeZones.Length;
                while (activeZones[chosenZone] == false)
                {
                    chosenZone = (chosenZone + 1) % activeZones.Length;
                }
                --step;
            }

            BallShotDirection ball = (BallShotDirection)chosenZone;

            // The dev direction override wins. SelectActiveZonesSpecific has already made it the
            // only active zone.
            if (eOverrideBallDirection != BallShotDirection.None)
            {
                ball = eOverrideBallDirection;
            }

            return ball;
        }


        /// <summary>
        /// Only the first result counts. It records success, turns off the trail, plays both emotes
        /// and sets SAVE, so a later plane hit keeps SAVE.
        /// </summary>
        protected virtual void InterceptorTouchedBall(GameObject me, GameObject ball, Vector3 hitPos)
        {
            if (!InteractiveGameSuccess.HaveResult())
            {
                // Save occurred.
                InteractiveGameSuccess.SetResult(true);
                var ballScript = Ball.GetInstance().GetComponent<Ball>();
                ballScript.bTrailOn = false;

                AIShooterScript.EmoteResult(false);
                AIChaserScript.EmoteResult(true);

                SaveAttemptResult = ResultFeedback.SAVE;

                Debug.Log("Saved!");
            }
        }

        /// <summary>
        /// Called when the ball reaches the plane. The shooter always emotes success, and if no
        /// outcome exists yet the miss is graded in order: no swipe, wrong zone, swipe too long
        /// ago, otherwise too late.
        /// </summary>
        protected virtual void PlaneHitByBall(Vector3 hitPos)
        {
            SoccerAIShooter shooter = Kicker.GetComponent<SoccerAIShooter>();
            shooter.EmoteResult(true);

            if (SaveAttemptResult == ResultFeedback.NONE)
            {
                // With EarlySwipeTime 1 and a swipe recorded at 2.0, a hit at 3.5 gives 1.5 →
                // TOOEARLY. A hit at 2.6 gives 0.6 → TOOLATE: the right zone and recent enough,
                // but the ball still got past.
                float timeSinceValidSwipe = fTimeElapsed - fTimeOfValidSwipe;

                if (eValidSwipeDirection == BallShotDirection.None)
                {
                    SaveAttemptResult = ResultFeedback.NOSWIPE;
                }
                else if (eValidSwipeDirection != eCurrentBallDirection)
                {
                    SaveAttemptResult = ResultFeedback.WRONGDIRECTION;
                }
                else if (timeSinceValidSwipe > Util.Tuning.KickInterceptorGames.EarlySwipeTime)
                {
                    SaveAttemptResult = ResultFeedback.TOOEARLY;
                }
                else
                {
                    SaveAttemptResult = ResultFeedback.TOOLATE;
                }
            }

            Debug.Log("HitPlane!");
        }

        /// <summary>
        /// Priority runs dev override, then tutorial speed, then a weighted random draw from the
        /// difficulty's ShotSpeedWeights, with Count meaning no override. The result is stored in
        /// eCurrentBallSpeed as well as returned.
        /// </summary>
        protected virtual ZendaTro.BallSpeed SelectBallSpeed()
        {
            ZendaTro.DifficultyLevel difficulty = GetDifficultyLevel();
            eCurrentBallSpeed = random.DiscretePDF(Util.Tuning.KickInterceptorGames.ShotSpeedWeights[difficulty], 1)[0];

            ZendaTro.BallSpeed tutBallSpeed = tut_GetBallSpeed();
            if (tutBallSpeed != ZendaTro.BallSpeed.Count)
            {
                eCurrentBallSpeed = tutBallSpeed;
            }

            if (eOverrideBallSpeed != ZendaTro.BallSpeed.Count)
            {
                eCurrentBallSpeed = eOverrideBallSpeed;
            }

            return eCurrentBallSpeed;
        }

        protected override void AttemptOver()
        {
            CameraTracking trackingScript = InteractivityCamera.GetComponent<CameraTracking>();

            if (trackingScript)
            {
                trackingScript.StopTracking();
            }
            ResetKickerMaterial();
            base.AttemptOver();
        }

        private void ResetZones()
        {
            for (int i = 0; i < NUM_ZONES; ++i)
            {
                bActiveZones[i] = false;
            }
        }

        private float GetHintTime()
        {
            //X.X Seconds to Interceptor Spawn;
            float fTime = 0.0f;

            // Since fTime is 0, the Lerp factor is 1 and the result is HintTimeMax. For example, a
            // range of 0.5 to 1.5 yields 1.5.
            float time = Mathf.Lerp(Util.Tuning.KickInterceptorGames.HintTimeMin, Util.Tuning.KickInterceptorGames.HintTimeMax, 1.0f - fTime);

            return time;
        }

        /// <summary>
        /// Counts the active zones and logs an error when there are none, still returning the
        /// count.
        /// </summary>
        protected int ValidateZones(bool[] zones)
        {
            int numActive = 0;
            for (int i = 0; i < NUM_ZONES; ++i)
            {
                if (zones[i])
                {
                    ++numActive;
                }
            }
            if (numActive == 0)
            {
                Debug.LogError("Need at least one zone active.");
            }

            return numActive;
        }

        /// <summary>
        /// Clears every zone, lets the specific selection fill them, then checks that at least one
        /// is on.
        /// </summary>
        void SelectActiveZones(ref bool[] activeZones)
        {
            for (int i = 0; i < NUM_ZONES; i++)
            {
                activeZones[i] = false;
            }

            SelectActiveZonesSpecific(ref activeZones);

            ValidateZones(activeZones);
        }

        /// <summary>
        /// Priority runs dev direction override (a one-hot list), then the tutorial hint list, then
        /// a difficulty scenario.
        /// </summary>
        protected virtual void SelectActiveZonesSpecific(ref bool[] activeZones)
        {
            // right now this is an override so we can easily select specific hints for tutorials
            int[] overrideZones = tut_GetOverrideSaveHints();

            if (eOverrideBallDirection != BallShotDirection.None)
            {
                List<int> singleZone = new List<int>();
                for (int i=0; i < NUM_ZONES; ++i)
                {
                    if (i == (int)eOverrideBallDirection)
                    {
                        singleZone.Add(1);
                    }
                    else
                    {
                        singleZone.Add(0);
                    }
                }
                overrideZones = singleZone.ToArray();
            }

            // Only indices covered by the override array are set, and any value above zero
            // activates that zone.
            if (overrideZones != null)
            {
                for (int i=0; i < overrideZones.Length; ++i)
                {
                    if (overrideZones[i] > 0)
                    {
                        activeZones[i] = true;
                    }
                }
            }
            else
            {
                SelectActiveZonesVariations(ref activeZones);
            }
        }

        /// <summary>
        /// Activates a scattered random set of zones whose size comes from GetNumZones.
        /// </summary>
        void SelectActiveZonesRandomPos(ref bool[] activeZones)
        {
            int numActiveZones = GetNumZones();

            RandomZones(ref activeZones, numActiveZones, false);
        }

        /// <summary>
        /// Only ever sets entries to true; callers clear the array first. With enforceTogether, num
        /// 3 and start 1, zones 1, 2 and 3 activate. Otherwise NUM_ZONES - num random indices are
        /// removed, so num 2 removes three and activates the two left.
        /// </summary>
        protected void RandomZones(ref bool[] activeZones, int num, bool enforceTogether)
        {
            if (enforceTogether)
            {
                // this says hey, activate num sequential bits and set the others to off

                int startIndex = Util.RangedInt(0, NUM_ZONES - num);
                for (int i = 0; i < num; ++i)
                {
                    activeZones[startIndex + i] = true;
                }
            }
            else
            {
                // choose from 5 things num times
                // choose num from 5

                // set up our list
                List<int> indices = new List<int>();
                for (int i = 0; i < NUM_ZONES; ++i)
                {
                    indices.Add(i);
                }

                // remove (NUM_ZONES - numActiveZones) candidates from the list - this randomizes the order
                for (int i = NUM_ZONES - num; i > 0; --i)
                {
                    int index = Util.RangedInt(0, indices.Count - 1);
                    indices.RemoveAt(index);
                }

                for (int i = 0; i < indices.Count; ++i)
                {
                    activeZones[indices[i]] = true;
                }
            }
        }

        /// <summary>
        /// Copies one of two preset patterns with equal chance. activeZones must hold at least
        /// NUM_ZONES entries for CopyTo.
        /// </summary>
        protected void RegularSet(ref bool[] activeZones)
        {
            if (Util.RandBool())
            {
                lowLeftAndRight.CopyTo(activeZones, 0);
            }
            else
            {
                onlyHigh.CopyTo(activeZones, 0);
            }
        }

        /// <summary>
        /// Preset patterns: the two outer zones, the three middle zones, or every zone.
        /// </summary>
        protected bool[] lowLeftAndRight = new bool[NUM_ZONES] { true, false, false, false, true };
        protected bool[] onlyHigh = new bool[NUM_ZONES] { false, true, true, true, false };
        protected bool[] allOn = new bool[NUM_ZONES] { true, true, true, true, true };

        /// <summary>
        /// Picks one scenario for the difficulty uniformly; Random.Range with ints excludes the
        /// upper bound. Assigning a new array through ref replaces bActiveZones itself, so its
        /// length follows the scenario's list.
        /// </summary>
        protected void SelectActiveZonesVariations(ref bool[] activeZones)
        {
            ZendaTro.DifficultyLevel difficulty = GetDifficultyLevel();
            List<ZendaTro.ShotZoneScenario> scenarios = Util.Tuning.KickInterceptorGames.ShotZoneScenarios[difficulty];
            int scenario = UnityEngine.Random.Range(0, scenarios.Count);
            activeZones = scenarios[scenario].ActiveShotZones.ToArray();
        }

        /// <summary>
        /// Maps difficulty to a zone count through iNumZones. The Save difficulty from the moment
        /// definition wins when one is set. Difficulty 1 gives index 3 → 2 zones; -2 gives index 0
        /// → 5 zones; 5 clamps to index 4 → 1 zone.
        /// </summary>
        protected int GetNumZones()
        {
            int difficulty = (int)GetDifficultyLevel();
            if (mInteractiveMomentDef != null)
            {
                difficulty = mInteractiveMomentDef.difficulty[ZendaTro.DifficultyType.Save];
            }

            int indexIntoArray = iSameVsSameIndex + difficulty;
            indexIntoArray = Mathf.Clamp(indexIntoArray, 0, iNumZones.Length - 1);
            int numZones = iNumZones[indexIntoArray];

            return numZones;
        }

        /// <summary>
        /// Hook called when the ball predicts its trajectory; empty here.
        /// </summary>
        protected virtual void TrajectoryPredicted(TrajectoryPredictor3D trajPredictorScript)
        {
            //Leave Blank;
        }
        /// <summary>
        /// Dev controls, drawn only while the game runs outside match flow and, for the buttons,
        /// only on a dev server. The hint button cycles default → HintTimeMin → HintTimeMax →
        /// default.
        /// </summary>
        protected override void OnGUI()
        {
            if (bGameRunning && mInputData != null && !mInputData.IsFromMatchFlow)
            {
                base.OnGUI();

                float xBorder = Screen.width * 0.20f;
                float xOffset = 0.0f;
                float yPad = Screen.height * 0.075f;
                float yHeight = Screen.height * 0.05f;

                float yOffset = 0.0f;

                float y1Offset = Screen.height * 0.20f;

                float width = Screen.width - xBorder;

                if (!mInputData.IsFromMatchFlow && SkyConfig.isDevServer)
                {
                    yOffset += yPad * 2.0f;
                    string HintTimeText = "Hint: " + fOverrideHintTime + "s (+)";
                    if (fOverrideHintTime < 0.0f)
                    {
                        HintTimeText = "Hint: Default (+)";
                    }

                    if (GUI.Button(new Rect(xOffset + 0.0f, xOffset + yOffset, xBorder, yHeight), HintTimeText))
                    {
                        if (fOverrideHintTime < 0.0f)
                        {
                            fOverrideHintTime = Util.Tuning.KickInterceptorGames.HintTimeMin;
                        }
                        else if (fOverrideHintTime == Util.Tuning.KickInterceptorGames.HintTimeMin)
                        {
                            fOverrideHintTime = Util.Tuning.KickInterceptorGames.HintTimeMax;
                        }
                        else
                        {
                            fOverrideHintTime = -1.0f;
                        }
                    }

                    GUI.skin.button.normal.textColor = Color.white;
                    if (GUI.Button(new Rect(width, xOffset + y1Offset, xBorder, yHeight), "Speed: " + eOverrideBallSpeed + " (+)"))
                    {
                        // Advances the speed override, wrapping with % 4, then stops every
                        // coroutine and ends the attempt so the next one uses it.
                        eOverrideBallSpeed = (ZendaTro.BallSpeed)(((int)eOverrideBallSpeed + 1) % 4);
                        StopAllCoroutines();
                        AttemptOver();
                    }

                    y1Offset += yPad;

                    if (GUI.Button(new Rect(width, xOffset + y1Offset, xBorder, yHeight), "Direction: " + eOverrideBallDirection + " (+)"))
                    {
                        // Advances the direction override, wrapping with % 6, then restarts the
                        // attempt the same way as the speed button.
                        eOverrideBallDirection = (BallShotDirection)(((int)eOverrideBallDirection + 1) % 6);
                        StopAllCoroutines();
                        AttemptOver();
                    }
                }
            }
        }

        /// <summary>
        /// Samples mouse or touch input each frame until a drag exceeds the length threshold, then
        /// maps its direction to a zone through angular gates. Nothing is reported until a zone
        /// gate is matched and any IsSwipeAcceptable handler approves it.
        /// </summary>
        protected IEnumerator DetectSwipe()
        {
            if (OnDetectSwipe_Begin != null)
            {
                OnDetectSwipe_Begin();
            }

                // Outer loop: repeats the whole detection when IsSwipeAcceptable rejects the
                // chosen direction.
                do
                {
                    do
                {
                    Vector3 v3SwipeVectorPixels = Vector3.zero;
                    Vector3 v3StartTouchPos = Vector3.zero;
                    // A drag counts once it is longer than a tenth of the screen width, for
                    // example 108 px on a 1080 px wide screen. A start position of zero means no
                    // press has been seen yet, so no swipe vector is formed.
                    while (v3SwipeVectorPixels.magnitude <= Screen.width * OUTLINE_AMOUNT_MIN)
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            v3StartTouchPos = Input.mousePosition;
                        }

                        if (Input.GetMouseButton(0) && TouchTrail != null)
                        {
                            var temp = Input.mousePosition;
                            temp.z = 20;
                            TouchTrail.transform.position = OrthoCamera.ScreenToWorldPoint(temp);
                        }

                        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
                        {
                            if (v3StartTouchPos != Vector3.zero)
                            {
                                v3SwipeVectorPixels = Input.mousePosition - v3StartTouchPos;
                            }
                        }

                        if (OnSwipeUpdate != null)
                        {
                            OnSwipeUpdate();
                        }

                        yield return null;
                    }

                    // Records when the swipe was made, for the early or late grading in
                    // PlaneHitByBall.
                    fTimeOfValidSwipe = fTimeElapsed; // horrible hack to store this time

                    Vector3 v3SwipeNormalized = v3SwipeVectorPixels.normalized;

                    // Gate layout in screen space: zone 0 points left, and each next zone is
                    // rotated 45 degrees toward up and then right, so zone 2 points up and zone 4
                    // right. A plain gate spans ±22.5 degrees, so a swipe must have a dot product
                    // above cos 22.5 ≈ 0.924.
                    float angleBetweenHints = -45.0f;

                    Vector3 hintDir = new Vector3(-1.0f, 0.0f, 0.0f);

                    BallShotDirection failDir = BallShotDirection.None; // returned if a hint was tested against but it was not active

                    int num = NUM_ZONES;
                    for (int i = 0; i < num; ++i)
                    {
                        float prevRotateAmount = -angleBetweenHints / 2.0f;
                        float nextRotateAmount = angleBetweenHints / 2.0f;

                        if (bActiveZones[i])
                        {
                            // Widening an edge doubles that side to 45 degrees. One widened side
                            // shifts the gate centre 11.25 degrees outward and lowers the limit to
                            // cos 33.75 ≈ 0.831. A zone widened on both sides accepts within ±45
                            // degrees (cos 45 ≈ 0.707).
                            if (i == 0 || !bActiveZones[i - 1])
                            {
                                // if this is the first active zone then we widen the gate to the left
                                prevRotateAmount *= 2.0f;
                            }

                            if (i == NUM_ZONES - 1 || !bActiveZones[i + 1])
                            {
                                // if this is the last active zone then we widen the gate to the right
                                nextRotateAmount *= 2.0f;
                            }
                        }

                        float avgAngle = (prevRotateAmount + nextRotateAmount) / 2.0f;
                        Vector3 avgDir = Quaternion.Euler(0.0f, 0.0f, avgAngle) * hintDir;

                        float totalAvgAngle = (Mathf.Abs(prevRotateAmount) + Mathf.Abs(nextRotateAmount)) / 2.0f;

                        float minLength = Mathf.Cos(Mathf.Deg2Rad * totalAvgAngle);

                        float distAlongHintDir = Vector3.Dot(v3SwipeNormalized, avgDir);

                        Color drawColor1 = Color.blue;
                        Color drawColor2 = Color.green;

                        if (!bActiveZones[i])
                        {
                            drawColor1 = Color.gray;
                            drawColor2 = Color.gray;
                        }

                        // A match on an active zone becomes the valid direction. A match on an
                        // inactive zone is kept only as failDir and is used if no active zone
                        // matched.
                        if (distAlongHintDir > minLength)
                        {
                            if (bActiveZones[i])
                            {
                                eValidSwipeDirection = (BallShotDirection)i;
                            }
                            else
                            {
                                failDir = (BallShotDirection)i;
                            }

                            Debug.Log("Player Swipe direction = '" + eValidSwipeDirection + "'");
                            drawColor1 = Color.red;
                            drawColor2 = Color.red;
                        }

                        // Debug lines draw each gate's edges around the interceptor for 5 seconds,
                        // red when matched and grey for inactive zones.
                        Vector3 prevDir = Quaternion.Euler(0.0f, 0.0f, -totalAvgAngle) * avgDir;
                        Vector3 nextDir = Quaternion.Euler(0.0f, 0.0f, totalAvgAngle) * avgDir;

                        Debug.DrawLine(KickInterceptor.transform.position, KickInterceptor.transform.position + prevDir, drawColor1, 5.0f);
                        Debug.DrawLine(KickInterceptor.transform.position, KickInterceptor.transform.position + nextDir, drawColor2, 5.0f);
                        Debug.DrawLine(KickInterceptor.transform.position + nextDir, KickInterceptor.transform.position + prevDir, drawColor1, 5.0f);

                        hintDir = Quaternion.Euler(0.0f, 0.0f, angleBetweenHints) * hintDir;
                    }

                    if (eValidSwipeDirection == BallShotDirection.None)
                    {
                        // zone selected by the user was not allowed
                        eValidSwipeDirection = failDir;
                    }
                } while (eValidSwipeDirection == BallShotDirection.None);
            } while (IsSwipeAcceptable != null && !IsSwipeAcceptable(eValidSwipeDirection));

            // Once accepted, the hints are hidden and OnSwipeDetected is raised. Setting
            // eValidSwipeDirection also keeps WaitForKick_Update from animating the hints.
            ActivateHints(false);

            if (OnSwipeDetected != null)
            {
                OnSwipeDetected(eValidSwipeDirection);
            }
        }

        /// <summary>
        /// Replaces each kicker renderer's material with the shared outline material after copying
        /// over the current textures and shader values, then sets the speed colour and pulse
        /// parameters. It acts only while bSetValidOutlineState is false; a speed without its own
        /// case leaves the flag false so a later call can apply the real colour.
        /// </summary>
        private void TrySetKickerMaterial(ZendaTro.BallSpeed ballSpeed)
        {
            if (bSetValidOutlineState == false)
            {
                SkinnedMeshRenderer[] renderers = Kicker.GetComponentsInChildren<SkinnedMeshRenderer>(true);

                foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
                {
                    // Store Current Values
                    Texture mainTexCurrent = skinnedMeshRenderer.material.GetTexture(MAIN_TEX_NAME);
                    Vector2 mainTexScaleCurrent = skinnedMeshRenderer.material.GetTextureScale(MAIN_TEX_NAME);
                    Vector2 mainTexOffsetCurrent = skinnedMeshRenderer.material.GetTextureOffset(MAIN_TEX_NAME);
                    Texture BRDFTexCurrent = skinnedMeshRenderer.material.GetTexture(BRDF_TEX_NAME);
                    Vector2 BRDFTexScaleCurrent = skinnedMeshRenderer.material.GetTextureScale(BRDF_TEX_NAME);
                    Vector2 BRDFTexOffsetCurrent = skinnedMeshRenderer.material.GetTextureOffset(BRDF_TEX_NAME);
                    Texture MaskTexCurrent = skinnedMeshRenderer.material.GetTexture(MASK_TEX_NAME);
                    Vector2 MaskTexScaleCurrent = skinnedMeshRenderer.material.GetTextureScale(MASK_TEX_NAME);
                    Vector2 MaskTexOffsetCurrent = skinnedMeshRenderer.material.GetTextureOffset(MASK_TEX_NAME);
                    float FresnelStrengthCurrent = skinnedMeshRenderer.material.GetFloat(FRESNEL_STRENGTH_NAME);
                    Vector4 SDFParamsCurrent = skinnedMeshRenderer.material.GetVector(SDF_PARAMS_NAME);
                    Color NumColorCurrent = skinnedMeshRenderer.material.GetColor(NUM_COLOR_NAME);
                    Color SDFColorCurrent = skinnedMeshRenderer.material.GetColor(SDF_COLOR_NAME);
                    Vector4 SDFVariationsCurrent = skinnedMeshRenderer.material.GetVector(SDF_VARIATIONS_NAME);

                    // Overwrite with New Values
                    Material outlineMaterial = mOutlinePlayerMaterial;
                    outlineMaterial.SetTexture(MAIN_TEX_NAME, mainTexCurrent);
                    outlineMaterial.SetTextureScale(MAIN_TEX_NAME, mainTexScaleCurrent);
                    outlineMaterial.SetTextureOffset(MAIN_TEX_NAME, mainTexOffsetCurrent);
                    outlineMaterial.SetTexture(BRDF_TEX_NAME, BRDFTexCurrent);
                    outlineMaterial.SetTextureScale(BRDF_TEX_NAME, BRDFTexScaleCurrent);
                    outlineMaterial.SetTextureOffset(BRDF_TEX_NAME, BRDFTexOffsetCurrent);
                    outlineMaterial.SetTexture(MASK_TEX_NAME, MaskTexCurrent);
                    outlineMaterial.SetTextureScale(MASK_TEX_NAME, MaskTexScaleCurrent);
                    outlineMaterial.SetTextureOffset(MASK_TEX_NAME, MaskTexOffsetCurrent);
                    outlineMaterial.SetFloat(FRESNEL_STRENGTH_NAME, FresnelStrengthCurrent);
                    outlineMaterial.SetVector(SDF_PARAMS_NAME, SDFParamsCurrent);
                    outlineMaterial.SetColor(NUM_COLOR_NAME, NumColorCurrent);
                    outlineMaterial.SetColor(SDF_COLOR_NAME, SDFColorCurrent);
                    outlineMaterial.SetVector(SDF_VARIATIONS_NAME, SDFVariationsCurrent);

                    skinnedMeshRenderer.material = outlineMaterial;

                    // Set here and cleared again by the default case, so the final state reflects
                    // whether the last renderer got a valid speed colour.
                    bSetValidOutlineState = true;

                    switch (ballSpeed)
                    {
                        case ZendaTro.BallSpeed.Slow:
                            skinnedMeshRenderer.material.SetColor(OUTLINE_COLOR_NAME, OUTLINE_SLOW_COLOR);
                            break;
                        case ZendaTro.BallSpeed.Medium:
                            skinnedMeshRenderer.material.SetColor(OUTLINE_COLOR_NAME, OUTLINE_MEDIUM_COLOR);
                            break;
                        case ZendaTro.BallSpeed.Fast:
                            skinnedMeshRenderer.material.SetColor(OUTLINE_COLOR_NAME, OUTLINE_FAST_COLOR);
                            break;
                        default:
                            skinnedMeshRenderer.material.SetColor(OUTLINE_COLOR_NAME, OUTLINE_INVALID_COLOR);
                            bSetValidOutlineState = false;
                            break;
                    }

                    skinnedMeshRenderer.material.SetFloat(OUTLINE_ANIMATION_SPEED_NAME, OUTLINE_ANIMATION_SPEED);
                    skinnedMeshRenderer.material.SetFloat(OUTLINE_AMOUNT_MAX_NAME, OUTLINE_AMOUNT_MAX);
                    skinnedMeshRenderer.material.SetFloat(OUTLINE_AMOUNT_MIN_NAME, OUTLINE_AMOUNT_MIN);
                }
            }

        }

        /// <summary>
        /// Puts the plain material back on every kicker renderer and clears the flag, so the next
        /// attempt's outline can be applied.
        /// </summary>
        protected void ResetKickerMaterial()
        {
            SkinnedMeshRenderer[] renderers = Kicker.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
            {
                // Overwrite with Original Material
                Material originalMaterial = mDefaultPlayerMaterial;
                skinnedMeshRenderer.material = originalMaterial;
            }

            bSetValidOutlineState = false;
        }

        /// <summary>
        /// Creates the defend-specific subclasses so the casts in SendAnalyticsEvents find the
        /// expected types.
        /// </summary>
        protected override void InitializeAnalyticsData()
        {
            AnalyticsData = new SoccerAnalytics_Data();
            AnalyticsData.ScenarioData = new SoccerAnalytics_ScenarioData_Defend();
            AnalyticsData.Result = new SoccerAnalytics_Result_Defend();
        }
        protected override void SendAnalyticsEvents()
        {
            SoccerAnalytics_ScenarioData_Defend scenarioData = AnalyticsData.ScenarioData  as SoccerAnalytics_ScenarioData_Defend;
            scenarioData.ShotAngle = fShotAngle;
            scenarioData.ShotDistance = fShotDistance;
            scenarioData.ShotSpeed = eCurrentBallSpeed;
            // A new list each time, holding the indices of the zones that were active.
            scenarioData.SaveHintsDisplayed = new List<int>();
            for (int i = 0; i < NUM_ZONES; i++)
            {
                if (bActiveZones[i])
                {
                    scenarioData.SaveHintsDisplayed.Add(i);
                }
            }

            SoccerAnalytics_Result_Defend resultData = AnalyticsData.Result as SoccerAnalytics_Result_Defend;
            resultData.UserSwipeDirection = eValidSwipeDirection;
            resultData.BallShotDirection = eCurrentBallDirection;
            resultData.TimeOfSwipe = fTimeOfValidSwipe;
            TranslateResultToAnalyticResult(SaveAttemptResult, ref resultData);

            base.SendAnalyticsEvents();
        }

        /// <summary>
        /// Maps the feedback to an analytics result: SAVE and DEFEND count as success, and NONE and
        /// NOSWIPE as no valid input. COUNT has no case and leaves Result unchanged.
        /// </summary>
        protected void TranslateResultToAnalyticResult(ResultFeedback attemptResult, ref SoccerAnalytics_Result_Defend resultData)
        {
            switch (attemptResult)
            {
                case ResultFeedback.SAVE:
                case ResultFeedback.DEFEND:
                    resultData.Result = SoccerAnalytics_Result.ResultType.Success;
                    break;
                case ResultFeedback.NONE:
                case ResultFeedback.NOSWIPE:
                    resultData.Result = SoccerAnalytics_Result.ResultType.Fail_NoValidInput;
                    break;
                case ResultFeedback.TOOEARLY:
                    resultData.Result = SoccerAnalytics_Result.ResultType.Fail_EarlySwipe;
                    break;
                case ResultFeedback.TOOLATE:
                    resultData.Result = SoccerAnalytics_Result.ResultType.Fail_LateSwipe;
                    break;
                case ResultFeedback.WRONGDIRECTION:
                    resultData.Result = SoccerAnalytics_Result.ResultType.Fail_WrongSwipe;
                    break;
            }
        }

        /// <summary>
        /// Also shows or hides the goalie and the interceptor with the other interactive
        /// characters.
        /// </summary>
        protected override void EnableAllInteractiveCharacters(bool enable)
        {
            base.EnableAllInteractiveCharacters(enable);

            AIGoalie.SetActive(enable);
            KickInterceptor.SetActive(enable);
        }

        /// <summary>
        /// Weight for a speed at the current difficulty. The SortedDictionary indexer throws
        /// KeyNotFoundException when that speed has no entry.
        /// </summary>
        public int GetBallSpeedChance(ZendaTro.BallSpeed ballSpeed)
        {
            ZendaTro.DifficultyLevel dLevel = GetDifficultyLevel();
            SortedDictionary<ZendaTro.BallSpeed, int> loadedShotSpeeds = Util.Tuning.KickInterceptorGames.ShotSpeedWeights[dLevel];
            int ballSpeedChance = loadedShotSpeeds[ballSpeed];
            return ballSpeedChance;
        }

        /// <summary>
        /// True when the difficulty's KnowBallSpeed says so, or when only one speed has a positive
        /// weight so the speed is certain anyway. For example, weights Slow 0, Medium 100, Fast 0
        /// count one speed, so the result is true.
        /// </summary>
        public bool ShouldShowCorrectBall()
        {
            int numSpeedsWithChance = 0;
            bool knowBallSpeed = Util.Tuning.KickInterceptorGames.KnowBallSpeed[GetDifficultyLevel()];
            for (ZendaTro.BallSpeed ballSpeed = ZendaTro.BallSpeed.Slow; ballSpeed < ZendaTro.BallSpeed.Count; ballSpeed++)
            {
                if(GetBallSpeedChance(ballSpeed) > 0)
                {
                    numSpeedsWithChance++;
                }
            }

            if (numSpeedsWithChance == 1)
            {
                knowBallSpeed = true;
            }
            return knowBallSpeed;
        }

        /// <summary>
        /// Called through the shooter's OnKick. It ends GameFlow's first wait loop and returns the
        /// time scale to 1.
        /// </summary>
        public void KickEvent()
        {
            bWaitingForKick = false;
            SetTimeScale(1.0f);
        }
    }
}
