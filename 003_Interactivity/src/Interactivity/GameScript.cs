/*
 * Runs one soccer interactive moment as a base MonoBehaviour. StartGame stores the input data,
 * fills a template-id cache of player data and registers events, then BeginGame starts the
 * subclass's GameFlow coroutine. Each attempt runs SetupNewAttempt, then PostSetupNewAttempt,
 * which builds the actor table, preloads cutscenes and fades in. It ends in AttemptOver, which
 * frees the attempt's character models and sets bShouldRepeatGame or bGameComplete for the next
 * Update to act on. Models are swapped onto placeholder GameObjects by ReplaceCharacterModel and
 * ExternReplaceCharacterModel, and coroutines are tracked by id so a restart or reboot can stop
 * them all.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using dortelor.tech;
using TMPro;
using Edelweiss.Coroutine;
using ZendaTro;

namespace Interactivity
{
	/// <summary>
	/// Description of Game
	/// </summary>
	public abstract class GameScript : MonoBehaviour
	{
		protected const float NEARLY_ZERO = 0.000001f;
		/// <summary>
		/// Reads Util.Tuning on every access rather than caching it, so it reflects whatever Util
		/// currently holds.
		/// </summary>
		protected static InteractivityTunables Tuning { get { return Util.Tuning; } }

		/// <summary>
		/// Write-once outcome of a single attempt. The first SetResult wins and later calls only
		/// log a warning until Clear, which SetupNewAttempt calls at the start of each attempt.
		/// </summary>
		protected class MomentResult
		{
			bool mSuccess = false;
			bool mHaveResult = false;

			public void Clear()
			{
				mSuccess = false;
				mHaveResult = false;
				Debug.Log("Clear Result");
			}
			public bool HaveResult()
			{
				return mHaveResult;
			}
			public bool DidSucceed()
			{
				// Reads false while no result is set, so an attempt that ends without any
				// SetResult call counts as a failure in AttemptOver, EndGame and AnnounceResult.
				return mHaveResult && mSuccess;
			}
			/// <summary>
			/// Returns the stored value, which on a repeat call is the first one and not the
			/// argument: SetResult(true) followed by SetResult(false) returns true both times.
			/// </summary>
			public bool SetResult(bool success)
			{
				if (!mHaveResult)
				{
					mSuccess = success;
					mHaveResult = true;
					Debug.Log("Setting result - " + mSuccess);
				}
				else
				{
					Debug.LogWarning("Trying to set result when already have result");
				}
				return mSuccess;
			}
		}

		/// <summary>
		/// Pairs a background placeholder GameObject with the team slot that
		/// PopulateBackgroundCharacters picked for it at random. PopulateActorTable groups these
		/// pairs by slot, and ReplaceCharacterModels loads a model for each one.
		/// </summary>
		public class CharacterInitData
		{
			public GameObject playerGO;
			public ZendaTro.TeamSlotType teamSlot;
		}

		/// <summary>
		/// Invoked once by EndGame with the attempt's success and then set to null. StartGame
		/// appends the input data's callback with += on each run.
		/// </summary>
		public System.Action<bool> OnComplete;
		protected const string ballKickerMountJNTName = "Rmount_JNT";
		/// <summary>
		/// Fallback joint names for ExternReplaceCharacterModel, used when a shadow script on the
		/// original model has no reference set. The name is then looked up among the new model's
		/// bones.
		/// </summary>
		const string lockYToZeroRootJNTName = "root_JNT";
		const string charShadowLeftLegJNTName = "Lankle_JNT";
		const string charShadowRightLegJNTName = "Rankle_JNT";
		const string charShadowPelvisJNTName = "root_JNT";
		const string charShadowHeadJNTName = "head_JNT";
		/// <summary>
		/// Name given to every swapped-in model. Later replacements and CreateDebugPlayerModel find
		/// the existing model under a holder by this name.
		/// </summary>
		public const string combinedPlayerModelName = "SoccerPlayer_model_combined";
		/// <summary>
		/// Child of the holder whose lockYtozero and AssignCharacterShadowTransforms scripts get
		/// rebound to the new model's bones.
		/// </summary>
		const string shadowName = "shadow";

		// Cached GO names for each type of actor
		protected const string SelectedPlayerActorName = "SelectedPlayer";
		protected const string SelectedDefenderActorName = "SelectedDefender";
		protected const string PlayerReceiverActorName = "PlayerReceiver";
		protected const string DefenderReceiverActorName = "DefenderReceiver";

		const string TutorialEventDescriptionPrefix = "InteractiveMoment_";

		public const int WorldAndUILayer = 18;
		/// <summary>
		/// Length of the fade-in that PostSetupNewAttempt starts. Fade measures it in real seconds.
		/// </summary>
		protected const float timeToFade = 0.25f;

		public const string TeamTextureLookupName = "texture_01";

		// Coach display
		protected GameObject InteractiveHUD;
		protected TextMeshProUGUI TutorialCoachBoxText;
		protected GameObject TutorialTapToContinue;
		protected GameObject TutorialSwipeFinger;
		protected int TutorialNumAttempts = 0;

		protected MomentResult InteractiveGameSuccess = new MomentResult();

		/// <summary>
		/// Scaled-time seconds that Update adds while bGameRunning is set. SetupNewAttempt and
		/// Preamble_End reset it, and Preamble_Update and WaitForAttemptFinish_Update compare
		/// against it.
		/// </summary>
		protected float fTimeElapsed = 0.0f;
		/// <summary>
		/// Preamble_End blends the time scale to TimeScaleStart over TimeScaleBlendInTime seconds.
		/// </summary>
		public float TimeScaleStart = 0.1f;
		public float TimeScaleBlendInTime = 0.5f;
		public float TimeScaleBlendOutTime = 0.25f;
		/// <summary>
		/// Preamble_Update returns true until fTimeElapsed passes this many seconds.
		/// </summary>
		protected float TimeToSlowTime = 0.1f;
		/// <summary>
		/// Set by AttemptOver and consumed by the next Update, which clears it and calls BeginGame;
		/// AttemptOver itself never restarts the game.
		/// </summary>
		protected bool bShouldRepeatGame = false;
		public System.Action<CardBattleFlow.BattleParams> CardBattle_Start;

		/// <summary>
		/// True from SetupNewAttempt until AttemptOver. It gates time accumulation in Update and
		/// the whole debug GUI.
		/// </summary>
		protected bool bGameRunning = false;
		/// <summary>
		/// Set by AttemptOver when a match-flow moment should not repeat. Update then calls EndGame
		/// every frame until the object is deactivated, which stops Update.
		/// </summary>
		protected bool bGameComplete = false;

		protected InteractivityInputData mInputData;
		/// <summary>
		/// Copied from the input data in StartGame and stays -1 before that. DidPlayerWin,
		/// DidPlayerTie and DidPlayerLose compare it with mOpponentSkill, and the debug GUI can
		/// change either value.
		/// </summary>
		protected int mPlayerSkill = -1;
		protected int mOpponentSkill = -1;
		/// <summary>
		/// (ItemRank)(-1) means no override. The debug GUI Rank button steps it and wraps it back
		/// to -1 on reaching RARE_NO_DISPLAY.
		/// </summary>
		protected ItemRank mPlayerRankOverride  = (ItemRank)(-1);

		protected ZendaTro.InteractiveMomentDef mInteractiveMomentDef;

		/// <summary>
		/// A tutorial is active when this is non-null. BeginGame picks it by moment name,
		/// AttemptOver moves it to NextTutorial or clears it after a success, and each tut_
		/// accessor falls back to a sentinel when it is null.
		/// </summary>
		protected ZendaTro.InteractiveTutorialData mTutorialConfig;

		protected TextMeshProUGUI FeedbackLabel;
		protected TextMeshProUGUI ScoreDisplay;
		protected Camera InteractivityCamera;
		protected GameObject WhiteOutPanel = null;
		/// <summary>
		/// Containers found in Awake: rootObject lies under this object, and the temp, temp_nis and
		/// SharedObjects containers lie under the InteractivityManager's object. Children of
		/// tempObjects are destroyed at the end of each attempt.
		/// </summary>
		protected Transform rootObject;
		protected Transform tempObjects;
		protected Transform tempInteractivityObjects;
		protected Transform tempNISObjects;
		protected Transform sharedObjects;
		protected hhRandom random;
		/// <summary>
		/// AnnounceResult increments Tutorial_NumSuccess, and AttemptOver resets it once the last
		/// tutorial of a chain succeeds. iNumSuccess and iNumAttempts make up the debug score shown
		/// and reset in OnGUI.
		/// </summary>
		protected int Tutorial_NumSuccess = 0;
		private int iNumSuccess = 0;
		private int iNumAttempts = 0;

		// Cached list of Player instances in the scene
		protected List<GameObject> allDefenderInstances = new List<GameObject>();
		/// <summary>
		/// Awake fills the all- lists once. ResetCharacterInstances refills the working lists from
		/// them, and PopulateBackgroundCharacters may trim a working list passed to it.
		/// </summary>
		protected List<GameObject> defenderInstances = new List<GameObject>();

		protected List<GameObject> allTeamPlayerInstances = new List<GameObject>();
		protected List<GameObject> teamPlayerInstances = new List<GameObject>();

		/// <summary>
		/// Captured from the camera's bloom script in Awake. Fade uses it as the target threshold
		/// when a white fade is chosen.
		/// </summary>
		private float originalBloomThreshold;
		/// <summary>
		/// For showing/hiding the OnGUI debug settings
		/// </summary>
		public static bool bHideDebugGUI;
		/// <summary>
		/// Every model loaded for the current attempt. AttemptOver releases or destroys them all
		/// and empties the list, and ReplaceCharacterModels asserts it is empty before loading.
		/// </summary>
		protected List<CharacterModel> loadedCharacterModels;

		/// <summary>
		/// Keyed by templateId. StartGame refills it from the input data on match-flow runs,
		/// keeping the first entry for a repeated id, and LoadReplacementCharacterModel adds a
		/// newly created instance on a miss.
		/// </summary>
		protected hhDictionary<string, PlayerData> playerDataCache = new hhDictionary<string, PlayerData>();

		/// <summary>
		/// A table of actors in the scene, key is the type (eg, "SelectedPlayer"), and the value is a list of gameobjects that match
		/// that type (for Selectable / interactivity actors, they should only have 1 instance).
		/// </summary>
		protected hhDictionary<string, List<GameObject>> actorGOTable;

		protected NISPlayer cutscenePlayer = new NISPlayer();

		/// <summary>
		/// Filled by PopulateBackgroundCharacters and emptied by ResetCharacterInstances, which
		/// must run before they are refilled.
		/// </summary>
		protected List<CharacterInitData> playerInitData = new List<CharacterInitData>();
		protected List<CharacterInitData> opponentInitData = new List<CharacterInitData>();
		// Cached lists for caching used / valid slot data for the above PlayerInitData
		protected List<TeamSlotType> cachedValidSlots = new List<TeamSlotType>();
		protected List<TeamSlotType> cachedUsedSlots = new List<TeamSlotType>();


		/// <summary>
		/// UI hooks. DisplayAttemptIndicators(true) fires at the start of a tutorial attempt whose
		/// config shows indicators. ResetAttemptIndicators fires after a tutorial success when the
		/// chain ends or the next tutorial hides them.
		/// </summary>
		public System.Action<bool> DisplayAttemptIndicators;
		public System.Action ResetAttemptIndicators;
		public System.Action OnAttemptOver;
		/// <summary>
		/// Raised in StartGame, at the start of every attempt, and again as the last step of
		/// AttemptOver.
		/// </summary>
		public event System.Action OnReset;
		public event System.Action<bool> OnResult;

		/// <summary>
		/// Handle to the running GameFlow, kept so ForceEndGame can stop it. EndGame clears it.
		/// </summary>
		private SafeCoroutine gameflowCoroutine = null;

		/// <summary>
		/// Live coroutines by id. An entry leaves when it finishes (through
		/// OnCoroutineStateChange), when it is stopped with GameScriptCoroutineStop, or when
		/// GameScriptCoroutineStopAll clears them all.
		/// </summary>
		protected Dictionary<string,SafeCoroutine> runningCoroutines = new Dictionary<string, SafeCoroutine>();

		public Transform GetSharedObjects()
		{
			return sharedObjects;
		}

		protected virtual void Awake()
		{
			// A reboot makes OnRebootEvent stop every tracked coroutine.
			EventManager.AddListener<RebootEvent>(OnRebootEvent);

			rootObject = transform.Find("root");

			// The root container is the first object tagged GameScriptObject that carries an
			// InteractivityManager. The temp, temp_nis and SharedObjects containers are looked up
			// under it rather than under this object.
			GameObject[] gameScriptObjects = GameObject.FindGameObjectsWithTag("GameScriptObject");
			Transform rootContainer = null;
			foreach (var c in gameScriptObjects)
			{
				if (c.GetComponent<InteractivityManager>() != null)
				{
					rootContainer = c.transform;
					break;
				}
			}
			tempObjects = rootContainer.Find("temp");
			tempNISObjects = rootContainer.Find("temp_nis");
			sharedObjects = rootContainer.Find("SharedObjects");

			Debug.Assert(rootObject != null, "GameScript object must have child object 'root'.");
			Debug.Assert(tempObjects != null, "GameScript object must have child object 'root' which has a child 'temp'.");
			Debug.Assert(sharedObjects != null, "GameScript object must an InteractivityManager script object in the scene.");

			// The camera must be a descendant named Main Camera under root. Its bloom threshold is
			// saved here for Fade.
			InteractivityCamera = rootObject.transform.FindChildOnlyByName("Main Camera").GetComponent<Camera>();
			Debug.Assert(InteractivityCamera != null, "GameScript must have Camera set.");
			originalBloomThreshold = InteractivityCamera.GetComponent<BloomAndDOF>().threshhold;

			// The HUD canvas and its feedback and score labels come from SharedObjects, so all
			// game scripts under the same manager look them up in the same place.
			InteractiveHUD = sharedObjects.FindChildOnlyByName("InteractiveCanvas").gameObject;
			Debug.Assert(InteractiveHUD != null, "InteractivityManager must have child 'InteractiveHUD'.");
			FeedbackLabel = InteractiveHUD.transform.FindChildOnlyByName("FeedbackLabel").GetComponent<TextMeshProUGUI>();
			Debug.Assert(FeedbackLabel != null);
			ScoreDisplay = InteractiveHUD.transform.FindChildOnlyByName("ScoreDisplay").GetComponent<TextMeshProUGUI>();
			Debug.Assert(ScoreDisplay != null);

			WhiteOutPanel = InteractiveHUD.transform.FindChild("WhiteOutPanel").gameObject;
			Debug.Assert(WhiteOutPanel != null);

			actorGOTable = new hhDictionary<string, List<GameObject>>();
			// Looks for SoccerDefender1 to SoccerDefender3, then TeamPlayer1 to TeamPlayer3, under
			// SharedObjects. Missing names are skipped, so each list holds zero to three instances
			// in name order.
			string testName = "SoccerDefender";
			for (int i = 0; i < 3; i++)
			{
				string instName = testName + (i + 1).ToString();
				Transform actorInst = sharedObjects.transform.FindChildOnlyByName(instName);
				if (actorInst != null)
				{
					allDefenderInstances.Add(actorInst.gameObject);
				}
			}

			testName = "TeamPlayer";
			for (int i = 0; i < 3; i++)
			{
				string instName = testName + (i + 1).ToString();
				Transform actorInst = sharedObjects.transform.FindChildOnlyByName(instName);
				if (actorInst != null)
				{
					allTeamPlayerInstances.Add(actorInst.gameObject);
				}
			}

			random = new hhRandom();

			loadedCharacterModels = new List<CharacterModel>();
		}

		private void OnRebootEvent(RebootEvent evt, object target)
		{
			// Passes false, so the start-of-game assert and the per-coroutine warnings are left
			// out and the coroutines are simply stopped.
			GameScriptCoroutineStopAll(false);
		}

		protected void AnnounceResult()
		{
			// Increments the counter on every call and hands DidSucceed to any OnResult listeners.
			Tutorial_NumSuccess ++;
			if(OnResult != null)
			{
				OnResult(InteractiveGameSuccess.DidSucceed());
			}
		}

		protected void ApplyTeamTexture(bool isPlayerTeam, List<GameObject> playerGameObjects)
		{
			// Applies the team texture to each object in the list in turn.
			foreach (GameObject playerGameObject in playerGameObjects)
			{
				ApplyTeamTexture(isPlayerTeam, playerGameObject);
			}
		}

		/// <summary>
		/// Swaps the generic outline shader team jersey for the various type and then does the same for the team texture.
		/// </summary>
		/// <param name="playerGameObject"> The model to decal, the complete model or the GameObject holder of the model. </param>
		protected void ApplyTeamTexture(bool isPlayerTeam, GameObject playerGameObject)
		{

			// Does nothing unless the object exists, the character model manager instance exists
			// and the input data is valid.
			if (playerGameObject != null && CharacterModelManagerBehaviour.Instance != null && mInputData.GetIsValid())
			{
				Texture2D texture = null;
				if (isPlayerTeam)
				{
					texture = CharacterModelManagerBehaviour.Instance.GetPlayerTeamTexture();
				}
				else
				{
					texture = CharacterModelManagerBehaviour.Instance.GetEnemyTeamTexture();
				}
				// Inactive children are included. Writing through .material gives each renderer
				// its own material instance, so the shared asset is left unchanged.
				SkinnedMeshRenderer[] skinnedMeshRenderers = playerGameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
				foreach (var mesh in skinnedMeshRenderers)
				{
					mesh.material.mainTexture = texture;
				}
			}
		}

		protected virtual void Start()
		{
		}

		protected virtual void RegisterEvents()
		{
		}

		protected virtual void UnRegisterEvents()
		{
		}

		public virtual void StartGame(InteractivityInputData inputData)
		{
			// Passing true asserts that nothing from a previous game is still running, and logs a
			// warning for each coroutine it has to stop.
			GameScriptCoroutineStopAll(true);

			mInputData = inputData;
			// EndGame nulls OnComplete after invoking it, so the callback added here fires once
			// per run.
			OnComplete += mInputData.OnComplete;
			mPlayerSkill = mInputData.PlayerSkill;
			mOpponentSkill = mInputData.OpponentSkill;

			//if running from the powerbattles, then we use the data from the inputData
			if(inputData.IsFromMatchFlow)
			{
				// Players go in first, then opponents, then the first selected player and the
				// first selected opponent; for a repeated templateId the earliest entry is kept.
				// Each selected list must hold at least one entry here.
				playerDataCache.Clear();

				//just in case something funky happens and you have the same templateIds for multiple player data
				for(int i = 0; i < inputData.Players.Count; i++)
				{
					string templateId = inputData.Players[i].templateId;
					if(!playerDataCache.ContainsKey(templateId))
					{
						playerDataCache.Add(templateId, inputData.Players[i]);
					}
				}
				for (int i = 0; i < inputData.Opponents.Count; i++)
				{
					string templateId = inputData.Opponents[i].templateId;
					if (!playerDataCache.ContainsKey(templateId))
					{
						playerDataCache.Add(templateId, inputData.Opponents[i]);
					}
				}

				//just in case the selected players are not part of the rest
				if(!playerDataCache.ContainsKey(inputData.SelectedPlayers[0].templateId))
				{
					playerDataCache.Add(inputData.SelectedPlayers[0].templateId, inputData.SelectedPlayers[0]);
				}
				if (!playerDataCache.ContainsKey(inputData.SelectedOpponents[0].templateId))
				{
					playerDataCache.Add(inputData.SelectedOpponents[0].templateId, inputData.SelectedOpponents[0]);
				}
			}

			// Events are registered and OnReset is raised before BeginGame starts the GameFlow
			// coroutine.
			RegisterEvents();

			if (OnReset != null)
			{
				OnReset();
			}

			BeginGame();
		}

		protected virtual void PopulateActorTable()
		{
			// Keys are Camera, Ball, Selected plus Player or Opponent, and each slot name plus
			// Player or Opponent; for example, slot D on the opponent side gives the key
			// DOpponent.
			actorGOTable.Clear();

			string[] playerDesignationStr = { "Player", "Opponent" };

			List<CharacterInitData>[] initDataTable = { playerInitData, opponentInitData };

			// Camera and Ball entries are added only when their rigs are found. Of the other
			// roles, only Selected adds entries: one per side, indexed 0 for the user's team and 1
			// for the opponent.
			foreach (var roleData in NISPlayer.RoleToSlotTypes)
			{
				if (roleData.Key == "Camera")
				{
					Transform nisCameraGO = GetNISCameraGameObject();
					if (nisCameraGO != null)
					{
						List<GameObject> cameraGOs = new List<GameObject>();
						cameraGOs.Add(nisCameraGO.gameObject);
						actorGOTable.Add("Camera", cameraGOs);
					}
				}
				else if (roleData.Key == "Ball")
				{
					Transform ballGO = sharedObjects.FindChildOnlyByName("NISBallRig");
					if (ballGO != null)
					{
						List<GameObject> ballGOs = new List<GameObject>();
						ballGOs.Add(ballGO.gameObject);
						actorGOTable.Add("Ball", ballGOs);
					}
				}
				else
				{
					for (int i = 0; i < 2; i++)
					{
						List<GameObject> actorGOs = new List<GameObject>();
						if (roleData.Key == "Selected")
						{
							actorGOs.Add(GetSelectedCharacterGameObject(i));
							actorGOTable[roleData.Key + playerDesignationStr[i]] = actorGOs;
						}
					}
				}
			}

			// Every slot gets an entry for both sides, an empty list when no background player
			// holds it, so a lookup by slot key finds a list.
			for (TeamSlotType slotType = (TeamSlotType)0; slotType < TeamSlotType.COUNT; slotType++)
			{
				for (int i = 0; i < 2; i++)
				{
					List<GameObject> actorGOs = new List<GameObject>();
					foreach (CharacterInitData initData in initDataTable[i])
					{
						if (initData.teamSlot == slotType)
						{
							actorGOs.Add(initData.playerGO);
						}
					}
					actorGOTable[slotType.ToString() + playerDesignationStr[i]] = actorGOs;
				}
			}
		}

		private Transform GetNISCameraGameObject()
		{
			return (sharedObjects.transform.FindChildOnlyByName("CutsceneCameraRig")).transform;
		}

		/// <summary>
		/// Returns the selected character for teamType 0 (the user's team) or 1 (the opponent), as
		/// indexed in PopulateActorTable.
		/// </summary>
		protected abstract GameObject GetSelectedCharacterGameObject(int teamType);

		public virtual void ForceEndGame()
		{
			// GameFlow is stopped first, so it cannot run on after AttemptOver and EndGame finish
			// here in the same call.
			if(gameflowCoroutine != null)
			{
				GameScriptCoroutineStop(gameflowCoroutine);
				gameflowCoroutine = null;
			}

			AttemptOver();
			EndGame();
		}

		public virtual void EndGame()
		{
			// Deactivating the object stops Update. OnComplete is cleared after one call, so a
			// second EndGame does not call it again.
			UnRegisterEvents();
			gameObject.SetActive(false);
			gameflowCoroutine = null;

			if (OnComplete != null)
			{
				OnComplete(InteractiveGameSuccess.DidSucceed());
				OnComplete = null;
			}
		}

		protected PlayerData FindPlayerDataInAllPlayers(bool isPlayerTeam, ZendaTro.TeamSlotType teamSlot)
		{
			// Searches the side's regular list before its selected list. Returns the first player
			// whose slot matches, or null.
			List<PlayerData> playerData_Players = isPlayerTeam ? mInputData.Players : mInputData.Opponents;
			for (int i = 0; i < playerData_Players.Count; i++)
			{
				if (playerData_Players[i].teamSlot == teamSlot)
				{
					return playerData_Players[i];
				}
			}
			List<PlayerData> playerData_SelectedPlayers = isPlayerTeam ? mInputData.SelectedPlayers : mInputData.SelectedOpponents;
			for (int i = 0; i < playerData_SelectedPlayers.Count; i++)
			{
				if (playerData_SelectedPlayers[i].teamSlot == teamSlot)
				{
					return playerData_SelectedPlayers[i];
				}
			}

			return null;
		}

		protected PlayerData FindPlayerData(bool isPlayerTeam, ZendaTro.TeamSlotType teamSlot)
		{
			PlayerData result = null;
			// Searches only Players or Opponents, not the selected lists. The first slot match
			// wins, and null comes back when nothing matches.
			List<PlayerData> playerData = isPlayerTeam ? mInputData.Players : mInputData.Opponents;
			for (int i = 0; i < playerData.Count; i++)
			{
				if (playerData[i].teamSlot == teamSlot)
				{
					result = playerData[i];
					break;
				}
			}
			return result;
		}

		private PlayerData FindPlayerData(bool isPlayerTeam, string actorName)
		{
			PlayerData result = null;
			List<PlayerData> playerData = isPlayerTeam ? mInputData.Players : mInputData.Opponents;
			for (int i = 0; i < playerData.Count; i++)
			{
				// Compares the slot's enum name with actorName, so "D" matches the player in slot
				// D.
				if (playerData[i].teamSlot.ToString() == actorName)
				{
					result = playerData[i];
					break;
				}
			}
			return result;
		}

		protected void ResetCharacterInstances()
		{
			// Restores the working lists to every instance found in Awake, which undoes any
			// trimming by PopulateBackgroundCharacters. Both init lists are cleared so they can be
			// refilled.
			teamPlayerInstances.Clear();
			for (int i = 0; i < allTeamPlayerInstances.Count; i++)
			{
				GameObject playerGO = allTeamPlayerInstances[i];
				teamPlayerInstances.Add(playerGO);
			}

			defenderInstances.Clear();
			for (int i = 0; i < allDefenderInstances.Count; i++)
			{
				GameObject playerGO = allDefenderInstances[i];
				defenderInstances.Add(playerGO);
			}

			playerInitData.Clear();
			opponentInitData.Clear();
		}

		protected void PopulateBackgroundCharacters(List<CharacterInitData> initData, List<ZendaTro.TeamSlotType> validSlots, List<GameObject> playerGOs, List<ZendaTro.PlayerData> selectedPlayers)
		{
			// initData must be empty, so ResetCharacterInstances has to run before the lists are
			// refilled.
			Debug.Assert(initData.Count == 0, "Old player init data found!");

			// Clean up validSlots list, so we're sure it has no selected players
			// Note: This problem still isn't considered solved since in these cases the NIS may in fact actually include these missing soccer players.
			cachedValidSlots.Clear();
			// Works on a copy, so the caller's validSlots list is not changed. Slots held by
			// selected players are removed so that no background player takes one of them.
			cachedValidSlots.AddRange(validSlots);
			for (int i = 0; i < selectedPlayers.Count; i++)
			{
				cachedValidSlots.Remove(selectedPlayers[i].teamSlot);
			}

			// Clean up playerGOs to match the updated/new valid slots
			int diff = playerGOs.Count - cachedValidSlots.Count;
			if (diff > 0)
			{
				for (int i = cachedValidSlots.Count; i < playerGOs.Count; i++)
				{
					playerGOs[i].SetActive(false);
				}
				playerGOs.RemoveRange(cachedValidSlots.Count, diff);
			}
			else if (diff < 0)
			{
				cachedValidSlots.RemoveRange(playerGOs.Count, Mathf.Abs(diff));
			}

			// Add slot info back onto the new instances, resetting valid slots each time
			cachedUsedSlots.Clear();
			Debug.Assert(cachedValidSlots.Count == playerGOs.Count,
						 "Init Data Length (" + cachedValidSlots.Count + ") != Player GO Count (" + playerGOs.Count + ")");
			for (int i = 0; i < cachedValidSlots.Count; i++)
			{
				CharacterInitData initDataItem = new CharacterInitData();
				initDataItem.playerGO = playerGOs[i];
				// Slots are drawn at random in [D, COUNT) and drawn again until one is in
				// cachedValidSlots and not yet used, so each GameObject gets a different slot.
				do
				{
					initDataItem.teamSlot = (TeamSlotType)UnityEngine.Random.Range((int)TeamSlotType.D, (int)TeamSlotType.COUNT);
				} while (!cachedValidSlots.Contains(initDataItem.teamSlot) || cachedUsedSlots.Contains(initDataItem.teamSlot));

				cachedUsedSlots.Add(initDataItem.teamSlot);
				initData.Add(initDataItem);
			}
		}

		protected virtual void EnableAllInteractiveCharacters(bool enable)
		{
			// Acts on the working lists only, so instances trimmed away by
			// PopulateBackgroundCharacters are not reactivated here.
			for (int i = 0; i < teamPlayerInstances.Count; i++)
			{
				GameObject playerGO = teamPlayerInstances[i];
				playerGO.SetActive(enable);
			}

			for (int i = 0; i < defenderInstances.Count; i++)
			{
				GameObject playerGO = defenderInstances[i];
				playerGO.SetActive(enable);
			}
		}

		protected void ReplaceCharacterModels(GameObject originalPlayerGO, GameObject originalOpponentGO)
		{
			// Expects the previous AttemptOver to have released every model and emptied the list.
			Debug.Assert(loadedCharacterModels.Count == 0, "GameScript still references " + loadedCharacterModels.Count + " character models!");

			// With valid input data, models come from the cache, keyed by templateId and skeleton
			// index. Without it, generic debug models are built instead.
			bool isFromMatchFlow = mInputData.GetIsValid();

			#region Load Original Player Character Models
			if (isFromMatchFlow)
			{
				if (originalPlayerGO != null)
				{
					LoadReplacementCharacterModel(true, originalPlayerGO, mInputData.SelectedPlayers[0].templateId, (int)mInputData.SelectedPlayers[0].appearance.Skeleton, null);
				}
				if (originalOpponentGO != null)
				{
					LoadReplacementCharacterModel(false, originalOpponentGO, mInputData.SelectedOpponents[0].templateId, (int)mInputData.SelectedOpponents[0].appearance.Skeleton, null);
				}
			}
			else
			{
				if (originalPlayerGO != null)
				{
					LoadGenericCharacterModelDbg(true, originalPlayerGO);
				}
				if (originalOpponentGO != null)
				{
					LoadGenericCharacterModelDbg(false, originalOpponentGO);
				}
			}

			#endregion

			#region Load All Other (non-NIS) Character Models
			if (isFromMatchFlow)
			{
				for (int i = 0; i < playerInitData.Count; i++)
				{
					// Each background player's model comes from the PlayerData whose slot matches
					// the one PopulateBackgroundCharacters assigned.
					PlayerData data = FindPlayerData(true, playerInitData[i].teamSlot);

					LoadReplacementCharacterModel(true, playerInitData[i].playerGO, data.templateId, (int)data.appearance.Skeleton, null);
				}

				for (int i = 0; i < opponentInitData.Count; i++)
				{
					PlayerData data = FindPlayerData(false, opponentInitData[i].teamSlot);

					LoadReplacementCharacterModel(false, opponentInitData[i].playerGO, data.templateId, (int)data.appearance.Skeleton, null);
				}
			}
			else
			{
				for (int i = 0; i < playerInitData.Count; i++)
				{
					LoadGenericCharacterModelDbg(true, playerInitData[i].playerGO);
				}

				for (int i = 0; i < opponentInitData.Count; i++)
				{
					LoadGenericCharacterModelDbg(false, opponentInitData[i].playerGO);
				}
			}
			#endregion
		}

		protected void ResetCharacterModels(GameObject originalPlayerGO, GameObject originalOpponentGO)
		{
			// Calls Reset on the skeletonColliders script of both selected characters and of every
			// working instance.
			RemoveSkeletonColliders(originalPlayerGO);
			RemoveSkeletonColliders(originalOpponentGO);

			for (int i = 0; i < teamPlayerInstances.Count; i++)
			{
				RemoveSkeletonColliders(teamPlayerInstances[i]);
			}

			for (int i = 0; i < defenderInstances.Count; i++)
			{
				RemoveSkeletonColliders(defenderInstances[i]);
			}
		}

		protected void ReplaceCharacterModel(bool isPlayerTeam, GameObject originalGO, CharacterModel cm, Action cb = null)
		{
			// A model swapped in earlier under the holder is released to the manager in match
			// flow, or destroyed otherwise, and removed from loadedCharacterModels before the new
			// one is attached.
			Transform existingModel = originalGO.transform.FindChildByName(combinedPlayerModelName);
			if (existingModel != null)
			{
				CharacterModel existingCM = existingModel.GetComponent<CharacterModel>();
				if (existingCM != null)
				{
					if (mInputData.GetIsValid())
					{
						CharacterModelManagerBehaviour.Instance.Release(existingCM);
					}
					else
					{
						GameObject.DestroyImmediate(existingCM.gameObject);
					}
					loadedCharacterModels.Remove(existingCM);
				}
			}

			// ExternReplaceCharacterModel parents the new model under originalGO first. The
			// child-renderer search in ApplyTeamTexture and the joint caching that follow then
			// reach the new model.
			ExternReplaceCharacterModel(originalGO, cm, mInputData.GetIsValid());
			CacheAttachmentJoint(originalGO);

			ApplyTeamTexture(isPlayerTeam, originalGO);
			ApplySkeletonColliders(originalGO);

			if (cb != null)
			{
				// The callback runs last, after texturing and colliders are applied.
				cb();
			}
		}
		/// <summary>
		/// Access tot he ReplaceCharacterModel method from other scripts.
		/// </summary>
		public static void ExternReplaceCharacterModel(GameObject originalGO, CharacterModel cm, bool fromMatchFlow)
		{
			// The match-flow flag chooses how bones are found: through the model manager's
			// GetTransform, or by a linear scan of the skinned mesh's bones in FindBoneDbg.
			Debug.Assert(originalGO != null, "No parent GameObject provided for Character Model!");
			Debug.Assert(cm != null, "No Character Model provided!");

			if (cm == null)
			{
				EventManager.Raise(new MissingCharacterModelError(), null);
			}
			// The fixed name lets later calls find this model under the holder. Its own animator
			// is disabled, and a fresh Animator is built on the holder further down.
			cm.name = combinedPlayerModelName;
			cm.animator.enabled = false;
			// Uses a material loaded from Resources when the model manager is not initialized.
			cm.skinnedMesh.material = CharacterModelManagerBehaviour.Initialized? CharacterModelManagerBehaviour.Instance.InteractivityMaterial: Resources.Load<Material>("dortelor/characters/shader/BRDF_Cube_Character_Interactivity");

			// Find element names from current model for future use. Note: This is just a part of the hack populate to soccer players spawned outside matchflow
			string lockYToZeroRootName = string.Empty;
			string charShadowLeftLegName = string.Empty;
			string charShadowRightLegName = string.Empty;
			string charShadowPelvisName = string.Empty;
			string charShadowHeadName = string.Empty;
			lockYtozero originalLockYToZeroScript = null;
			AssignCharacterShadowTransforms originalCharacterTransformsScript = null;
			// Bone names are read from the shadow scripts before reparenting: each set reference
			// gives its own name, and an unset one gives the fallback joint name. Names stay empty
			// when there is no shadow child or script, and the matching rebinding below is then
			// skipped.
			Transform originalShadowGO = originalGO.transform.FindChildByName(shadowName);
			if (originalShadowGO != null)
			{
				// Using game object found in original hierarchy attempt to find references to path joint's game object names
				originalLockYToZeroScript = originalShadowGO.gameObject.GetComponent<lockYtozero>();
				if (originalLockYToZeroScript != null)
				{
					lockYToZeroRootName = originalLockYToZeroScript.rootParent != null ? originalLockYToZeroScript.rootParent.name : lockYToZeroRootJNTName;
				}

				originalCharacterTransformsScript = originalShadowGO.gameObject.GetComponent<AssignCharacterShadowTransforms>();
				if (originalCharacterTransformsScript != null)
				{
					charShadowLeftLegName = originalCharacterTransformsScript.LeftLeg != null ? originalCharacterTransformsScript.LeftLeg.name : charShadowLeftLegJNTName;
					charShadowRightLegName = originalCharacterTransformsScript.RightLeg != null ? originalCharacterTransformsScript.RightLeg.name : charShadowRightLegJNTName;
					charShadowPelvisName = originalCharacterTransformsScript.Pelvis != null ? originalCharacterTransformsScript.Pelvis.name : charShadowPelvisJNTName;
					charShadowHeadName = originalCharacterTransformsScript.Head != null ? originalCharacterTransformsScript.Head.name : charShadowHeadJNTName;
				}
			}

			// Move to the same layer to allow for correct collisions
			LayerChanger.MoveToLayer(cm.gameObject, originalGO.layer, false);

			// Parent new CharacterController to original/outer GameObejct
			cm.gameObject.transform.parent = originalGO.transform;
			// Zeroes the local transform so the model sits exactly on the holder.
			cm.gameObject.transform.localPosition = Vector3.zero;
			cm.gameObject.transform.localScale = Vector3.one;
			cm.gameObject.transform.localRotation = Quaternion.identity;

			// These searches must be done after the new Character Model is parented to the inputted gameobject

			// - Hack - 
			Debug.Assert(!string.IsNullOrEmpty(lockYToZeroRootName) && originalLockYToZeroScript != null);
			if (!string.IsNullOrEmpty(lockYToZeroRootName) && originalLockYToZeroScript != null)
			{
				// Looks up the saved name on the new model's bones and points lockYtozero at it. A
				// miss logs an error and leaves the old reference in place.
				var boneGO = fromMatchFlow ? CharacterModelManagerBehaviour.Instance.GetTransform(cm.skinnedMesh.bones, lockYToZeroRootName) : FindBoneDbg(cm, lockYToZeroRootName);

				if (boneGO != null)
				{
					originalLockYToZeroScript.rootParent = boneGO.gameObject;
				}
				else
				{
					Debug.LogError("Could not find " + lockYToZeroRootName + " in the provided combined character (" + cm + ")!");
				}
			}

			// - Hack - 
			if (!string.IsNullOrEmpty(charShadowLeftLegName) && !string.IsNullOrEmpty(charShadowRightLegName) && !string.IsNullOrEmpty(charShadowPelvisName) && !string.IsNullOrEmpty(charShadowHeadName) && originalCharacterTransformsScript != null)
			{
				// All four shadow references are replaced, and null is stored for any bone that is
				// not found.
				var boneGO = fromMatchFlow ? CharacterModelManagerBehaviour.Instance.GetTransform(cm.skinnedMesh.bones, charShadowLeftLegName) : FindBoneDbg(cm, charShadowLeftLegName);
				originalCharacterTransformsScript.LeftLeg = boneGO;

				boneGO = fromMatchFlow ? CharacterModelManagerBehaviour.Instance.GetTransform(cm.skinnedMesh.bones, charShadowRightLegName) : FindBoneDbg(cm, charShadowRightLegName);
				originalCharacterTransformsScript.RightLeg = boneGO;

				boneGO = fromMatchFlow ? CharacterModelManagerBehaviour.Instance.GetTransform(cm.skinnedMesh.bones, charShadowPelvisName) : FindBoneDbg(cm, charShadowPelvisName);
				originalCharacterTransformsScript.Pelvis = boneGO;

				boneGO = fromMatchFlow ? CharacterModelManagerBehaviour.Instance.GetTransform(cm.skinnedMesh.bones, charShadowHeadName) : FindBoneDbg(cm, charShadowHeadName);
				originalCharacterTransformsScript.Head = boneGO;
			}

			// Store the animator component to be placed in a new - disabled - CharacterModel's Skeleton object
			// -Note- This GameObject pre-exists within the hierarchy, but should be disabled.
			Animator originalSkeletalAnimator = originalGO.GetComponent<Animator>();
			// The controller, avatar, root motion, update mode and culling mode are copied here,
			// before the holder's Animator is destroyed. A new Animator is then added with the
			// same values.
			RuntimeAnimatorController originalAnimatorController = originalSkeletalAnimator.runtimeAnimatorController;
			Avatar originalAvatar = originalSkeletalAnimator.avatar; // Note: This new avatar should automatically include all playerLoadAllProps (body/hair/weaps etc)
			bool originalApplyRootMotion = originalSkeletalAnimator.applyRootMotion;
			AnimatorUpdateMode originalUpdateMode = originalSkeletalAnimator.updateMode;
			AnimatorCullingMode originalCullingMode = originalSkeletalAnimator.cullingMode;

			// Clean up original GameObject 
			DestroyImmediate(originalSkeletalAnimator);
			originalSkeletalAnimator = null;

			// Disable lingering skeleton placeholder animator
			// - Note - the single root asset (not split into different bones) results in the skeleton not affecting the mesh, just breaking the animator
			Animator lingeringSkeletonAnimator = cm.skeleton.GetComponent<Animator>();
			if(lingeringSkeletonAnimator)
			{
				lingeringSkeletonAnimator.enabled = false;
			}

			// Attach copied original duplicate to new combined GameObject
			Animator copiedAnimator = originalGO.AddComponent<Animator>();
			copiedAnimator.runtimeAnimatorController = originalAnimatorController;
			copiedAnimator.avatar = originalAvatar;
			copiedAnimator.applyRootMotion = originalApplyRootMotion;
			copiedAnimator.updateMode = originalUpdateMode;
			copiedAnimator.cullingMode = originalCullingMode;
		}

		public static void ApplySkeletonColliders(GameObject originalGO)
		{
			// Does nothing when the holder has no skeletonColliders script;
			// RemoveSkeletonColliders below follows the same rule.
			skeletonColliders skeletonCollidersScript = originalGO.GetComponent<skeletonColliders>();
			if (skeletonCollidersScript != null)
			{
				skeletonCollidersScript.ApplyType();
			}
		}

		public static void RemoveSkeletonColliders(GameObject originalGO)
		{
			skeletonColliders skeletonCollidersScript = originalGO.GetComponent<skeletonColliders>();
			if (skeletonCollidersScript != null)
			{
				skeletonCollidersScript.Reset();
			}
		}

		protected void LoadReplacementCharacterModel(bool isPlayerTeam, GameObject originalGO, string templateId, int skeletonIndex, Action cb = null)
		{
			// The model is added to loadedCharacterModels before the swap, so AttemptOver can
			// release it.
			CharacterModel newCharacterModel = CharacterModelManagerBehaviour.Instance.LoadCharacterCached(templateId, skeletonIndex);
			loadedCharacterModels.Add(newCharacterModel);
			ReplaceCharacterModel(isPlayerTeam, originalGO, newCharacterModel, cb);

			//apply the player attributes to the material
			//since this will only run during matchflow, no need to check anything
			PlayerData playerData = null;
			// Player attributes come from playerDataCache. On a miss, a new instance is created
			// from the player database and cached, and the attributes are then written to the new
			// model's shared material.
			if(playerDataCache.ContainsKey(templateId))
			{
				playerData = playerDataCache[templateId];
			}
			else
			{
				playerData = Manager<GameStateManager>.Instance.tuning.playerdb.CreatePlayerInstance(templateId, null);
				playerDataCache.Add(templateId, playerData);
			}

			//then apply it to the material
			dortelor.tech.CharacterModelManagerBehaviour.ApplyPlayerAttributesToMaterial(playerData, newCharacterModel.skinnedMesh.sharedMaterial);
		}
				
		/// <summary>
		/// Temporary hack to apply a texture to the generic model GO prefab!
		/// </summary>
		public static CharacterModel CreateDebugPlayerModel(bool isPlayerTeam, GameObject genericPlayerMdlPrefab, GameObject destGO, GameObject srcGO = null)
		{
			// Builds a generic model from the prefab. The texture comes from the texture tuning
			// (palette_01 for the user's team, palette_02 otherwise), or from a debug skin in
			// Resources when there is no tuning.
			Debug.Assert(genericPlayerMdlPrefab != null);
			Texture2D texture = null;
			if (Util.TextureDBDataTuning != null)
			{
				texture = isPlayerTeam ? TeamTextureWrangler.getLocalTeamTexture(TeamTextureLookupName, "palette_01", Util.TextureDBDataTuning) : 
										 TeamTextureWrangler.getTemporaryTeamTexture(TeamTextureLookupName, "palette_02", Util.TextureDBDataTuning);
			}
			else
			{
				texture = Resources.Load<Texture2D>("DebugTextures/debug_player_skin");
			}


			GameObject inst = MonoBehaviour.Instantiate(genericPlayerMdlPrefab) as GameObject;
			CharacterModel cm = inst.AddMissingComponent<CharacterModel>();
			cm.animator = inst.GetComponent<Animator>();
			// The first SkinnedMeshRenderer, inactive ones included, becomes the model's mesh. The
			// prefab must contain one, along with a descendant named skeleton.
			cm.skinnedMesh = inst.GetComponentsInChildren<SkinnedMeshRenderer>(true)[0];
			cm.skeleton = inst.transform.FindChildOnlyByName("skeleton");

			// (-1, -1) means no source offset, and OverrideGenericModelWithTeamNumber then assigns
			// the next debug number. A source holder with a combined model gives its _MaskTex
			// offset instead.
			Vector2 numberOverride = new Vector2(-1.0f, -1.0f);
			if (srcGO != null)
			{
				Transform combinedCharacterTransform = srcGO.transform.FindChildByName(combinedPlayerModelName);
				if (combinedCharacterTransform != null)
				{
					CharacterModel combinedCharacter = combinedCharacterTransform.GetComponent<CharacterModel>();
					numberOverride = combinedCharacter.skinnedMesh.sharedMaterial.GetTextureOffset("_MaskTex");
				}
			}
			// The texture is applied after ExternReplaceCharacterModel has set the interactivity
			// material, so it lands on that material and on every child renderer's material.
			ExternReplaceCharacterModel(destGO, cm, false);
			cm.skinnedMesh.material.mainTexture = texture;

			SkinnedMeshRenderer[] skinnedMeshRenderers = cm.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (var mesh in skinnedMeshRenderers)
			{
				mesh.material.mainTexture = texture;
			}

			OverrideGenericModelWithTeamNumber(cm.skinnedMesh.sharedMaterial, numberOverride);

			return cm;
		}

		protected void LoadGenericCharacterModelDbg(bool isPlayerTeam, GameObject destGO, GameObject srcGO = null)
		{
			// Removes an earlier combined model under destGO before building a generic one.
			// Texturing happens inside CreateDebugPlayerModel, and ApplyTeamTexture is not called
			// on this path.
			if (destGO != null)
			{
				Transform existingModel = destGO.transform.FindChildByName(combinedPlayerModelName);
				if (existingModel != null)
				{
					CharacterModel existingCM = existingModel.GetComponent<CharacterModel>();
					if (existingCM != null)
					{
						DestroyImmediate(existingCM.gameObject);
						loadedCharacterModels.Remove(existingCM);
					}
				}
			}

			CharacterModel cm = CreateDebugPlayerModel(isPlayerTeam, InteractivityManager.Get().GenericPlayerDbg, destGO, srcGO);
			loadedCharacterModels.Add(cm);
			CacheAttachmentJoint(destGO);
			ApplySkeletonColliders(destGO);
		}

		/// <summary>
		/// Static counter shared by all game scripts. It runs from 10 to 20 and a value above 20
		/// wraps to 10 before use, giving 10, 11, ..., 20, 10.
		/// </summary>
		private static int _debugPlayerNumberCnt = 10;
		private static void OverrideGenericModelWithTeamNumber(Material material, Vector2 numberOverride)
		{
			// A negative component means no override was supplied.
			if (numberOverride.x < 0f || numberOverride.y < 0f)
			{
				if (_debugPlayerNumberCnt > 20)
				{
					_debugPlayerNumberCnt = 10;
				}
				float x, y;
				CharacterModelManagerBehaviour.GetPlayerNumberFloatsFromInt(_debugPlayerNumberCnt, out x, out y);
				numberOverride = new Vector2(x, y);
				_debugPlayerNumberCnt++;
			}
			if (material != null)
			{
				material.SetTextureOffset("_MaskTex", numberOverride);
			}
		}

		private static Transform FindBoneDbg(CharacterModel cm, string name)
		{
			// Linear scan of the mesh's bone array. Returns the first bone with a matching name,
			// or null.
			Transform found = null;
			foreach (var bone in cm.skinnedMesh.bones)
			{
				if (bone.name == name)
				{
					found = bone;
					break;
				}
			}
			return found;
		}

		#region AttachTarget
		void CacheAttachmentJoints(Dictionary<InteractiveMomentDef.PlayerType, GameObject> players)
		{
			foreach (KeyValuePair<InteractiveMomentDef.PlayerType, GameObject> playerKVPair in players)
			{
				var playerGO = playerKVPair.Value;
				CacheAttachmentJoint(playerGO);
			}
			#endregion
		}

		/// <summary>
		/// Called after every model swap, once the new model is parented under the player.
		/// </summary>
		protected abstract void CacheAttachmentJoint (GameObject player);

		protected abstract void InitializeAnalyticsData();

		protected abstract void SendAnalyticsEvents();

		/// <summary>
		/// Started by BeginGame under the id Gameflow. ForceEndGame stops it, and it repeats
		/// through Update whenever AttemptOver asks for a repeat.
		/// </summary>
		protected abstract IEnumerator GameFlow();

		public virtual string GetTextStringForCardBattleUIText(string textUIName)
		{
			return textUIName;
		}

		protected void SetTimeScale(float timeScale, float realBlendTime = 0.0f, Action onBlendComplete = null)
		{
			TimeKeeperScript.Get().SetTimeScale(timeScale, realBlendTime, onBlendComplete);
		}

		public virtual void GetNISRuleVariable(string varName, out Vector3 outfl)
		{
			// Default for a cutscene that asks for a rule variable this script does not supply:
			// logs an error and returns Vector3.zero.
			Debug.LogError("NIS is trying to get a rule from the gamescript called (" + varName + ") but the gamescript does not supply it!");
			outfl = Vector3.zero;
		}

		protected virtual void SetupNewAttempt()
		{
			if (OnReset != null)
			{
				OnReset();
			}

			// InitializeAnalyticsData runs at the start of every attempt. SendAnalyticsEvents runs
			// in AttemptOver, but only for match-flow runs.
			InitializeAnalyticsData();

			bGameRunning = true;

			InteractivityCamera.gameObject.SetActive(true);
			FeedbackLabel.gameObject.SetActive(false);
			ScoreDisplay.gameObject.SetActive(false);
			// Result labels are hidden and multi-touch is turned off. The previous result is
			// cleared, so DidSucceed reads false until this attempt sets one.
			Input.multiTouchEnabled = false;

			InteractiveGameSuccess.Clear();

			// Restarting the clock makes Preamble_Update and WaitForAttemptFinish_Update measure
			// from this point.
			fTimeElapsed = 0.0f;

			if (IsTutorial() && mTutorialConfig.DisplayAttemptIndicators && DisplayAttemptIndicators != null)
			{
				DisplayAttemptIndicators(true);
			}
		}

		protected virtual void PostSetupNewAttempt()
		{
			// Characters are enabled before the actor table is built, and the table is built
			// before the cutscene scenes are preloaded.
			EnableAllInteractiveCharacters(true);
			PopulateActorTable();

			cutscenePlayer.PreloadNISScenes(mInputData.Moment, this, mInputData.IsFromMatchFlow);

			//call the GC here to cleanup and avoid sporadaic frame drops in performance
			Debug.LogWarning("Running Garbage Collector in PostSetupNewAttempt");
			System.GC.Collect();

			// Fades in from the camera's current fade value over timeToFade real seconds, as a
			// tracked coroutine.
			GameScriptCoroutine("PostSetupBlendIn", Fade(false, timeToFade));
		}

		protected virtual void AttemptStarted(bool bGoodUserInput)
		{
		}

		protected virtual void AttemptOver()
		{
			EnableAllInteractiveCharacters(false);
			FeedbackLabel.gameObject.SetActive(false);
			ScoreDisplay.gameObject.SetActive(false);

			// After a tutorial success, the indicators are reset when the chain ends or when the
			// next tutorial does not show them.
			if (IsTutorial() && InteractiveGameSuccess.DidSucceed())
			{
				bool fireResetEvent = false;
				if (string.IsNullOrEmpty(mTutorialConfig.NextTutorial))
				{
					fireResetEvent = true;
				}
				else
				{
					ZendaTro.InteractiveTutorialData tutorial2 = Util.WelcomeTuning.interactiveTutorials[mTutorialConfig.NextTutorial];
					if (!tutorial2.DisplayAttemptIndicators)
					{
						fireResetEvent = true;
					}
				}

				if (fireResetEvent && ResetAttemptIndicators != null)
				{
					ResetAttemptIndicators();
				}
			}
			// Destroy takes effect at the end of the frame, so childCount stays the same while the
			// loop walks the children by index.
			for (int i = 0; i < tempObjects.transform.childCount; ++i)
			{
				Destroy(tempObjects.transform.GetChild(i).gameObject);
			}

			iNumAttempts++;

			if (InteractiveGameSuccess.DidSucceed())
			{
				iNumSuccess++;
			}


			// Restores normal time speed at once, with no blend.
			SetTimeScale(1.0f);

			bGameRunning = false;

			// For the Smoke Test Manager, be sure to always call BeginGame, never Fade
			if (mInputData.IsFromMatchFlow)
			{
				// In match flow, a tutorial repeats while it has a next step or when it was
				// failed; otherwise the game completes. Stand-alone runs always repeat.
				if (tut_ShouldRepeatMoment())
				{
					bShouldRepeatGame = true;
				}
				else
				{
					bGameComplete = true;
				}

				//only send analytics events from within the powerbattles soccer flow
				SendAnalyticsEvents();
			}
			else
			{
				// handles the stand-alone interactivity player repetition case
				bShouldRepeatGame = true;
			}

			// Models from the manager are released back to it, and debug models are destroyed.
			if (loadedCharacterModels != null)
			{
				foreach (CharacterModel loadedModel in loadedCharacterModels)
				{
					if (mInputData.GetIsValid())
					{
						CharacterModelManagerBehaviour.Instance.Release(loadedModel);
					}
					else
					{
						Destroy(loadedModel.gameObject);
					}
				}
				loadedCharacterModels.Clear();
			}

			// The tutorial moves on only after tut_ShouldRepeatMoment ran above, so the repeat
			// decision still saw the tutorial that was just played.
			if (IsTutorial() && InteractiveGameSuccess.DidSucceed())
			{
				if (string.IsNullOrEmpty(mTutorialConfig.NextTutorial))
				{
					Debug.Log("Finished all attempts of the tutorial");
					Tutorial_NumSuccess = 0;
					mTutorialConfig = null;
				}
				else
				{
					ZendaTro.InteractiveTutorialData tutorial2 = Util.WelcomeTuning.interactiveTutorials[mTutorialConfig.NextTutorial];
					mTutorialConfig = tutorial2;
				}
			}

			// Cutscene scenes are unloaded before listeners hear OnAttemptOver and OnReset.
			cutscenePlayer.UnloadNISScenes();

			if(OnAttemptOver != null)
			{
				OnAttemptOver();
			}
			if( OnReset != null)
			{
				OnReset();
			}
		}

		void ResetScore()
		{
			iNumSuccess = iNumAttempts = 0;
		}

		// Update is called once per frame
		protected virtual void Update()
		{
			// The repeat flag is checked before the complete flag. BeginGame clears both flags,
			// and EndGame deactivates the object.
			if (bShouldRepeatGame)
			{
				bShouldRepeatGame = false;
				BeginGame();
			}

			if (bGameComplete)
			{
				EndGame();
			}

			if (!bGameRunning)
			{
				return;
			}

			// Uses scaled time, so slow motion stretches the timeout in real seconds: at a time
			// scale of 0.1, one counted second takes ten real seconds.
			fTimeElapsed += Time.deltaTime;
		}

		void BeginGame()
		{
			// Tuning is refreshed on every start and every repeat.
			Util.RefreshTuning();
			if (mTutorialConfig == null)
			{
				// Because && binds before ||, a tutorial starts when the moment is in the tutorial
				// list, or when tutorials are forced in stand-alone mode. An active tutorial chain
				// is kept across repeats.
				if (InteractivityManager.tutorialMoments != null && InteractivityManager.tutorialMoments.Contains(mInputData.Moment) ||
					InteractivityManager.Get().ForceTutorials && InteractivityManager.IsStandAloneInteractivity())
				{
					mTutorialConfig = Util.WelcomeTuning.interactiveTutorials[mInputData.Moment.ToString()];
				}
			}

			// Never display the tutorials in the Smoke Test Manager
			if (SmokeTestManager.IsEnabled)
			{
				mTutorialConfig = null;
			}

			// Both flags are cleared before GameFlow starts, so the next Update does not restart
			// or end the new run.
			bGameComplete = false;
			bShouldRepeatGame = false;

			gameflowCoroutine = GameScriptCoroutine("Gameflow", GameFlow());
		}

		protected virtual bool WaitForAttemptFinish_Update()
		{
			// Returns true until fTimeElapsed reaches AttemptTimeOutTime, then false. With a
			// timeout of 5, it returns false from 5.0 on.
			bool bStartNextTransition = true;
			if (fTimeElapsed >= Util.Tuning.AttemptTimeOutTime)
			{
				bStartNextTransition = false;
			}

			return bStartNextTransition;
		}
		protected virtual void Preamble_Start()
		{
		}
		protected virtual bool Preamble_Update()
		{
			// Same pattern with a strict comparison: with the default 0.1, it still returns true
			// at exactly 0.1 and returns false after that.
			bool bStartNextTransition = true;
			if (fTimeElapsed > TimeToSlowTime)
			{
				bStartNextTransition = false;
			}

			return bStartNextTransition;
		}

		protected virtual void Preamble_End(Action timeScaleCB)
		{
			// Restarts the clock and blends time to TimeScaleStart. timeScaleCB is passed on as
			// the blend's completion callback.
			fTimeElapsed = 0.0f;
			SetTimeScale(TimeScaleStart, TimeScaleBlendInTime, timeScaleCB);
		}

		protected virtual void Interactivity_End()
		{
		}
		public virtual void AttachDecorationsForNIS(GameObject go, GameObject holder)
		{
		}

		public CharacterModel GetCharacterModel(GameObject go)
		{
			CharacterModel result = null;

			if (go != null)
			{
				// Inactive children are searched too. More than one model fails the assert, and
				// the first one is returned.
				CharacterModel[] cm = go.GetComponentsInChildren<CharacterModel>(true);
				if (cm != null && cm.Length > 0)
				{
					Debug.Assert(cm.Length == 1, "Found " + cm.Length + " Character Models under " + go.name + ". Returning the first!");
					result = cm[0];
				}
			}

			return result;
		}

		public void ReplaceCharacterModels(Transform srcActorTransform, Transform destTransform, TeamSlotType slotType, bool isPlayerTeam)
		{
			// Reuses the source actor's cache key and skeleton when both are usable. Otherwise it
			// looks up PlayerData by slot in match flow, builds a debug model outside match flow,
			// or logs a warning when match flow has no player for the slot.
			bool mIsFromMatchFlow = mInputData.GetIsValid();

			CharacterModel actorCharModel = null;
			if (srcActorTransform != null)
			{
				actorCharModel = GetCharacterModel(srcActorTransform.gameObject);
			}

			// A cacheName together with a non-negative skeletonIndex is enough to load the same
			// model again through LoadReplacementCharacterModel.
			if (actorCharModel != null && !string.IsNullOrEmpty(actorCharModel.cacheName) && actorCharModel.skeletonIndex >= 0)
			{
				LoadReplacementCharacterModel(isPlayerTeam, destTransform.gameObject, actorCharModel.cacheName, actorCharModel.skeletonIndex);
			}
			else
			{
				PlayerData data = FindPlayerData(isPlayerTeam, slotType);
				if (data != null && mIsFromMatchFlow)
				{
					LoadReplacementCharacterModel(isPlayerTeam, destTransform.gameObject, data.templateId, (int)data.appearance.Skeleton);
				}
				else if (!mIsFromMatchFlow)
				{
					LoadGenericCharacterModelDbg(isPlayerTeam, destTransform.gameObject, srcActorTransform != null ? srcActorTransform.gameObject : null);
				}
				else
				{
					Debug.LogWarning("Cannot find player data (user team: " + isPlayerTeam + ") for role: " + slotType.ToString() + " in moment: " + mInputData.Moment.ToString());
				}
			}
		}

		public void GetSelectedPlayerRankAndTemplate(out ItemRank rank, out string templateId)
		{
			// Uses the override rank and an empty template id when there is no selected player.
			// Otherwise the first selected player's rank replaces the override.
			rank = mPlayerRankOverride;
			templateId = string.Empty;

			if (mInputData.SelectedPlayers.Count > 0)
			{
				PlayerData playerData = mInputData.SelectedPlayers[0];
				rank = playerData.rank;
				templateId = playerData.templateId;
			}
		}

		public string GenerateCutsceneKey(ZendaTro.MatchFlowData.Moment moment, NISPlayer.NISType type)
		{
			// With the base class's empty postfix, the key is the moment's enum name followed by
			// the NIS type's enum name.
			return moment.ToString() + type.ToString() + GetCutscenekeyPostfix(moment, type);
		}

		protected virtual string GetCutscenekeyPostfix(ZendaTro.MatchFlowData.Moment moment, NISPlayer.NISType type)
		{
			return string.Empty;
		}

		protected virtual void PlayCutscene(NISPlayer.NISType type)
		{
			// Skipped when the manager's SkipNisScenes is set or when the player cannot play these
			// parameters. NIS objects are reset before playback, and OnBeginNIS runs after it
			// starts.
			if (!InteractivityManager.Get().SkipNisScenes)
			{
				NISPlayer.NISParameters parameters = GetNISParameters(GenerateCutsceneKey(mInputData.Moment, type));
				if (cutscenePlayer.CanPlayCutscene(parameters))
				{
					cutscenePlayer.ResetNISObjects();
					cutscenePlayer.PlayCutscene(parameters);
					OnBeginNIS(type);
				}
			}
		}

		protected NISPlayer.NISParameters GetNISParameters(string nisKey)
		{
			// Passes the live actorGOTable, so PopulateActorTable must have run, as
			// PostSetupNewAttempt does, before a cutscene plays.
			return new NISPlayer.NISParameters()
			{
				nisKey = nisKey,
				actorGOTable = actorGOTable,
				ActiveGameScript = this,
				tempObjects = GetTempGameObjects(),
				tempObjectsNIS = tempNISObjects.gameObject
			};
		}

		protected virtual void OnBeginNIS(NISPlayer.NISType type)
		{
		}

		public virtual void EndCutscene()
		{
		}

		protected virtual void OnPreambleTimeScaleFinished()
		{
		}

		protected virtual void FailAttempt()
		{
			// Ends the attempt at once. Any result already set is kept; otherwise DidSucceed reads
			// false.
			AttemptOver();
		}

		protected virtual void RefreshDisplay()
		{
		}
		protected virtual void OnGUI()
		{
			if (bHideDebugGUI)
			{
				return;
			}

			// All sizes are fractions of the screen. On a 1920x1080 screen a button is 384 by 81
			// pixels and a label is 54 pixels high.
			float fBtnWidth = Screen.width * 0.2f;
			float fBtnHeight = Screen.height * 0.075f;
			float fLabelHeight = Screen.height * 0.050f;
			float fHorBuffer = Screen.width * 0.015f;
			float fBoxWidth = Screen.width * 0.03f;

			float fXStart = 0;
			float fYStart = 0;

			float fMaxLimitWidth = Screen.width - fBtnWidth;

			float fYOffset = 0;

			// Only for the stand-alone iteration, so a player skill can be overridden/tested.
			if (bGameRunning && mInputData != null && !mInputData.IsFromMatchFlow && SkyConfig.isDevServer)
			{
				// The buttons change a skill by 50 or by 1, or set it outright (to 200 for the
				// player and 100 for the opponent). Each change calls RefreshDisplay.
				int rankedBump = 50;

				GUI.Box(new Rect(fXStart, fYStart + fYOffset, fBtnWidth, fLabelHeight), "Player Skill: " + mPlayerSkill);
				if (GUI.Button(new Rect(fBtnWidth+fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "+" + rankedBump))
				{
					mPlayerSkill += rankedBump;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + fBoxWidth + 2*fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "+1"))
				{
					mPlayerSkill += 1;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 2 * fBoxWidth + 3 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "" + rankedBump*4))
				{
					mPlayerSkill = rankedBump*4;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 3 * fBoxWidth + 4 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "-1"))
				{
					mPlayerSkill += -1;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 4 * fBoxWidth + 5 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "-" + rankedBump))
				{
					mPlayerSkill += -rankedBump;
					RefreshDisplay();
				}

				fYOffset += fBtnHeight;

				GUI.Box(new Rect(fXStart, fYStart + fYOffset, fBtnWidth, fLabelHeight), "Opponent Skill: " + mOpponentSkill);

				if (GUI.Button(new Rect(fBtnWidth + fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "+" + rankedBump))
				{
					mOpponentSkill += rankedBump;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + fBoxWidth + 2 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "+1"))
				{
					mOpponentSkill += 1;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 2 * fBoxWidth + 3 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), ""+100))
				{
					mOpponentSkill = 100;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 3 * fBoxWidth + 4 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "-1"))
				{
					mOpponentSkill += -1;
					RefreshDisplay();
				}
				if (GUI.Button(new Rect(fBtnWidth + 4 * fBoxWidth + 5 * fHorBuffer, fYStart + fYOffset, fBoxWidth, fLabelHeight), "-" + rankedBump))
				{
					mOpponentSkill += -rankedBump;
					RefreshDisplay();
				}

				// Battle bonus, difficulty level and the position within that level are recomputed
				// from the current skills on every GUI pass.
				GUI.Box(new Rect(fBtnWidth + 5 * fBoxWidth + 6 * fHorBuffer, fYStart + 0, fBtnWidth, fLabelHeight), "Battle Bonus: " + GetPlayerBattleBonus());
				GUI.Box(new Rect(fBtnWidth + 5 * fBoxWidth + 6 * fHorBuffer, fYStart + fHorBuffer + fLabelHeight, fBtnWidth, fLabelHeight), "Diff Level: " + GetDifficultyLevel().ToString());
				GUI.Box(new Rect(fBtnWidth + fBtnWidth + 5 * fBoxWidth + 7 * fHorBuffer, fYStart + fHorBuffer + fLabelHeight, fBtnWidth, fLabelHeight), "% into: " + GetPercentIntoDifficulty().ToString());

				// Shows the first selected player's rank when one exists. The button moves the
				// override on and wraps it to -1 at RARE_NO_DISPLAY.
				ItemRank playerRank = mPlayerRankOverride;
				if (mInputData.SelectedPlayers.Count > 0)
				{
					PlayerData playerData = mInputData.SelectedPlayers[0];
					playerRank = playerData.rank;
				}
				if (GUI.Button(new Rect(fBtnWidth + 5 * fBoxWidth + 6 * fHorBuffer, fYStart + 2 * fHorBuffer + 2 * fLabelHeight, fBtnWidth, fLabelHeight), "Rank: " + playerRank.ToString()))
				{
					mPlayerRankOverride++;
					if (mPlayerRankOverride >= ItemRank.RARE_NO_DISPLAY)
					{
						mPlayerRankOverride = (ItemRank)(-1);
					}

					RefreshDisplay();
				}
				GUI.skin.button.normal.textColor = Color.white;

				// Only display the Cycle Game button for interactive games that passed the dev verification, ie, are found in InteractivityManager.
				// Also, as this button should currently only work with the stand-alone interactives and not during playback mode.
				if (!cutscenePlayer.IsNISPlaying() && !InteractivityManager.bCyclingGame)
				{
					float fXPos = Screen.width - fBtnWidth;
					float fYPos = fYStart;
					float width = fBtnWidth;
					float height = fLabelHeight*1.5f;
					if (GUI.Button(new Rect(fXPos, fYPos, width, height), "Cycle Game"))
					{
						// Walks up the parents to the nearest InteractivityManager and moves it to
						// its next game.
						for (Transform t = this.transform; t != null; t = t.parent)
						{
							InteractivityManager gs = t.GetComponent<InteractivityManager>();
							if (gs != null)
							{
								gs.CycleToNextGame();
								break;
							}
						}
					}
				}

				if (GUI.Button(new Rect(Screen.width - fBtnWidth, fYStart + fLabelHeight + fBtnHeight, fBtnWidth,
								                fLabelHeight*1.5f), "Hide Debug GUI"))
				{
					bHideDebugGUI = true;
				}

				GUI.Label(new Rect(fMaxLimitWidth, Screen.height, fBtnWidth, fLabelHeight), "TimeScale: " + Time.timeScale);
				// The bottom-left score button shows successes over attempts and resets both
				// counters when pressed.
				if (GUI.Button(new Rect(0, Screen.height - fLabelHeight * 2.0f, fBtnWidth, fLabelHeight * 2.0f), "Score: " + (iNumSuccess) + "/" + iNumAttempts + " \n(Reset)"))
				{
					ResetScore();
				}
			}
		}
		
		protected string GetScore()
		{
			string score = "3 - 3";
			// Takes the current match scores and adds one goal to the side this moment's result
			// awards: a positive increment goes to the user and a negative one to the opponent.
			// For example, 1 - 2 with a positive increment shows 2 - 2.
			if (mInputData.IsFromMatchFlow)
			{
				int userScore = 0;
				int opponentScore = 0;
				MatchFlowBehaviour mfb = MatchFlowBehaviour.Instance;
				mfb.GetScores(out userScore, out opponentScore);

				int scoreIncr = MatchFlowBehaviour.GetMatchFlowData().GetScore(mInputData.Moment, InteractiveGameSuccess.DidSucceed());
				if (scoreIncr > 0)
				{
					userScore++;
				}
				else if (scoreIncr < 0)
				{
					opponentScore++;
				}
				score = userScore.ToString() + " - " + opponentScore.ToString();
			}
			return score;
		}

		protected virtual CardBattleFlow.BattleParams GetCommonCardBattleParams()
		{
			CardBattleFlow.BattleParams battleParams = new CardBattleFlow.BattleParams();
			battleParams.Moment = mInputData.Moment;
			battleParams.MomentCamera = InteractivityCamera;
			battleParams.ActiveGameScript = this;
			// The result comes from the raw skills alone, not from the battle bonus.
			if (DidPlayerWin())
			{
				battleParams.Result = CardBattleFlow.BattleParams.CardBattleResult.Win;
			}
			else if (DidPlayerLose())
			{
				battleParams.Result = CardBattleFlow.BattleParams.CardBattleResult.Lose;
			}
			else
			{
				battleParams.Result = CardBattleFlow.BattleParams.CardBattleResult.Tie;
			}
			return battleParams;
		}


		// Returns the base difference between the player's rank and the opponent, neither of which factor in the
		// reward bonus that a player is awarded for winning the card battle.  Can range from -101 when the Player
		// is at rank 0 while the opponent is at rank 100 to 100 when the player is at rank 100 and the opponent
		// is at rank 0.
		//
		// Note - The inital minigame played would use the raw player skill difference, but any repeat games after the
		// player has won a card battle - and thus earned the bonus - would not use this method as they are intended to
		// factor in the value of the bonus.
		//
		public int GetRawPlayerDifference()
		{
			return mPlayerSkill - mOpponentSkill;
		}

		// Provides wrapped up skill differential value that includes the bonus earned for winning the card battle.

		public int GetCurrentPlayerDifference()
		{
			// For skills 60 against 40 with a CardBattleWinBonus of 10, the raw difference is 20,
			// the bonus +10 and the result 30. Reversed, the result is -20 - 10 = -30.
			int difference = GetRawPlayerDifference();
			int battleBonus = GetPlayerBattleBonus();
			int moddedDiff = difference + battleBonus;

			return moddedDiff;
		}

		public int GetPlayerSkill()
		{
			return mPlayerSkill;
		}

		public int GetOpponentSkill()
		{
			return mOpponentSkill;
		}

		public bool DidPlayerWin()
		{
			return mPlayerSkill > mOpponentSkill;
		}

		public bool DidPlayerTie()
		{
			return mPlayerSkill == mOpponentSkill;
		}

		public bool DidPlayerLose()
		{
			return mPlayerSkill < mOpponentSkill;
		}

		public int GetPlayerBattleBonus()
		{
			// The bonus follows the raw comparison: the full amount on a win, negated on a loss,
			// and zero on a tie.
			int bonus = Util.Tuning.CardBattleWinBonus;
			if (DidPlayerLose())
			{
				bonus *= -1;
			}
			else if (DidPlayerTie())
			{
				bonus = 0;
			}

			return bonus;
		}

		public ZendaTro.DifficultyLevel GetDifficultyLevel()
		{
			// Passes on the tutorial's difficulty override, or DifficultyLevel.Count when no
			// tutorial is active.
			return MatchFlowUtil.GetDifficultyLevel(GetCurrentPlayerDifference(), tut_GetDifficultyLevelOverride());
		}

		public float GetPercentIntoDifficulty()
		{
			float result = 1.0f;
			ZendaTro.DifficultyLevel diffLvl = GetDifficultyLevel();
			// Gives the fraction of the way through the level's [min, max] range, measuring from
			// min for a non-negative difference and from max for a negative one, then takes the
			// absolute value. For example, [10, 30] with 15 gives 0.25, and [-30, -10] with -25
			// gives -0.75, returned as 0.75. A range of zero width yields 1.
			int levelRange = Util.Tuning.DifficultyLevelRanges[diffLvl][1] - Util.Tuning.DifficultyLevelRanges[diffLvl][0];
			if (levelRange > 0)
			{
				int diffDelta = GetCurrentPlayerDifference();
				int myPointInThis = diffDelta - Util.Tuning.DifficultyLevelRanges[diffLvl][(diffDelta >= 0) ? 0 : 1];
				result = ((float)(myPointInThis)) / ((float)levelRange);
			}

			return Mathf.Abs(result);
		}

		// Tutorial Overrides and utility functions
		protected bool tut_IsTimerDisabled()
		{
			// Each tut_ accessor returns the active tutorial's value, or a fixed default when no
			// tutorial is running.
			return mTutorialConfig != null && mTutorialConfig.TimerDisabled;
		}

		protected bool tut_ShouldRepeatMoment()
		{
			// A tutorial moment repeats while it has a next tutorial, or until it succeeds when it
			// is the last one. Without a tutorial, the moment never repeats.
			if (mTutorialConfig != null)
			{
				if (!string.IsNullOrEmpty(mTutorialConfig.NextTutorial))
				{
					return true;
				}
				else if (!InteractiveGameSuccess.DidSucceed())
				{
					return true;
				}
			}
			return false;
		}

		protected ZendaTro.ShotDistances tut_GetOverrideShotDistance()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.OverrideShotDistance;
			}
			return ZendaTro.ShotDistances.Invalid;
		}

		protected ZendaTro.ShotAngles tut_GetOverrideShotAngle()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.OverrideShotAngle;
			}
			return ZendaTro.ShotAngles.Invalid;
		}

		protected float tut_GetOverrideSaveAngle()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.OverrideSaveAngle;
			}
			return 100000.0f;
		}

		protected float tut_GetOverrideSaveShotDistance()
		{
			// VERY_EASY means no override here. Otherwise the distance comes from the Save or
			// Defend game's table for that difficulty, and -1 is returned when there is no
			// override.
			if (mTutorialConfig != null && mTutorialConfig.OverrideSaveShotDistanceDifficulty != ZendaTro.DifficultyLevel.VERY_EASY)
			{
				Dictionary<DifficultyLevel, float> distances = null;
				if (mInputData.Moment == MatchFlowData.Moment.Save)
				{
					distances = Util.Tuning.GoalieGame.ShotDistanceValues;
				}
				else if (mInputData.Moment == MatchFlowData.Moment.Defend)
				{
					distances = Util.Tuning.DefendingGame.ShotDistanceValues;
				}

				return distances[mTutorialConfig.OverrideSaveShotDistanceDifficulty];
			}
			return -1.0f;
		}

		protected int tut_GetOverrideTargetIndex()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.OverrideTargetIndex;
			}
			return -1;
		}

		protected int[] tut_GetOverrideSaveHints()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.OverrideSaveHints;
			}
			return null;
		}

		protected string tut_GetDefenderScenario()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.DefenderScenario;
			}
			return string.Empty;
		}

		protected BallSpeed tut_GetBallSpeed()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.BallSpeed;
			}
			// BallSpeed.Count and DifficultyLevel.Count are the values returned when no tutorial
			// is active.
			return BallSpeed.Count;
		}

		protected DifficultyLevel tut_GetDifficultyLevelOverride()
		{
			if (mTutorialConfig != null)
			{
				return mTutorialConfig.TargetDifficultyOverride;
			}
			return DifficultyLevel.Count;
		}

		public Camera GetInteractivityCamera()
		{
			return InteractivityCamera;
		}

		public GameObject GetTempGameObjects()
		{
			return tempObjects.gameObject;
		}
		public bool IsTutorial()
		{
			return mTutorialConfig != null;
		}

		public IEnumerator Fade(bool fadeTo, float timeToFade)
		{
			// useWhiteFade is false, so only the FadeToBlack branches run: both cameras' fade
			// value and the HUD alpha move together.
			bool useWhiteFade = false;
			Debug.Log("Fading " + (fadeTo?"to ":"from ") + ((useWhiteFade)?"White":"Black"));
			BloomAndDOF cameraScript = InteractivityCamera.gameObject.GetComponent<BloomAndDOF>();
			BloomAndDOF nisCameraScript = GetNISCameraGameObject().transform.FindChildOnlyByName("Camera").GetComponent<BloomAndDOF>();
			CanvasGroup hudCanvasGroup = InteractiveHUD.GetComponent<CanvasGroup>();

			float originalValue = 1.0f;
			float currentValue = cameraScript.FadeToBlack;
			if (useWhiteFade)
			{
				originalValue = originalBloomThreshold;
				currentValue = cameraScript.threshhold;
			}
			float startValue =0;
			float endValue = 0;
			// Fading to black runs from 1 to 0. Fading in runs from the camera's current value up
			// to 1, so a fade that was cut short at 0.4 goes from 0.4 to 1.
			if (fadeTo)
			{
				startValue = originalValue;
				endValue = 0.0f;
			}
			else
			{
				startValue = currentValue;
				endValue = originalValue;
			}

			{
				if (useWhiteFade)
				{
					cameraScript.threshhold = startValue;
					nisCameraScript.threshhold = startValue;
				}
				else
				{
					cameraScript.FadeToBlack = startValue;
					nisCameraScript.FadeToBlack = startValue;
				}

				if (hudCanvasGroup)
				{
					hudCanvasGroup.alpha = startValue;
				}

				// Real time drives the lerp, so slow motion does not stretch the fade; with 0.25
				// seconds, the factor is 0.4 after 0.1 seconds. The loop yields once per frame and
				// sets the exact end value afterwards.
				float timeStart = Time.realtimeSinceStartup;
				float timeAllowed = (float)(timeToFade);
				float timeDiff = 0.0f;
				while (timeDiff < timeAllowed)
				{
					timeDiff = Time.realtimeSinceStartup - timeStart;
					float factor = timeDiff/timeAllowed;
					factor = Mathf.Clamp(factor, 0.0f, 1.0f);
					if (useWhiteFade)
					{
						cameraScript.threshhold = Mathf.Lerp(startValue, endValue, factor);
						nisCameraScript.threshhold = Mathf.Lerp(startValue, endValue, factor);
					}
					else
					{
						cameraScript.FadeToBlack = Mathf.Lerp(startValue, endValue, factor);
						nisCameraScript.FadeToBlack = Mathf.Lerp(startValue, endValue, factor);
					}

					if (hudCanvasGroup)
					{
						hudCanvasGroup.alpha = Mathf.Lerp(startValue, endValue, factor);
					}
					yield return null;
				}

				if(fadeTo && useWhiteFade)
				{
					cameraScript.threshhold = -1.0f;
					nisCameraScript.threshhold = -1.0f;
				}
				else if(useWhiteFade)
				{
					cameraScript.threshhold = endValue;
					nisCameraScript.threshhold = endValue;
				}
				else
				{
					cameraScript.FadeToBlack = endValue;
					nisCameraScript.FadeToBlack = endValue;
				}
				if(hudCanvasGroup)
				{
					hudCanvasGroup.alpha = endValue;
				}

				Debug.Log("End Bloom " + ((useWhiteFade)?"to White":"to Normal") + "ThesholdValue = " + cameraScript.threshhold);
			}
			yield break;
		}

		public SafeCoroutine GameScriptCoroutine(string id, IEnumerator function)
		{
			// Starts the coroutine and subscribes to its state changes. It is tracked under id
			// unless its state is already Finished, Stopped or ThrewException when the start call
			// returns.
			SafeCoroutine resultCo = this.StartSafeCoroutine(function);

			resultCo.StateChangeNotifier.Subscribe(OnCoroutineStateChange);

			if(resultCo.State != SafeCoroutineState.Finished && resultCo.State != SafeCoroutineState.Stopped && resultCo.State != SafeCoroutineState.ThrewException)
			{
				runningCoroutines[id] = resultCo;
			}
			return resultCo;
		}

		protected void GameScriptCoroutineStop(SafeCoroutine coroutine)
		{
			// Removes the entry first and breaks at once, since removing while enumerating would
			// break the loop. It then unsubscribes, so the Stopped notice does not reach the
			// assert in OnCoroutineStateChange, and only then stops the coroutine.
			foreach(var pair in runningCoroutines)
			{
				if(pair.Value == coroutine)
				{
					runningCoroutines.Remove(pair.Key);
					break;
				}
			}

			coroutine.StateChangeNotifier.Unsubscribe(OnCoroutineStateChange);
			coroutine.Stop();
		}

		protected void GameScriptCoroutineStopAll(bool allowWarningsErrors)
		{
			if(allowWarningsErrors)
			{
				Debug.Assert(runningCoroutines.Count == 0, "Coroutines (" + runningCoroutines.Count + ") still running at start of the gamescript");
			}

			// Each coroutine is unsubscribed before it is stopped, for the same reason, and the
			// map is cleared after the loop rather than changed inside it.
			foreach(var pair in runningCoroutines)
			{
				if(allowWarningsErrors)
				{
					Debug.LogWarning("Force stopping coroutine: " + pair.Key);
				}
				pair.Value.StateChangeNotifier.Unsubscribe(OnCoroutineStateChange);
				pair.Value.Stop();
			}
			runningCoroutines.Clear();
		}

		protected void OnCoroutineStateChange(SafeCoroutine coroutine, SafeCoroutineState newState)
		{
			// Finished coroutines leave the map quietly. A Stopped or ThrewException notice means
			// the coroutine was not stopped through the methods above; it fails an assert naming
			// its id, or its ToString text when it was not tracked.
			switch(newState)
			{
				case SafeCoroutineState.Created:
				case SafeCoroutineState.Running:
				case SafeCoroutineState.Paused:
					break;
				case SafeCoroutineState.Finished:
					foreach(var pair in runningCoroutines)
					{
						if(pair.Value == coroutine)
						{
							runningCoroutines.Remove(pair.Key);
							break;
						}
					}
					break;

				case SafeCoroutineState.Stopped:
				case SafeCoroutineState.ThrewException:
					string coroutineId = coroutine.ToString();
					foreach(var pair in runningCoroutines)
					{
						if(pair.Value == coroutine)
						{
							coroutineId = pair.Key;
							runningCoroutines.Remove(pair.Key);
							break;
						}
					}

					Debug.Assert(false, "GameScriptCoroutine " + newState.ToString() + ": coroutine - " + coroutineId);
					break;
				default:
					Debug.Assert(false, "Unhandled coroutine state: state = " + newState.ToString());
					break;
			}
		}
	}
}
