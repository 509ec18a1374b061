/*
 * Runs one corner-kick attempt: it sets up characters, ball and a tap target, plays a preamble
 * cutscene, then launches a curving ball toward the camera. A target tracks the ball during a
 * timed window, and the player's tap is judged in OnGUI. The game then plays win or lose
 * cutscenes, and a celebration on success, before fading out. GameFlow, Update/UpdateTarget and
 * OnGUI share state through mIsTargetOn, mIsTargetOnBall, mBeforeTargetShown and bInputEnabled.
 * SetupNewAttempt must create the ball and TargetInstance before SetupGameplaySection repositions
 * them. Awake must fill sRESULT_STRINGS before ShowFeedback indexes it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Interactivity
{
    /// <summary>
    /// Corner Kick game script.
    /// </summary>
    public class CornerKickGameScript : SoccerGameScript
    {
        /// ///// member variables begin ///// ///

        // setup object references
        /// <summary>
        /// Receiver opponent object
        /// </summary>
        [SerializeField]
        protected GameObject ReceiverOpponent;

        /// <summary>
        /// Receiver player object
        /// </summary>
        [SerializeField]
        protected GameObject ReceiverPlayer;

        /// <summary>
        /// Goalie opponent object
        /// </summary>
        [SerializeField]
        protected GameObject GoalieOpponent;

        /// <summary>
        /// Goalie player object
        /// </summary>
        [SerializeField]
        protected GameObject GoaliePlayer;

        /// <summary>
        /// Target prefab object
        /// </summary>
        [SerializeField]
        protected GameObject TargetPrefab;

        /// <summary>
        /// Ball hit decal obj.
        /// </summary>
        [SerializeField]
        protected GameObject BallHitDecalObj;

        /// <summary>
        /// The target instance.
        /// </summary>
        protected GameObject TargetInstance;

        /// <summary>
        /// The target on ball.
        /// </summary>
        protected bool mIsTargetOnBall;

        /// <summary>
        /// The target on.
        /// </summary>
        protected bool mIsTargetOn;

        /// <summary>
        /// The time target is on.
        /// </summary>
        protected float mTimeTargetIsOn;

        /// <summary>
        /// The time to target appear.
        /// </summary>
        protected float mTimeToTargetAppear;

        /// <summary>
        /// The b input enabled.
        /// </summary>
        protected bool bInputEnabled;

        /// <summary>
        /// The b before target shown.
        /// </summary>
        protected bool mBeforeTargetShown;

        /// ///// member variables end ///// ///

        private string[] sRESULT_STRINGS;

        /// <summary>
        /// Member order sets the table index: PERFECT is 0 through MISS at 6. Count is 7, the
        /// length of sRESULT_STRINGS. Invalid (-1) lies outside that table.
        /// </summary>
        protected enum CornerKickResult
        {
            Invalid = -1,
            PERFECT,
            GREAT,
            GOOD,
            TOOEARLY,
            TOOLATE,
            CLOSE,
            MISS,

            Count
        }

        //
        // Unity Lifecycle & Events
        //

#region Unity Lifecycle & Events

        protected override void Awake()
        {
            Debug.Log("Awake - " + ToString());
            base.Awake();

            // One localized line per scored result, built in enum order so a result's integer
            // value can index the array directly.
            sRESULT_STRINGS = new string[(int)CornerKickResult.Count];
            for (int i = 0; i < (int)CornerKickResult.Count; i++)
            {
                // The enum's ToString gives the member name. For example, i = 3 gives "TOOEARLY",
                // so the term looked up is "Interactivity/INTERACTIVITY_FEEDBACK_TOOEARLY".
                string resultInfo = ((CornerKickResult)i).ToString();
                sRESULT_STRINGS[i] = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_" + resultInfo);
            }
        }

        /// <summary>
        /// Returns the selected character game object.
        /// </summary>
        /// <returns>The selected character game object.</returns>
        /// <param name="teamType">Team type.</param>
        protected override GameObject GetSelectedCharacterGameObject(int teamType)
        {
            // Team type 1 selects the opposing receiver, and every other value falls back to the
            // player's receiver.
            GameObject obj = ReceiverPlayer;
            if (teamType == 1)
            {
                obj = ReceiverOpponent;
            }

            return obj;
        }

        /// <summary>
        /// Populates the actor table.
        /// </summary>
        protected override void PopulateActorTable()
        {
            base.PopulateActorTable();

            // The kicker is registered under "CornerKicker" as a one-element list, after the base
            // class has filled its own entries.
            List<GameObject> kicker = new List<GameObject>();
            kicker.Add(Kicker);
            actorGOTable.Add("CornerKicker", kicker);
        }
        
        protected override void Start()
        {
            base.Start();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        protected override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
        }

        protected override void Update()
        {
            base.Update();

            UpdateTarget();
        }

#endregion Unity Lifecycle & Events

#region GameFlow logic

        protected override IEnumerator GameFlow()
        {
            yield return null;

            Debug.Log("Start of GameFlow - " + ToString());

            SetupNewAttempt();
            // The camera stays off while the attempt is set up and the preamble preloads, and is
            // re-enabled once loading has finished.
            InteractivityCamera.enabled = false;

            PostSetupNewAttempt();

            // Preload the preamble NIS before loading anything else to ensure it is fully loaded.
            if (InteractivityManager.Get().SkipNisScenes == false && cutscenePlayer.PreloadPreambleNIS(mInputData.Moment, this,
                                                                                                    NISPlayer.NISType.Preamble,
                                                                                                    mInputData.IsFromMatchFlow))
            {
                // Only reached when the preamble was actually preloaded; with SkipNisScenes set,
                // no wait happens here.
                while (NISPlayer.IsLoadingAnimations())
                {
                    yield return null;
                }
            }

            InteractivityCamera.enabled = true;

            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
            BallLogger.LogStep("Begin Preamble");

            SetTimeScale(1f, 0f);
            AudioController.Play("Chant_PreMoment");

            // Clearing the result makes HaveResult false until OnGUI records a tap, which the
            // timing loops below depend on.
            InteractiveGameSuccess.Clear();

            GetBallScript().bTrailOn = false;

            EnableAllInteractiveCharacters(false);

            PlayCutscene(NISPlayer.NISType.Preamble);

            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;
            }
            // The preamble must finish before gameplay starts, so the ball launch happens only
            // after the cutscene ends.
            cutscenePlayer.ResetNISObjects();

            // Launches the ball and picks mTimeToTargetAppear and mTimeTargetIsOn, which the three
            // timed phases below read.
            SetupGameplaySection();

            InteractivityCamera.gameObject.SetActive(true);

            // The target now follows the ball but stays hidden. With mBeforeTargetShown true, a
            // tap in this phase is judged TOOEARLY.
            mIsTargetOnBall = true;
            mIsTargetOn = false;
            mBeforeTargetShown = true;
            bInputEnabled = true;

            // Time is summed from the scaled frame delta, so the phases stretch or shrink with the
            // time scale.
            float timeElapsed = 0;
            float endSectionTime = mTimeToTargetAppear;
            while (timeElapsed < endSectionTime)
            {
                timeElapsed += Time.deltaTime;

                yield return null;
            }

            // The visible window ends at a cumulative time. For example, an appear time of 1.2 and
            // an on-time of 0.8 show the target from 1.2 to 2.0 seconds.
            mIsTargetOn = true;
            mBeforeTargetShown = false;
            endSectionTime += mTimeTargetIsOn;
            // Leaves early as soon as OnGUI has recorded a hit or a miss.
            while (timeElapsed < endSectionTime && !InteractiveGameSuccess.HaveResult())
            {
                timeElapsed += Time.deltaTime;

                yield return null;
            }

            if (InteractiveGameSuccess.HaveResult())
            {
                // After a tap, the target stops tracking the ball and stays visible where it was.
                // Without a tap, it is hidden and later taps count as TOOLATE.
                mIsTargetOnBall = false;
            }
            else
            {
                mIsTargetOn = false;
            }

            // AttemptTimeOutTime is measured from the start of the first phase. If that time has
            // already passed, no extra wait happens, and input stays open until then.
            while (timeElapsed < Util.Tuning.CornerKickGame.AttemptTimeOutTime)
            {
                timeElapsed += Time.deltaTime;

                yield return null;
            }
            mIsTargetOn = false;
            bInputEnabled = false;

            AnnounceResult();

            // GetNISType picks the Win or Lose cutscene from the recorded result.
            PlayCutscene(GetNISType());
            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;
            }
            cutscenePlayer.ResetNISObjects();

            // On success, the score and goal label are shown and the celebration plays. The
            // PlayCutscene override also fires camera flashes and goal audio.
            if (InteractiveGameSuccess.DidSucceed())
            {
                ScoreDisplay.text = GetScore();
                ScoreDisplay.gameObject.SetActive(true);
                FeedbackLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_GOAL");
                FeedbackLabel.gameObject.SetActive(true);

                PlayCutscene(NISPlayer.NISType.Celebration);
            }

            // Fade out if we haven't already
            bool faded = false;

            // This loop only runs while the celebration plays. The fade starts once the remaining
            // time drops below timeToFade, and the faded flag keeps it to one fade.
            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;

                if (cutscenePlayer.GetCutsceneTimeRemaining() < timeToFade && !faded)
                {
                    yield return GameScriptCoroutine("DefendBlend1", Fade(true, timeToFade));
                    faded = true;
                }
            }

            if (!faded)
            {
                // Covers failures and any celebration that ended before its fade began.
                yield return GameScriptCoroutine("DefendBlend2", Fade(true, timeToFade));
            }

            ScoreDisplay.gameObject.SetActive(false);
            FeedbackLabel.gameObject.SetActive(false);

            cutscenePlayer.ResetNISObjects();

            EnableAllInteractiveCharacters(true);

            BallLogger.LogStep("End Result");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");

            // AttemptOver restores the character models swapped in SetupNewAttempt before the base
            // teardown runs.
            AttemptOver();
            System.GC.Collect();

            BallLogger.LogStep("End Interactive Moment");
            BallLogger.LogStep("//////////////////////////////////////////////////////////////////////");
        }

        /// <summary>
        /// Setups the new attempt.
        /// </summary>
        protected override void SetupNewAttempt()
        {
            ResetCharacterInstances();
            EnableAllInteractiveCharacters(false);

            // Add all non keeper players
            teamPlayerInstances.Add(ReceiverPlayer);
            // ReceiverPlayer is in teamPlayerInstances only for this call and is removed straight
            // afterward.
            PopulateBackgroundCharacters(playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);
            teamPlayerInstances.Remove(ReceiverPlayer);

            PopulateBackgroundCharacters(opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);

            // Add the goalie now
            CharacterInitData goalieData = new CharacterInitData();
            // Keeper entries are appended after background population, one for each side, both in
            // slot K.
            goalieData.teamSlot = ZendaTro.TeamSlotType.K;
            goalieData.playerGO = GoaliePlayer;
            playerInitData.Add(goalieData);

            CharacterInitData goalieOpponentData = new CharacterInitData();
            goalieOpponentData.teamSlot = ZendaTro.TeamSlotType.K;
            goalieOpponentData.playerGO = GoalieOpponent;
            opponentInitData.Add(goalieOpponentData);

            // Undone by ResetCharacterModels in AttemptOver.
            ReplaceCharacterModels(Kicker, ReceiverOpponent);

            Quaternion rot = Quaternion.identity;
            // The return value of Instantiate is not kept; the ball is looked up through
            // Ball.GetInstance instead.
            Instantiate(BallPrefab, Vector3.zero, rot);
            GameObject ball = Ball.GetInstance();

            // put target at the ball
            ball.transform.parent = tempObjects;

            // The target starts at the ball, parented with the other temporary objects, and hidden
            // until UpdateTarget shows it.
            TargetInstance = (GameObject)Instantiate(TargetPrefab, ball.transform.position, Quaternion.identity);
            TargetInstance.transform.parent = tempObjects;
            TargetInstance.SetActive(false);

            // Tweak the net trigger based on difficulty
            RefreshTarget();

            // just smaller than backtrack
            TargetInstance.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            // The base setup runs last, after the ball and target exist.
            base.SetupNewAttempt();
        }

        /// <summary>
        /// Setups the gameplay section.
        /// </summary>
        protected virtual void SetupGameplaySection()
        {
            // load values from tuning
            Vector3 ballLaunchPosition = Util.Vector3Tunable(Util.Tuning.CornerKickGame.BallLaunchPosition);
            Vector3 ballLaunchPositionRandomization = Util.Vector3Tunable(Util.Tuning.CornerKickGame.BallLaunchPositionOffset);
            Vector3 ballLaunchTargetOffset = Util.Vector3Tunable(Util.Tuning.CornerKickGame.BallLaunchTargetOffset);
            Vector3 cameraStartPosition = Util.Vector3Tunable(Util.Tuning.CornerKickGame.CameraStartPosition);
            Vector3 cameraLookAtOffset = Util.Vector3Tunable(Util.Tuning.CornerKickGame.CameraLookAtOffset);

            GameObject ball = Ball.GetInstance();
            ball.transform.position = ballLaunchPosition;
            ball.transform.LookAt(cameraStartPosition);

            // One sign is drawn and reused for the target's x offset and for the curve and spin at
            // 438 and 439. With xSign = +1, the offset x stays positive and the curve force points
            // along the ball's -right.
            float xSign = Util.RandSign();

            // we don't want to rotate the curve axis in tutorial so that the ball always appears on-screen
            if (tut_TeachTargetTap() == false)
            {
                // Each sign is drawn independently, so the launch point and target offset can flip
                // on either axis. tut_TeachTargetTap returns false, so this branch always runs.
                ballLaunchPositionRandomization.x *= Util.RandSign();
                ballLaunchPositionRandomization.y *= Util.RandSign();

                ballLaunchTargetOffset.x *= xSign;
                ballLaunchTargetOffset.y *= Util.RandSign();
            }

            // Rotates the ball-local offsets into world space.
            Vector3 ballLaunchPositionOffset = ball.transform.rotation * ballLaunchPositionRandomization;
            Vector3 ballLaunchOffset = ball.transform.rotation * ballLaunchTargetOffset;

            if (mInputData.IsFromMatchFlow == false)
            {
                // display debug rays for outer limits
                Vector3 upperRight = new Vector3(ballLaunchTargetOffset.x, ballLaunchTargetOffset.y, ballLaunchTargetOffset.z);
                // The four debug rays mirror the already sign-flipped offset on x and y, so they
                // mark the corners the target offset can reach. They are drawn from the camera
                // start for 4 seconds, only outside match flow.
                Vector3 upperLeft = new Vector3(-ballLaunchTargetOffset.x, ballLaunchTargetOffset.y, ballLaunchTargetOffset.z);
                Vector3 bottomRight = new Vector3(ballLaunchTargetOffset.x, -ballLaunchTargetOffset.y, ballLaunchTargetOffset.z);
                Vector3 bottomLeft = new Vector3(-ballLaunchTargetOffset.x, -ballLaunchTargetOffset.y, ballLaunchTargetOffset.z);

                upperRight = ball.transform.rotation * upperRight;
                upperLeft = ball.transform.rotation * upperLeft;
                bottomLeft = ball.transform.rotation * bottomLeft;
                bottomRight = ball.transform.rotation * bottomRight;

                Debug.DrawLine(cameraStartPosition, cameraStartPosition + upperRight, Color.white, 4.0f);
                Debug.DrawLine(cameraStartPosition, cameraStartPosition + upperLeft, Color.white, 4.0f);
                Debug.DrawLine(cameraStartPosition, cameraStartPosition + bottomLeft, Color.white, 4.0f);
                Debug.DrawLine(cameraStartPosition, cameraStartPosition + bottomRight, Color.white, 4.0f);
            }

            // Launch ball
            Vector3 launchPosition = ballLaunchPosition + ballLaunchPositionOffset;
            // The ball is aimed near the camera, so it flies toward the viewer.
            Vector3 launchTarget = cameraStartPosition + ballLaunchOffset;
            Debug.DrawLine(launchPosition, launchTarget, Color.cyan, 2.0f);

            // Reset ball physics and orientation
            ball.transform.position = launchPosition;
            // The ball faces its target before PassTo fires it at the tuned launch speed.
            ball.transform.LookAt(launchTarget);

            Ball ballScript = ball.GetComponent<Ball>();
            ballScript.PassTo(launchTarget, Util.Tuning.CornerKickGame.BallLaunchSpeed);

            // The difficulty level is remapped from the Easier..Harder range into t in 0..1. With
            // t = 0.5, Lerp gives the midpoint between the minimum and maximum force and spin.
            float t = Util.RemapToRange((int)GetDifficultyLevel(), (int)GameDifficultyLevel.Easier, (int)GameDifficultyLevel.Harder, 0, 1);

            float curveMagnitude = Mathf.Lerp(Util.Tuning.CornerKickGame.MinCurveForce, Util.Tuning.CornerKickGame.MaxCurveForce, t);
            float spinMagnitude = Mathf.Lerp(Util.Tuning.CornerKickGame.MinSpinSpeed, Util.Tuning.CornerKickGame.MaxSpinSpeed, t);
            // The curve force is opposite to xSign along the ball's right axis, and the spin about
            // (0, 1, 0.5) uses the same sign.
            ballScript.SetForces(ball.transform.right * curveMagnitude * -xSign);
            ballScript.SetSpin(new Vector3(0, 1, 0.5f), -xSign * spinMagnitude);

            InteractivityCamera.transform.position = cameraStartPosition;
            // The camera aims at the unrandomized launch position plus the look offset, so it is
            // not centred on the randomized launch point.
            InteractivityCamera.transform.LookAt(ballLaunchPosition + cameraLookAtOffset);

            // The target is reset at the ball with unit scale; UpdateTarget repositions it every
            // frame once GameFlow sets mIsTargetOnBall.
            TargetInstance.transform.position = ball.transform.position;
            TargetInstance.transform.rotation = Quaternion.identity;
            TargetInstance.transform.localScale = new Vector3(1f, 1f, 1f);
            TargetInstance.transform.LookAt(launchPosition);
            TargetInstance.transform.parent = tempObjects;

            mIsTargetOnBall = false;
            mIsTargetOn = false;
            mBeforeTargetShown = true;
            // Reapplies the difficulty settings to the target's NetTrigger.
            RefreshTarget();

            // Hides the miss marker.
            BallHitDecalObj.SetActive(false);

            // override target spawn time for tutorial
            if (tut_TeachTargetTap() == false)
            {
                // The appear time is drawn so that the window ends no later than
                // TimeBallIsOffscreen. For example, with an on-time of 0.8, an offscreen time of
                // 2.5 and a minimum of 0.5, the target appears between 0.5 and 1.7 seconds.
                mTimeTargetIsOn = GetTimeTargetOn();
                mTimeToTargetAppear = UnityEngine.Random.Range(Util.Tuning.CornerKickGame.MinTimeToTarget, Util.Tuning.CornerKickGame.TimeBallIsOffscreen - mTimeTargetIsOn);
            }
            else
            {

            }
        }

        protected virtual void RefreshTarget()
        {
            // Difficulty is applied only if the target carries a NetTrigger; otherwise this does
            // nothing.
            NetTrigger netTrigger = TargetInstance.GetComponent<NetTrigger>();
            if (netTrigger)
            {
                netTrigger.TargetSetup(GetDifficultyLevel(), GetPercentIntoDifficulty(), true);
            }
        }

        /// <summary>
        /// Called every frame from Update.
        /// </summary>
        protected void UpdateTarget()
        {
            // update target location if we are still tracking the ball
            if (TargetInstance != null)
            {
                // Visibility mirrors mIsTargetOn each frame, so GameFlow only needs to set the
                // flag.
                TargetInstance.SetActive(mIsTargetOn);

                if (mIsTargetOnBall)
                {
                    // move target instance along camera ray at some distance between camera and ball
                    GameObject ball = Ball.GetInstance();
                    // The target sits TargetDistance along the camera-to-ball direction. With the
                    // camera at the origin, the ball at (0,0,10) and a distance of 3, it lands at
                    // (0,0,3). OnGUI projects taps to the same distance, so both lie on one sphere
                    // around the camera.
                    Vector3 vec = ball.transform.position - InteractivityCamera.transform.position;
                    Vector3 pos = InteractivityCamera.transform.position + vec.normalized * Util.Tuning.CornerKickGame.TargetDistance;
                    TargetInstance.transform.position = pos;

                    TargetInstance.transform.LookAt(InteractivityCamera.transform.position);
                }
            }
        }

        #endregion GameFlow logic

        /// <summary>
        /// Plays the cutscene.
        /// </summary>
        /// <param name="type">Type.</param>
        protected override void PlayCutscene(NISPlayer.NISType type)
        {
            base.PlayCutscene(type);

            // Flashes and goal audio play only for a successful celebration. The two clips play
            // only when the SimPresMute category exists, which is then muted.
            if (type == NISPlayer.NISType.Celebration &&
                InteractiveGameSuccess.DidSucceed())
            {
                TriggerCameraFlashes(true);

                AudioCategory category = AudioController.GetCategory("SimPresMute");
                if (category != null)
                {
                    category.Volume = 0.0f;
                    AudioController.Play("GoalPresentation");
                    AudioController.Play("GoalPresentationPlayer");
                }
            }
        }

        /// <summary>
        /// Ends the cutscene.
        /// </summary>
        public override void EndCutscene()
        {
            base.EndCutscene();

            // Restores the category muted in PlayCutscene and hides the goal label.
            AudioCategory category = AudioController.GetCategory("SimPresMute");
            if (category != null)
            {
                category.Volume = 1.0f;
            }

            FeedbackLabel.gameObject.SetActive(false);
            TriggerCameraFlashes(false);
        }

        /// <summary>
        /// Triggers the camera flashes.
        /// </summary>
        /// <param name="activate">If set to <c>true</c> activate.</param>
        private void TriggerCameraFlashes(bool activate)
        {
            // Every object tagged CameraFlashes is switched; tagged objects without a
            // ParticleSystem are skipped.
            GameObject[] cameraFlashes = GameObject.FindGameObjectsWithTag("CameraFlashes");

            if (cameraFlashes.Length > 0)
            {
                for (int i = 0; i < cameraFlashes.Length; i++)
                {
                    ParticleSystem emitter = cameraFlashes[i].GetComponent<ParticleSystem>();

                    if (emitter != null)
                    {
                        if (activate)
                        {
                            emitter.Play();
                        }
                        else
                        {
                            emitter.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Posts the setup new attempt.
        /// </summary>
        protected override void PostSetupNewAttempt()
        {
            // The ball is placed at the tuned launch position, read element by element, so it is
            // visible during the preamble. SetupGameplaySection moves it again later.
            base.PostSetupNewAttempt();

            // position ball to be visible by player
            Vector3 ballPosition = new Vector3(Util.Tuning.CornerKickGame.BallLaunchPosition[0],
                                               Util.Tuning.CornerKickGame.BallLaunchPosition[1],
                                               Util.Tuning.CornerKickGame.BallLaunchPosition[2]);
            Ball.GetInstance().transform.position = ballPosition;
        }

        private float GetTimeTargetOn()
        {
            // The difficulty level is remapped to t in 0..1 as in SetupGameplaySection.
            float t = Util.RemapToRange((int)GetDifficultyLevel(),
                                        (int)GameDifficultyLevel.Easier,
                                        (int)GameDifficultyLevel.Harder, 0, 1);

            // invert t since lower skilled people need more time for the target
            float targetTimeOn = Mathf.Lerp(Util.Tuning.CornerKickGame.MinTargetTimeOn, Util.Tuning.CornerKickGame.MaxTargetTimeOn, (1 - t));

            // Harder (t = 1) yields MinTargetTimeOn, and Easier (t = 0) yields MaxTargetTimeOn.
            return targetTimeOn;
        }

        private bool tut_TeachTargetTap()
        {
            // Returning false sends every tutorial check in this class down the normal path:
            // randomized launch, random timing and miss handling.
            return false;
        }

        /// <summary>
        /// Attempts the over.
        /// </summary>
        protected override void AttemptOver()
        {
            // Reverses the model swap from SetupNewAttempt before the base teardown.
            ResetCharacterModels(Kicker, ReceiverOpponent);

            base.AttemptOver();
        }

        /// <summary>
        /// Enables all interactive characters.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        protected override void EnableAllInteractiveCharacters(bool enable)
        {
            base.EnableAllInteractiveCharacters(enable);

            // Adds the two receivers and two goalies to whatever the base class toggles.
            ReceiverOpponent.SetActive(enable);
            ReceiverPlayer.SetActive(enable);

            GoalieOpponent.SetActive(enable);
            GoaliePlayer.SetActive(enable);
        }

        /// <summary>
        /// Gets the type of the NI.
        /// </summary>
        /// <returns>The NI type.</returns>
        protected virtual NISPlayer.NISType GetNISType()
        {
            // Win for a recorded success, otherwise Lose.
            return InteractiveGameSuccess.DidSucceed() ? NISPlayer.NISType.Win : NISPlayer.NISType.Lose;
        }

        /// <summary>
        /// Initializes the analytics data.
        /// </summary>
        protected override void InitializeAnalyticsData()
        {
            AnalyticsData = new SoccerAnalytics_Data();
        }

        /// <summary>
        /// Raises the GUI event.
        /// </summary>
        protected override void OnGUI()
        {
            base.OnGUI();

            // bInputEnabled is cleared after the first judged tap, so later OnGUI calls cannot
            // overwrite the result.
            if (bInputEnabled && SoccerUtil.IsInputAvailable() && bGameRunning)
            {
                // The tap is turned into a ray and projected to TargetDistance from the camera,
                // the same shell the target sits on.
                Ray ray = InteractivityCamera.ScreenPointToRay(Util.GetInputPosition());

                // pos is point on ray where target should be
                Vector3 pos = InteractivityCamera.transform.position + ray.direction.normalized * Util.Tuning.CornerKickGame.TargetDistance;
                // The miss marker follows the tap point and faces the camera; it becomes visible
                // only on a miss.
                BallHitDecalObj.transform.position = pos;
                BallHitDecalObj.transform.LookAt(InteractivityCamera.transform.position);

                CornerKickResult feedback = CornerKickResult.Invalid;

                // check if we should try to hit the target
                if (mIsTargetOn)
                {
                    // Check for hit
                    float distanceToBallHit = 0;
                    // The test runs against NetTrigger.GetInstance(), not TargetInstance. A return
                    // of zero or more counts as a hit, and distanceToBallHit is filled through the
                    // ref either way.
                    bool hitTarget = SoccerUtil.IsTargetHit(NetTrigger.GetInstance(), pos, 0, ref distanceToBallHit) >= 0;
                    if (hitTarget)
                    {
                        // Input is closed first, so this tap is the only one judged.
                        bInputEnabled = false;

                        InteractiveGameSuccess.SetResult(true);

                        NetTrigger nTrigger = TargetInstance.GetComponent<NetTrigger>();
                        nTrigger.PlayHit();

                        // Display feedback
                        if (distanceToBallHit <= Util.Tuning.CornerKickGame.FeedbackPerfectThreshold)
                        {
                            // A hit within the perfect threshold is PERFECT. Other hits are GOOD
                            // when the difficulty level is below zero and GREAT otherwise.
                            feedback = CornerKickResult.PERFECT;
                        }
                        else if (GetDifficultyLevel() < 0)
                        {
                            feedback = CornerKickResult.GOOD;
                        }
                        else
                        {
                            feedback = CornerKickResult.GREAT;
                        }
                    }
                    else
                    {
                        // missed - skip during tutorial
                        if (tut_TeachTargetTap() == false)
                        {
                            // A miss while the target is visible is a failure: CLOSE within
                            // FeedbackCloseToTargetThreshold, MISS beyond it.
                            bInputEnabled = false;

                            BallHitDecalObj.SetActive(true);
                            InteractiveGameSuccess.SetResult(false);
                            feedback = CornerKickResult.MISS;

                            if (distanceToBallHit <= Util.Tuning.CornerKickGame.FeedbackCloseToTargetThreshold)
                            {
                                feedback = CornerKickResult.CLOSE;
                            }

                            AudioController.Play("Shock");
                        }
                    }
                }
                else
                {
                    // skip during tutorial
                    if (tut_TeachTargetTap() == false)
                    {
                        // A tap while the target is hidden also fails the attempt.
                        // mBeforeTargetShown tells whether the window has not opened yet or has
                        // already closed.
                        bInputEnabled = false;

                        AudioController.Play("Shock");
                        BallHitDecalObj.SetActive(true);
                        InteractiveGameSuccess.SetResult(false);

                        if (mBeforeTargetShown)
                        {
                            feedback = CornerKickResult.TOOEARLY;
                        }
                        else
                        {
                            feedback = CornerKickResult.TOOLATE;
                        }
                    }
                }

                // feedback holds one of the seven scored values here.
                ShowFeedback(feedback);
            }
        }

        protected void ShowFeedback(CornerKickResult feedback)
        {
            // The enum value doubles as the index built in Awake; Invalid (-1) has no entry.
            FeedbackLabel.text = sRESULT_STRINGS[(int)feedback];
            FeedbackLabel.gameObject.SetActive(true);
        }
    }
}
