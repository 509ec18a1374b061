using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Shot moment: the kicker shoots at the net and the opponent goalie tries to save.
	/// </summary>
	public class ShootingGameScript : KickingGameScript
	{
		private const int customGOCount = 8;

	    public GameObject OpponentGoalie;

        public GameObject PlayerGoalie;

        public GameObject KickToPosObject;

		public float GoalieDistOffGoalline = 2f;

	    protected override void Awake()
	    {
	        Debug.Log("Awake - " + ToString());
	        base.Awake();
	        // Shot targets must lie inside the net.
	        restrictTargetToNet = true; 
	    }

	    protected override GameObject GetSelectedCharacterGameObject(int teamType)
	    {
	        var go = Kicker;
	        if (teamType == 1)
	        {
	            go = OpponentGoalie;
	        }

	        return go;
	    }

        protected override void Start()
		{
			// Set before base.Start, which may begin an attempt that reads the kick-to position.
			v3KickToPos = KickToPosObject.transform.position;

			base.Start();
		}
		
		protected override void Update()
		{
			base.Update();
		}

		protected override bool WaitForAttemptFinish_Update()
		{
			return base.WaitForAttemptFinish_Update();
		}

		protected override void SetupNewAttempt()
        {
			ResetCharacterInstances ();
			EnableAllInteractiveCharacters (false);
			
			PopulateBackgroundCharacters( playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);
			PopulateBackgroundCharacters( opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);

			GameScript.CharacterInitData goalieInitData = new GameScript.CharacterInitData ();
			goalieInitData.teamSlot = ZendaTro.TeamSlotType.K;
			goalieInitData.playerGO = PlayerGoalie;
			playerInitData.Add (goalieInitData);

			ReplaceCharacterModels(Kicker, OpponentGoalie);

			// Set Shot Info
			eCurrentShotDistance = GetShotDistance();
			float fDistance = GetShotDistanceValue ();
			fShotAngle = GetShotAngleValue ();

			// Position the ball a given distance and angle away from the kick-to position
			float fMomentOriginOffsetX = fDistance * Mathf.Sin(Mathf.Deg2Rad * fShotAngle);
			float fMomentOriginOffsetZ = fDistance * Mathf.Cos(Mathf.Deg2Rad * fShotAngle);
			v3MomentOrigin = v3KickToPos + new Vector3(fMomentOriginOffsetX, BallPrefab.transform.lossyScale.x / 2, -fMomentOriginOffsetZ);
	
			// Position the player at the ball
			Vector3 KickerPos = new Vector3(v3MomentOrigin.x, 0, v3MomentOrigin.z);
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
            ball.GetComponent<Ball>().TrajectoryPredictedEvent += TrajectoryPredicted;
            
			// Set the kick speed
			float fKickSpeed = GetShotSpeed();

			BallKicker2 kicker = Kicker.GetComponent<BallKicker2>();
			if (kicker != null)
				kicker.SetKickSpeed(fKickSpeed);

			// Put the intercepting goalie in place at Z = goal line distance away
			Vector3 GoalLineToPass = v3MomentOrigin - v3KickToPos;
			// The goalie stands GoalieDistOffGoalline out from the target toward the ball, so it
			// is in line with the shot.
			Vector3 GoalPos = v3KickToPos + (GoalLineToPass.normalized * GoalieDistOffGoalline);
			OpponentGoalie.transform.position = GoalPos;
			OpponentGoalie.transform.LookAt(new Vector3(v3MomentOrigin.x, 0, v3MomentOrigin.z));
			if (OpponentGoalie != null)
			{
				AIKickInterceptorScript aiGoalie = OpponentGoalie.GetComponent<AIKickInterceptorScript>();
				if (aiGoalie != null)
				{
                    aiGoalie.Reset(GoalPos, v3MomentOrigin);
                    // Added on every attempt with no matching removal shown, so each new attempt
                    // adds one more handler to the same goalie.
                    aiGoalie.TouchBallEvent += GoalieTouchedBall;
				}
			}
			base.SetupNewAttempt();
            mCameraBlender.StartBlend();
        }
        
	    protected override void AttemptOver()
		{
			ResetCharacterModels (Kicker, OpponentGoalie);
			base.AttemptOver ();
		}
        
		protected override void BallJustPastTarget()
		{
			base.BallJustPastTarget ();

			AIKickInterceptorScript goalie = OpponentGoalie.GetComponent<AIKickInterceptorScript> ();
			
			if (InteractiveGameSuccess.DidSucceed ())
			{
				goalie.EmoteResult (false);
				AudioController.Play ("GoalHome");
			}
			else
			{
				goalie.EmoteResult (true);
				AudioController.Play ("SaveAway");
			}
		}

		protected void GoalieTouchedBall(GameObject me, GameObject ball, Vector3 hitPos)
        {
		    BallHitDecalObj.SetActive(true);
		}

        protected override void TrajectoryPredicted(TrajectoryPredictor3D trajPredictorScript)
		{
			// Time scale blends back to normal once the path is known.
			SetTimeScale (1.0f, TimeScaleBlendOutTime);

			Vector3 v3KickPos = targetInstance.transform.position;
			float fTimeToReachTargetZPlane = 0f;
			System.Console.WriteLine ("Shooting:-----------------------------Goalie Start------------------------------------------");
			bool bFound = trajPredictorScript.FindPointAtZ(v3KickPos.z, out v3KickPos, out fTimeToReachTargetZPlane);
			System.Console.WriteLine ("Target Shooting: bFound {0}, v3PointInPlane {1}", bFound, v3KickPos);

			Vector3 GoalPosition = OpponentGoalie.transform.position;
			Vector3 v3PointInGoaliePlane = Vector3.zero;
			float fTimeToGoaliePlane = 0f;
			// A second crossing is found at the goalie's Z plane so the goalie can be sent to meet
			// the ball there.
			bool bFoundInGoaliePlane = trajPredictorScript.FindPointAtZ(GoalPosition.z, out v3PointInGoaliePlane, out fTimeToGoaliePlane);
			BallLogger.Log ("bFoundInGoaliePlane {0}, v3PointInNetPlane {1}", new object[] { bFoundInGoaliePlane, v3PointInGoaliePlane });
			System.Console.WriteLine ("Shooting:-----------------------------Goalie End-------------------------------------------");

			AIKickInterceptorScript goalie = OpponentGoalie.GetComponent<AIKickInterceptorScript> ();
			// Received the ball
			if (bFound)
			{
				if (BallHitDecalObj != null)
				{
					BallHitDecalObj.transform.position = v3KickPos;
					BallHitDecalObj.transform.LookAt(InteractivityCamera.transform.position);
					BallHitDecalObj.SetActive(false);
				}


				int aiTargetIndex = SoccerUtil.IsTargetHit(v3KickPos);

				bool stataging = IsTutorial();
				bool bBallOnTarget = stataging ? WillSucceed() : (aiTargetIndex >= 0);
				
				// If we hit the target
				if (bBallOnTarget)
				{
					mBallOnTarget = true;
					goalie.ShotTaken (v3PointInGoaliePlane, fTimeToGoaliePlane, false);
					Debug.Log ("Hit Target");
				}
				else
				{
					InteractiveGameSuccess.SetResult(false);
					// A miss is marked wide only if nothing has set a failure already, so an
					// earlier failure reason is kept.
					ResultForAnalytics = ResultForAnalytics == SoccerAnalytics_Result.ResultType.Success ? SoccerAnalytics_Result.ResultType.Fail_Wide : ResultForAnalytics;
					goalie.ShotTaken (v3PointInGoaliePlane, fTimeToGoaliePlane, true);
					Debug.Log ("Miss Target");
				}
			}
			else
			{
				InteractiveGameSuccess.SetResult(false);
				ResultForAnalytics = SoccerAnalytics_Result.ResultType.Fail_DefenderHit;
				// Here the goalie gets the time for the target plane, not for its own plane.
				goalie.ShotTaken (v3PointInGoaliePlane, fTimeToReachTargetZPlane, true);
				Debug.Log ("Miss Complete");
			}
		}

		protected override float GetShotDistanceValue()
		{
			return Util.Tuning.ShootingGame.ShotDistanceValues[GetShotDistance()];
		}

		protected override float GetShotAngleValue()
		{
			return Util.Tuning.ShootingGame.ShotAngleValues[GetShotAngle()];
		}

		protected override float GetShotSpeed()
		{
			return Util.Tuning.ShootingGame.ShotSpeeds [eCurrentShotDistance];
		}

		protected override void EnableAllInteractiveCharacters(bool enable)
		{
			base.EnableAllInteractiveCharacters(enable);
	        OpponentGoalie.SetActive(enable);
			PlayerGoalie.SetActive(enable);
		}
	}
}
