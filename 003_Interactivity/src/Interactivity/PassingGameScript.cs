using System.Collections.Generic;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Pass moment: the kicker passes to a receiver while a defender may cut the ball out before it
	/// arrives.
	/// </summary>
	public class PassingGameScript : KickingGameScript
	{
		// Fields
	    private const int customGOCount = 10;

		public GameObject PassReceiver;

		public GameObject PassReceiverDefender;

		public GameObject OpponentGoalie;

		public GameObject PlayerGoalie;

		public GameObject TargetsParent;

		private string cutscenePostfix = "Right";

		// Methods
	    protected override void Awake()
	    {
	        Debug.Log("Awake - " + ToString());
	        base.Awake();
	        // A pass target lies on open pitch, so it is not held inside the net.
	        restrictTargetToNet = false;
	    }

	    /// <summary>
	    /// Team type 1 maps to the pass defender; any other value maps to the kicker.
	    /// </summary>
	    protected override GameObject GetSelectedCharacterGameObject(int teamType)
	    {
	        var go = Kicker;
	        if (teamType == 1)
	        {
	            go = PassReceiverDefender;
	        }

	        return go;
	    }
		protected override void PopulateActorTable()
		{
			base.PopulateActorTable ();
			List<GameObject> list = new List<GameObject>();
			list.Add(this.PassReceiver);
			// The receiver gets its own actor key so cutscenes can address it apart from the base
			// actors.
			this.actorGOTable.Add("ReceiverPlayer", list);
		}
        protected override void Start()
		{
			base.Start();
		}
		protected override void RegisterEvents()
		{
			base.RegisterEvents();
            var defenderMotion = this.PassReceiverDefender.GetComponent<AIPassReceiver>();
            // Must be mirrored by the removal in UnRegisterEvents, or the handler stays attached
            // to the defender across attempts.
            defenderMotion.TouchBallEvent += this.PassDefenderTouchedBall;
		}

		protected override void UnRegisterEvents()
		{
			base.UnRegisterEvents();
            var defenderMotion = this.PassReceiverDefender.GetComponent<AIPassReceiver>();
            defenderMotion.TouchBallEvent -= this.PassDefenderTouchedBall;
		}

		protected override void Update()
		{
			base.Update();
		}

        protected override void SetupNewAttempt()
        {
			ResetCharacterInstances ();
			EnableAllInteractiveCharacters (false);

			// The receiver is put first so it takes the first non-keeper slot, then removed so it
			// is not treated as a background instance later.
			teamPlayerInstances.Insert (0, PassReceiver);
			PopulateBackgroundCharacters(playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);
			teamPlayerInstances.Remove (PassReceiver);
			
			PopulateBackgroundCharacters( opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);

			GameScript.CharacterInitData goalieInitData = new GameScript.CharacterInitData ();
			goalieInitData.teamSlot = ZendaTro.TeamSlotType.K;
			goalieInitData.playerGO = PlayerGoalie;
			playerInitData.Add (goalieInitData);

			GameScript.CharacterInitData oppInitData = new GameScript.CharacterInitData ();
			oppInitData.teamSlot = ZendaTro.TeamSlotType.K;
			oppInitData.playerGO = OpponentGoalie;
			opponentInitData.Add (oppInitData);

			// Undone in AttemptOver; the two calls must stay paired on the same characters.
			ReplaceCharacterModels(Kicker, PassReceiverDefender);

            // Always true, so the Z range picked just above is always overwritten by the _Off
            // range.
            bool bHardMode = true;
            // Set Shot Info
            eCurrentShotDistance = GetShotDistance();
			float fDistance = GetShotDistanceValue ();
			float fAngle = GetShotAngleValue ();

			// Set Target pos
			float direction = Util.RandBool() ? 1.0f : -1.0f;
			float randomOffsetX = direction * UnityEngine.Random.Range(Util.Tuning.PassingGame.PassXMin, Util.Tuning.PassingGame.PassXMax);
            float randomOffsetZ = UnityEngine.Random.Range(Util.Tuning.PassingGame.PassZMin_Def, Util.Tuning.PassingGame.PassZMax_Def);
            if (bHardMode)
            {
                randomOffsetZ = UnityEngine.Random.Range(Util.Tuning.PassingGame.PassZMin_Off, Util.Tuning.PassingGame.PassZMax_Off);
            }
			v3KickToPos = new Vector3(randomOffsetX, 0f, randomOffsetZ);

			// Position the ball a given distance and angle away from the kick-to position
			float fMomentOriginOffsetX = (Util.RangedInt(-1, 1)) * fDistance * Mathf.Sin(Mathf.Deg2Rad * fAngle);
			float fMomentOriginOffsetZ = fDistance * Mathf.Cos(Mathf.Deg2Rad * fAngle);
			// Z is subtracted so the ball sits behind the target; Y is half the ball's scale so it
			// rests on the ground.
			v3MomentOrigin = v3KickToPos + new Vector3(fMomentOriginOffsetX, BallPrefab.transform.lossyScale.x / 2, -fMomentOriginOffsetZ);

			// Position the player at the ball
			Vector3 KickerPos = new Vector3(v3MomentOrigin.x, 0f, v3MomentOrigin.z);
			Kicker.transform.position = KickerPos;
			Kicker.transform.LookAt(v3KickToPos);

			// Apply an offset to character pelvis as pivot is at the pelvis, and not the feet
			Vector3 KickerOffset = new Vector3(Util.Tuning.KickingGames.KickerOffset[0], Util.Tuning.KickingGames.KickerOffset[1], Util.Tuning.KickingGames.KickerOffset[2]);
			Vector3 KickerOffsetRotated = Kicker.transform.rotation * KickerOffset;
			Vector3 KickerPosFinal = KickerPos + KickerOffsetRotated;
			Kicker.transform.position = KickerPosFinal;

			// At the moment the player hits the ball, make sure the ball is visibly  there - that way when the ball 
			// is kicked, it is like the tajectory that has been traveling for some time
			Quaternion quat = Quaternion.identity;
            Instantiate(BallPrefab, KickerPosFinal, quat);
            GameObject ball = Ball.GetInstance();
            Debug.DrawLine(ball.transform.position, ball.transform.position + Vector3.up * 2, Color.red, 10);
            ball.transform.parent = tempObjects;

            //not too complicated, but let's have a different event for handling the trajectory
            ball.GetComponent<Ball>().TrajectoryPredictedEvent += this.TrajectoryPredicted;

			// Set the kick speed
			float fKickSpeed = GetShotSpeed();

			BallKicker2 kicker = Kicker.GetComponent<BallKicker2>();
			if (kicker != null)
				kicker.SetKickSpeed(fKickSpeed);

			// put target
			TargetsParent.transform.position = v3KickToPos;
			// The targets face back toward the ball so their local axes line up with the pass.
			TargetsParent.transform.LookAt(v3MomentOrigin);

			// Runs last because the base uses the kick-to position, ball and targets placed above.
			base.SetupNewAttempt();
        }

		/// <summary>
		/// Runs after the base has chosen targetInstance, so receiver and defender are placed
		/// around the chosen target.
		/// </summary>
		protected override void PostSetupNewAttempt()
		{
            Vector3 targetPos = new Vector3(targetInstance.transform.position.x, 0.0f, targetInstance.transform.position.z);

            Vector3 ballFromTarget = v3MomentOrigin - targetPos;
            Vector3 targetFromCenter = targetInstance.transform.position - this.TargetPositions.transform.position;
            float direction = 1.0f;
            // The side offset points away from the centre of the target set, so a target right of
            // centre puts the receiver further left.
            if (targetFromCenter.x > 0.0f)
            {
                direction = -1.0f;
            }
            // Perpendicular to the pass on the ground plane; ballFromTarget has a Y part from the
            // ball height, which the cross with up drops.
            Vector3 passDir = Vector3.Cross(ballFromTarget, Vector3.up).normalized;
            // The receiver stands beside the target and a little beyond it, away from the ball.
            PassReceiver.transform.position = targetPos + direction * Util.Tuning.PassingGame.ReceiverOffsetSide[eCurrentShotDistance] * passDir + Util.Tuning.PassingGame.ReceiverOffsetBack * -ballFromTarget.normalized;
            PassReceiver.transform.LookAt(targetPos + Util.Tuning.PassingGame.ReceiverOffsetBack * -ballFromTarget.normalized);
            Debug.DrawRay(PassReceiver.transform.position, PassReceiver.transform.forward, Color.green, 3.0f);

            // The defender is further out to the same side and ReceiverOffsetBack toward the ball,
            // so it sits between kicker and receiver.
            PassReceiverDefender.transform.position = targetPos + direction * (Util.Tuning.PassingGame.ReceiverOffsetSide[eCurrentShotDistance] + Util.Tuning.PassingGame.DefenderOffsetSide[eCurrentShotDistance]) * passDir + Util.Tuning.PassingGame.ReceiverOffsetBack * ballFromTarget.normalized;
            PassReceiverDefender.transform.LookAt(targetPos + Util.Tuning.PassingGame.ReceiverOffsetBack * ballFromTarget.normalized);
            Debug.DrawRay(PassReceiverDefender.transform.position, PassReceiverDefender.transform.forward, Color.red, 3.0f);

            mCameraBlender.StartBlend();
			Vector3 TargetToNet = OpponentGoalie.transform.position - targetInstance.transform.position;
			// The goalie cutscene postfix depends on where the target is and which way the
			// receiver faces, so it is set after both are placed.
			SetGoalRunDirection (TargetToNet, PassReceiver.transform.forward);
            base.PostSetupNewAttempt();
		}

		protected override void AttemptOver()
		{
			ResetCharacterModels (Kicker, PassReceiverDefender);
			base.AttemptOver ();
		}

        public void SetGoalRunDirection(Vector3 targetToNet, Vector3 runDir)
	    {
	        // Only the X offset counts toward near or far; depth to the net is ignored.
	        bool targetIsNear = Mathf.Abs(targetToNet.x) < DIST_FOR_NEAR_ANIMATIONS;

	        // Get cutscene postfix based on kick target position and run directions
	        string targetToNetDir = targetToNet.x > 0 ? NIS_DIR_LEFT : NIS_DIR_RIGHT;
	        string runDirStr = runDir.x < 0 ? NIS_DIR_LEFT : NIS_DIR_RIGHT;
	        string distStr = targetIsNear ? NIS_DIST_NEAR : NIS_DIST_FAR;
	        // The near/far suffix is kept only when the target-to-net and run directions both
	        // point the same way in NIS terms; otherwise it is dropped.
	        distStr = targetToNet.x > 0 == runDir.x < 0 ? distStr : string.Empty;

	        cutscenePostfix = targetToNetDir + "To" + runDirStr + distStr;
	    }

		protected override string GetCutscenekeyPostfix(ZendaTro.MatchFlowData.Moment moment, NISPlayer.NISType type)
		{
	        // Only the opponent goalie cutscene takes a postfix; all others use the plain key.
	        return type == NISPlayer.NISType.OpponentGoalie ? cutscenePostfix : string.Empty;
		}

		/// <summary>
		/// Decides the outcome once the ball's path is known, before the ball arrives.
		/// </summary>
		protected override void TrajectoryPredicted(TrajectoryPredictor3D trajPredictorScript)
		{
			Vector3 v3KickPos = targetInstance.transform.position;
			float fTimeToReachTargetZPlane = 0f;
			// v3KickPos is overwritten with where the path crosses the target's Z plane; if no
			// crossing is found, no outcome is set here.
			bool bFound = trajPredictorScript.FindPointAtZ(v3KickPos.z, out v3KickPos, out fTimeToReachTargetZPlane);

			// Received the ball
			if (bFound)
			{
				if (BallHitDecalObj != null)
				{
					BallHitDecalObj.transform.position = v3KickPos;
					BallHitDecalObj.transform.LookAt(InteractivityCamera.transform.position);
					// The decal is placed now but kept hidden.
					BallHitDecalObj.SetActive(false);
				}

				int aiTargetIndex = SoccerUtil.IsTargetHit(v3KickPos);

				bool stataging = IsTutorial();
				// In the tutorial the staged result replaces the real hit test.
				bool bBallOnTarget = stataging ? WillSucceed() : (aiTargetIndex >= 0);
				
				// If we hit the target
				if (bBallOnTarget)
				{
					
					Vector3 v3InterceptPos = Vector3.zero;
					float fTimeToReachGoalPlane = 0f;
					// The receiver is sent to where the path crosses its own Z plane, with the
					// time it takes the ball to get there.
					trajPredictorScript.FindPointAtZ (PassReceiver.transform.position.z, out v3InterceptPos, out fTimeToReachGoalPlane);

					AIPassReceiver aiReceiver = PassReceiver.GetComponent<AIPassReceiver>();
					aiReceiver.ReceiveBall(v3InterceptPos, fTimeToReachGoalPlane, true);

					mBallOnTarget = true;
				}
				else
				{
					InteractiveGameSuccess.SetResult(false);
					ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_Missed;

					Transform maxHeightTransform = TargetsParent.transform.Find("_MaxHeight");
					// Distance and facing are taken on the ground from the defender to the miss
					// point.
					Vector3 ToBall = new Vector3(v3KickPos.x, 0, v3KickPos.z) - PassReceiverDefender.transform.position;
					float fToDist = ToBall.magnitude;
					float fDot = Vector3.Dot (PassReceiverDefender.transform.forward, ToBall.normalized);

					Vector3 v3InterceptPos = Vector3.zero;
					float fTimeToReachGoalPlane = 0f;
					trajPredictorScript.FindPointAtZ (PassReceiverDefender.transform.position.z, out v3InterceptPos, out fTimeToReachGoalPlane);

					AIPassReceiver aiDefender = PassReceiverDefender.GetComponent<AIPassReceiver>();
					float minDist = 0.5f;
					// The defender intercepts only if it either arrives before EarlyArrivalTime or
					// can cover the gap at no more than MaxInterceptSpeed, and the ball is no
					// higher than the _MaxHeight marker, more than half a unit away and in front
					// of it. If the ball time equals EarlyArrivalTime, the speed divides by zero
					// and gives infinity, which fails the speed test.
					bool defenderCanIntercept =
						(fTimeToReachGoalPlane < aiDefender.EarlyArrivalTime || 
							fToDist / (fTimeToReachGoalPlane - aiDefender.EarlyArrivalTime) < Util.Tuning.PassingGame.MaxInterceptSpeed[eCurrentShotDistance]) &&
							v3KickPos.y <= maxHeightTransform.position.y && fToDist > minDist &&
							fDot > 0f;
					aiDefender.ReceiveBall(v3InterceptPos, fTimeToReachGoalPlane, defenderCanIntercept);

					AIPassReceiver aiReceiver = PassReceiver.GetComponent<AIPassReceiver>();
					// The receiver is sent to the defender's intercept point with the flag false,
					// so it does not take the ball.
					aiReceiver.ReceiveBall(v3InterceptPos, fTimeToReachGoalPlane, false);
				}
			}
		}

		protected override void BallJustPastTarget()
		{
			base.BallJustPastTarget ();

			if (InteractiveGameSuccess.DidSucceed())
			{
				AudioController.Play("PassSuccess");
			}
			else
			{
				AIPassReceiver receiver = PassReceiver.GetComponent<AIPassReceiver>();
				receiver.EmoteResult(false);
				AudioController.Play("PassFail");
			}
		}

        protected void PassDefenderTouchedBall(GameObject me, GameObject ball, Vector3 hitPos)
        {
            AIPassReceiver receiver = PassReceiver.GetComponent<AIPassReceiver>();
            receiver.EmoteResult(false);
        }

        protected override void DefenderTouchedBall(GameObject me, GameObject ball, Vector3 hitPos)
		{
            // Only the first touch counts; later touches are ignored.
            if (!mDefenderHasTouchedBall)
            {
                base.DefenderTouchedBall(me, ball, hitPos);
                AIPassReceiver aiDefender = PassReceiverDefender.GetComponent<AIPassReceiver>();
                if (aiDefender != null)
                {
                	// Zero time makes the defender take the ball at the touch point at once.
                	aiDefender.ReceiveBall(hitPos, 0f, false);
                }
            }
		}

		protected override float GetShotDistanceValue()
		{
			// Indexes by the current distance class, so the tuning tables must hold a value for
			// every class.
			return Util.Tuning.PassingGame.ShotDistanceValues[GetShotDistance()];
		}

		protected override float GetShotAngleValue()
		{
			return Util.Tuning.PassingGame.ShotAngleValues[GetShotAngle()];
		}

		protected override float GetShotSpeed()
		{
			return Util.Tuning.PassingGame.ShotSpeeds[eCurrentShotDistance];
		}

		protected override void OnBallKicked(Vector3 forceDirection, float force)
		{
			AudioController.Play("BallKickWhoosh");
			base.OnBallKicked (forceDirection, force);
		}

		protected override void EnableAllInteractiveCharacters(bool enable)
		{
			base.EnableAllInteractiveCharacters(enable);

			PassReceiver.SetActive(enable);
			PassReceiverDefender.SetActive(enable);
			OpponentGoalie.SetActive(enable);
			PlayerGoalie.SetActive(enable);
		}
	}
}
