/*
 * Runs the card-selection screen that comes before a match flow: it generates a sequence of match
 * moments, each pairing selected user players against opponents over a set of compared skills, and
 * lets the user lock them in order or swap a later card into the current slot. Setup starts
 * BeginSetup, which fills the shared _states array through InitMatchFlowState with one random
 * generator and then presents the first moment. Each lock plays a battle animation, writes the
 * locked card's totals into _states and advances _momentIndex. Kickoff auto-locks the remaining
 * moments on a timer, then FinishAll hands _states and both team snapshots to UIScreen_MatchFlow,
 * or jumps to results when SkipInteractivity is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Interactivity.Util;
using Newtonsoft.Json;
using dortelor.tech;
using ZendaTro;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;

public class UIScreen_MatchFlowCardSelect : UIScreen
{
  /// <summary>
  /// Used twice: as the pause after moment generation before input returns, and as the delay
  /// between the end of the kickoff cascade and FinishAll.
  /// </summary>
  private const float INITIAL_WAIT = 1.5f;
  /// <summary>
  /// Moment time given to every overtime moment instead of a time rolled by
  /// MatchFlowUtil.GetMomentTime.
  /// </summary>
  private const int OT_SECONDS = 5400;
  /// <summary>
  /// Delay between automatic locks while CascadeAnimation works through the remaining moments after
  /// kickoff.
  /// </summary>
  private const float AUTO_ANIMATE_TIME = 0.75f;
  private const string NEXT_BUTTON_GLOW_ANIM_NAME = "KickoffGlowPluse";
  /// <summary>
  /// Seed used when the match flow data disables random seeding, so the same calls in the same
  /// order produce the same generated moments, times and skills.
  /// </summary>
  private const int FIXED_SEED = 5;

  /// <summary>
  /// Static, so it applies to every instance. When true, outcomes are tallied in Skip_UserScore and
  /// Skip_OpponentScore as cards lock, and FinishAll goes straight to results instead of opening
  /// UIScreen_MatchFlow.
  /// </summary>
  public static bool SkipInteractivity = false;
  /// <summary>
  /// Serves two roles: Difficulty and CreateVisuals are read by InitMatchFlowState as input to this
  /// screen, while MomentStates, Players and Opponents carry the generated result to
  /// UIScreen_MatchFlow.setup.
  /// </summary>
  public class InitParams : IModel
  {
    public string Id { get; set; }

    public MatchFlowUtil.Version Version;
    public string Difficulty;
    public bool CreateVisuals;
    public dalnevex.soccer.MatchFlowBehaviour.MomentState[] MomentStates;
    public List<PlayerData> Players;
    public List<PlayerData> Opponents;

    /// <summary>
    /// Defaults create visuals with no difficulty, and leave the payload lists null until a caller
    /// fills them.
    /// </summary>
    public InitParams()
    {
      Id = "MatchFlowCardSelectInitParams";
      this.Version = MatchFlowUtil.Version.Regular;
      this.Difficulty = string.Empty;
      this.CreateVisuals = true;
      MomentStates = null;
      Players = null;
      Opponents = null;
    }
  }

  [SerializeField]
  private CardSelectMoment[] _presentationData;

  [SerializeField]
  private TMPro.TextMeshProUGUI _opponentTeamName;
  [SerializeField]
  private TMPro.TextMeshProUGUI _opponentTeamRecord;
  [SerializeField]
  private TeamRatingWidgetBehaviour _opponentTeamRating;

  [SerializeField]
  private TMPro.TextMeshProUGUI _playerTeamName;
  [SerializeField]
  private TMPro.TextMeshProUGUI _playerTeamRecord;
  [SerializeField]
  private TeamRatingWidgetBehaviour _playerTeamRating;

  [SerializeField]
  private Button _nextButton;
  [SerializeField]
  private Animation _nextButtonGlowAnim;
  [SerializeField]
  private TMPro.TextMeshProUGUI[] _skillNames;

  [SerializeField]
  private TMPro.TextMeshProUGUI[] _opponentSkillNames;

  Vector3 scaleDefaultText = new Vector3(1.0f, 1.0f, 1.0f);
  public Vector3 scaleHighlightText = new Vector3(1.1f, 1.1f, 1.1f);

  /// <summary>
  /// _cardSwapA and _cardSwapB are temporary card proxies animated during a swap. A shows the
  /// current slot's card and B the incoming one; OnSwapFinished reads B to find the incoming slot
  /// again.
  /// </summary>
  [SerializeField]
  private CardProxy _cardSwapA;

  [SerializeField]
  private CardProxy _cardSwapB;

  [SerializeField]
  private GameObject _cardSwapParent;

  /// <summary>
  /// Slot awaiting a lock; it equals _presentationData.Length once every moment is locked, which
  /// GetIsFinishedSelection tests.
  /// </summary>
  private int _momentIndex = 0;
  /// <summary>
  /// Set at kickoff so later automatic locks skip the per-card lock analytics.
  /// </summary>
  private bool _didKickOff = false;
  /// <summary>
  /// While true, OnPlayerCardClick ignores clicks and FinishAll does nothing; BeginSetup clears it
  /// after the first moment is presented.
  /// </summary>
  private bool _initializing = false;
  /// <summary>
  /// Per-moment results shared with UIScreen_MatchFlow; filled during generation and overwritten
  /// for each slot as its card is locked.
  /// </summary>
  private dalnevex.soccer.MatchFlowBehaviour.MomentState[] _states;
  private CardSelectState _selectState;

  /// <summary>
  /// Single generator shared by moment choice, moment time and skill selection, so with a fixed
  /// seed any change in call order changes the generated match.
  /// </summary>
  private hhRandom _random;

  protected override void Awake()
  {
    // Listener is added here and removed in OnDestroy, so state is only allocated once the screen
    // finishes loading.
    EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
    base.Awake();
  }

  private void OnDestroy()
  {
    EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
  }

  void Start()
  {
  }

  private void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
  {
    // Allocates one empty state per slot; Setup relies on this having run, because
    // InitMatchFlowState indexes _states directly.
    if (_presentationData != null)
    {
      _states = new dalnevex.soccer.MatchFlowBehaviour.MomentState[_presentationData.Length];
      for (int i = 0; i < _presentationData.Length; ++i)
      {
        _states[i] = new dalnevex.soccer.MatchFlowBehaviour.MomentState();
      }
    }

    // We want different results for every player
    _random = MatchFlowBehaviour.GetMatchFlowData().UseRandomSeed ? new hhRandom() : new hhRandom(FIXED_SEED);

    _selectState = new CardSelectState();

    // Registers OnSwapFinished as the completion callback of the swap animation object.
    _cardSwapParent.GetComponent<SwapAnimationCallback>().Init(OnSwapFinished);

    if (_skillNames != null)
    {
      Debug.Assert(_skillNames.Length == 5);

      // Labels every skill enum value below SpecialSkill, using the enum value as the label index.
      for (int i = 0; i < (int)SkillTypes.SpecialSkill; ++i)
      {
        _skillNames[i].text = ToLocEnumExtensions.ToLocString((SkillTypes)i);
      }
    }

    if (_opponentSkillNames != null)
    {
      Debug.Assert(_opponentSkillNames.Length == 5);

      for (int i = 0; i < (int)SkillTypes.SpecialSkill; ++i)
      {
        _opponentSkillNames[i].text = ToLocEnumExtensions.ToLocString((SkillTypes)i);
      }
    }
  }

  public virtual void Setup(InitParams initParams)
  {
    AudioController.PlayMusic("CardSelectMusic");
    // Setup returns at once; generation and presentation continue over later frames in BeginSetup.
    CoroutineManager.StartCoroutine(BeginSetup(initParams));
  }

  public override void TutorialSetup(Newtonsoft.Json.Linq.JObject setupData)
  {
    UnityEngine.Debug.LogWarning("tutorial setup");
  }

  /// <summary>
  /// Generates the moments without this screen's interaction and passes them straight to a given
  /// match flow screen, with the same payload FinishAll builds.
  /// </summary>
  public IEnumerator InitMatchFlowState(InitParams initParams, UIScreen_MatchFlow matchFlow)
  {
    yield return CoroutineManager.StartCoroutine(InitMatchFlowState(initParams));

    InitParams matchFlowInitParams = new InitParams();
    matchFlowInitParams.MomentStates = _states;
    matchFlowInitParams.Players = _selectState.PlayerTeam;
    matchFlowInitParams.Opponents = _selectState.OpponentTeam;

    matchFlow.Setup(matchFlowInitParams);
  }

private readonly CardTypes.CardInitParams _cardInitParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.MatchFlow, CardTypes.CardSize.Small, false);

  /// <summary>
  /// For each slot, this picks a moment, selects players and opponents allowed by that moment's
  /// rule, rolls a time and skill lists, optionally builds the card visuals, and records everything
  /// in _states[i].
  /// </summary>
  private IEnumerator InitMatchFlowState(InitParams initParams)
  {
    Debug.Assert(Manager<GameStateManager>.Initialized);
    GameStateManager gsm = Manager<GameStateManager>.Instance;

    // Blocks card clicks until BeginSetup finishes presenting the first moment.
    this._initializing = true;

    this.ResetSkillsVisualization();
    _nextButtonGlowAnim.Stop(NEXT_BUTTON_GLOW_ANIM_NAME);
    _momentIndex = 0;

    GameStateProxy opponentProxy = gsm.GetGameStateProxy(TeamType.Opponent);
    GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);

    // Rebuilds the available rosters and counters; moments must be generated after this, because
    // GetMoment and player selection read them.
    _selectState.Reset();

    _opponentTeamName.text = opponentProxy.userTeam.name;
    _opponentTeamRecord.text = opponentProxy.userTeam.record.ToString();
    _opponentTeamRating.SetRatingLabelValue(opponentProxy, false);

    _playerTeamName.text = playerProxy.userTeam.name;
    _playerTeamRecord.text = playerProxy.userTeam.record.ToString();
    _playerTeamRating.SetRatingLabelValue(playerProxy, false);

    // Skip-mode scores start at zero for each setup and are displayed at once without animation.
    if (SkipInteractivity)
    {
      Skip_UserScore = 0;
      Skip_OpponentScore = 0;
      _playerTeamRating.SetScore(Skip_UserScore, "Score", true, false);
      _opponentTeamRating.SetScore(Skip_OpponentScore, "Score", false, false);
    }

    MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();

    int momentCount, playerSkillsToSelect, opponentSkillsToSelect;
    bool isRegulation;
    MatchFlowData.Moment m;
    MatchFlowData.MomentRule rule;
    List<PlayerData> selectedOpponents, selectedPlayers;
    int totalSeconds;
    List<SkillTypes> playerSkills, opponentSkills;
    for (int i = 0; i < _presentationData.Length; ++i)
    {
      momentCount = i + 1;
      // A slot is regulation while its 1-based count is within RegulationMomentCount; for example,
      // with a count of 4, slot index 4 (moment 5) is overtime.
      isRegulation = momentCount <= matchFlowData.RegulationMomentCount;

      m = isRegulation ? this.GetMoment(i) : this.GetOvertimeMoment();
      rule = matchFlowData.MomentRules[m];
      selectedOpponents = MatchFlowUtil.SelectPlayers(_selectState.AvailableOpponents, rule.ValidOpponentRoles, rule.PlayerCount);
      selectedPlayers = MatchFlowUtil.SelectPlayers(_selectState.AvailablePlayers, rule.ValidPlayerRoles, rule.PlayerCount);

      // Moves chosen players from available to used, so no later moment can select them again;
      // GetOvertimeMoment reads UsedOpponents to see whether the opponent keeper has appeared.
      for (int j = 0; j < selectedPlayers.Count; ++j)
      {
        PlayerData player = selectedPlayers[j];
        _selectState.AvailablePlayers.Remove(player);
        _selectState.UsedPlayers.Add(player);
      } // for
      for (int j = 0; j < selectedOpponents.Count; ++j)
      {
        PlayerData player = selectedOpponents[j];
        _selectState.AvailableOpponents.Remove(player);
        _selectState.UsedOpponents.Add(player);
      } // for

      totalSeconds = isRegulation ? MatchFlowUtil.GetMomentTime(momentCount, _random) : OT_SECONDS;

      MatchFlowUtil.GetSkillSelectCount(_random, initParams.Difficulty,
                                                 out playerSkillsToSelect,
                                                 out opponentSkillsToSelect);

      playerSkills = MatchFlowUtil.GetSkills(_random, playerSkillsToSelect);
      // With equal counts and CompareMatchingSkills set, both sides are judged on the same skill
      // list; otherwise the opponent gets its own roll.
      if (playerSkillsToSelect != opponentSkillsToSelect)
      {
        opponentSkills = MatchFlowUtil.GetSkills(_random, opponentSkillsToSelect);
      }
      else
      {
        if (MatchFlowBehaviour.GetMatchFlowData().CompareMatchingSkills)
        {
          opponentSkills = playerSkills;
        }
        else
        {
          opponentSkills = MatchFlowUtil.GetSkills(_random, opponentSkillsToSelect);
        }
      }

      Debug.Assert(opponentSkills != null, "Unable to generate opponent skills!");

      if (initParams.CreateVisuals)
      {
        // Only the first selected player and opponent are shown on the card, so each rule must
        // yield at least one of each; indexing [0] on an empty list throws.
        yield return CoroutineManager.StartCoroutine(_presentationData[i].Init(selectedOpponents[0], opponentSkills,
                                                              selectedPlayers[0], playerSkills,
                                                              m, totalSeconds, _cardInitParams, OnPlayerCardClick, this.OnCardBattleFinished));

        // After the SelectPlayer_1 tutorial, a keeper card in any slot but the first starts
        // disabled.
        if (i != 0 && _presentationData[i].GetPlayerData().role == PlayerRole.KPR)
        {
          if (TutorialManagerBehaviour.IsTutorialComplete("SelectPlayer_1"))
          {
            _presentationData[i].SetCardsEnabled(false, false);
          }
        }
      }

      _states[i].Reset();
      _states[i].MomentTime = totalSeconds;
      _states[i].Moment = m;
      _states[i].OpponentSkills.AddRange(opponentSkills);
      _states[i].PlayerSkills.AddRange(playerSkills);
      _states[i].SelectedOpponenents.AddRange(selectedOpponents);
      _states[i].SelectedPlayers.AddRange(selectedPlayers);

      // Totals sum the first selected player's values for each compared skill; two skills rated 70
      // and 80 give 150. OnPlayerSelected replaces these totals with the locked card's own.
      _states[i].OpponentSkillsTotal = 0;
      for (int opponentSkillIndex = 0; opponentSkillIndex < opponentSkills.Count; ++opponentSkillIndex)
      {
        SkillTypes skill = opponentSkills[opponentSkillIndex];
        _states[i].OpponentSkillsTotal += (int)selectedOpponents[0].ro_skills[skill];
      }

      _states[i].PlayerSkillsTotal = 0;
      for (int playerSkillIndex = 0; playerSkillIndex < playerSkills.Count; ++playerSkillIndex)
      {
        SkillTypes skill = playerSkills[playerSkillIndex];
        _states[i].PlayerSkillsTotal += (int)selectedPlayers[0].ro_skills[skill];
      }
    } // for
  }

  private IEnumerator BeginSetup(InitParams initParams)
  {
    // Global input stays off through generation and the INITIAL_WAIT pause.
    ScreenManager.Instance.ToggleGlobalInput(false);
    _nextButton.enabled = true;

    yield return CoroutineManager.StartCoroutine(InitMatchFlowState(initParams));
    yield return new WaitForSeconds(INITIAL_WAIT);
    ScreenManager.Instance.ToggleGlobalInput(true);

    // Presentation waits until no modal dialog is open, so the first moment is never highlighted
    // behind one.
    while (ModalDialogManager.Instance.IsDialogActive())
    {
      yield return null;
    }

    this.OnPresentSelection();
    _initializing = false;
  }

  /// <summary>
  /// Clears only the user-side skill labels; the opponent labels are reset through
  /// ClearSkillsVisualization.
  /// </summary>
  private void ResetSkillsVisualization()
  {
    foreach (TMPro.TextMeshProUGUI skillName in _skillNames)
    {
      Animator anim = skillName.GetComponent<Animator>();
      if (anim != null)
      {
          anim.SetBool("SkillActive", false);
      }
      skillName.color = CardSelectMoment.DEFAULT_SKILL_COLOR;
    } // foreach
  }

  /// <summary>
  /// Undoes StartCardShake from the current slot onward. If the current card is a keeper, it
  /// re-enables those cards instead of stopping the selectable pulse.
  /// </summary>
  private void StopCardShake()
  {
    bool doActive = this._presentationData[_momentIndex].GetPlayerData().role == PlayerRole.KPR;

    for (int i = _momentIndex; i < _presentationData.Length; ++i)
    {
      _presentationData[i].ResetCardAnim();

      if (doActive)
      {
        _presentationData[i].SetCardsEnabled(true, true);
      }
      else if (_presentationData[i].GetPlayerData().role != PlayerRole.KPR)
      {
        _presentationData[i].animation.Stop("CardSelect_CardSelectable");
      }
    } // for
  }

  /// <summary>
  /// Marks swap candidates in later slots. When the current card is a keeper, later cards are
  /// disabled once the tutorial is done; otherwise cards whose role is valid for the current
  /// moment's rule pulse as selectable.
  /// </summary>
  private void StartCardShake()
  {
    MatchFlowData.MomentRule rule = MatchFlowBehaviour.GetMatchFlowData().MomentRules[_states[_momentIndex].Moment];

    bool doActive = this._presentationData[_momentIndex].GetPlayerData().role == PlayerRole.KPR;

    for (int i = _momentIndex + 1; i < _presentationData.Length; ++i)
    {
      if (doActive)
      {
        if (TutorialManagerBehaviour.IsTutorialComplete("SelectPlayer_1"))
        {
          _presentationData[i].SetCardsEnabled(false, false);
        }
      }
      else
      {
        bool valid = rule.ValidPlayerRoles.Contains(_presentationData[i].GetPlayerData().role);
        if (valid)
        {
          _presentationData[i].animation.Play("CardSelect_CardSelectable");
        }
      }
    } // for
  }

  /// <summary>
  /// Needs _momentIndex to point at a real slot. The highlight and swap hints run only after the
  /// SelectPlayer_1 tutorial, but the user-side skill labels are always updated and the opponent
  /// labels cleared.
  /// </summary>
  private void OnPresentSelection()
  {
    if (TutorialManagerBehaviour.IsTutorialComplete("SelectPlayer_1"))
    {
      CardSelectMoment curr = this._presentationData[this._momentIndex];

      _presentationData[this._momentIndex].animation.Play("CardSelect_MomentSelected");

      this._presentationData[this._momentIndex].SetCardsEnabled(true, true);
      curr.PresentSelection();
      this._presentationData[this._momentIndex].RefreshSkillsHighlightState();

      // Each later slot's highlight is set relative to the current moment.
      for (int i = _momentIndex + 1; i < _presentationData.Length; ++i)
      {
        _presentationData[i].UpdateHighlightState(curr);
      }

      StartCardShake();
    }

    VisualizeSkills(_states[_momentIndex].PlayerSkills, _skillNames);
    ClearSkillsVisualization(_opponentSkillNames);
  }

  private void ClearSkillsVisualization(TMPro.TextMeshProUGUI[] skillNames)
  {
    VisualizeSkills(null, skillNames);
  }

  /// <summary>
  /// Labels are indexed by skill enum value. Active skills get the highlight colour, scale and
  /// SkillActive animator flag; every other label returns to default colour and scale, although its
  /// animator flag is left as is.
  /// </summary>
  void VisualizeSkills(List<SkillTypes> activeSkills, TMPro.TextMeshProUGUI[] skillNames)
  {
    // If activeSkills is null, then skillnames will be display in default colors
    for (int skillIndex = 0; skillIndex < (int)SkillTypes.SpecialSkill; ++skillIndex)
    {
      SkillTypes skill = (SkillTypes)skillIndex;
      if (activeSkills != null && activeSkills.Contains(skill))
      {
        Animator anim = skillNames[skillIndex].GetComponent<Animator>();
        if (anim != null)
        {
          anim.SetBool("SkillActive", true);
        }
        skillNames[skillIndex].color = CardSelectMoment.HIGHLIGHT_SKILL_COLOR;
        skillNames[skillIndex].rectTransform.localScale = scaleHighlightText;
      }
      else
      {
        skillNames[skillIndex].color = CardSelectMoment.DEFAULT_SKILL_COLOR;
        skillNames[skillIndex].rectTransform.localScale = scaleDefaultText;
      }
    }
  }

  private bool GetIsFinishedSelection()
  {
    return  this._momentIndex >= this._presentationData.Length;
  }

  /// <summary>
  /// Kickoff disables input and the next button, disables the current cards, then auto-locks every
  /// remaining moment through CascadeAnimation. The analytics count is the number of moments
  /// already locked by hand.
  /// </summary>
  public void OnSelectCardsButtonPressed()
  {
    this._didKickOff = true;

    string sceneScreenKeynName = "UI.screen." + this.SceneType.ToString();
    string kickoff = sceneScreenKeynName + ".kickoff";

    ZendaTro.Analytics.AddEventDataInt("NumPlayersLocked", _momentIndex);
    dalnevex.soccer.Analytics.SendEventWithDefaults(kickoff);

    ScreenManager.Instance.ToggleGlobalInput(false);
    _nextButton.enabled = false;

    if (this._momentIndex < this._presentationData.Length)
    {
      this._presentationData[this._momentIndex].SetCardsEnabled(false);
    }

    this.CascadeAnimation();
  }

  /// <summary>
  /// Reached through Invoke after the cascade and does nothing while initializing or before every
  /// slot is locked. The screen callback copies _states and the full team snapshots into
  /// UIScreen_MatchFlow.
  /// </summary>
  void FinishAll()
  {
    if (!this._initializing && this.GetIsFinishedSelection())
    {
      if (SkipInteractivity)
      {
        SkipToResults(Skip_UserScore, Skip_OpponentScore);
      }
      else
      {
        Debug.Assert(ScreenManager.Initialized, "Screen Manager not initialized!");
        ScreenManager sm = ScreenManager.Instance;

        Action<UIScreen_MatchFlow> onShowScreenAction = delegate (UIScreen_MatchFlow matchflowScreen)
        {
          InitParams squadInitParams = new InitParams();
          squadInitParams.MomentStates = _states;
          squadInitParams.Players = _selectState.PlayerTeam;
          squadInitParams.Opponents = _selectState.OpponentTeam;
          matchflowScreen.Setup(squadInitParams);
        };

        sm.ShowScreen<UIScreen_MatchFlow>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, onShowScreenAction);
      }
    }
  }

  private void SkipToResults(int playerScore, int opponentScore)
  {
    ScreenManager.Instance.ShowScreen<UIOverlay_Background>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, null, true);

    MatchFlowUIBehaviour.MatchExitHelper(playerScore, opponentScore);
  }

  /// <summary>
  /// Each pass locks the current slot through OnLockClicked, which advances _momentIndex, then
  /// schedules itself again. Invoke finds methods by name, so renaming CascadeAnimation or
  /// FinishAll silently stops the chain.
  /// </summary>
  private void CascadeAnimation()
  {
    if (this._momentIndex < this._presentationData.Length)
    {
       this.OnLockClicked();
       this.Invoke("CascadeAnimation", AUTO_ANIMATE_TIME);
    } 
    else 
    {
       this.Invoke("FinishAll", INITIAL_WAIT);
    }
  }

  /// <summary>
  /// Global input, turned off at kickoff, is restored here when the screen is hidden.
  /// </summary>
  public override void OnSceneBecameInvisible()
  {
    for (int i = 0; i < _presentationData.Length; ++i)
    {
      _presentationData[i].Cleanup();
    }

    gameObject.SetActive(false);

    AudioController.StopMusic();
    AudioController.Play("EnterMatchStinger");
    ScreenManager.Instance.ToggleGlobalInput(true);
  }

  /// <summary>
  /// Returns the first slot whose card holds this player by reference, or -1. A -1 result matches
  /// neither branch of OnPlayerCardClick, so the click is ignored.
  /// </summary>
  private int GetIndex(PlayerData player)
  {
    int index = -1;
    for (int i = 0; i < _presentationData.Length; ++i )
    {
      if (_presentationData[i].GetPlayerData() == player)
      {
        index = i;
        break;
      }
    }

    return index;
  }

public void OnLockClicked()
{
  this.OnPlayerCardClick(this._presentationData[this._momentIndex].GetPlayerData());
}

public void TutorialSwap()
{
  // Clicks the third slot's card, which starts a swap with the current slot if the swap is valid.
  this.OnPlayerCardClick(this._presentationData[2].GetPlayerData());
}

/// <summary>
/// A click on a later slot starts a swap, unless a battle or swap animation is running. A click on
/// the current slot locks it, and this branch runs even during those animations, which is what the
/// kickoff cascade uses.
/// </summary>
void OnPlayerCardClick(PlayerData player)
{
  if (!this._initializing)
  {
    int index = GetIndex(player);

    if (index > _momentIndex && !_inCardBattle && !_inSwap)
    {
      if (CardSelectMoment.ValidSwap(_presentationData[_momentIndex], _presentationData[index]))
      {
        // swap here
        Analytics_CardData analytics = new Analytics_CardData(this._presentationData[this._momentIndex].GetPlayerData());
        string offCard = JsonConvert.SerializeObject(analytics);
        
        Analytics_CardData inAnalytics = new Analytics_CardData(this._presentationData[index].GetPlayerData());
        string inCard = JsonConvert.SerializeObject(inAnalytics);

        string sceneScreenKeynName = "UI.screen." + this.SceneType.ToString();
        string eventName = sceneScreenKeynName + ".swap";

        ZendaTro.Analytics.AddEventDataString("OutCard", offCard);
        ZendaTro.Analytics.AddEventDataString("InCard", inCard);
        dalnevex.soccer.Analytics.SendEventWithDefaults(eventName);

        this._inSwap = true;
        StopCardShake();
        _presentationData[_momentIndex].animation.Play("CardSelect_MomentSelected_Swapping");
        _presentationData[index].animation.Play("CardSelect_CardSelectable_Swapping");
        _cardSwapParent.SetActive(true);

        _cardSwapA.DockCard(_presentationData[_momentIndex].PlayerCard.GetDockedPlayerCardView().GetPlayerData(), _cardInitParams);
        _cardSwapB.DockCard(_presentationData[index].PlayerCard.GetDockedPlayerCardView().GetPlayerData(), _cardInitParams);

        _cardSwapA.GetDockedPlayerCardView().SetUpgradeStatActive(false);
        _cardSwapB.GetDockedPlayerCardView().SetUpgradeStatActive(false);

        // The clip name encodes both 1-based slots; swapping current slot 0 with slot 2 plays
        // SwapCards_1_3.
        _cardSwapParent.animation.Play("SwapCards_" + (_momentIndex + 1) + "_" + (index + 1));
      }
    }
    else if (this._momentIndex == index)
    {
      // 0. Submit analytics
      // Analytics - confirm selection
      if (!this._didKickOff) // Only do this for the first player selected
      {
        // Analytics - lock card
        Analytics_CardData analytics = new Analytics_CardData(this._presentationData[this._momentIndex].GetPlayerData());
        string data = JsonConvert.SerializeObject(analytics);
        ZendaTro.Analytics.AddEventDataString("LockedCard", data);

        string sceneScreenKeynName = "UI.screen." + this.SceneType.ToString();
        string eventName = sceneScreenKeynName + ".CardLocked";

        ZendaTro.Analytics.SendEventWithDefaults(eventName);
      }

      // 1. Being battle cutscene
      _inCardBattle = true;
      StopCardShake();
      Animation anim = _presentationData[_momentIndex].animation;
      anim.Play("CardSelect_LockAndBattle");
      // _momentIndex is passed by value before the increment below, so the coroutine finishes the
      // slot being locked.
      CoroutineManager.StartCoroutine(PlayOnAnimationFinished(anim, _momentIndex, "CardSelect_Finished_StatDeltaCycle"));

      // 3. Continue with the flow as expected
      this.OnPlayerSelected();
      this._momentIndex += 1;
    }
  }
}

/// <summary>
/// Waits for the lock-and-battle clip, restarts the follow-up clip on every slot up to maxIndex,
/// and disables the locked slot's cards. After the last slot, OnFinishedSelection runs half a
/// second later.
/// </summary>
private IEnumerator PlayOnAnimationFinished(Animation currentAnim, int maxIndex, string nextAnimToPlay)
{
  Debug.Assert(currentAnim != null, "Invalid animation provided!");
  Debug.Assert(string.IsNullOrEmpty(nextAnimToPlay) == false, "Invalid next animation name!");
  Debug.Assert(maxIndex < _presentationData.Length, "Invalid 'max index' - " + maxIndex + "!");

  if (currentAnim != null &&
    string.IsNullOrEmpty(nextAnimToPlay) == false &&
    maxIndex < _presentationData.Length)
  {
    while (currentAnim.isPlaying)
    {
      yield return null;
    }

    for (var i = 0; i <= maxIndex; ++i)
    {
      Animation moveAnim = _presentationData[i].animation;
      moveAnim.Stop(nextAnimToPlay);
      bool played = moveAnim.Play(nextAnimToPlay);
      Debug.Assert(played, "Cannot play '" + nextAnimToPlay + "' at index " + i + "!");
    }

    this._presentationData[maxIndex].SetCardsEnabled(false, true);

    if (maxIndex == _presentationData.Length - 1)
    {
      this.Invoke("OnFinishedSelection", 0.5f);
    }
  }

  yield break;
}
/// <summary>
/// These flags block new swaps while a battle or swap animation is playing; OnCardBattleFinished
/// and turnOffCards clear them.
/// </summary>
bool _inCardBattle = false;
bool _inSwap = false;

/// <summary>
/// Must read the incoming card from _cardSwapB before SwapCards changes which slot holds which
/// player, because GetIndex searches by the player.
/// </summary>
public void OnSwapFinished()
{
  PlayerData playerData = _cardSwapB.GetDockedPlayerCardView().GetPlayerData();
  int index = GetIndex(playerData);

  CardSelectMoment.SwapCards(_presentationData[_momentIndex], _presentationData[index], false);

  _presentationData[_momentIndex].animation.Play("CardSelect_DefaultStateHilited");
  _presentationData[index].ResetCardAnim();
  AudioController.Play("MFCS_CardSwapStop");

  // The short delay lets the swap end state show before the proxy cards are hidden and the swap
  // hints restart.
  this.Invoke("turnOffCards", .15f);
}

/// <summary>
/// Clears _inSwap, returns both proxy cards and restores the selectable pulse for the current slot.
/// </summary>
public void turnOffCards()
{
 _inSwap = false;

  _cardSwapParent.SetActive(false);
  _cardSwapA.ReturnDockedCardToManager();
  _cardSwapB.ReturnDockedCardToManager();
  
  StartCardShake();
}

/// <summary>
/// Passed to each CardSelectMoment as its battle callback. Regulation moments always present the
/// next slot; in overtime the next slot is presented only while the skip-mode tallies are level,
/// otherwise its cards are disabled and it is skipped without a lock.
/// </summary>
public void OnCardBattleFinished()
{
  _inCardBattle = false;
  if (this._momentIndex < this._presentationData.Length)
  {
    MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();
    var inRegulation = this._momentIndex < matchFlowData.RegulationMomentCount;
    var equalSkills = Skip_UserScore == Skip_OpponentScore;
    if (inRegulation || equalSkills)
    {
      this.OnPresentSelection();
    } 
    else 
    {
      this._presentationData[this._momentIndex].SetCardsEnabled(false, false);
      this._momentIndex += 1;
    }
  }

  if (SkipInteractivity)
  {
    _playerTeamRating.SetScore(Skip_UserScore, "Score", true, true);
    _opponentTeamRating.SetScore(Skip_OpponentScore, "Score", false, true);
  }  
}

/// <summary>
/// Runs only once every slot is locked: it clears both skill label sets, re-enables all cards for
/// review and starts the next-button glow.
/// </summary>
private void OnFinishedSelection()
{
  if (this.GetIsFinishedSelection())
  {
    this.ClearSkillsVisualization(_opponentSkillNames);
    this.ClearSkillsVisualization(_skillNames);
    this.EnableAllLockedCards();

    bool played = this._nextButtonGlowAnim.Play(NEXT_BUTTON_GLOW_ANIM_NAME);
    Debug.Assert(played, "Could not play animation 'KickoffGlowPluse'!");
  }
}

/// <summary>
/// The guard repeats the assert so that a release build, where the assert is stripped, still does
/// nothing before selection ends.
/// </summary>
private void EnableAllLockedCards()
{
  Debug.Assert(GetIsFinishedSelection(), "Not Finished Selecting - Not the intended use of this function!");

  if (this.GetIsFinishedSelection())
  {
    for (int i = 0; i < this._presentationData.Length; ++i)
    {
      this._presentationData[i].SetCardsEnabled(true, true);
      this._presentationData[i].RefreshSkillsHighlightState();
    }
  }
}

  /// <summary>
  /// Skip-mode tallies, changed only in OnPlayerSelected and only for offensive moments.
  /// </summary>
  int Skip_UserScore;
  int Skip_OpponentScore;

  /// <summary>
  /// Locks the current card and takes its skill totals and player as final, so any swap is
  /// reflected in _states in place of the generated selection.
  /// </summary>
  private void OnPlayerSelected()
  {
    Debug.Assert(Manager<GameStateManager>.Initialized);

    CardSelectMoment currentCard = this._presentationData[this._momentIndex];
    currentCard.LockSelection(null);

    currentCard.GetSkillTotals(out _states[_momentIndex].PlayerSkillsTotal, out _states[_momentIndex].OpponentSkillsTotal);

    if (SkipInteractivity)
    {
      // A tie goes to the user; with 150 against 150 at an offensive moment, Skip_UserScore rises
      // by one.
      if (_states[_momentIndex].PlayerSkillsTotal >= _states[_momentIndex].OpponentSkillsTotal)
      {
        if (MatchFlowData.GetIsOffensiveMoment(_states[_momentIndex].Moment))
        {
          ++Skip_UserScore;
        }
      }
      else
      {
        if (MatchFlowData.GetIsOffensiveMoment(_states[_momentIndex].Moment))
        {
          ++Skip_OpponentScore;
        }
      }
    }    

    _states[_momentIndex].SelectedPlayers.Clear();
    _states[_momentIndex].SelectedPlayers.Add(currentCard.GetPlayerData());

    VisualizeSkills(_states[_momentIndex].OpponentSkills, _opponentSkillNames);
  }

  /// <summary>
  /// Rolls moments until one fits the shot, save and regulation offensive and defensive caps. A
  /// debug override or the tutorial moment order can then replace it, and the counters are raised
  /// for the moment finally returned.
  /// </summary>
  private MatchFlowData.Moment GetMoment(int momentIndex)
  {
    MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();

    MatchFlowData.Moment m = MatchFlowData.Moment.Count;
    bool again = true;

    do
    {
      m = MatchFlowUtil.GetNextMoment(_random);
      again = m == MatchFlowData.Moment.Save && _selectState.SaveCount >= matchFlowData.MaxSaveMomentCount;
      again |= m == MatchFlowData.Moment.Shoot && _selectState.ShootCount >= matchFlowData.MaxShotMomentCount;
        again |= MatchFlowData.GetIsDefensiveMoment(m) && _selectState.RegulationDefensiveCount >= matchFlowData.MaxRegulationDefensiveCount;
        again |= MatchFlowData.GetIsOffensiveMoment(m) && _selectState.RegulationOffensiveCount >= matchFlowData.MaxRegulationOffensiveCount;

        int dbgRemainingSaves = matchFlowData.MaxSaveMomentCount - _selectState.SaveCount;
        int dbgRemainingDef = matchFlowData.MaxRegulationDefensiveCount - _selectState.RegulationDefensiveCount;
        // Keeps room for saves. For example, with 2 saves and 3 defensive moments still allowed,
        // Defend is rejected because 2 is less than 3.
        again |= m == MatchFlowData.Moment.Defend && (dbgRemainingSaves < dbgRemainingDef);
    } while (again);

    // Moment.Count marks that no override is set.
    if (_selectState.OverrideMomentDbg != MatchFlowData.Moment.Count)
    {
      m = _selectState.OverrideMomentDbg;
    }

    if (TutorialManagerBehaviour.IsTutorialSequenceFlowActive() && momentIndex < WelcomeTuning.interactiveTutorialsMomentOrder.Count)
    {
      m = WelcomeTuning.interactiveTutorialsMomentOrder[momentIndex]; // hack to force
    }

    if (m == MatchFlowData.Moment.Save)
    {
      _selectState.SaveCount += 1;
    }
    else if (m == MatchFlowData.Moment.Shoot)
    {
      _selectState.ShootCount += 1;
    }

    if (MatchFlowData.GetIsDefensiveMoment(m))
    {
      _selectState.RegulationDefensiveCount += 1;
    }
    else if (MatchFlowData.GetIsOffensiveMoment(m))
    {
      _selectState.RegulationOffensiveCount += 1;
    }

    return m;
  }

  /// <summary>
  /// Overtime never yields a defensive moment and never changes the counters. Shoot is allowed only
  /// before the opponent keeper has been used, and Save only after.
  /// </summary>
  private MatchFlowData.Moment GetOvertimeMoment()
  {
    MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();

    MatchFlowData.Moment m = MatchFlowData.Moment.Count;
    bool once = this.FindIfOpponentKeeperUsed();
    bool again = true;

    do
    {
      m = MatchFlowUtil.GetNextMoment(_random);
      again = MatchFlowData.GetIsDefensiveMoment(m);
        again |= m == MatchFlowData.Moment.Shoot && _selectState.ShootCount >= matchFlowData.MaxShotMomentCount; // no more than the allowed number of shots
        again |= m == MatchFlowData.Moment.Shoot && once; // So I can only have 1 Player v Keeper
        again |= m == MatchFlowData.Moment.Save && !once; // which has to Happen before a Keeper v Keeper
    } while (again);

    return m;
  }

  /// <summary>
  /// Returns true if any opponent already used in an earlier moment is a keeper.
  /// </summary>
  private bool FindIfOpponentKeeperUsed()
  {
    bool found = false;
    for (int i = 0; i < _selectState.UsedOpponents.Count; ++i)
    {
      if (_selectState.UsedOpponents[i].role == PlayerRole.KPR)
      {
        found = true;
        break;
      }
    }

    return found;
  }

  /// <summary>
  /// Holds the generation state for one setup: role and moment counters, shrinking available
  /// rosters, used players, and full team snapshots that stay intact while the available lists
  /// shrink.
  /// </summary>
  private class CardSelectState
  {
    public int ShootCount = 0;
    public int SaveCount = 0;
      public int RegulationOffensiveCount = 0;
      public int RegulationDefensiveCount = 0;

      public List<PlayerData> AvailablePlayers = new List<PlayerData>();
      public List<PlayerData> AvailableOpponents = new List<PlayerData>();
      public List<PlayerData> UsedPlayers = new List<PlayerData>();
      public List<PlayerData> UsedOpponents = new List<PlayerData>();
    public MatchFlowData.Moment OverrideMomentDbg = MatchFlowData.Moment.Count;
    public List<PlayerData> PlayerTeam = new List<PlayerData>();
    public List<PlayerData> OpponentTeam = new List<PlayerData>();

    /// <summary>
    /// Both teams must exist in MatchFlowBehaviour before this is called. Available lists are
    /// replaced with new rosters, while the used and team lists are cleared in place and then
    /// refilled from the new rosters.
    /// </summary>
    public void Reset()
    {
      MatchFlowBehaviour matchflowData = MatchFlowBehaviour.Instance;

      for (int teamIndex = 0; teamIndex < (int)TeamType.SIZE; ++teamIndex)
      {
        TeamType team = (TeamType)teamIndex;
        Debug.Assert(matchflowData.GetTeam(team) != null, "Invalid " + team.ToString() + " team.  Call MatchFlowBehaviour.FindOpponent first.");
      }

      ShootCount = 0;
      SaveCount = 0;
      RegulationOffensiveCount = 0;
      RegulationDefensiveCount = 0;

      AvailablePlayers = MatchFlowUtil.CreateMatchFlowRoster(matchflowData.GetTeam(TeamType.User));
      AvailableOpponents = MatchFlowUtil.CreateMatchFlowRoster(matchflowData.GetTeam(TeamType.Opponent));

      UsedPlayers.Clear();
      UsedOpponents.Clear();

      OverrideMomentDbg = MatchFlowData.Moment.Count;

      PlayerTeam.Clear();
      PlayerTeam.AddRange(AvailablePlayers);

      OpponentTeam.Clear();
      OpponentTeam.AddRange(AvailableOpponents);
    }
  }
}
