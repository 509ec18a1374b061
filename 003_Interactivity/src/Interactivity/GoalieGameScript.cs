/*
 * Runs the goalkeeping round on top of KickInterceptorGameScript. Each attempt resets and
 * repopulates the background players, adds AIGoalie to the opponent side, swaps the interceptor
 * and kicker models and blends InteractivityCamera into place; AttemptOver swaps the models back.
 * Two helpers fill a goal-zone flag array, one by weighted chance per difficulty and one by fixed
 * patterns per zone count. The ball reaching the target plane records a failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interactivity
{
	public class GoalieGameScript: KickInterceptorGameScript
	{
		private const int customGOCount = 8;

		/// <summary>
		/// Chances are compared with Random.value in [0, 1]: 0.2 passes about one time in five, 0.5
		/// about half the time.
		/// </summary>
		private float alternateWeight1 = 0.2f;
		private float alternateWeight2 = 0.5f;

		public GoalieGameScript ()
		{
		}
		
		protected override void Awake ()
		{
			Debug.Log("Awake - " + this.ToString());
			
			base.Awake();
		}

		protected override GameObject GetSelectedCharacterGameObject(int teamType)
		{
			GameObject selectedObject = KickInterceptor;
			if (teamType == (int)ZendaTro.TeamType.Opponent)
			{
				selectedObject = Kicker;
			}
			return selectedObject;
		}

		protected override void Start ()
		{
			base.Start();
		}

		protected override void SetupNewAttempt()
		{
			ResetCharacterInstances();
			EnableAllInteractiveCharacters(false);
			
			PopulateBackgroundCharacters(playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);

			// Unlike the defending round, AIGoalie goes into the opponent list, appended after the
			// opponent background characters.
			GameScript.CharacterInitData initGoalieData = new GameScript.CharacterInitData();
			initGoalieData.teamSlot = ZendaTro.TeamSlotType.K;
			initGoalieData.playerGO = AIGoalie;
			
			PopulateBackgroundCharacters(opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);
			opponentInitData.Add (initGoalieData);

			ReplaceCharacterModels(KickInterceptor, Kicker);
			base.SetupNewAttempt();

			GameObject tempCamera = new GameObject("TempCamera");
			tempCamera.transform.parent = tempObjects;
			tempCamera.transform.position = TargetPlaneCentreObject.transform.position;
			tempCamera.transform.rotation = TargetPlaneCentreObject.transform.rotation;

			Vector3 camOffsetPos = new Vector3(Tuning.GoalieGame.PreCameraOffset[0], Tuning.GoalieGame.PreCameraOffset[1], Tuning.GoalieGame.PreCameraOffset[2]);
			Vector3 camOffsetPos2 = new Vector3(Tuning.GoalieGame.CameraOffset[0], Tuning.GoalieGame.CameraOffset[1], Tuning.GoalieGame.CameraOffset[2]);
			Vector3 vCamTranslation2 = tempCamera.transform.rotation * camOffsetPos2;
			Vector3 vCamTranslation = tempCamera.transform.rotation * camOffsetPos;

			Vector3 camLookAtPoint = new Vector3(Tuning.GoalieGame.CameraLookAtOffset[0], Tuning.GoalieGame.CameraLookAtOffset[1], Tuning.GoalieGame.CameraLookAtOffset[2]);
			tempCamera.transform.position += vCamTranslation2;
			tempCamera.transform.LookAt(KickInterceptor.transform.position + camLookAtPoint);

			// The camera takes the play rotation but starts at the rotated PreCameraOffset, then
			// blends to the play pose at CameraOffset over PreCameraBlendTime.
			InteractivityCamera.transform.rotation = tempCamera.transform.rotation;
			InteractivityCamera.transform.position = TargetPlaneCentreObject.transform.position + vCamTranslation;
			CameraBlend blender = InteractivityCamera.GetComponent<CameraBlend>();
			blender.StartBlend(tempCamera.transform, null, Tuning.GoalieGame.PreCameraBlendTime);
			Destroy(tempCamera);
		}

		protected override void PostSetupNewAttempt()
		{
			base.PostSetupNewAttempt ();

			// At a target of 30 fps or less AIGoalie is turned off.
			if (TargetFrameRate.instance () != null && TargetFrameRate.instance ().GetTargetFPS () <= 30)
			{
				AIGoalie.SetActive(false);
			}
		}

		protected override void AttemptOver()
		{
			ResetCharacterModels(KickInterceptor, Kicker);
			base.AttemptOver();
		}

		/// <summary>
		/// Difficulty comes from the moment definition's BALL entry when one exists. The (int)diff
		/// &gt;= 2 test runs first, so any level with value 2 or more takes it before the named
		/// cases, copying allOn into the array half the time; HARD copies it 20% of the time. EASY
		/// has a 20% chance and levels below EASY a 50% chance of RandomZones(1, true). AVERAGE
		/// uses RegularSet every time. A level matching no branch leaves the array untouched.
		/// </summary>
		void SelectActiveZonesWithWeights(ref bool[] activeZones)
		{
			ZendaTro.DifficultyLevel diff = GetDifficultyLevel();

			if (mInteractiveMomentDef != null)
			{
				diff = (ZendaTro.DifficultyLevel)mInteractiveMomentDef.difficulty[ZendaTro.DifficultyType.BALL];
			}

			if ((int)diff >= 2)
			{
				float chance = UnityEngine.Random.value;
				
				if (chance <= alternateWeight2) 
				{
					allOn.CopyTo(activeZones, 0);
				}
				else 
				{
					RegularSet(ref activeZones);
				}
			}
			else if (diff == ZendaTro.DifficultyLevel.HARD) 
			{
				float chance = UnityEngine.Random.value;
				if (chance <= alternateWeight1) 
				{
					allOn.CopyTo(activeZones, 0);
				}
				else 
				{
					RegularSet(ref activeZones);
				}
			} 
			else if (diff == ZendaTro.DifficultyLevel.AVERAGE) 
			{
				RegularSet(ref activeZones);
			} 
			else if (diff == ZendaTro.DifficultyLevel.EASY) 
			{
				float chance = UnityEngine.Random.value;
				if (chance <= alternateWeight1) 
				{
					RandomZones(ref activeZones, 1, true);
				}
				else 
				{
					RegularSet(ref activeZones);
				}
			} 
			else if (diff <= ZendaTro.DifficultyLevel.EASY-1) 
			{
				float chance = UnityEngine.Random.value;
				if (chance <= alternateWeight2) 
				{
					RandomZones(ref activeZones, 1, true);
				}
				else 
				{
					RegularSet(ref activeZones);
				}
			}

		}

		/// <summary>
		/// Starts from every normal zone index and removes some according to numZones. For 1,
		/// NumAllNormalZones - 1 random removals leave one; for 2, a coin flip drops one of two
		/// fixed triples; 3 and 4 each drop a fixed pair; any other count keeps all. Remaining
		/// indexes are set true and none are cleared, so entries already true stay true.
		/// </summary>
		void SelectActiveZonesAlternate(ref bool[] activeZones)
		{
			int numZones = GetNumZones();

			List<int> allIndexes = new List<int>();

			for (int i=0; i<(int)InteractiveGame.Zones.NumAllNormalZones; i++)
			{
				allIndexes.Add(i);
			}

			if (numZones==1)
			{
				for (int i=(int)InteractiveGame.Zones.NumAllNormalZones - numZones; i > 0; i--)
				{
					int randomIndex = Util.RangedInt(0, allIndexes.Count-1);
					allIndexes.RemoveAt(randomIndex);
				}
			}
			else if (numZones==2)
			{
				if (Util.RandBool())
				{
					allIndexes.Remove ((int)InteractiveGame.Zones.TopOutsideRight);
					allIndexes.Remove ((int)InteractiveGame.Zones.BottomPostLeft);
					allIndexes.Remove ((int)InteractiveGame.Zones.BottomPostRight);
				}
				else
				{
					allIndexes.Remove ((int)InteractiveGame.Zones.TopOutsideLeft);
					allIndexes.Remove ((int)InteractiveGame.Zones.BottomPostLeft);
					allIndexes.Remove ((int)InteractiveGame.Zones.ShootClip);
				}
			}
			else if (numZones == 3)
			{
				allIndexes.Remove((int)InteractiveGame.Zones.TopOutsideRight);
				allIndexes.Remove ((int)InteractiveGame.Zones.BottomPostRight);
			}
			else if (numZones == 4)
			{
				allIndexes.Remove((int)InteractiveGame.Zones.TopOutsideLeft);
				allIndexes.Remove ((int)InteractiveGame.Zones.ShootClip);
			}
			
			for (int i =0; i<allIndexes.Count; i++)
			{
				activeZones[allIndexes[i]] = true;
			}
		}

		public override float GetKickDistance()
		{
			// The difficulty level indexes the shot distance table.
			return Tuning.GoalieGame.ShotDistanceValues[GetDifficultyLevel()]; 
		}

		protected override void Update()
		{
			base.Update ();
		}

		protected override void InterceptorTouchedBall (GameObject me, GameObject ball, Vector3 hitPos)
		{
			// The save sound plays before the base handler.
			AudioController.Play("SaveHome");
			base.InterceptorTouchedBall (me, ball, hitPos);
		}
		
		protected override void PlaneHitByBall(Vector3 hitPos)
		{
			// Skipped once a result exists; here the base handler runs before SetResult(false),
			// and the ball trail is switched off.
			if (!InteractiveGameSuccess.HaveResult())
			{
				AudioController.Play("GoalAway");
				base.PlaneHitByBall(hitPos);
				InteractiveGameSuccess.SetResult(false);

				Ball ballScript = Ball.GetInstance().GetComponent<Ball>();
				ballScript.bTrailOn = false;
				AIShooterScript.EmoteResult(true);
				AIChaserScript.EmoteResult(false);
			}
		}
	}
}
