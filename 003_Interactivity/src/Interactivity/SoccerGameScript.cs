/*
 * Provides the shared base for soccer kicking minigames. It parks the background characters off to
 * the side before each attempt. It hands each character's ball-mount joint to whichever kicking,
 * saving or player components it carries, and tracks a tutorial name for the attempt. At the end
 * it fills and sends one analytics event. Subclasses must create AnalyticsData, through the
 * overridden analytics setup, before SendAnalyticsEvents runs. They usually call
 * base.SetupNewAttempt after populating teamPlayerInstances and defenderInstances, so that those
 * instances are parked and reset.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using ZendaTro;

namespace Interactivity
{
	/// <summary>
	/// Base class for scripting Kicking minigames on the Interactivity system, contains shared content applicable to any such game.
	/// </summary>
	public abstract class SoccerGameScript : GameScript
	{
		/// <summary>
		/// Actor names that match the ZendaTro.TeamSlotType members listed in allTeamSlots.
		/// </summary>
		protected const string KeeperActorName = "K";
		protected const string DefenderActorName = "D";
		protected const string Midfielder1ActorName = "M1";
		protected const string Midfielder2ActorName = "M2";
		protected const string ForwardActorName = "F";

		public const string NIS_DIR_LEFT = "Left";
		public const string NIS_DIR_RIGHT = "Right";
		public const string NIS_DIST_NEAR = "Near";
		public const string NIS_DIST_FAR = "Far";

		public const float DIST_FOR_NEAR_ANIMATIONS = 12.5f;

		/// <summary>
		/// Kicker Player
		/// </summary>
		public GameObject Kicker;
		public GameObject BallPrefab;

		/// <summary>
		/// Optional; when left null, the tutorial name gets no attempt-index suffix.
		/// </summary>
		[SerializeField]
		private TutorialDisplayAttempts TutorialAttemptCounter = null;

		protected SoccerAnalytics_Data AnalyticsData;
		protected string TutorialName;

		protected readonly List<ZendaTro.TeamSlotType> allTeamSlots = 
			new List<ZendaTro.TeamSlotType> {ZendaTro.TeamSlotType.K, ZendaTro.TeamSlotType.D, ZendaTro.TeamSlotType.M1, 
			ZendaTro.TeamSlotType.M2, ZendaTro.TeamSlotType.F };

		/// <summary>
		/// Same as allTeamSlots without K, for filling only the outfield positions.
		/// </summary>
		protected readonly List<ZendaTro.TeamSlotType> nonKeeperSlots = 
			new List<ZendaTro.TeamSlotType> { ZendaTro.TeamSlotType.D, ZendaTro.TeamSlotType.M1, 
			ZendaTro.TeamSlotType.M2, ZendaTro.TeamSlotType.F };

		protected override void SetupNewAttempt()
		{
			// The base runs first, so the instances moved below are the ones it leaves in place.
			base.SetupNewAttempt();

			//reset the props to set them back to their default state
			for (int i = 0; i < teamPlayerInstances.Count; i++)
			{
				if (teamPlayerInstances[i] != null)
				{
					// Parks each team player in a row off to the side, 3 units apart; for example,
					// i = 2 goes to (46, -5, 3). Null entries are skipped.
					teamPlayerInstances[i].transform.position = new Vector3(40 + i * 3, -5, 3);
					var defend = teamPlayerInstances[i].GetComponent<DefenderScript>();
					if (defend != null)
					{
						defend.ResetProperties();
					}
				}
			}

			for (int i = 0; i < defenderInstances.Count; i++)
			{
				if (defenderInstances[i] != null)
				{
					// Defenders use the same x spacing as team players but z = 0 instead of 3, so
					// the two rows never overlap.
					defenderInstances[i].transform.position = new Vector3(40 + i * 3, -5, 0);
					var defend = defenderInstances[i].GetComponent<DefenderScript>();
					if ( defend != null)
					{
						defend.ResetProperties();
					}
				}
			}

			// Cleared on every attempt, so non-tutorial attempts report an empty tutorial name in
			// analytics.
			TutorialName = String.Empty;
			if (IsTutorial())
			{
				TutorialName = mInputData.Moment.ToString();

				if (TutorialAttemptCounter != null && TutorialAttemptCounter.IsAttemptIndicatorsActive())
				{
					// When the attempt indicators are active, the 1-based indicator index is
					// appended; for example, moment text "Kick" with index 0 becomes "Kick1".
					TutorialName += (TutorialAttemptCounter.GetCurrentIndecatorIndex() + 1); //We Ahve to account for replay button offset.
				}
			}
		}


		protected override void CacheAttachmentJoint(GameObject player)
		{
			// The joint is looked up by name among the player's children. If it is missing, no
			// component gets a mount and only an error is logged.
			Transform jnt = player.transform.FindChildOnlyByName(ballKickerMountJNTName);
			if (jnt != null)
			{
				// A character can carry several of these components, and each one present receives
				// the same joint.
				BallKicker2 kicker = player.GetComponent<BallKicker2>();
				if (kicker != null)
				{
					kicker.SetMountJNT(jnt);
				}

				BallSaver saver = player.GetComponent<BallSaver>();
				if (saver != null)
				{
					saver.SetMountJNT(jnt);
				}

				var aiShooter = player.GetComponent<SoccerAIShooter>();
				if (aiShooter != null)
				{
					aiShooter.SetMountJNT(jnt);
				}

				var soccerScript = player.GetComponent<BasicPlayerScript>();
				if (soccerScript != null)
				{
					soccerScript.SetMountJNT(jnt);
				}
			}
			else
			{
				Debug.LogError("Could not find " + ballKickerMountJNTName + " in the provided character (" + player + ")!");
			}
		}

		/// <summary>
		/// Enables or disables all characters in the scene, including the kicker.
		/// </summary>
		/// <param name="enable"></param>
		protected override void EnableAllInteractiveCharacters(bool enable)
		{
			// Base characters are toggled first, then the Kicker, which is held separately from
			// the base lists.
			base.EnableAllInteractiveCharacters(enable);

			if (Kicker != null)
			{
				Kicker.SetActive(enable);
			}
		}

		#region General Logic

		protected Ball GetBallScript()
		{
			Ball ballScript = null;
			// Returns null when no ball instance exists or it has no Ball component.
			var ball = Ball.GetInstance();
			if (ball != null)
			{
				ballScript = ball.GetComponent<Ball>();
			}
			return ballScript;
		}

        #endregion


        #region Analytics
		protected override void SendAnalyticsEvents()
		{
			// Assumes AnalyticsData was created and that SelectedPlayers and SelectedOpponents
			// each have at least one entry.
			AnalyticsData.ScenarioData.DifficultyLevel = GetDifficultyLevel();
			// Skills beyond the list's length are reported as INVALID; for example, with one
			// skill, Skill2 is INVALID.
			AnalyticsData.ScenarioData.Skill1 = mInputData.PlayerSkills.Count > 0 ? mInputData.PlayerSkills[0] : ZendaTro.SkillTypes.INVALID;
			AnalyticsData.ScenarioData.Skill2 = mInputData.PlayerSkills.Count > 1 ? mInputData.PlayerSkills[1] : ZendaTro.SkillTypes.INVALID;
			AnalyticsData.ScenarioData.PlayerSkillDifferential = GetRawPlayerDifference();
			AnalyticsData.ScenarioData.UserCard = new Analytics_CardData(mInputData.SelectedPlayers[0]);
			AnalyticsData.ScenarioData.OpponentCard = new Analytics_CardData(mInputData.SelectedOpponents[0]);
			AnalyticsData.ScenarioData.TutorialName = TutorialName;
			
			var serializedData = SerializeAnalyticsData(AnalyticsData);
			var eventKey = "game.interactivity." + mInputData.Moment;
			// The serialized payload is attached before the event is sent, under the key
			// "game.interactivity." followed by the moment.
			ZendaTro.Analytics.AddEventDataString("GameScriptAnalyticsData", serializedData);
			ZendaTro.Analytics.SendEventWithDefaults(eventKey, 0);
		}
		
		protected string SerializeAnalyticsData(SoccerAnalytics_Data data)
		{
			string retValue = string.Empty;
			retValue = JsonConvert.SerializeObject(data);
			
			return retValue;
		}
		#endregion
	}

	public class SoccerAnalytics_Result
	{
		/// <summary>
		/// Values are explicit because Newtonsoft writes enums as their integer values by default,
		/// so these numbers appear in the analytics JSON.
		/// </summary>
		public enum ResultType
		{
			Success = 0,
			Fail_NoValidInput = 1,
			Fail_SwipeOutOfTime = 2,
			Fail_DefenderHit = 3,
			Fail_Missed = 4,
			Fail_EarlySwipe = 5,
			Fail_LateSwipe = 6,
			Fail_WrongSwipe = 7,
			Fail_UnknownReason = 8,
			Fail_Wide = 9,
			Fail_Invalid = 10
		}
		
		public ResultType Result;
	}
	
	public class SoccerAnalytics_ScenarioData
	{
		public ZendaTro.DifficultyLevel DifficultyLevel;
		public ZendaTro.SkillTypes Skill1;
		public ZendaTro.SkillTypes Skill2;
		public float PlayerSkillDifferential;
		public Analytics_CardData UserCard;
		public Analytics_CardData OpponentCard;
		public string TutorialName;
	}
	
	public class SoccerAnalytics_Data
	{
		/// <summary>
		/// Serialized as one JSON object holding both the scenario and the result sections.
		/// </summary>
		public SoccerAnalytics_ScenarioData ScenarioData;
		public SoccerAnalytics_Result Result;
	}
}
