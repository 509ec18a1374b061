/*
 * Drives the match-flow screen by subscribing to match-flow and card-battle events, then updating
 * the score, clock, moment callout, skill labels and docked cards. A round starts in
 * OnCardSelectBegin, which sets how many cards the user must pick, enables cards by role and plays
 * intro animations. While those animations play, it waits on flags that the public
 * animation-complete methods clear; the card-selection handler component forwards these from
 * animation events. Each pick runs BeginMomentCardSelectedAnimation, which blocks input until its
 * animation ends and then hands the player to the match flow. On exit, MatchExitHelper saves the
 * results and opens the post-match screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace dalnevex.soccer
{
  public class MatchFlowUIBehaviour : MonoBehaviour
  {
    private const int RT_DEPTH = 16;
    private const RenderTextureFormat RT_FORMAT = RenderTextureFormat.ARGB32;
    private const TextureFormat TEX_FORMAT = TextureFormat.ARGB32;
    /// <summary>
    /// Used by GetBackgroundImageDimensions to halve the screen size; a 1920x1080 screen gives
    /// 960x540.
    /// </summary>
    private const float BACKGROUND_IMAGE_SCALE = 0.5f;

    [SerializeField] MatchFlowBehaviour matchFlow;
    [SerializeField] TextMeshProUGUI    scoreText;
    [SerializeField] CardProxyPermanent playerCard;
    [SerializeField] CardProxyPermanent opponentCard;
    [SerializeField] TextMeshProUGUI    momentText;
    [SerializeField] GameObject         CardButtonsObject;
    /// <summary>
    /// Card slots for the user's team in the same order as matchFlow.GetPlayerTeam(). Init asserts
    /// the counts match, and OnCardSelectBegin indexes Cards by player index.
    /// </summary>
    [SerializeField] CardProxy[]        Cards;
    /// <summary>
    /// Label groups keyed in _skillsGroupLUT by how many active skills a side has, 1 to 3. Only the
    /// group whose key equals the current count is shown.
    /// </summary>
    [SerializeField] TextMeshProUGUI[]  PlayerActiveSkills_1;
    [SerializeField] TextMeshProUGUI[]  PlayerActiveSkills_2;
    [SerializeField] TextMeshProUGUI[]  PlayerActiveSkills_3;
    [SerializeField] TextMeshProUGUI[]  OpponentActiveSkills_1;
    [SerializeField] TextMeshProUGUI[]  OpponentActiveSkills_2;
    [SerializeField] TextMeshProUGUI[]  OpponentActiveSkills_3;

    [SerializeField] Color              HighlightSkillColor     = Color.yellow;
    [SerializeField] Color              PositiveDetlaColor, NeutralDetlaColor, NegativeDetlaColor;

    [SerializeField] Color              offensiveMomentColor, defensiveMomentColor;

    [SerializeField] Canvas             MatchFlowCanvas;
    [SerializeField] CardBattleFlow     cardBattleScript;
    [SerializeField] Button             ExitButton;
    [SerializeField] Toggle             ForceOvertimeDbgToggle;
    [SerializeField] Text               OverrideMomentButtonText;
    [SerializeField] Button             OverrideMomentDbgButton;
    [SerializeField] TextMeshProUGUI    TimeText;
    [SerializeField] TextMeshProUGUI    PlayerTeamName;
    [SerializeField] TextMeshProUGUI    OpponentTeamName;
    [SerializeField] TextMeshProUGUI[]  CardSkillNames;
    [SerializeField] Animator           matchAnimator;
    [SerializeField] Camera             mainCamera;
    [SerializeField] Image              background;
    [SerializeField] Image              momentBackground;
    [SerializeField] GameObject         DebugGO;

    /// <summary>
    /// Set and cleared by the overtime callbacks. OnCardSelectBegin reads it to choose between the
    /// extra-time intro with its sounds and the normal intro.
    /// </summary>
    [SerializeField] bool _IsExtraTime = false;

    private CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null);
    /// <summary>
    /// Cards the user still has to pick this round. It is set from the rule's PlayerCount and
    /// lowered by one after each pick animation, and OnCardSelected starts no pick once it reaches
    /// zero.
    /// </summary>
    private int _requiredCardCount;
    /// <summary>
    /// Both flags are set true just before an animation trigger and polled each frame by a
    /// coroutine. The matching public animation-complete method clears the flag, which releases the
    /// wait.
    /// </summary>
    private bool _playingCardSelectionAnimation = false;
    private bool _playingMomentCardSelectionAnimation = false;


    /// <summary>
    /// Indexed by card slot from FindCardProxyIndex: slot 0 plays MomentCardSelect5 and slot 4
    /// plays MomentCardSelect1.
    /// </summary>
    private readonly string[] CARD_SELECT_ANIMATION_TRIGGERS = new string[]{
      "MomentCardSelect5",
      "MomentCardSelect4",
      "MomentCardSelect3",
      "MomentCardSelect2",
      "MomentCardSelect1"};

    /// <summary>
    /// Maps team to group key to labels. Paired with _activeSkillGroupIds, which records the group
    /// last shown per team so ClearSkillsText empties that one.
    /// </summary>
    private Dictionary<TeamType, Dictionary<int, TextMeshProUGUI[]>> _skillsGroupLUT;
    private Dictionary<TeamType, int> _activeSkillGroupIds;


    /* ------------------------------------------------------------------------------------------ */
    #region Unity
    /* ------------------------------------------------------------------------------------------ */
    private void Awake() {
      DebugGO.SetActive(false);

      // init skill group LUT
      _skillsGroupLUT = new Dictionary<TeamType, Dictionary<int, TextMeshProUGUI[]>>();
      // Built in Awake so the lookups exist before Start and before any Reset reaches
      // ClearSkillsText.
      _skillsGroupLUT.Add(TeamType.User, new Dictionary<int, TextMeshProUGUI[]>());
      _skillsGroupLUT[TeamType.User].Add(1, PlayerActiveSkills_1);
      _skillsGroupLUT[TeamType.User].Add(2, PlayerActiveSkills_2);
      _skillsGroupLUT[TeamType.User].Add(3, PlayerActiveSkills_3);
      _skillsGroupLUT.Add(TeamType.Opponent, new Dictionary<int, TextMeshProUGUI[]>());
      _skillsGroupLUT[TeamType.Opponent].Add(1, OpponentActiveSkills_1);
      _skillsGroupLUT[TeamType.Opponent].Add(2, OpponentActiveSkills_2);
      _skillsGroupLUT[TeamType.Opponent].Add(3, OpponentActiveSkills_3);

      _activeSkillGroupIds = new Dictionary<TeamType, int>();
      // Group 2 is the starting choice for both sides until OnCardSelectBegin stores each side's
      // active skill count.
      _activeSkillGroupIds.Add(TeamType.User, 2);
      _activeSkillGroupIds.Add(TeamType.Opponent, 2);
    }

    private void Start() {
      InitCallbacks();

      // Labels the five skill slots with abbreviations of SkillTypes values 0 to 4. The loop
      // indexes exactly five labels, which the assert checks.
      Debug.Assert(CardSkillNames.Length == 5);
      for (int skillIndex = 0; skillIndex < 5; skillIndex++) {
        CardSkillNames[skillIndex].text = ((SkillTypes)skillIndex).ToLocString_AsAbbrev();
      }
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */


    /* ------------------------------------------------------------------------------------------ */
    #region Init and Reset
    /* ------------------------------------------------------------------------------------------ */
    public void Init() {
      // The coroutine hides the background overlay and then ends at once. Reset then restores the
      // score text, skill labels and required card count.
      StartCoroutine(CreateBackgroundImageAndDisableBackgroundOverlay());

      ShowStadiumInUIBackground();

      Reset();

      var p = matchFlow.GetPlayerTeam();
      Debug.Assert(p.Count == Cards.Length);
    }

    /// <summary>
    /// Runs from Start, so events the match flow raises before Start reach none of these handlers.
    /// </summary>
    private void InitCallbacks() {
      matchFlow.ScoreChanged        += OnScoreChanged;
      matchFlow.DeltaChanged        += OnDeltaChanged;
      matchFlow.PlayerSelected      += OnPlayerCardSelected;
      matchFlow.OpponentSelected    += OnOpponentCardSelected;
      matchFlow.CardSelectBegin     += OnCardSelectBegin;
      matchFlow.CardSelectEnd       += OnCardSelectEnd;
      matchFlow.MatchBegin          += OnMatchBegin;
      matchFlow.MatchEnd            += OnMatchEnd;
      matchFlow.InteractionBegin    += OnInteractionBegin;
      matchFlow.InteractionEnd      += OnInteractionEnd;
      matchFlow.OvertimeBegin       += OnOvertimeBegin;
      matchFlow.OvertimeEnd         += OnOvertimeEnd;
      matchFlow.MatchExit           += OnMatchExit;
      matchFlow.TimeChanged         += OnTimeChanged;
      matchFlow.OvertimeTimeChanged += OnOvertimeTimeChanged;

      cardBattleScript.BattleStart_CB += OnCardBattleBegin;
      cardBattleScript.BattleEnd_CB   += OnCardBattleEnd;

      ForceOvertimeDbgToggle.onValueChanged.AddListener(OnForceOvertimeDbgToggle);
    }

    private void Reset() {
      scoreText.text = "0 - 0";
      ClearSkillsText();
      _requiredCardCount = 0;
      // Pushes the debug toggle's current state to the match flow on every reset, so a value set
      // earlier carries into the new match.
      matchFlow.ForceOvertimeDbg(ForceOvertimeDbgToggle.isOn);
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */


    /* ------------------------------------------------------------------------------------------ */
    #region UI button callbacks
    /* ------------------------------------------------------------------------------------------ */
    public void OnExitClicked() {
    }

    /// <summary>
    /// Steps the match flow's debug moment override and shows the new value on the button.
    /// </summary>
    public void OnOverrideMomentButtonClick() {
      matchFlow.Debug_AdvanceMomentOverride();
      OverrideMomentButtonText.text = "Moment Override: " + matchFlow.Debug_GetMomentOverride();      
    }

    public void OnCardSelectionAnimationComplete() {
      print("OnCardSelectionAnimationComplete");
      _playingCardSelectionAnimation = false;
    }

    public void OnMomentCardSelectionAnimationComplete() {
      print("OnMomentCardSelectoinAnimationComplete");
      _playingMomentCardSelectionAnimation = false;
    }

    public void OnCardIntroToBattleSceneComplete() {
      print("OnCardIntroBattleSceneComplete");
      HideStadiumInUIBackground();
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */


    /* ------------------------------------------------------------------------------------------ */
    #region Backgrounds
    /* ------------------------------------------------------------------------------------------ */
    private void GetBackgroundImageDimensions( out int width, out int height ) {
      width = Mathf.RoundToInt( Screen.width * BACKGROUND_IMAGE_SCALE );
      height = Mathf.RoundToInt( Screen.height * BACKGROUND_IMAGE_SCALE );
    }

    private IEnumerator CreateBackgroundImageAndDisableBackgroundOverlay() {
      Debug.Assert( ScreenManager.Initialized );

      ScreenManager.Instance.HideOverlay<UIOverlay_Background>( "Default_Out" );

      yield break;
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */


    /* ------------------------------------------------------------------------------------------ */
    #region Internal
    /* ------------------------------------------------------------------------------------------ */
    private void ClearSkillsText() {
      // Empties only the group last recorded as active for each side. Hidden groups keep whatever
      // text they had.
      var playerSkillGroupId = _activeSkillGroupIds[TeamType.User];
      foreach (var t in _skillsGroupLUT[TeamType.User][playerSkillGroupId]) {
        t.text = string.Empty;
      }
      var opponentSkillGroupId = _activeSkillGroupIds[TeamType.Opponent];
      foreach (var t in _skillsGroupLUT[TeamType.Opponent][opponentSkillGroupId]) {
        t.text = string.Empty;
      }
    }

    private void OnForceOvertimeDbgToggle(bool force) {
      matchFlow.ForceOvertimeDbg( force );
    }

    private void OnInteractionBegin() {
      print("OnInteractiveBegin");
    }

    private void OnInteractionEnd() {
      print("OnInteractiveEnd");

      Debug.Assert(ScreenManager.Initialized, "Screen Manager isn't initialized!");

      // Restores what OnCardBattleEnd turned off: camera clearing with a solid colour, the UI
      // camera, the animator and the canvas.
      ScreenManager.Instance.UICamera.clearFlags = CameraClearFlags.SolidColor;
      ScreenManager.Instance.UICamera.enabled = true;

      matchAnimator.enabled = true;
      MatchFlowCanvas.enabled = true;

      ShowStadiumInUIBackground();
    }

    void ShowStadiumInUIBackground() {
    }

    void HideStadiumInUIBackground() {
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */

    /* ------------------------------------------------------------------------------------------ */
    #region Overtime
    /* ------------------------------------------------------------------------------------------ */
    private void OnOvertimeBegin(int playerScore, int opponentScore) {
      // The flag is set before the score refresh, so the next card-selection round plays the
      // extra-time intro.
      _IsExtraTime = true;
      OnScoreChanged( playerScore, opponentScore );
    }

    private void OnOvertimeEnd() {
      _IsExtraTime = false;
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */

    /* ------------------------------------------------------------------------------------------ */
    #region MatchFlow callbacks
    /* ------------------------------------------------------------------------------------------ */
    private void OnScoreChanged(int playerScore, int opponentScore) {
      // Scores 2 and 1 produce "2 - 1".
      string scoreString = ( string.Empty );
      scoreText.text = scoreString + playerScore.ToString() + " - " + opponentScore.ToString();
    }

    private void OnPlayerCardSelected( PlayerData p, List<SkillTypes> skills ) {
      OnSelectedHelper( playerCard, p, skills );
    }

    private void OnOpponentCardSelected( PlayerData p, List<SkillTypes> skills ) {
      OnSelectedHelper( opponentCard, p, skills );
    }

    /// <summary>
    /// A null player releases the docked card, which is how ClearMainCards empties both main slots.
    /// Otherwise the shared init params are reset and set to Large before docking, then the given
    /// skills are highlighted on the new view.
    /// </summary>
    private void OnSelectedHelper( CardProxyPermanent card, PlayerData p, List<SkillTypes> skills ) {
      if( p == null ) {
        card.ReleaseDockedCard();
        return;
      }

      _initParams.Reset();
      _initParams.Size = CardTypes.CardSize.Large;

      var cardView = card.DockCard( p, _initParams );
      cardView.VisualizeSkillsDbgHack( skills, HighlightSkillColor );
    }

    /// <summary>
    /// Both cards get the same delta, user minus opponent. Totals 120 and 100 show 120 with 20 on
    /// the user card and 100 with 20 on the opponent card.
    /// </summary>
    private void OnDeltaChanged(int playerSkillTotal, int opponentSkillTotal) {
      playerCard.GetDockedPlayerCardView().VisualizeSkillSummaryDbgHack(
                    playerSkillTotal, playerSkillTotal - opponentSkillTotal );
      opponentCard.GetDockedPlayerCardView().VisualizeSkillSummaryDbgHack(
                    opponentSkillTotal, playerSkillTotal - opponentSkillTotal );
    }

    private void OnCardSelected(PlayerCardView card) {
      bool canAdd = matchFlow.FindCanAddPlayer( card.GetPlayerData() );
      Debug.Assert( canAdd );
      // A pick starts only while cards are still required, so extra selections after the quota is
      // met do nothing.
      if( canAdd && _requiredCardCount > 0 ) {
        StartCoroutine( BeginMomentCardSelectedAnimation( card ) );
      }
    }

    private IEnumerator BeginMomentCardSelectedAnimation( PlayerCardView card ) {
      int proxyCardIndex = FindCardProxyIndex( card );
      string animTrigger = CARD_SELECT_ANIMATION_TRIGGERS[proxyCardIndex];
      // Global input stays off while the pick animation runs. It comes back once
      // OnMomentCardSelectionAnimationComplete clears the flag.
      ScreenManager.Instance.ToggleGlobalInput( false );
      _playingMomentCardSelectionAnimation = true;
      matchAnimator.SetTrigger( animTrigger );
      while( _playingMomentCardSelectionAnimation ) { yield return null; }
      ScreenManager.Instance.ToggleGlobalInput( true );
      // The player is handed to the match flow only after the animation. The slot's card then goes
      // back to the manager and the required count drops by one.
      matchFlow.AddSelectedPlayer( card.GetPlayerData() );
      _requiredCardCount -= 1;
      Debug.Assert( _requiredCardCount >= 0 );
      CardProxy cProxy = Cards[proxyCardIndex];
      cProxy.ReturnDockedCardToManager();
    }

    /// <summary>
    /// Compares card ids against each slot's docked view, skipping empty slots. Returns the first
    /// matching slot, or -1 when none matches.
    /// </summary>
    private int FindCardProxyIndex(PlayerCardView card)
    {
      int cardIndex = -1;
      for (int cardProxyIndex = 0; cardProxyIndex < Cards.Length; cardProxyIndex++)
      {
        PlayerCardView cur = Cards[cardProxyIndex].GetDockedPlayerCardView();
        if (cur != null && cur.GetId() == card.GetId()) {
          cardIndex = cardProxyIndex;
          break;
        }
      }
      return cardIndex;
    }

    /// <summary>
    /// Returns each slot's card to the manager and drops its callback. OnMatchExit calls this after
    /// clearing the two main cards.
    /// </summary>
    void ReleaseCards() {
      for (int i = 0; i < Cards.Length; i++) {
        Cards[i].ReturnDockedCardToManager();
        Cards[i].ClearCallback();
      }
    }

    void ClearMainCards() {
      OnSelectedHelper( playerCard, null, null );
      OnSelectedHelper( opponentCard, null, null );
    }

    void EnableCards( bool enable ) {
      foreach( var c in Cards ) {
        c.EnableCard( enable );
      }
    }

    /// <summary>
    /// Shows only the group whose key equals the active-skill count and hides the rest, then fills
    /// that group in order and blanks any extra labels. With two active skills, group 2 shows both
    /// names and groups 1 and 3 are hidden. The count must be a key of skillsGroups (1 to 3 here),
    /// or the final indexer throws.
    /// </summary>
    private static void UpdateSkillsText( List<SkillTypes> activeSkills,
                                          Dictionary<int, TextMeshProUGUI[]> skillsGroups ) {
      foreach (var key in skillsGroups.Keys) {
        if (key == activeSkills.Count) {
          foreach (var t in skillsGroups[key]) {
            t.gameObject.SetActive(true);
          }
        } else {
          foreach (var t in skillsGroups[key]) {
            t.gameObject.SetActive(false);
          }
        }
      }

      var texts = skillsGroups[activeSkills.Count];
      for (int i = 0; i < texts.Length; i++) {
        if (i < activeSkills.Count) {
          texts[i].text = activeSkills[i].ToLocString();
        } else {
          texts[i].text = string.Empty;
        }
      }
    }

    /// <summary>
    /// Runs one selection round in stages: callout, skill labels and card enabling; a one-frame
    /// wait; the intro animation wait; 0.2 s, then highlighting of the active skills; 0.8 s, then
    /// skill presentation on eligible cards. Last, it raises WaitForCardSelection with the eligible
    /// slots.
    /// </summary>
    private IEnumerator OnCardSelectBegin(MatchFlowData.Moment m, List<SkillTypes> playerActiveSkills,
                                          List<SkillTypes> opponentActiveSkills, MatchFlowData.MomentRule rule) {
      _requiredCardCount = rule.PlayerCount;
      ClearMainCards();

      momentText.text = string.Empty;
      EnableCards(true);

      momentText.text = CardSelectMoment.GetMomentCalloutText(m);
      UpdateMomentBackground(m);

      // Recorded so that later ClearSkillsText calls and the highlighting below use the group that
      // is now visible.
      _activeSkillGroupIds[TeamType.User] = playerActiveSkills.Count;
      _activeSkillGroupIds[TeamType.Opponent] = opponentActiveSkills.Count;

      UpdateSkillsText(playerActiveSkills, _skillsGroupLUT[TeamType.User]);
      UpdateSkillsText(opponentActiveSkills, _skillsGroupLUT[TeamType.Opponent]);

      List<PlayerData> players = matchFlow.GetPlayerTeam();
      var validPlayers = new List<CardProxy>(players.Count);
      // A slot is enabled only when its player's role is in ValidPlayerRoles. Enabled slots are
      // collected for the event at the end, and every docked view gets its highlights and upgrade
      // stat cleared first.
      for( int i = 0; i < players.Count; i++ ) {
        var cView = Cards[i].GetDockedPlayerCardView();
        if( cView != null ) {
          bool enableCard = rule.ValidPlayerRoles.Contains(cView.GetPlayerData().role);
          Cards[i].EnableCard(enableCard);
          cView.VisualizeSkillsDbgHack(null, HighlightSkillColor);
          cView.SetUpgradeStatActive(false);

          // hack because this card's canvas renderer refuses to respond, so we'll explicitly refresh it
          Cards[i].RefreshCardView();

          // Keep a list of enabled card proxies, so that we can Raise an event later.
          if (enableCard)
          {
            validPlayers.Add(Cards[i]);
          }
        }
      }

      // Resets every skill-slot label to white with its animation off, so the highlight pass after
      // the intro starts from a clean state.
      foreach (var cardSkillName in CardSkillNames) {
        var animator = cardSkillName.GetComponent<Animator>();
        if (animator) {            
          animator.SetBool( "SkillActive", false );
          cardSkillName.color = Color.white;
        }
      }


      var activePlayerSkillGroupId = _activeSkillGroupIds[TeamType.User];

      foreach (var skillText in _skillsGroupLUT[TeamType.User][activePlayerSkillGroupId]) {
        skillText.color = Color.white;
        var animator = skillText.GetComponent<Animator>();
        if (animator) {
          animator.SetBool("SkillActive", false);
        }
      }

      // hide this to eliminate the 1 frame pop-in
      yield return null;

      cardBattleScript.InitialCardBattleParamInit(m);

      // Clears a queued ResetBattle trigger so it cannot fire together with the intro trigger set
      // below.
      matchAnimator.ResetTrigger("ResetBattle");

      // Set before the trigger, so the wait loop below cannot miss the completion callback.
      _playingCardSelectionAnimation = true;
      if (_IsExtraTime) {
        matchAnimator.SetTrigger("StartExtraTime");

        AudioController.Play("ExtraTimeSwish");
        AudioController.Play("ExtraTimeCheer");
      } else {
        matchAnimator.SetTrigger("StartCardSelection");
      }


      while (_playingCardSelectionAnimation)
      {
        yield return null;
      }

      yield return new WaitForSeconds(0.2f);

      // Highlights only the slot labels whose SkillTypes value is among the user's active skills
      // and that have an Animator.
      for( int i = 0; i < 5; i++ ) {
        var skill = (SkillTypes) i;
        var animator = CardSkillNames[i].GetComponent<Animator>();
        if ( animator && playerActiveSkills.Contains( skill ) ) {
            animator.SetBool( "SkillActive", true );
            CardSkillNames[i].color = HighlightSkillColor;
        }
      }

      
      foreach (var skillText in _skillsGroupLUT[TeamType.User][activePlayerSkillGroupId]) {
        skillText.color = HighlightSkillColor;
        var animator = skillText.GetComponent<Animator>();
        if (animator) {
          animator.SetBool("SkillActive", true);
        }
      }

      yield return new WaitForSeconds(0.8f);

      // this should run all the cards stat presentation in reverse, 
      // the user should have seen normal skills, then overtime
      // go backwards to show overtime, then regular card skills
      for( int i = players.Count-1; i >= 0; i-- ) {
        var cView = Cards[i].GetDockedPlayerCardView();
        if( cView != null ) {
          var isActive = rule.ValidPlayerRoles.Contains( cView.GetPlayerData().role );
          if( isActive ) {
            StartCoroutine( PresentActiveSkills( cView, playerActiveSkills ) );
            yield return new WaitForSeconds( 0.05f );
          }
        }
      }

      // Raised only after every presentation has been started; the event carries the enabled slots
      // collected earlier.
      EventManager.Raise(new MatchFlowEvent.WaitForCardSelection(validPlayers));      
    }

    /// <summary>
    /// Sets overrideSorting on the Canvas of each docked card view in the first players.Count
    /// slots; slots without a view or Canvas are skipped.
    /// </summary>
    private void HACK_SortingOverrideFixDisappearingCards( List <PlayerData> players, bool toggle) {
      for( int i = 0; i < players.Count; i++ ) {
        var cView = Cards[i].GetDockedPlayerCardView();
        if( cView != null ) {
          var c = cView.GetComponent<Canvas>();
          if( c ) {
            c.overrideSorting = toggle;
          }
        }
      }
    }

    /// <summary>
    /// Refreshes the stat visuals once per active skill, waits 0.5 s, then highlights those skills
    /// on the card.
    /// </summary>
    private IEnumerator PresentActiveSkills( PlayerCardView cView, List<SkillTypes> playerActiveSkills ) {
      if( cView != null ) {
        foreach( var skill in playerActiveSkills) {
          cView.RefreshStatVisuals( skill );
        }
      
        yield return new WaitForSeconds( 0.5f );

      cView.VisualizeSkillsDbgHack( playerActiveSkills, HighlightSkillColor );
      }
    }

    private void OnCardSelectEnd()
    {
      EnableCards(false);
    }

    /// <summary>
    /// Team names come from the team data unless tutorial step "PostMatch_B" is incomplete, in
    /// which case fixed names replace them.
    /// </summary>
    private void OnMatchBegin(TeamData playerTeamData, TeamData opponentTeamData) {
      ToggleParticleSystem.Stop( "AmbientDust" );

      PlayerTeamName.text = playerTeamData.name;
      OpponentTeamName.text = opponentTeamData.name;

      if( !TutorialManagerBehaviour.IsTutorialComplete( "PostMatch_B" ) ) {
        PlayerTeamName.text = "FIRST TEAM";
        OpponentTeamName.text = "RESERVES";
      }

      Reset();
    }

    private void OnMatchEnd() {
      momentText.text = "GAME OVER!";
      ClearSkillsText();
    }

    /// <summary>
    /// Static, so it reaches the match flow through MatchFlowBehaviour.Instance. It saves the
    /// results and writes them through MatchResultsFileCache, logs the ladder rewards and posts
    /// wins when signed in. It then clears screen history and opens the post-match screen, passing
    /// the params to Setup in the show callback.
    /// </summary>
    public static void MatchExitHelper( int playerScore, int opponentScore ) {
      Debug.Assert( MatchFlowBehaviour.Initialized );
      var matchFlow = MatchFlowBehaviour.Instance;

      matchFlow.ReleaseCharacters();

      UIScreen_PostMatchFlow.SetupParams postMatchSetupParams = new UIScreen_PostMatchFlow.SetupParams();
      postMatchSetupParams.MatchInputData = Manager<GameStateManager>.Instance.GetGameStateProxy( TeamType.User ).GetDocument<MatchInputData>();
      postMatchSetupParams.PlayerScore = playerScore;
      postMatchSetupParams.OpponentScore = opponentScore;
      postMatchSetupParams.ShowVideo = true;

      var writeMatchResultsParams = new TransformApi.WriteMatchResultsParams()
      {
        matchResult = postMatchSetupParams.GetMatchResult(),
        opponentRecord = postMatchSetupParams.MatchInputData.teams[TeamType.Opponent].record,
        goals = playerScore,
        opponentGoals = opponentScore
      };
      MatchResultsFileCache.Save( writeMatchResultsParams );


      // The returned output params supply both the rewards logged next and the data the post-match
      // screen receives.
      postMatchSetupParams.MatchResultsOutParams = MatchResultsFileCache.Write( writeMatchResultsParams );

      LogLadderRewards( postMatchSetupParams.MatchResultsOutParams.LadderRewards );

      if( HHGameServiceManager.Instance().IsSignedIn ) {
        var data = Manager<GameStateManager>.Instance.GetMyTeamData();
        string leaderboardId = "YOUR_LEADERBOARD_ID";
        HHGameServiceManager.Instance().PostScore( data.record.Wins, leaderboardId );
      }


      ScreenManager.Instance.ClearHistory();

      Debug.Assert(ScreenManager.Initialized, "Screen Manager not initialized!");
      ScreenManager.Instance.ShowScreen<UIScreen_PostMatchFlow>("Default_In", "Default_Out",
        (postMatchflowScreen) => {
          // Set up param IN. We request the post-match output params from MatchResultsFileCache,
          // which called into TransformAPI to cache them, which handled the bulk of scoring, apply stat changes, etc.
          postMatchflowScreen.Setup(postMatchSetupParams);
        });
    }

    /// <summary>
    /// Cards are cleared and released before the scores are read and the post-match flow starts.
    /// The background overlay that Init hid is shown again afterwards.
    /// </summary>
    void OnMatchExit() {
      ClearMainCards();
      ReleaseCards();

      Debug.Assert( MatchFlowBehaviour.Initialized );
      var matchFlow = MatchFlowBehaviour.Instance;

      int playerScore, opponentScore;
      matchFlow.GetScores( out playerScore, out opponentScore );
      MatchExitHelper( playerScore, opponentScore );

      ScreenManager.Instance.ShowScreen<UIOverlay_Background>("Default_In", "Default_Out");

      EventManager.Raise(new ResumeCharacterModelDownloadsEvent());
    }

    /// <summary>
    /// Writes one log line per reward, or a single line when the list is empty. With 12 games
    /// played and no rewards, it logs "Game #12: No rewards granted."
    /// </summary>
    private static void LogLadderRewards( List<GeneralReward> rewards) {
      int numGamesPlayed = Manager<GameStateManager>.Instance.GetMyTeamData().record.GamesPlayed;
      if( rewards.Count == 0 ) {
        Debug.Log( string.Format("Game #{0}: No rewards granted.", numGamesPlayed ));
      } else {
        foreach( var reward in rewards ) {
          Debug.Log( string.Format( "Game #{0}: Rewards:\n{1}", numGamesPlayed, reward.ToString() ) );
        }
      }
    }

    /* ------------------------------------------------------------------------------------------ */
    #endregion
    /* ------------------------------------------------------------------------------------------ */

    void OnTimeChanged( int totalSeconds ) {
      TimeText.text = lornerex.sportspecific.MatchFlowUIBehaviourUtil.GetTimeTextForMoment( totalSeconds );
    }

    void OnOvertimeTimeChanged() {
      // Overtime ticks carry no time value, so the display is fixed at 5400 seconds formatted by
      // the same helper.
      OnTimeChanged( 5400 );
    }

    /* ------------------------------------------------------------------------------------------ */
    #region Card Battle
    /* ------------------------------------------------------------------------------------------ */
    void SetActivesForCardBattle( bool active ) {
    }

    void OnCardBattleBegin() {
      SetActivesForCardBattle( false );
    }

    /// <summary>
    /// Hides the canvas, and hides the UI camera unless a modal dialog is open. The camera stops
    /// clearing, and the animator keeps running for one more second before it is disabled.
    /// OnInteractionEnd turns all of these back on.
    /// </summary>
    void OnCardBattleEnd() {
      SetActivesForCardBattle( true );

      MatchFlowCanvas.enabled = false;

      if( !ModalDialogManager.Instance.IsDialogActive() ) {
        ScreenManager.Instance.UICamera.enabled = false;
      }

      float delayBeforeDisabling = 1.0f;
      StartCoroutine( DelayedDisableOfAnimator( delayBeforeDisabling ) );

      Debug.Assert(ScreenManager.Initialized, "Screen Manager isn't initialized!");

      ScreenManager.Instance.UICamera.clearFlags = CameraClearFlags.Nothing;
    }

    /// <summary>
    /// Counts down by each frame's delta time and disables the animator on the first frame the
    /// remaining time is zero or less. At 60 frames per second, a 1.0 s delay takes about 60
    /// frames.
    /// </summary>
    private IEnumerator DelayedDisableOfAnimator( float timeUntilDisable ) {
      while( timeUntilDisable > 0 ) {
        timeUntilDisable -= Time.deltaTime;
        yield return null;
      }
      matchAnimator.enabled = false;
    }

    #endregion
    /* ------------------------------------------------------------------------------------------ */

    private void UpdateMomentBackground( MatchFlowData.Moment momentType ) {
      // The colour depends only on whether the moment counts as offensive; a missing background
      // image is skipped.
      if( momentBackground != null ) {
        momentBackground.color = MatchFlowData.GetIsOffensiveMoment( momentType ) ? offensiveMomentColor : defensiveMomentColor;
      }
    }
  }
}
