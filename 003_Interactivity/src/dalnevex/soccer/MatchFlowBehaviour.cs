/*
 * Runs a soccer match as a fixed sequence of precomputed moments and reports each step through
 * public delegate fields. Reset seeds a MatchFlowState with both lineups, SetupMatchTeams records
 * the two team proxies, and LoadInteractivity additively loads the interactivity and stadium
 * scenes and caches their root objects in statics. Run then starts BeginMatchFlow, which for each
 * moment calls SelectAndPresentCards to record the selection and then StartInteraction, which
 * waits for the interactivity manager's completion callback and appends one score entry. A zero
 * score sum adds overtime moments, and analytics events are sent for each moment and at match end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Interactivity;
using ZendaTro;
using UnityEngine;
using Newtonsoft.Json;


namespace dalnevex.soccer
{
	/// <summary>
	/// Instance exposes the most recently awoken behaviour; Awake must run before LoadCharacters or
	/// ReleaseCharacters because it creates the model list they use.
	/// </summary>
	public class MatchFlowBehaviour : MonoBehaviour
	{
		private const TextureManager.TextureSize CACHED_PLAYER_TEXTURE_SIZE = TextureManager.TextureSize.Large;
		private const string CACHED_PLAYER_MODEL_NAME_PREFIX = "Preload_";

		/// <summary>
		/// Used both as the additive scene name and as the tutorial id that BeginMatchFlow checks
		/// and completes.
		/// </summary>
		private const string INTERACTIVITY_LEVEL_NAME = "Interactivity";
		/// <summary>
		/// Looked up with GameObject.Find only after the interactivity scene has loaded.
		/// </summary>
		private const string INTERACTIVITY_MGR_NAME = "Root_Interactivity";

		// Game state 
		private MatchFlowBehaviour.MatchFlowState _state = null;
		/// <summary>
		/// Held from SetMatchCupData until the next GetMatchCupData call that clears it.
		/// </summary>
		private UIScreen_PreMatchFlow.SetupParams.CupModeData _matchCupData = null;

		/// <summary>
		/// Static so the static LoadInteractivity can fill it before any instance method runs;
		/// OnDestroy destroys and clears it.
		/// </summary>
		private static GameObject _interactivityMgrGO = null;
		/// <summary>
		/// Set to true by LoadInteractivity before any scene load begins; nothing in this class
		/// sets it back.
		/// </summary>
		public static bool MatchFlowControlledInteractivity = false;


		/// <summary>
		/// Created in Awake, filled by LoadCharacters' model callbacks and emptied by
		/// ReleaseCharacters.
		/// </summary>
		private List<CharacterModel> _characterModels = null;

		/// <summary>
		/// At zero or below, BeginMatchFlow goes straight from MatchEnd to MatchExit without
		/// waiting.
		/// </summary>
		private static float MATCH_END_WAIT_TIME = 0;

		// Access to matchflow instance
		private static MatchFlowBehaviour _instance = null;


		//////////////////////////////////////////////////
		// Properties 

		public static bool Initialized { get { return (_instance != null); } }
		/// <summary>
		/// Null before Awake and after OnDestroy.
		/// </summary>
		public static MatchFlowBehaviour Instance { get { return _instance; } }
		/// <summary>
		/// Found by name after the stadium scene loads, switched on and off around each
		/// interaction, and destroyed in OnDestroy.
		/// </summary>
		public static GameObject StadiumRootObject { get; set; }


		//===================================================================================================
		public delegate IEnumerator CardSelectBeginDelegate(
			MatchFlowData.Moment m,
			List<SkillTypes> pSkills, List<SkillTypes> oSkills,
			MatchFlowData.MomentRule rule);

		/// <summary>
		/// Receives the player and opponent counts from MatchFlowState.GetScores after each
		/// moment's score entry is added.
		/// </summary>
		public Action<int, int> ScoreChanged;
		/// <summary>
		/// Receives the moment just played and whether the interaction reported success.
		/// </summary>
		public Action<MatchFlowData.Moment, bool> StateChanged;
		/// <summary>
		/// Receives the moment's player and opponent skill totals once both sides' selections are
		/// recorded.
		/// </summary>
		public Action<int, int> DeltaChanged;
		/// <summary>
		/// Receives a moment time in seconds for each regulation moment, and for overtime moments
		/// only during the interactivity tutorial.
		/// </summary>
		public Action<int> TimeChanged;
		public Action OvertimeTimeChanged;

		/// <summary>
		/// Raised for each player added to the current moment, with the shared skill list that is
		/// cleared and refilled every moment.
		/// </summary>
		public Action<PlayerData, List<SkillTypes>> PlayerSelected;
		public Action<PlayerData, List<SkillTypes>> OpponentSelected;


		/// <summary>
		/// Run as a coroutine and waited on before the selection is filled automatically, so a
		/// listener may add players itself through AddSelectedPlayer in the meantime.
		/// </summary>
		public CardSelectBeginDelegate CardSelectBegin;
		public Action CardSelectEnd;

		public Action InteractionBegin;
		public Action InteractionEnd;

		/// <summary>
		/// Receives the counted scores; not raised during the interactivity tutorial.
		/// </summary>
		public Action<int, int> OvertimeBegin;
		public Action OvertimeEnd;

		public Action<TeamData, TeamData> MatchBegin;
		public Action MatchEnd;
		/// <summary>
		/// Raised last, after the optional match end wait.
		/// </summary>
		public Action MatchExit;

		//===================================================================================================

		private int _curMomentIndex = 0;
		/// <summary>
		/// Filled by SetupMatchTeams; GetTeam and GetTeamRatingDifferential read from it.
		/// </summary>
		private MatchFlowTeams _teams = new MatchFlowTeams();


		//===================================================================================================
		// Public Interface

		public int GetCurrentMomentIndex()
		{
			// The index advances once per overtime moment and returns to zero when the match ends.
			return _curMomentIndex;
		}

		public void ForceOvertimeDbg(bool force)
		{
			// Requires Reset to have created the state; when true, overtime runs even if the score
			// sum is not zero.
			_state.ForceOvertimeDbg = force;
		}

		public void Debug_AdvanceMomentOverride()
		{
		}


		public MatchFlowData.Moment Debug_GetMomentOverride()
		{
			return MatchFlowData.Moment.Invalid;
		}


		// Helpers
		//////////////////////////////////////////////////
		public static MatchFlowData GetMatchFlowData()
		{
			Debug.Assert(Manager<GameStateManager>.Initialized);
			return Manager<GameStateManager>.Instance.tuning.matchflow;
		}

		//////////////////////////////////////////////////
		public void AddSelectedPlayer(PlayerData p)
		{
			// Works on the last input entry, which SelectAndPresentCards appends at the start of
			// each moment; with no entry the index count - 1 is out of range.
			Debug.Assert(FindCanAddPlayer(p));
			int count = _state.InteractiveInputData.Count;
			InteractivityInputData curInput = _state.InteractiveInputData[count - 1];
			curInput.SelectedPlayers.Add(p);

			if (PlayerSelected != null)
			{
				PlayerSelected(p, _state.PlayerSkills);
			}
		}


		//////////////////////////////////////////////////
		public bool FindCanAddPlayer(PlayerData p)
		{
			int count = _state.InteractiveInputData.Count;
			InteractivityInputData curInput = _state.InteractiveInputData[count - 1];

			MatchFlowData matchFlowData = GetMatchFlowData();

			// The current moment's rule supplies the roles that may be chosen, and the check also
			// sees the players already selected.
			MatchFlowData.MomentRule rule = matchFlowData.MomentRules[curInput.Moment];

			return MatchFlowUtil.FindIfValidPlayer(p, curInput.SelectedPlayers, rule.ValidPlayerRoles);
		}

		//////////////////////////////////////////////////
		public List<PlayerData> GetPlayerTeam()
		{
			return _state.PlayerTeam;
		}


		//////////////////////////////////////////////////
		public void SetupMatchTeams(GameStateData opponentState)
		{
			Debug.Assert(Manager<GameStateManager>.Initialized);
			GameStateManager gsm = Manager<GameStateManager>.Instance;

			// The user proxy is stored before the opponent state is replaced; the opponent proxy
			// is read only after SetOpponentState so it reflects the new state.
			_teams.SetTeam(TeamType.User, gsm.GetGameStateProxy(TeamType.User));
			gsm.SetOpponentState(opponentState);
			_teams.SetTeam(TeamType.Opponent, gsm.GetGameStateProxy(TeamType.Opponent));
		}

		//////////////////////////////////////////////////
		public void SetMatchCupData(UIScreen_PreMatchFlow.SetupParams.CupModeData cupData)
		{
			_matchCupData = cupData;
		}

		//////////////////////////////////////////////////
		public UIScreen_PreMatchFlow.SetupParams.CupModeData GetMatchCupData(bool clearData = true)
		{
			// Read-once by default: the stored data is returned and cleared unless clearData is
			// false, so a second call returns null.
			UIScreen_PreMatchFlow.SetupParams.CupModeData ret = _matchCupData;

			if (clearData)
			{
				_matchCupData = null;
			}

			return ret;
		}

		//////////////////////////////////////////////////
		public static IList<GameStateData> FindOpponents(string difficulty)
		{
			// Wraps the single difficulty so both overloads share one path.
			return FindOpponents(new List<string>(1) { difficulty });
		}

		//////////////////////////////////////////////////
		public static IList<GameStateData> FindOpponents(IList<string> difficulties)
		{
			// Builds one opponent per difficulty string, in input order; repeated strings give
			// separate teams and an empty list gives an empty result.
			List<GameStateData> opponents = new List<GameStateData>(difficulties.Count);

			Debug.Assert(Manager<GameStateManager>.Initialized);
			GameStateManager gsm = Manager<GameStateManager>.Instance;

			ApiParams apiParams = new ApiParams();
			apiParams.tuning = gsm.tuning;
			apiParams.consumeIds = false;

			foreach (var difficulty in difficulties)
			{
				// Each opponent starts from a fresh empty state and is built against the user's
				// current proxy and the tuning entry for its difficulty.
				var opponentState = GameStateData.CreateEmpty();

				TeamInfo.CreateOpponentTeam(apiParams, opponentState, gsm.GetGameStateProxy(TeamType.User),
					gsm.tuning.opponentdifficulty.Difficulty.@get(difficulty));

				opponents.Add(opponentState);
			}

			return opponents;
		}

		//////////////////////////////////////////////////
		public void Reset(List<PlayerData> players, List<PlayerData> opponents)
		{
			MatchFlowData matchFlowData = GetMatchFlowData();

			// The state is created once and reused; later calls only clear and refill its lists.
			if (_state == null)
			{
				_state = new MatchFlowState(matchFlowData);
			}

			_state.Reset(players, opponents);
		}

		//////////////////////////////////////////////////
		public void Run(MomentState[] momentStates)
		{
			// Requires Reset, SetupMatchTeams and LoadInteractivity to have completed, since the
			// flow reads the state, both teams and the interactivity objects.
			CoroutineManager.StartCoroutine(this.BeginMatchFlow(momentStates));
		}

		//////////////////////////////////////////////////
		public void GetScores(out int playerScore, out int opponentScore)
		{
			// Reports 0 - 0 when no state exists yet.
			playerScore = 0;
			opponentScore = 0;

			if (_state != null)
			{
				_state.GetScores(out playerScore, out opponentScore);
			}
		}


		//////////////////////////////////////////////////
		public GameStateProxy GetTeam(TeamType t)
		{
			// Dictionary lookup, so a team not yet set by SetupMatchTeams throws.
			return _teams[t];
		}


		//////////////////////////////////////////////////
		private static PlayerData FindTeamPlayerFromModel(GameStateProxy team, CharacterModel characterModel)
		{
			PlayerData p = null;
			bool isFound = false;

			// Returns the first lineup player whose template id equals the model's cache name; the
			// flag keeps the last player checked from being returned when none matches, and an
			// empty lineup gives null.
			foreach (string playerId in team.userTeam.lineup.players)
			{
				p = team.players[playerId];
				isFound = (p.templateId == characterModel.cacheName);

				if (isFound)
				{
					break;
				}
			}

			return isFound ? p : null;
		}


		//===================================================================================================
		public enum CharacterLoadResult
		{
			Success, // must be first enum or default will be something else
			InvalidUserProxy,
			InvalidUserTeam,
			InvalidUserModel,
			InvalidOpponentProxy,
			InvalidOpponentTeam,
			InvalidOpponentModel
		}

		//////////////////////////////////////////////////
		public IEnumerator LoadCharacters(GameStateProxy teamToRender, Action<CharacterLoadResult> cb = null)
		{
			// Starts from an empty list, so a later ReleaseCharacters covers only the models added
			// by this call.
			_characterModels.Clear();

			Debug.Assert(Manager<GameStateManager>.Initialized);
			GameStateManager gsm = Manager<GameStateManager>.Instance;

			// make sure that we have the user textures cached for 3d rendering
			CharacterModelManagerBehaviour.Instance.GetPlayerTeamTexture();

			// Team indices 0 and 1 are cast to TeamType, so this relies on those two values naming
			// the user and opponent teams.
			int max = 2;
			for (int teamIndex = 0; teamIndex < max; ++teamIndex)
			{
				TeamType teamType = (TeamType)teamIndex;
				GameStateProxy proxy = gsm.GetGameStateProxy(teamType);

				// A missing proxy or team reports one error result and skips only that team; the
				// other team still loads.
				if ((proxy == null) || (proxy.userTeam == null))
				{
					if (cb != null)
					{
						if (proxy == null)
						{
							cb((teamType == TeamType.User) ? CharacterLoadResult.InvalidUserProxy : CharacterLoadResult.InvalidOpponentProxy);
						}
						else if (proxy.userTeam == null)
						{
							cb((teamType == TeamType.User) ? CharacterLoadResult.InvalidUserTeam : CharacterLoadResult.InvalidOpponentTeam);
						}
						else
						{
							Debug.LogError("Unsupported Error case!");
						}
					}
				}
				else
				{
					// Issues one load request per lineup player, one frame apart; the callback
					// reports once per player, so cb can be called several times in one run.
					for (int i = 0; i < proxy.userTeam.lineup.players.Count; ++i)
					{
						string id = proxy.userTeam.lineup.players[i];
						PlayerData pData = proxy.players[id];

						CharacterModelManagerBehaviour.Instance.Load(pData.templateId, (int)pData.appearance.Skeleton,
							data =>
							{
								CharacterModelManagerBehaviour.LoadData modelData = data as CharacterModelManagerBehaviour.LoadData;
								CharacterModel model = modelData.model;

								bool result = (model != null);

								if (result)
								{
									// model should be used when ready
									model.gameObject.SetActive(false);
									Debug.Log(model.cacheName, "matchflowbehaviour");

									// fix up specific material for the user's version of the player
									PlayerData loadedPlayerData = FindTeamPlayerFromModel(teamToRender, model);
	
									// Only models whose template matches a lineup player of
									// teamToRender get a card texture pre-cached.
									if (loadedPlayerData != null)
									{
										// The key combines size, template id, material id and the
										// custom-rank flag to identify the render texture.
										CardRenderManagerBehaviour.RenderTextureUniqueKey rtKey =
											new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);

										rtKey.ItemName = loadedPlayerData.templateId;
										rtKey.MaterialId = gsm.GetPlayerMaterialId(loadedPlayerData);
										rtKey.Custom = loadedPlayerData.rank == ItemRank.Custom;

										PlayerCardView.PreCachePlayerTextureForCard(
											rtKey, loadedPlayerData, model,
											textureData => {
												Debug.Assert(loadedPlayerData != null, "Invalid Player Data!");

												CardRenderManagerBehaviour.RenderTextureLoadData td = (CardRenderManagerBehaviour.RenderTextureLoadData)textureData;

												string unvalidatedFilename = rtKey.GetTextureFileNameNoValidate();
												string loadedName = td.name;
												Debug.Log(loadedName, "matchflowbehaviour");

												// Once the pre-cache has produced a texture, this
												// callback hands its name back to the render manager
												// for release.
												if (td.tex != null)
												{
													CardRenderManagerBehaviour.instance.ReleaseTexture(loadedName);
												}
											}
										);
									}


									// Renamed by lineup id so cached models can be told apart.
									model.name = CACHED_PLAYER_MODEL_NAME_PREFIX + id;

									_characterModels.Add(model);
								}
								else
								{
									Debug.LogError("Could not load model for: " + pData.templateId, "matchflowbehaviour");
								}

								if (cb != null)
								{
									if (result)
									{
										cb(CharacterLoadResult.Success);
									}
									else
									{
										// A failed load maps to the user or opponent model error
										// by the team being loaded.
										cb((teamType == TeamType.User) ? CharacterLoadResult.InvalidUserModel : CharacterLoadResult.InvalidOpponentModel);
									}
								}
							}
						);
						yield return null;
					}
				}
			}

			yield break;
		}

		//////////////////////////////////////////////////
		public void ReleaseCharacters()
		{
			// Hands every cached model back to the model manager before emptying the list.
			foreach (var model in _characterModels)
			{
				CharacterModelManagerBehaviour.Instance.Release(model);
			}

			_characterModels.Clear();
		}

		//////////////////////////////////////////////////
		public static IEnumerator LoadInteractivity()
		{
			MatchFlowControlledInteractivity = true;

			// Both loads are started before either is awaited so they progress together.
			AsyncOperation interactivityLoadOp = Application.LoadLevelAdditiveAsync(INTERACTIVITY_LEVEL_NAME);
			AsyncOperation StadiumLoadOp = Application.LoadLevelAdditiveAsync("Stadium_Day");

			yield return interactivityLoadOp;

			yield return StadiumLoadOp;

			// can't yield return on scene loaded, need to add an extra yield 
			yield return null;

			// Found only once; later calls reuse the cached object until OnDestroy clears it.
			if (_interactivityMgrGO == null)
			{
				_interactivityMgrGO = GameObject.Find(INTERACTIVITY_MGR_NAME);
			}

			_interactivityMgr = _interactivityMgrGO.GetComponent<InteractivityManager>();

			// Kept inactive until BeginMatchFlow or StartInteraction switches it on.
			_interactivityMgrGO.SetActive(false);

			StadiumRootObject = GameObject.Find("Root_Stadium");
		}


		//===================================================================================================
		// Unity messages
		//////////////////////////////////////////////////
		private void Awake()
		{
			_instance = this;
			_characterModels = new List<CharacterModel>();

			// Paired with the RemoveListener call in OnDestroy.
			EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
		}

		//////////////////////////////////////////////////
		private void Start()
		{

		}

		private static InteractivityManager _interactivityMgr = null;

		//////////////////////////////////////////////////
		private void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
		{
			// Needs LoadInteractivity to have set the manager; the CardBattleFlow is searched for
			// under this object's parent.
			_interactivityMgr.Initialize();
			var cardModal = gameObject.transform.parent.GetComponentInChildrenRecursive<CardBattleFlow>();
			cardModal.SetupInteractivityLinks(_interactivityMgr);
		}

		//////////////////////////////////////////////////
		private IEnumerator LoadCharacters()
		{
			// Waits a frame at a time until the game state manager exists, then only asserts that
			// a user proxy is available.
			while (!Manager<GameStateManager>.Initialized)
			{
				yield return null;
			}

			GameStateManager gsm = Manager<GameStateManager>.Instance;
			GameStateProxy user = gsm.GetGameStateProxy(TeamType.User);
			bool validUser = (user != null);


			Debug.Assert(validUser, "Can't get User Game State Proxy!");
		}

		//////////////////////////////////////////////////
		private void OnDestroy()
		{
			// Clears the statics as well as destroying the objects so a later LoadInteractivity
			// finds and caches fresh ones.
			EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);

			_instance = null;

			GameObject.Destroy(StadiumRootObject);
			StadiumRootObject = null;

			GameObject.Destroy(_interactivityMgrGO);
			_interactivityMgrGO = null;
			_interactivityMgr = null;
		}


		//===================================================================================================
		// Helpers

		//////////////////////////////////////////////////
		private IEnumerator SelectAndPresentCards(MomentState momentState)
		{
			MatchFlowData matchFlowData = GetMatchFlowData();
			MatchFlowData.MomentRule rule = matchFlowData.MomentRules[momentState.Moment];

			InteractivityInputData inputData = new InteractivityInputData();
			// Appended first so AddSelectedPlayer, FindCanAddPlayer and StartInteraction, which
			// all use the last entry, act on this moment.
			_state.InteractiveInputData.Add(inputData);

			inputData.Moment = momentState.Moment;

			// The state's skill lists are cleared and refilled in place, so list references handed
			// to listeners earlier now hold this moment's skills.
			_state.PlayerSkills.Clear();
			_state.OpponentSkills.Clear();

			_state.PlayerSkills.AddRange(momentState.PlayerSkills);
			_state.OpponentSkills.AddRange(momentState.OpponentSkills);

			if (CardSelectBegin != null)
			{
				yield return StartCoroutine(CardSelectBegin(
					momentState.Moment,
					_state.PlayerSkills, _state.OpponentSkills,
					rule));
			}

			// Fills the selection up to rule.PlayerCount by adding the moment's chosen players in
			// order, so SelectedPlayers must hold an entry for each count not yet reached.
			while (inputData.SelectedPlayers.Count < rule.PlayerCount)
			{
				// Example: with PlayerCount 2 and one player added by a listener during
				// CardSelectBegin, this adds momentState.SelectedPlayers[1] and the loop ends; a
				// shorter plan list throws.
				AddSelectedPlayer(momentState.SelectedPlayers[inputData.SelectedPlayers.Count]);

				yield return null;
			}

			if (CardSelectEnd != null)
			{
				CardSelectEnd();
			}

			inputData.SelectedOpponents.Clear();
			// Opponents are copied from the plan rather than chosen, then announced one by one.
			inputData.SelectedOpponents.AddRange(momentState.SelectedOpponenents);
			for (int i = 0; i < inputData.SelectedOpponents.Count; ++i)
			{
				PlayerData p = inputData.SelectedOpponents[i];

				if (OpponentSelected != null)
				{
					OpponentSelected(p, _state.OpponentSkills);
				}
			}

			// The interactivity manager and the moment analytics later read these totals and skill
			// lists from the input entry.
			inputData.PlayerSkill = momentState.PlayerSkillsTotal;
			inputData.PlayerSkills = momentState.PlayerSkills;
			inputData.OpponentSkill = momentState.OpponentSkillsTotal;
			inputData.OpponentSkills = momentState.OpponentSkills;

			if (DeltaChanged != null)
			{
				DeltaChanged(inputData.PlayerSkill, inputData.OpponentSkill);
			}
		}

		private static void AddUnselectedPlayers(List<PlayerData> unselectedPlayers, List<PlayerData> team, List<PlayerData> selectedPlayers)
		{
			// Appends without clearing; Remove drops only the first equal entry, so a player
			// listed twice in team stays once.
			unselectedPlayers.AddRange(team);

			foreach (var player in selectedPlayers)
			{
				unselectedPlayers.Remove(player);
			}
		}

		//////////////////////////////////////////////////
		private IEnumerator StartInteraction(MatchFlowData.Moment m, int momentCount, int momentTimeSeconds)
		{
			// Both roots are active only while the interaction runs and are switched off again at
			// its end.
			StadiumRootObject.SetActive(true);
			_interactivityMgrGO.SetActive(true);

			if (InteractionBegin != null)
			{
				InteractionBegin();
			}

			// setup data we need in the manager
			bool interactionComplete = false;
			bool result = false;

			// The manager reports completion through OnComplete; the closure sets the locals that
			// the wait loop below polls every frame.
			Action<bool> cb = _result =>
			{
				interactionComplete = true;
				result = _result;
			};

			InteractivityInputData inputData = _state.InteractiveInputData.Last();
			inputData.OnComplete = cb;

			// The manager receives, for each side, the players not chosen this moment.
			AddUnselectedPlayers(inputData.Players, _state.PlayerTeam, inputData.SelectedPlayers);
			AddUnselectedPlayers(inputData.Opponents, _state.OpponentTeam, inputData.SelectedOpponents);

			int playerScore = 0;
			int opponentScore = 0;
			// The scores before this moment, as counts of moments won by each side, go to the
			// manager.
			_state.GetScores(out playerScore, out opponentScore);
			inputData.playerScore = playerScore;
			inputData.opponentScore = opponentScore;
			inputData.MomentTimeSeconds = momentTimeSeconds;

			// Sent before the interaction starts, so its scores exclude this moment; it reads
			// index 0 of both selection lists, which must not be empty.
			SendMatchFlowMomentAnalytics(inputData, momentCount);

			// just do the interaction in the same level again
			_interactivityMgr.StartNewGame(inputData);

			while (!interactionComplete)
			{
				yield return null;
			}

			_state.GetScores(out playerScore, out opponentScore);
			Debug.Log("Current score is '" + playerScore + " - " + opponentScore + "', result is '" + result + "'");

			MatchFlowData matchFlowData = GetMatchFlowData();
			// The tuning turns the moment and success flag into one entry whose sign decides who
			// scored: positive for the player, negative for the opponent, zero for nobody.
			int score = matchFlowData.GetScore(m, result);
			_state.Score.Add(score);

			_state.GetScores(out playerScore, out opponentScore);
			if (ScoreChanged != null)
			{
				ScoreChanged(playerScore, opponentScore);
			}
			Debug.Log("New score is '" + playerScore + " - " + opponentScore + "'");

			if (StateChanged != null)
			{
				StateChanged(m, result);
			}

			if (InteractionEnd != null)
			{
				InteractionEnd();
			}

			_interactivityMgrGO.SetActive(false);
			StadiumRootObject.SetActive(false);

			yield break;
		}

		public bool IsSkillUsed(SkillTypes skill, bool player)
		{
			if (_state != null)
			{
				// Checks only the current moment's lists, which are cleared at the start of every
				// moment; false before Reset.
				List<SkillTypes> skills = _state.OpponentSkills;

				if (player)
				{
					skills = _state.PlayerSkills;
				}

				foreach (var testSkill in skills)
				{
					if (testSkill == skill)
					{
						return true;
					}
				}
			}

			return false;
		}

		//////////////////////////////////////////////////
		private IEnumerator BeginMatchFlow(MomentState[] momentStates)
		{
			if (MatchBegin != null)
			{
				MatchBegin(GetTeam(TeamType.User).userTeam, GetTeam(TeamType.Opponent).userTeam);
			}

			MatchFlowData matchFlowData = GetMatchFlowData();

			// Turned on before the first moment; StartInteraction switches it on at its start and
			// off at its end, so between moments it stays off.
			_interactivityMgrGO.SetActive(true);

			// momentStates needs RegulationMomentCount entries, plus OvertimeMomentCount more when
			// overtime is played.
			for (int i = 0; i < matchFlowData.RegulationMomentCount; ++i)
			{
				// Each regulation moment waits until no modal dialog is open; overtime moments do
				// not wait.
				while (ModalDialogManager.Instance.IsDialogActive())
				{
					yield return null;
				}

				int momentTimeSeconds = momentStates[i].MomentTime;

				if (TimeChanged != null)
				{
					TimeChanged(momentStates[i].MomentTime);
				}

				MatchFlowData.Moment m = momentStates[i].Moment;
				Debug.Log("Matchflow: Begin momement '" + m.ToString() + "'");

				// The moment is fully selected before its interaction starts; the two coroutines
				// are awaited in turn.
				yield return CoroutineManager.StartCoroutine(SelectAndPresentCards(momentStates[i]));
				yield return CoroutineManager.StartCoroutine(StartInteraction(m, i, momentTimeSeconds));

				// Played tutorial moments are removed so the end-of-match assert can check that
				// none are left.
				if (InteractivityManager.tutorialMoments != null &&
				    InteractivityManager.tutorialMoments.Contains(m))
				{
					InteractivityManager.tutorialMoments.Remove(m);
				}
			}

			// Read once after regulation play; the tutorial is completed below, so this is true
			// only for the match that finishes it.
			bool InInteractivityTutorial = !TutorialManagerBehaviour.IsTutorialComplete(INTERACTIVITY_LEVEL_NAME);
			bool IsPlayerAtDisadvantage = false;

			// add overtime when the total score is level
			if (_state.GetTotalScore() == 0 || _state.ForceOvertimeDbg)
			{
				// During the interactivity tutorial, overtime is not announced.
				if (OvertimeBegin != null && !InInteractivityTutorial && !IsPlayerAtDisadvantage)
				{
					int playerScore = 0;
					int opponentScore = 0;
					_state.GetScores(out playerScore, out opponentScore);

					OvertimeBegin(playerScore, opponentScore);
				}

				Debug.Log("Matchflow: Begin overtime");

				// The test uses the sum of entries, not the counts: entries 2, -1, -1 sum to 0 and
				// run overtime even though GetScores reports 1 - 2.
				for (int i = 0; i < matchFlowData.OvertimeMomentCount; ++i)
				{
					_curMomentIndex++;
					// Overtime plans follow the regulation plans in momentStates.
					MomentState momentState = momentStates[matchFlowData.RegulationMomentCount + i];

					int momentTimeSeconds = momentState.MomentTime;

					// In the tutorial, an overtime moment reuses the last regulation moment's time
					// and reports it as normal time; if TimeChanged has no listener, the other
					// branch runs and the moment keeps its own time.
					if ((InInteractivityTutorial || IsPlayerAtDisadvantage) && TimeChanged != null)
					{
						momentTimeSeconds = momentStates[(matchFlowData.RegulationMomentCount - 1)].MomentTime;
						TimeChanged(momentTimeSeconds);
					}
					else
					{
						if (OvertimeTimeChanged != null)
						{
							OvertimeTimeChanged();
						}
					}

					MatchFlowData.Moment m = momentState.Moment;
					Debug.Log("Begin overtime momement '" + m.ToString() + "'");

					yield return CoroutineManager.StartCoroutine(SelectAndPresentCards(momentState));
					yield return CoroutineManager.StartCoroutine(StartInteraction(m,
						matchFlowData.RegulationMomentCount + i,
						momentTimeSeconds));

					if (InteractivityManager.tutorialMoments != null &&
					    InteractivityManager.tutorialMoments.Contains(m))
					{
						InteractivityManager.tutorialMoments.Remove(m);
					}
				}


				if (OvertimeEnd != null && !InInteractivityTutorial && !IsPlayerAtDisadvantage)
				{
					OvertimeEnd();
				}
			}

			// Completing here makes later matches skip the tutorial handling; the assert expects
			// every tutorial moment to have been played.
			if (!TutorialManagerBehaviour.IsTutorialComplete(INTERACTIVITY_LEVEL_NAME))
			{
				Debug.Assert(InteractivityManager.tutorialMoments.Count == 0,
					"Did not complete all tutorial moments in the first match!");
				TutorialManagerBehaviour.CompleteTutorial(INTERACTIVITY_LEVEL_NAME);
			}

			if (MatchEnd != null)
			{
				MatchEnd();
			}

			SendMatchFlowMatchEndAnalytics();


			var matchcompleteEvent = new MatchFlowEvent.EndMatch();
			EventManager.Raise(matchcompleteEvent, null);


			// Reset before the optional wait and MatchExit.
			_curMomentIndex = 0;

			if (MATCH_END_WAIT_TIME > 0f)
			{
				yield return new WaitForSeconds(MATCH_END_WAIT_TIME);
			}

			if (MatchExit != null)
			{
				MatchExit();
			}
		}
		

		//===================================================================================================
		// MatchFlowMatchStartAnalytics
		//////////////////////////////////////////////////
		public float SendMatchFlowMatchStartAnalytics()
		{
			float teamRatingDifferential = GetTeamRatingDifferential();
			// The cast truncates toward zero, so 3.7 is sent as 3 and -3.7 as -3; the unrounded
			// value is returned.
			Analytics.AddEventDataInt("TeamRatingDifferential", (int)teamRatingDifferential);

			Analytics.SendEventWithDefaults("game.gamestart");
			return teamRatingDifferential;
		}

		//===================================================================================================
		// MatchFlowMatchEndAnalytics
		//////////////////////////////////////////////////
		private void SendMatchFlowMatchEndAnalytics()
		{
			int playerScore, opponentScore;
			// Uses the counted scores, the same values GetMatchResult compares.
			GetScores(out playerScore, out opponentScore);

			float teamRatingDifferential = GetTeamRatingDifferential();

			Analytics.AddEventDataInt("TeamRatingDifferential", (int)teamRatingDifferential);
			Analytics.AddEventDataInt("PlayerScore", playerScore);
			Analytics.AddEventDataInt("OpponentScore", opponentScore);
			Analytics.AddEventDataString("Result", GetMatchResult().ToString());

			Analytics.SendEventWithDefaults("game.gamecomplete");

		}

		//////////////////////////////////////////////////
		public MatchResult GetMatchResult()
		{
			int playerScore, opponentScore;
			GetScores(out playerScore, out opponentScore);
			// Compares the counts of moments won, not the score sum, so a drawn sum that went to
			// overtime can still end as a win or loss.
			MatchResult result = MatchResult.Draw;

			if (playerScore > opponentScore)
			{
				result = MatchResult.Win;
			}
			else if (opponentScore > playerScore)
			{
				result = MatchResult.Loss;
			}
			else
			{
				result = MatchResult.Draw;
			}

			return result;
		}

		//////////////////////////////////////////////////
		public float GetTeamRatingDifferential()
		{
			// what rating is the player's team?
			var playerTeam = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
			// Each rating is computed over the team's lineup players from the game state manager's
			// proxy; a positive result, such as 80 - 75 = 5, means the user's team is rated
			// higher. GetTeam throws if SetupMatchTeams has not run.
			float playerTeamRating = GetTeam(TeamType.User).userTeam.CalculateTeamRating(
				playerTeam.players[playerTeam.userTeam.lineup.players]);

			// what rating is this opponent team?
			var opponentTeam = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.Opponent);
			float opponentTeamRating = GetTeam(TeamType.Opponent).userTeam.CalculateTeamRating(
				opponentTeam.players[opponentTeam.userTeam.lineup.players]);

			float teamRatingDifferential = playerTeamRating - opponentTeamRating;
			return teamRatingDifferential;
		}

		// MatchFlowMomentAnalytics
		//===================================================================================================
		class MatchFlowMomentAnalytics
		{
			/// <summary>
			/// Serialized with Json.NET into a single string field of the moment event, with these
			/// field names as the JSON keys.
			/// </summary>
			public int MyScore;
			public int OpponentScore;
			public int MomentNumber;
			public MatchFlowData.Moment MomentType;
			public float PlayerSkillDifferential;
			public int UserSelectionStrengthInDeck;
			public int OpponentSelectionStrengthInDeck;
			public Analytics_CardData ChosenCard;
		}

		//////////////////////////////////////////////////
		private void SendMatchFlowMomentAnalytics(InteractivityInputData momentInputData, int momentCount)
		{
			// Create Data object
			MatchFlowMomentAnalytics analyticsdat = new MatchFlowMomentAnalytics();
			// Scores before this moment; MomentNumber is zero-based and counts on through
			// overtime.
			GetScores(out analyticsdat.MyScore, out analyticsdat.OpponentScore);
			analyticsdat.MomentNumber = momentCount;
			analyticsdat.MomentType = momentInputData.Moment;
			// Example: a player total of 12 against an opponent total of 9 is recorded as 3.
			analyticsdat.PlayerSkillDifferential = momentInputData.PlayerSkill - momentInputData.OpponentSkill;
			// Ranks the chosen card among the side's players not chosen this moment.
			analyticsdat.UserSelectionStrengthInDeck = GetCardStrengthRankInTeam(
				momentInputData.SelectedPlayers[0], momentInputData.Players);
			analyticsdat.OpponentSelectionStrengthInDeck = GetCardStrengthRankInTeam(
				momentInputData.SelectedOpponents[0], momentInputData.Opponents);

			analyticsdat.ChosenCard = new Analytics_CardData(momentInputData.SelectedPlayers[0]);

			string jsonStr = string.Empty;
			jsonStr = JsonConvert.SerializeObject(analyticsdat);
			Analytics.AddEventDataString("MatchFlowMomentAnalyticsData", jsonStr);
			Analytics.SendEventWithDefaults("game.matchflow");
		}

		//////////////////////////////////////////////////
		static private int GetCardStrengthRankInTeam(PlayerData myPlayer, List<PlayerData> teamPlayers)
		{
			// Counts the other players with strictly more skill points, so 0 means none is
			// stronger. Example: 10 against 12, 10 and 8 gives 1, since the tie does not count;
			// the player itself is skipped by reference.
			double myPlayerScore = myPlayer.GetTotalSkillPoints();
			int myPlayerRank = 0;

			foreach (PlayerData player in teamPlayers)
			{
				if (player != myPlayer)
				{
					double thisPlayerSkillPts = player.GetTotalSkillPoints();
					if (thisPlayerSkillPts > myPlayerScore)
					{
						myPlayerRank++;
					}
				}
			}

			return myPlayerRank;
		}


		//===================================================================================================
		public class MatchFlowState
		{
			/// <summary>
			/// One entry per started moment, appended by SelectAndPresentCards.
			/// </summary>
			public List<InteractivityInputData> InteractiveInputData = null;
			/// <summary>
			/// One entry per finished moment; the sign tells which side won it.
			/// </summary>
			public List<int> Score = null;
			public List<PlayerData> PlayerTeam = null;
			public List<PlayerData> OpponentTeam = null;
			public List<SkillTypes> PlayerSkills = null;
			public List<SkillTypes> OpponentSkills = null;
			/// <summary>
			/// Set false by the constructor but not touched by Reset, so it persists across matches
			/// until changed.
			/// </summary>
			public bool ForceOvertimeDbg = false;

			//////////////////////////////////////////////////
			public MatchFlowState(MatchFlowData matchFlowData)
			{
				// Lists are sized for every moment the tuning allows, regulation and overtime
				// together.
				int count = matchFlowData.TotalMomentCount;

				InteractiveInputData = new List<InteractivityInputData>(count);
				Score = new List<int>(count);
				PlayerTeam = new List<PlayerData>();
				OpponentTeam = new List<PlayerData>();
				PlayerSkills = new List<SkillTypes>();
				OpponentSkills = new List<SkillTypes>();
				ForceOvertimeDbg = false;
			}

			//////////////////////////////////////////////////
			public void GetScores(out int playerScore, out int opponentScore)
			{
				// Example: entries 1, -1, 0, 1 give 2 - 1; zero entries count for neither side.
				playerScore = 0;
				opponentScore = 0;

				foreach (int score in Score)
				{
					if (score > 0)
					{
						playerScore++;
					}
					else if (score < 0)
					{
						opponentScore++;
					}
				}
			}

			public int GetTotalScore()
			{
				// Raw sum of entries; BeginMatchFlow runs overtime when it is zero.
				int totalScore = 0;

				foreach(int score in Score) { 
					totalScore += score;
				}

				return totalScore;  
			}

			//////////////////////////////////////////////////
			public void Reset(List<PlayerData> players, List<PlayerData> opponents)
			{
				// Clears in place and copies both team lists in, so later changes to the argument
				// lists do not affect the state.
				InteractiveInputData.Clear();
				Score.Clear();

				PlayerTeam.Clear();
				PlayerTeam.AddRange(players);

				OpponentTeam.Clear();
				OpponentTeam.AddRange(opponents);

				PlayerSkills.Clear();
				OpponentSkills.Clear();
			}
		}


		//===================================================================================================
		public class MatchFlowTeams
		{
			/// <summary>
			/// The indexer throws KeyNotFoundException for a team that SetTeam has not stored.
			/// </summary>
			Dictionary<TeamType, GameStateProxy> _teams = new Dictionary<TeamType, GameStateProxy>();

			//////////////////////////////////////////////////
			public GameStateProxy this[TeamType t] {
				get
				{
					return _teams[t];
				}
			}

			//////////////////////////////////////////////////
			public void SetTeam(TeamType t, GameStateProxy team)
			{
				// Overwrites any proxy stored earlier for the same team.
				_teams[t] = team;
			}
		}


		//===================================================================================================
		public class MomentState
		{
			/// <summary>
			/// Must hold at least the moment rule's PlayerCount players, which are used in order.
			/// </summary>
			public List<PlayerData> SelectedPlayers;
			public List<PlayerData> SelectedOpponenents;
			public List<SkillTypes> PlayerSkills;
			public List<SkillTypes> OpponentSkills;

			/// <summary>
			/// Passed on as the moment's skill totals to the interactivity manager and
			/// DeltaChanged.
			/// </summary>
			public int PlayerSkillsTotal;
			public int OpponentSkillsTotal;

			/// <summary>
			/// Seconds, reported through TimeChanged and given to the interactivity manager.
			/// </summary>
			public int MomentTime;
			public MatchFlowData.Moment Moment;

			public MomentState()
			{
				SelectedPlayers = new List<PlayerData>();
				SelectedOpponenents = new List<PlayerData>();
				PlayerSkills = new List<SkillTypes>();
				OpponentSkills = new List<SkillTypes>();

				PlayerSkillsTotal = 0;
				OpponentSkillsTotal = 0;

				MomentTime = 0;
				Moment = MatchFlowData.Moment.Invalid;
			}

			/// <summary>
			/// Returns to the constructor's values while keeping the same list instances.
			/// </summary>
			public void Reset()
			{
				SelectedPlayers.Clear();
				SelectedOpponenents.Clear();
				PlayerSkills.Clear();
				OpponentSkills.Clear();

				PlayerSkillsTotal = 0;
				OpponentSkillsTotal = 0;

				MomentTime = 0;
				Moment = MatchFlowData.Moment.Invalid;
			}

		}
	}

	
}
