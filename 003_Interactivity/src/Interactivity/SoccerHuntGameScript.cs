/*
 * Runs a target-hunt kicking game. A ball sits at a fixed start point, and a row of characters is
 * spawned across the screen at a fixed depth. The player flicks from near the ball to kick it
 * toward the row. GameFlow drives the attempt as a coroutine: setup, preamble, an optional
 * external hold, an attempt loop, then result and celebration cutscenes with fades. A flick kicks
 * the ball and disables input. Input comes back when the ball is respawned, either because a
 * target's hit event set resetRequired or because the ball passed beyond the row. Each hit adds
 * the target's value to Score, which is shown at the end and in a debug GUI box.
 */
using dortelor.tech;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Interactivity
{
    public class SoccerHuntGameScript : SoccerGameScript
    {
        public bool DEBUG_SPEW;
        /// <summary>
        /// Hit Decal object for the Ball.
        /// </summary>
        public GameObject BallHitDecalObj;
        
        /// <summary>
        /// The touch trail object for input.
        /// </summary>
        public GameObject touchTrail;

        /// <summary>
        /// The camera to use for the in game projection.
        /// </summary>
        public Camera orthoCamera;

        /// <summary>
        /// Should this be a cele. reel over a game?
        /// </summary>
        public bool CelebrationOnly;

        /// <summary>
        /// The script which captures the screen flick(s) and sends an input event.
        /// </summary>
        public FlickScript InputScript;

        /// <summary>
        /// The score of the current player.
        /// </summary>
        private int Score;

        /// <summary>
        /// Set by the target-hit handler and consumed on the next Update, so the ball is replaced
        /// outside the hit callback.
        /// </summary>
        private bool resetRequired;

        /// <summary>
        /// Spawn point of every new ball; CheckBallMissed also measures forward distance from here.
        /// </summary>
        private Vector3 BallStartPos = new Vector3(-21, 0, 0);
        /// <summary>
        /// Depth from the camera at which the target row is projected when it is spawned.
        /// </summary>
        private float TargetRowDistance = 30.0f;
        /// <summary>
        /// Extra distance past the row before a ball counts as missed: 30 + 5 = 35 units forward.
        /// </summary>
        private float BallCrossThreshold = 5.0f;


        /// <summary>
        /// Subscribers receive a callback that they must call to let GameFlow continue; until then
        /// the time scale is held near zero.
        /// </summary>
        public event Action<Action> OnPreambleEnd;
        public event Action OnPreambleEnd_Update;

        /// <summary>
        /// If this is non-null and returns true, the attempt is not started.
        /// </summary>
        public Func<bool> ShouldPauseTillKick;

        /// <summary>
        /// Max Height the ball can travel.
        /// </summary>
        protected float mBallTopY;

        /// <summary>
        /// Offset to min flick length due to bigger screen or retina.
        /// </summary>
        protected float mMinSwipeY;
        /// <summary>
        /// Min Max X extents of the ball.
        /// </summary>
        protected float mBallXMax, mBallXMin;

        protected CameraBlend mCameraBlender;

        protected RectTransform TimerSprite;
        protected float fTimerRealTimeElapsed;
        protected bool playedTimerFinishedAudio;

        /// <summary>
        /// The wind strength for the current attempt.
        /// </summary>
        protected int mWindStrength;
        /// <summary>
        /// Offset to GUI to position the buttons within the free space.
        /// </summary>
        protected float GUI_OFFSET;

        protected GameObject WindIndicator;
        protected GameObject WindEffects;

        protected SoccerAnalytics_Result.ResultType ResultForAnalytics;

        protected override void Awake()
        {
            base.Awake();
        }

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        public override void EndGame()
        {
            base.EndGame();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        protected override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
        }

        protected override GameObject GetSelectedCharacterGameObject(int teamType)
        {
            return null;
        }

        protected override void Update()
        {
            if(resetRequired)
            {
                // Respawns the ball and rebuilds the flick window around its new screen position.
                ResetBallPos();
                SetInputEnabled(true);
                resetRequired = false;
            }

            base.Update();
        }

        /// <summary>
        /// The State Machine.
        /// </summary>
        protected override IEnumerator GameFlow()
        {
            //skip 1 frame to make sure everything is in place.
            yield return null;

            bool okayToContinue = false;
            Action allowContinue = () =>
            {
                okayToContinue = true;
            };

            Debug.Log("Start of GameFlow - " + this);
            SetupNewAttempt();

            // The camera is off while PostSetupNewAttempt runs and is re-enabled straight after.
            InteractivityCamera.enabled = false;
            PostSetupNewAttempt();

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin CardBattle");
            InteractivityCamera.enabled = true;
            BallLogger.LogStep("End CardBattle");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Preamble");
            SetTimeScale(1.0f);
            var inPreamble = true;
            // Runs Preamble_Update once per frame until it returns false. Here it returns false at
            // once, so no frame is spent.
            while (inPreamble)
            {
                inPreamble = Preamble_Update();
                if (inPreamble)
                {
                    yield return null;
                }
            }

            var waitingForPreambleTimeScale = true;
            Action timeScaleCB = () =>
            {
                waitingForPreambleTimeScale = false;
            };

            // Preamble_End must invoke the callback or GameFlow waits here forever. This class
            // invokes it immediately.
            Preamble_End(timeScaleCB);
            while (waitingForPreambleTimeScale)
            {
                yield return null;
            }
            BallLogger.LogStep("End Preamble");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            if (OnPreambleEnd != null)
            {
                // The flag is reset before handing allowContinue out, so a leftover true cannot
                // skip the hold.
                okayToContinue = false;
                OnPreambleEnd(allowContinue);

                while (!okayToContinue)
                {
                    // Re-applied every frame while waiting, which keeps the game almost frozen
                    // until a subscriber calls allowContinue.
                    SetTimeScale(NEARLY_ZERO);
                    if (OnPreambleEnd_Update != null)
                    {
                        OnPreambleEnd_Update();
                    }

                    yield return null;
                }
            }

            // Input is only enabled here, after the preamble, so flicks made earlier are not
            // accepted.
            SetInputEnabled(true);

            fTimeElapsed = 0.0f;
            var inAttempt = true;
            while (inAttempt)
            {
                inAttempt = WaitForAttemptFinish_Update();
                yield return null;

                // Checked after each frame of the attempt. A ball more than 35 units forward of
                // its start is respawned and can be kicked again.
                if (CheckBallMissed())
                {
                    ResetBallPos();
                    SetInputEnabled(true);
                }
            }

            AnnounceResult();

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Result");

            yield return GameScriptCoroutine("KickBlend1", Fade(true, timeToFade));

            // WindEffects and WindIndicator are used without null checks, so both must be assigned
            // by this point.
            WindEffects.SetActive(false);
            WindIndicator.SetActive(false);

            EnableAllInteractiveCharacters(false);
            ScoreDisplay.text = Score.ToString();
            ScoreDisplay.gameObject.SetActive(true);

            if (!CelebrationOnly)
            {
                // The cutscene type depends on whether the attempt succeeded; the fade-in only
                // runs if a cutscene actually started.
                PlayCutscene(InteractiveGameSuccess.DidSucceed() ? NISPlayer.NISType.Success : NISPlayer.NISType.FailShortLong);
                if (cutscenePlayer.IsNISPlaying())
                {
                    yield return GameScriptCoroutine("KickBlend2", Fade(false, timeToFade));
                }
            }

            // Waits for the cutscene and starts a fade-out once less than timeToFade remains.
            while (cutscenePlayer.IsNISPlaying())
            {
                bool faded = false;
                if (cutscenePlayer.GetCutsceneTimeRemaining() < timeToFade && !faded)
                {
                    yield return GameScriptCoroutine("KickBlend3", Fade(true, timeToFade));
                    faded = true;
                }
                else
                {
                    yield return null;
                }
            }

            cutscenePlayer.ResetNISObjects();

            // The goal label and celebration cutscene play only on success; the following loop
            // fades out the same way.
            if (InteractiveGameSuccess.DidSucceed())
            {
                FeedbackLabel.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_GOAL");
                FeedbackLabel.gameObject.SetActive(true);
                
                PlayCutscene(NISPlayer.NISType.Celebration);
                if (cutscenePlayer.IsNISPlaying())
                {
                    yield return GameScriptCoroutine("KickBlend4", Fade(false, timeToFade));
                }
            }

            while (cutscenePlayer.IsNISPlaying())
            {
                bool faded = false;
                if (cutscenePlayer.GetCutsceneTimeRemaining() < timeToFade && !faded)
                {
                    yield return GameScriptCoroutine("KickBlend5", Fade(true, timeToFade));
                    faded = true;
                }
                else
                {
                    yield return null;
                }
            }

            yield return null;

            ScoreDisplay.gameObject.SetActive(false);
            FeedbackLabel.gameObject.SetActive(false);

            cutscenePlayer.ResetNISObjects();
            EnableAllInteractiveCharacters(true);

            BallLogger.LogStep("End Result");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            // AttemptOver runs after all cutscene objects are reset and the characters are enabled
            // again.
            AttemptOver();
            System.GC.Collect();

            BallLogger.LogStep("End Interactive Moment");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
        }

        public void SetInputEnabled(bool inputEnabled)
        {
            InputScript.SetInputEnabled(inputEnabled);
            InputScript.Reset();

            if (inputEnabled)
            {
                // Requires a ball instance, so ResetBallPos must run before input is enabled.
                Vector3 ballScreenLoc = InteractivityCamera.WorldToScreenPoint(Ball.GetInstance().transform.position);
                // The valid start box extends 6% of screen height and 5% of width around the ball.
                // On 1920x1080 that is ±64.8 px vertically and ±96 px horizontally.
                float maxOffset = ballScreenLoc.y + Screen.height * 0.06f;
                float minOffset = ballScreenLoc.y - Screen.height * 0.06f;
                float rightOffset = ballScreenLoc.x + Screen.width * 0.05f;
                float leftOffset = ballScreenLoc.x - Screen.width * 0.05f;

                FlickScript.FlickParameters flickParams = new FlickScript.FlickParameters();
                flickParams.ValidStartMin = new Vector3(leftOffset, minOffset, 0);
                flickParams.ValidStartMax = new Vector3(rightOffset, maxOffset, 0);
                // A flick must be at least 20% of screen height long (216 px at 1080) and last at
                // most 0.2.
                flickParams.MinLength = 0.2f * Screen.height;
                flickParams.MaxTime = 0.2f;
                flickParams.OnFlickComplete = MainFlickComplete;
                InputScript.SetSwipeParameters(flickParams);

                // These debug lines trace the four edges of the valid start box in world space and
                // stay visible for 5 seconds.
                Vector3 top = InteractivityCamera.ScreenToWorldPoint(new Vector3(0, maxOffset, 1));
                Vector3 bottom = InteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, maxOffset, 1));
                Debug.DrawLine(top, bottom, Color.blue, 5);

                top = InteractivityCamera.ScreenToWorldPoint(new Vector3(0, minOffset, 1));
                bottom = InteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, minOffset, 1));
                Debug.DrawLine(top, bottom, Color.yellow, 5);

                top = InteractivityCamera.ScreenToWorldPoint(new Vector3(rightOffset, 0, 1));
                bottom = InteractivityCamera.ScreenToWorldPoint(new Vector3(rightOffset, Screen.height, 1));
                Debug.DrawLine(top, bottom, Color.blue, 5);

                top = InteractivityCamera.ScreenToWorldPoint(new Vector3(leftOffset, 0, 1));
                bottom = InteractivityCamera.ScreenToWorldPoint(new Vector3(leftOffset, Screen.height, 1));
                Debug.DrawLine(top, bottom, Color.blue, 5);
            }
        }

        private void MainFlickComplete(Vector3 flickStart, Vector3 flickEnd, float flickTime, FlickScript.FlickEndReason endReason)
        {
            // Flicks ended externally or by timeout do not kick.
            if (endReason != FlickScript.FlickEndReason.ExternalEnd &&
                    endReason != FlickScript.FlickEndReason.TimeOut)
            {
                Ray ray = InteractivityCamera.ScreenPointToRay(flickStart);
                RaycastHit hit;
                // A flick point over empty space falls back to the ball for the start, and to the
                // same distance along the ray for the end; else the direction depends on geometry
                // under both points.
                Vector3 source = Physics.Raycast(ray, out hit) ? hit.point : Ball.GetInstance().transform.position;

                ray = InteractivityCamera.ScreenPointToRay(flickEnd);
                // The end point is raycast into the scene the same way as the start point.
                Vector3 target = Physics.Raycast(ray, out hit) ? hit.point : ray.GetPoint(Vector3.Distance(ray.origin, source));

                Vector3 dir = (target - source).normalized;
                // The kick speed is fixed and does not depend on flick length or time.
                float speed = 30;

                // Zero, so Kick receives no random deviation: a zero direction and a magnitude of
                // 0.
                Vector3 randomDir = Vector3.zero;

                Ball script = Ball.GetInstance().GetComponent<Ball>();
                script.Kick(dir, speed, randomDir.normalized, randomDir.magnitude);

                // Input is disabled after each kick until the ball is respawned.
                SetInputEnabled(false);
            }
        }

        protected override bool Preamble_Update()
        {
            return false;
        }

        protected override void Preamble_End(Action timeScaleCB)
        {
            timeScaleCB();
        }

        protected override void PlayCutscene(NISPlayer.NISType type)
        {
            base.PlayCutscene(type);
        }

        public override void EndCutscene()
        {
            base.EndCutscene();

            // Restores the SimPresMute audio category to full volume, if it exists.
            var cat = AudioController.GetCategory("SimPresMute");
            if (cat != null)
            {
                cat.Volume = 1.0f;
            }

            FeedbackLabel.gameObject.SetActive(false);
        }
        
        protected override bool WaitForAttemptFinish_Update()
        {
            return true;
        }

        public void CameraBlendOver()
        {
        }

        protected override void AttemptStarted(bool bGoodUserInput)
        {
            // While the callback returns true, the base AttemptStarted is not called.
            if(ShouldPauseTillKick != null && ShouldPauseTillKick())
            {

            }
            else
            {
                base.AttemptStarted(bGoodUserInput);
            }
        }

        protected override void SetupNewAttempt()
        {
            // Characters are repopulated into the instance lists before base.SetupNewAttempt,
            // which then parks and resets them.
            ResetCharacterInstances();

            PopulateBackgroundCharacters(playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);
            PopulateBackgroundCharacters(opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);

            ReplaceCharacterModels(null, null);

            base.SetupNewAttempt();

            // Score restarts at zero for every attempt.
            Score = 0;

            ResetBallPos();

            // Projects the bottom-left and bottom-right screen corners to depth 30, then flattens
            // both to y = 0, giving a row as wide as the view at that depth.
            Vector3 leftmostTargetLocation = InteractivityCamera.ScreenToWorldPoint(new Vector3(0, 0, TargetRowDistance));
            Vector3 rightmostTargetLocation = InteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, TargetRowDistance));
            leftmostTargetLocation.y = 0;
            rightmostTargetLocation.y = 0;

            Vector3 rowStep = leftmostTargetLocation - rightmostTargetLocation;
            float rowDistance = rowStep.magnitude;
            rowStep /= rowDistance;

            float[] minMaxStepDistance = new float[2] { 3, 8 };

            // Targets are placed at random gaps of 3 to 8 units along the row until the next
            // position would pass the row's length. For example, on a 20-unit row, gaps of 5, 7
            // and 6 place targets at 5, 12 and 18; the next gap ends the loop.
            float step = Mathf.Lerp(minMaxStepDistance[0], minMaxStepDistance[1], GetRandomValue());
            while (step < rowDistance)
            {
                SpawnHuntTargetCharacter(leftmostTargetLocation, rightmostTargetLocation, step);
                step += Mathf.Lerp(minMaxStepDistance[0], minMaxStepDistance[1], GetRandomValue());
            }
        }

        protected override void AttemptOver()
        {
            // Camera tracking is stopped and flick state cleared before the base ends the attempt.
            CameraTracking tracking = InteractivityCamera.GetComponent<CameraTracking>();
            if (tracking)
            {
                tracking.StopTracking();
            }

            InputScript.Reset();

            base.AttemptOver();
        }

        protected override void OnGUI()
        {
            // Drawn only while the game runs and only when not started from match flow.
            if (bGameRunning && mInputData != null && !mInputData.IsFromMatchFlow)
            {
                base.OnGUI();

                float Width = Screen.width * .2f;
                float Height = Screen.height * .075f;
                float ScreenShotButtonHeight = Screen.height * .05f;
                float initialY = 0f;


                // Places the score box below a band of two button heights: 15% of screen height,
                // or 162 px at 1080.
                GUI_OFFSET = Height * 2;


                GUI.Box(new Rect(0, initialY + GUI_OFFSET, Width, ScreenShotButtonHeight), "Score: " + Score);
            }
        }

        private float GetRandomValue()
        {
            return UnityEngine.Random.value;
        }

        public enum GuyTypes
        {
            Bad,
            Neutral,
            Good,
            Great,
            Count
        }

        /// <summary>
        /// Spawns one target at distFromStart along the line from startPos toward endPos and faces
        /// it toward endPos. The type is picked from relative weights of 2, 4, 3 and 1 for Bad,
        /// Neutral, Good and Great.
        /// </summary>
        private GameObject SpawnHuntTargetCharacter(Vector3 startPos, Vector3 endPos, float distFromStart)
        {
            // random selection of people.
            hhSortedDictionary<GuyTypes, int> distributionOfTypes = new hhSortedDictionary<GuyTypes, int>();
            distributionOfTypes[GuyTypes.Bad] = 2;
            distributionOfTypes[GuyTypes.Neutral] = 4;
            distributionOfTypes[GuyTypes.Good] = 3;
            distributionOfTypes[GuyTypes.Great] = 1;

            hhSortedDictionary<GuyTypes, int> targetValues = new hhSortedDictionary<GuyTypes, int>();
            // Every type is worth 1, so each hit adds exactly 1 to Score whatever the type.
            targetValues[GuyTypes.Bad] = 1;
            targetValues[GuyTypes.Neutral] = 1;
            targetValues[GuyTypes.Good] = 1;
            targetValues[GuyTypes.Great] = 1;


            GameObject huntTargetInstance = null;

            // Count is not in the weight table, so only the four real types are picked.
            GuyTypes type = random.DiscretePDF(distributionOfTypes)[0];
            switch (type)
            {
                // Bad and Neutral targets are copies of a random team player; Good and Great are
                // copies of a random defender.
                case GuyTypes.Bad:
                case GuyTypes.Neutral:
                    {
                        //attacker type character
                        int index = UnityEngine.Random.Range(0, allTeamPlayerInstances.Count);//Select Random Attacker
                        var randomPrefab = allTeamPlayerInstances[index];

                        huntTargetInstance = Instantiate(randomPrefab) as GameObject;
                    }
                    break;
                case GuyTypes.Good:
                case GuyTypes.Great:
                    {
                        //defender type character
                        int index = UnityEngine.Random.Range(0, allDefenderInstances.Count);
                        var randomPrefab = allDefenderInstances[index];

                        huntTargetInstance = Instantiate(randomPrefab) as GameObject;
                    }
                    break;
            }


            if (huntTargetInstance != null)
            {
                // Parented under tempObjects, the same parent the ball uses.
                huntTargetInstance.transform.SetParent(tempObjects);

                DefenderScript defendScript = huntTargetInstance.GetComponent<DefenderScript>();
                // DefenderScript is removed and HuntTarget added, so the copy reacts to the ball
                // as a target and raises OnTargetHit.
                GameObject.Destroy(defendScript);

                huntTargetInstance.AddComponent<HuntTarget>();
                HuntTarget hunt = huntTargetInstance.GetComponent<HuntTarget>();
                hunt.TouchBallEvent += OnTargetHit;
                hunt.TargetValue = targetValues[type];
                hunt.StartOfRow = startPos;
                hunt.EndOfRow = endPos;

                Vector3 dir = (endPos - startPos).normalized;
                huntTargetInstance.transform.position = startPos + (dir * distFromStart);

                huntTargetInstance.transform.LookAt(endPos);
            }

            return huntTargetInstance;
        }

        private void OnTargetHit(GameObject objectHit, GameObject ball, Vector3 hitPos)
        {
            HuntTarget hitTarget = objectHit.GetComponent<HuntTarget>();
            // The hit target's value is added to Score, then the ball is flagged for replacement
            // on the next Update.
            Score += hitTarget.TargetValue;

            resetRequired = true;
        }

        private bool CheckBallMissed()
        {
            GameObject ball = Ball.GetInstance();

            // Only the ball's movement along the camera's forward axis counts; sideways motion
            // never marks a miss.
            float forwardDist = Vector3.Dot(ball.transform.position - BallStartPos, InteractivityCamera.transform.forward);
            return forwardDist > (TargetRowDistance + BallCrossThreshold);
        }

        private void ResetBallPos()
        {
            GameObject ball = Ball.GetInstance();
            if (ball != null)
            {
                // Destroyed immediately rather than at the end of the frame, so the old and new
                // balls never coexist.
                DestroyImmediate(ball);
            }

            Vector3 position = BallStartPos;
            Quaternion identity = Quaternion.identity;

            // A fresh ball is spawned at BallStartPos with no rotation.
            ball = Instantiate(BallPrefab, position, identity) as GameObject;
            ball.transform.SetParent(tempObjects);
        }

        protected override void InitializeAnalyticsData()
        {
            // Uses the hunt-specific subclasses so the base SendAnalyticsEvents has objects to
            // fill.
            AnalyticsData = new SoccerAnalytics_Data();
            AnalyticsData.ScenarioData = new SoccerAnalytics_ScenarioData_SoccerHunt();
            AnalyticsData.Result = new SoccerAnalytics_Result_SoccerHunt();
        }

        protected override void SendAnalyticsEvents()
        {
            base.SendAnalyticsEvents();
        }

        public class SoccerAnalytics_Result_SoccerHunt : SoccerAnalytics_Result
        {
        }
        
        public class SoccerAnalytics_ScenarioData_SoccerHunt : SoccerAnalytics_ScenarioData
        {

        }
    }
}
