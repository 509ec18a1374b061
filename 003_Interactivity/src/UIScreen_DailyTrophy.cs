/*
 * Runs the daily trophy league screen. It reads the player's DailyTrophyState, asks DailyTrophySim
 * for a SimState holding the sorted league table, and shows that table as animated rows alongside
 * a countdown, a games-left count and a next button whose role changes with the trophy's state.
 * The transition hooks start two repeating invokes, a half-second clock tick and a 30-second table
 * refresh, and cancel them on leaving. Coroutines share _rowItems and the PopulatingList flag:
 * PopulateList builds the rows, UpdateList rewrites them in place, and ClearTable detaches and
 * destroys them. The buttons claim rewards on a finished trophy, open the main screen for the next
 * match, or create a new trophy once the opponent-finding overlay closes.
 */
using dalnevex.soccer;
using dortelor.tech;
using I2.Loc;
using Analytics = dalnevex.soccer.Analytics;
using LocalizationManager = I2.Loc.LocalizationManager;
using ZendaTro;
using static ZendaTro.SimUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public partial class UIScreen_DailyTrophy : UIScreen
{
    /// <summary>
    /// Clip name handed to ButtonLockState when the transition in completes.
    /// </summary>
    private const string BUTTON_UNLOCK_ANIM_NAME = "LockPopoff_Right";
    //---------------------------------

    [SerializeField]
    private GameObject PlayerListMask;
    [SerializeField]
    private GameObject PlayerList;
    [SerializeField]
    private GameObject PlayerTableItemPrefab;
    [SerializeField]
    private TextMeshProUGUI TimeRemainingText;
    [SerializeField]
    private TextMeshProUGUI MatchesLeftText;
    [SerializeField]
    private TextMeshProUGUI ButtonNextText;
    [SerializeField]
    private PlayButton NextButtonEnergy;
    [SerializeField]
    private GameObject NextButton;
    [SerializeField]
    private GameObject GamesRemainingObj;
    [SerializeField]
    private GameObject TimeReaminingObj;
    [SerializeField]
    private GameObject RewardsButtonObj;
    [SerializeField]
    private GameObject TrophyCompletedObj;
    [SerializeField]
    private GameObject GamesCompletedPackage;
    [SerializeField]
    private GameObject GamesCompletedAwardedPackage;
    [SerializeField]
    private GameObject RookieTrophy;        //--This is the trophy model for Pro
    [SerializeField]
    private GameObject ProTrophy;       //--This is the trophy model for Introductory

    /// <summary>
    /// Row objects in table order, where rank r sits at index r minus one; null when no table is
    /// built, which UpdateListInvoke treats as nothing to refresh.
    /// </summary>
    private List<GameObject> _rowItems;
    /// <summary>
    /// Latest simulation result; replaced each time DailyTrophySim.UpdateDailyTrophy runs and set
    /// to null after rewards are claimed.
    /// </summary>
    private SimState _simState;
    /// <summary>
    /// Set by UpdateGUIElements from the trophy's start ticks plus its duration; until then it
    /// holds DateTime's default, so the countdown clamps to zero.
    /// </summary>
    private DateTime TrophyEndDate;
    /// <summary>
    /// True while PopulateList is creating rows; blocks the periodic refresh and the play button so
    /// neither acts on a half-built list.
    /// </summary>
    private bool PopulatingList;
    private bool trophyTimerEnded = false;
    /// <summary>
    /// Checked by the play button and stopped when the screen finishes transitioning out.
    /// </summary>
    private Coroutine StartingMatch;

    private void Start()
    {
        
    }
    #region State Controls
    public override IEnumerator Initialize()
    {
        yield return base.Initialize();
    }

    public override void OnFirstTimeInitialize()
    {
        // Passing false skips the turn-away animation; with no rows built yet, the coroutine ends
        // at once.
        StartCoroutine(ClearTable(false));
        base.OnFirstTimeInitialize();
    }

    protected override void OnPreTransitionIn()
    {
        // A delay of zero makes the clock and the list refresh run immediately; both are cancelled
        // by name in OnTransitionOutComplete, so those strings must match the method names.
        this.InvokeRepeating("UpdateTimeTicker", 0, .5f);
        this.InvokeRepeating("UpdateListInvoke", 0, 30);
        base.OnPreTransitionIn();
        //---Only update the models before transitioning in.
        DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();
        if (currentTrophy != null)
        {
            UpdateTrophyModels(currentTrophy.dailyTrophyType);
        }
        else
        {
            // With no active trophy, both trophy models are shown.
            GoldenTrophyEnabled = true;
            BronzeTrophyEnabled = true;
        }
        // The lock state gets an achievement-based unlock controller here and plays its unlock
        // clip later in OnTransitionInComplete.
        ButtonLockState.Initialize(this, new AchievementUnlockController(Manager<GameStateManager>.Instance));
        base.OnPreTransitionIn();
    }

    /// <summary>
    /// Pro hides ProTrophy and shows RookieTrophy, Intro does the reverse, and any other type
    /// leaves both models unchanged.
    /// </summary>
    private void UpdateTrophyModels(DailyTrophyType type)
    {
        switch (type)
        {
            case DailyTrophyType.Pro:
                GoldenTrophyEnabled = false;
                BronzeTrophyEnabled = true;
                break;
            case DailyTrophyType.Intro:
                BronzeTrophyEnabled = false;
                GoldenTrophyEnabled = true;
                break;
        }
    }

    public override void OnPreTransitionOut()
    {
        base.OnPreTransitionOut();
    }

    public override void OnTransitionInComplete()
    {
        DailyTrophyState trophyData = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();
        if (trophyData != null)
        {
            // The simulation runs only when a trophy exists; without one, _simState keeps whatever
            // value it held before.
            _simState = DailyTrophySim.UpdateDailyTrophy(Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0), null);
        }
        UpdateGUIElements();
        if (trophyData != null && _simState != null)
        {
            // Rows are built only when none exist, so on a return to the screen the existing rows
            // stay and the repeating refresh updates them in place.
            if (_rowItems == null || _rowItems.Count == 0)
            {
                StartCoroutine(PopulateList(_simState));
            }
        }
        ButtonLockState.OnTransitionInComplete(this, BUTTON_UNLOCK_ANIM_NAME);
        base.OnTransitionInComplete();
    }

    public override void OnTransitionOutComplete()
    {
        CancelInvoke("UpdateTimeTicker");
        CancelInvoke("UpdateListInvoke");
        if (StartingMatch != null)
        {
            StopCoroutine(StartingMatch);
            StartingMatch = null;
        }
        base.OnTransitionOutComplete();
    }
    #endregion

    #region Animation Procedures
    public void UpdateListInvoke()
    {
        // Refreshes only when the table exists, no populate pass is running and a game state is
        // available; otherwise it waits for the next 30-second call.
        if (_rowItems != null && _rowItems.Count > 0 && PopulatingList == false && Manager<GameStateManager>.Instance != null && Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0) != null)
        {
            _simState = DailyTrophySim.UpdateDailyTrophy(Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0), null);
            if (_simState != null)
            {
                StartCoroutine(UpdateList(_simState, 0));
            }
        }
    }

    /// <summary>
    /// Walks the sorted table and rewrites the existing row at each rank. A row whose values differ
    /// plays its turn animation and sound, waits half the clip, takes the new values, then waits
    /// the other half, so the change lands mid-turn. Ranks start at 1 and map to _rowItems index
    /// rank minus one.
    /// </summary>
    private IEnumerator UpdateList(SimState simState, float delay = 0)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        int rank = 1;
        foreach (SimState.Entry team in simState.sortedTable)
        {
            if (_rowItems != null && _rowItems.ElementAt(rank - 1) != null)
            {
                var teamRow = _rowItems[rank - 1];
                if (teamRow != null)
                {
                    var TableRowItem = teamRow.GetComponent<UI_TrophyTable_Player_Item>();
                    if (TableRowItem != null)
                    {
                        // D1 gives at least one digit, so 3 wins, 1 draw and 2 losses read
                        // "3-1-2".
                        var currentWDL = string.Format("{0:D1}-{1:D1}-{2:D1}", team.record.Wins, team.record.Draws, team.record.Losses);

                        // CheckForChange compares these fresh strings against the row's current
                        // values; the rank goes in as a string here but as an int to SetValue.
                        var changed = TableRowItem.CheckForChange(
                            rank.ToString(),
                            team.team.name,
                            team.record.GamesPlayed.ToString(),
                            currentWDL,
                            team.record.GoalDiffrentialStr,
                            team.record.Points.ToString());

                        if (changed)
                        {
                            teamRow.gameObject.animation.Play();
                            AudioController.Play("TeamPanelTurn");
                            yield return new WaitForSeconds(teamRow.animation.clip.length * 0.5f);
                        }

                        // Unity's overloaded null test is true for destroyed objects, so if
                        // ClearTable destroyed the row during the wait, the loop stops here
                        // instead of writing to it.
                        if (teamRow == null || TableRowItem == null)
                        {
                            break;
                        }

                        TableRowItem.SetValue(
                            rank,
                            team.team.name,
                            team.record.GamesPlayed.ToString(),
                            currentWDL,
                            team.record.GoalDiffrentialStr,
                            team.record.Points.ToString());

                        // A reference comparison with userEntry marks the player's own row.
                        TableRowItem.SetLocalPlayer(team == simState.userEntry);

                        // rank advances only when a row was found and written.
                        rank++;

                        if (changed)
                        {
                            yield return new WaitForSeconds(teamRow.animation.clip.length * 0.5f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one row per table entry after the screen's current animation ends, waiting a frame
    /// and then 50 ms between rows so they appear one by one. For an 8-team table this takes at
    /// least eight frames plus 0.4 seconds, and PopulatingList stays true throughout.
    /// </summary>
    private IEnumerator PopulateList(SimState simState)
    {
        while (_animationComp.isPlaying)
            yield return null;

        PopulatingList = true;
        // A new list is assigned before any row exists, so the previous rows must already be
        // detached; StartNewTrophy first runs ClearTable(false), which finishes synchronously
        // because it never yields without animation.
        _rowItems = new List<GameObject>();
        int rank = 1;
        foreach (SimState.Entry team in simState.sortedTable)
        {
            var teamRow = Instantiate(PlayerTableItemPrefab) as GameObject;
            var currentWDL = string.Format("{0:D1}-{1:D1}-{2:D1}", team.record.Wins, team.record.Draws, team.record.Losses);
            teamRow.GetComponent<UI_TrophyTable_Player_Item>().SetValue(
                rank,
                team.team.name,
                team.record.GamesPlayed.ToString(),
                currentWDL,
                team.record.GoalDiffrentialStr,
                team.record.Points.ToString());


            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            teamRow.transform.SetParent(PlayerList.transform, false);
            teamRow.GetComponent<UI_TrophyTable_Player_Item>().SetLocalPlayer(team == simState.userEntry);
            teamRow.animation.Play();
            AudioController.Play("TeamPanelTurn");
            _rowItems.Add(teamRow);
            // One frame lets the layout place the row before UpdateSize reads its size.
            yield return null;
            teamRow.GetComponent<UI_TrophyTable_Player_Item>().UpdateSize();
            rank++;
            yield return new WaitForSeconds(0.05f);
        }
        PopulatingList = false;
    }

    /// <summary>
    /// Empties the table. Animated, the rows turn away one after another, as they turned in, before
    /// they are removed.
    /// </summary>
    private IEnumerator ClearTable(bool animate)
    {
        if (_rowItems == null)
        {
            yield break;
        }

        // Detaching the list before any yield stops UpdateListInvoke from touching these rows and
        // lets PopulateList start a fresh list while they are still turning away.
        List<GameObject> rows = _rowItems;
        _rowItems = null;

        if (animate)
        {
            foreach (GameObject row in rows)
            {
                // Rows turn 50 ms apart in list order, matching how PopulateList brought them in.
                row.animation.Play();
                AudioController.Play("TeamPanelTurn");
                yield return new WaitForSeconds(0.05f);
            }
        }

        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
    }
    #endregion

    #region GUI
    /// <summary>
    /// Updates the display for the time left until the trophy ends.
    /// </summary>
    private void UpdateTimeTicker()
    {
        TimeSpan remaining = TrophyEndDate.Subtract(ServerTime.UtcNow);
        // Past the end date the span is negative; clamping stops the display at 00:00:00. A span
        // of 1 h 5 min 9 s renders as "01:05:09".
        if (remaining.Ticks <= 0L)
            remaining = new TimeSpan(0L);
        string text = string.Format("{0:D2}:{1:D2}:{2:D2}", new object[]
        {
                remaining.Hours,
                remaining.Minutes,
                remaining.Seconds
        });
        TimeRemainingText.text = text;

        // Update the buttonpanel if trophy timer has ended
        if (remaining.Ticks == 0L && !trophyTimerEnded && Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0) != null)
        {
            // UpdateGUIElements reads the trophy document again, so the button text and visibility
            // follow the state the trophy now reports.
            UpdateGUIElements();
            trophyTimerEnded = true;
        }
        else
        {
            trophyTimerEnded = false;
        }
    }

    private void Update()
    {
        // Scrolling is enabled only when the rows are taller than the mask's usable height. A list
        // of 800, a mask of 600 and top padding of 20 give 800 > 580, so it scrolls. This is
        // checked every frame because rows are added and removed over time.
        PlayerListMask.GetComponent<ScrollRect>().enabled = PlayerList.GetComponent<RectTransform>().rect.height > PlayerListMask.GetComponent<RectTransform>().rect.height - PlayerList.GetComponent<VerticalLayoutGroup>().padding.top;

    }

    protected override void OnBackButtonUndefined()
    {
        // With no other back handling defined, back returns to the play mode screen.
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    /// <summary>
    /// Sets the panels and the next button from the trophy state. No trophy hides the button, a
    /// complete trophy labels it by final rank, and a running one labels it "Next". For any
    /// existing trophy, games left is tuning NumGames minus the user's GamesPlayed, and the button
    /// greys to half alpha when no games remain and the trophy isn't complete.
    /// </summary>
    private void UpdateGUIElements()
    {
        DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();

        GamesRemainingObj.SetActive(currentTrophy != null && !currentTrophy.IsComplete());
        TimeReaminingObj.SetActive(currentTrophy != null && !currentTrophy.IsComplete());
        TrophyCompletedObj.SetActive(currentTrophy != null && currentTrophy.IsComplete());

        Button nextBtnRef = NextButton.GetComponent<Button>();
        Image nextBtnImageRef = NextButton.GetComponent<Image>();
        // Defaults are reset first so each call starts from the same state before the branches
        // below adjust it.
        nextBtnRef.interactable = (currentTrophy == null);
        nextBtnImageRef.color = new Color(1f, 1f, 1f, 1f);
        ButtonNextText.color = new Color(1f, 1f, 1f, 1f);
        MatchesLeftText.text = string.Empty;
        GamesCompletedPackage.SetActive(true);

        if (currentTrophy == null)
        {
            NextButton.SetActive(false);
        }
        else if (currentTrophy.IsComplete())
        {
            _simState = DailyTrophySim.UpdateDailyTrophy(Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0), null);
            // IndexOf is zero-based, so indexes 0 to 2 mean a top-three finish and "Claim Reward";
            // a null simulation also gets "Claim Reward".
            ButtonNextText.text = (_simState == null || _simState.sortedTable.IndexOf(_simState.userEntry) < 3) ? "Claim Reward" : "End Trophy";
        }
        else
        {
            ButtonNextText.text = "Next";
            NextButton.SetActive(true);
        }
        if (currentTrophy != null)
        {
            TrophyEndDate = new DateTime(currentTrophy.StartTimeTicks, DateTimeKind.Utc).Add(currentTrophy.Duration);

            // For example, NumGames 10 with 7 played leaves 3, so the button stays active and the
            // awarded package stays hidden.
            int gamesLeft = ((int)currentTrophy.tuningSnapshot.Table.NumGames - currentTrophy.userRecord.GamesPlayed);
            MatchesLeftText.text = gamesLeft.ToString();

            GamesCompletedPackage.SetActive(gamesLeft != 0);
            GamesCompletedAwardedPackage.SetActive(gamesLeft == 0);
            // With 0 games left and the trophy not yet complete, the button is disabled and greyed
            // until completion.
            nextBtnRef.interactable = gamesLeft != 0 || currentTrophy.IsComplete();
            nextBtnImageRef.color = nextBtnRef.interactable ? new Color(1f, 1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f, 0.5f);
            ButtonNextText.color = nextBtnRef.interactable ? new Color(1f, 1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }
    }

    /// <summary>
    /// There are three outcomes: a complete trophy claims its rewards, a trophy with games left
    /// opens the main screen for the next match, and in any other case the click does nothing.
    /// </summary>
    public void BTN_Play_OnClick()
    {
        // Attempting to play match while the list is populating or while a match is already being setup.
        if (PopulatingList == true || StartingMatch != null)
            return;

        DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();

        if (currentTrophy == null)
        {
            return;
        }

        int gamesLeft = ((int)currentTrophy.tuningSnapshot.Table.NumGames - currentTrophy.userRecord.GamesPlayed);

        if (currentTrophy.IsComplete())
        {
            // The claim transform returns the final rank and a reward list; the code below only
            // adds to that list.
            TransformApi.ClaimDailyTrophyRewardResult result = Manager<GameStateManager>.Instance.DoTransformWithResult<TransformApi.ClaimDailyTrophyRewardResult>(TransformApi.ClaimDailyTrophyReward);
            var rewardHeaderText = LocalizationManager.GetTermTranslation("Rewards/REWARDS_TROPHY_HEADER", false);
            // The localized header carries an "[x]" placeholder that receives the trophy type's
            // localized name.
            var TTRewardTitle = rewardHeaderText.Replace("[x]", DailyTrophyType.Pro.GetLocalizedName());
            var ITRewardTitle = rewardHeaderText.Replace("[x]", DailyTrophyType.Intro.GetLocalizedName());

            // Ranks 1 to 3 get a trophy reward inserted at the front so it is shown first. Pro
            // uses Gold, Silver and Bronze, Intro uses the Rookie variants, and any other rank
            // adds nothing.
            switch (result.finalRank)
            {
                case 1:
                    if (currentTrophy.dailyTrophyType == DailyTrophyType.Pro)
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = TTRewardTitle,
                            TrophyType = TrophyRewardType.Gold,
                        });
                    }
                    else
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = ITRewardTitle,
                            TrophyType = TrophyRewardType.RookieGold
                        });
                    }
                    break;
                case 2:
                    if (currentTrophy.dailyTrophyType == DailyTrophyType.Pro)
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = TTRewardTitle,
                            TrophyType = TrophyRewardType.Silver,
                        });
                    }
                    else
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = ITRewardTitle,
                            TrophyType = TrophyRewardType.RookieSilver
                        });
                    }
                    break;
                case 3:
                    if (currentTrophy.dailyTrophyType == DailyTrophyType.Pro)
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = TTRewardTitle,
                            TrophyType = TrophyRewardType.Bronze,
                        });
                    }
                    else
                    {
                        result.rewards.Insert(0, new GeneralReward()
                        {
                            Title = ITRewardTitle,
                            TrophyType = TrophyRewardType.RookieBronze
                        });
                    }
                    break;
            }



            // With rewards, the rewards screen is presented and the rows are dropped without
            // animation; without any, the rows turn away and the screen plays its end-of-trophy
            // animations.
            if (result.rewards.Count > 0)
            {
                StartCoroutine(ClearTable(false));
                ScreenManager.Instance.PresentGeneralRewards(result.rewards.ToList(), false);
            }
            else
            {
                StartCoroutine(ClearTable(true));
                StartCoroutine(EndTrophyTransition());
            }

            // The cached simulation is cleared and the event raised before the refresh, so
            // UpdateGUIElements reads the trophy state as it stands after the claim.
            _simState = null;
            EventManager.Raise(new TrophyRewardsClaimedEvent());
            UpdateGUIElements();
        }
        else if (gamesLeft > 0)
        {
            // Opens the main screen with PreviousScreenBehaviour.Add and a setup callback that
            // puts it into its DailyTrophy state.
            ScreenManager.Instance.ShowScreen<UIScreen_Main>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, ScreenMain =>
            {
                ScreenMain.Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.DailyTrophy));
            }, true, false, PreviousScreenBehaviour.Add);
        }
    }
    #endregion

    #region New Trophy
    public void BTN_StartNewTrophy(string dailyTrophyName)
    {
        // Parsing is case-insensitive, so "pro" or "PRO" selects Pro; Enum.Parse throws for a name
        // that matches no member.
        var dailyTrophyType = (DailyTrophyType)Enum.Parse(typeof(DailyTrophyType), dailyTrophyName, true);
        StartNewTrophy(dailyTrophyType);
    }
    /// <summary>
    /// Wraps ProTrophy's active state: it reads false when the field is unassigned, and the setter
    /// calls SetActive only when the value changes.
    /// </summary>
    private bool GoldenTrophyEnabled
    {
        get
        {
            if (ProTrophy != null)
            {
                return ProTrophy.activeSelf;
            }

            return false;
        }
        set
        {
            if (ProTrophy != null && ProTrophy.activeSelf != value)
            {
                ProTrophy.SetActive(value);
            }
        }
    }
    /// <summary>
    /// Same wrapper as above, for RookieTrophy.
    /// </summary>
    private bool BronzeTrophyEnabled
    {
        get
        {
            if (RookieTrophy != null)
            {
                return RookieTrophy.activeSelf;
            }

            return false;
        }
        set
        {
            if (RookieTrophy != null && RookieTrophy.activeSelf != value)
            {
                RookieTrophy.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Shows the opponent-finding overlay and, when it closes, creates the trophy through a
    /// transform, refreshes the GUI, plays the new-trophy out clip and rebuilds the table. The
    /// title is set right away, before the overlay's callback runs.
    /// </summary>
    public void StartNewTrophy(DailyTrophyType dailyTrophyType)
    {
        UpdateTrophyModels(dailyTrophyType);

        ScreenManager.Instance.ShowScreen<UIOverlay_FindOpponents>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, findOpponentsScreen =>
        {
            // The player fills one table slot, so a table size of 8 yields 7 opponents.
            int opponentsCount = Manager<GameStateManager>.Instance.tuning.dailytrophy.Setup.TableSize - 1;
            var setupParams = new UIOverlay_FindOpponents.SetupParams(new DummyMatchmaker(opponentsCount));
            setupParams.CloseCallback = matchmaker =>
            {
                var mbeh = MatchFlowBehaviour.Instance;

                var createParams = new TransformApi.CreateDailyTrophyParams();
                createParams.dailyTrophyType = dailyTrophyType;

                hhRandom random = new hhRandom();
                createParams.opponents = new List<DailyTrophyTeam>();
                List<string> usedNames = new List<string>();
                List<string> AllNames = new List<string>(Manager<GameStateManager>.Instance.tuning.teamnames.TeamNames);
                // Each new team's name is added to usedNames before the next team is created, so
                // every Create call receives all names picked so far.
                for (int i = 0; i < opponentsCount; ++i)
                {
                    DailyTrophyTeam team = DailyTrophyTeam.Create(AllNames, random, usedNames);
                    usedNames.Add(team.name);
                    createParams.opponents.Add(team);
                }

                // The new trophy must exist before UpdateGUIElements and the simulation read it
                // below.
                Manager<GameStateManager>.Instance.DoTransform<TransformApi.CreateDailyTrophyParams>(TransformApi.CreateDailyTrophy, createParams);

                DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();
                UpdateGUIElements();
                //---Send the analytics disgnating the start of a trophy
                var eventName = "client.adzone.TrophyStarted";
                Analytics.SendEventWithDefaults(eventName, 0);

                // PopulateList waits for this clip to finish before adding rows.
                StartCoroutine(_PlayAnimation("UI_DailyTrophy_NewTrophy_Out"));

                _simState = DailyTrophySim.UpdateDailyTrophy(Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0), null);
                // Without animation, ClearTable finishes within this call, so the old rows are
                // gone before PopulateList assigns a new list.
                StartCoroutine(ClearTable(false));
                StartCoroutine(PopulateList(_simState));
            };
            findOpponentsScreen.Setup(setupParams);
        }, true, false, PreviousScreenBehaviour.Add);

        var screenName = dailyTrophyType.GetLocalizedName();
        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().SetTitleName(screenName);
    }

    public override string GetDisplayName()
    {
        // Returns a fixed identifier per trophy type, or "DailyTrophy" when there is no trophy or
        // the type is not listed.
        var currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();

        if (currentTrophy == null)
        {
            return "DailyTrophy";
        }
        else
        {
            switch (currentTrophy.dailyTrophyType)
            {
                case DailyTrophyType.Pro:
                    return "BeginnerTrophy";
                case DailyTrophyType.Intro:
                    return "ProTrophy";
            }
        }

        return "DailyTrophy";
    }
    #endregion

    #region Rewards List
    /// <summary>
    /// Opens the Rewards List
    /// </summary>
    public void BTN_RewardsList_OnClick()
    {
        GoToRewardsList();
    }
    #endregion

    #region Trophy Transition Control
    /// <summary>
    /// Waits for any running clip, plays the out clip, shows both models, plays the new-trophy in
    /// clip, and sets the models again once that finishes, polling the animation component once per
    /// frame between steps.
    /// </summary>
    private IEnumerator EndTrophyTransition()
    {
        while (_animationComp.isPlaying == true)
        {
            yield return null;
        }
        _animationComp.Play("UI_DailyTrophy_Out");

        while (_animationComp.isPlaying == true)
        {
            yield return null;
        }
        GoldenTrophyEnabled = true;
        BronzeTrophyEnabled = true;
        _animationComp.Play("UI_DailyTrophy_NewTrophy_In");

        while (_animationComp.isPlaying == true)
        {
            yield return null;
        }

        // Double checks that the correct trophy is enabled
        GoldenTrophyEnabled = true;
        BronzeTrophyEnabled = true;
    }

    public override IEnumerator _TransitionIn(string clipName)
    {
        // The requested clip name is ignored: a trophy gets the normal in clip, and no trophy gets
        // the new-trophy in clip.
        clipName = "UI_DailyTrophy_In";
        DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();
        if (currentTrophy == null)
        {
            clipName = "UI_DailyTrophy_NewTrophy_In";
        }

        return base._TransitionIn(clipName);
    }

    public override IEnumerator _TransitionOut(string clipName, Action onFinishCB)
    {
        // Likewise, the out clip depends on whether a trophy exists when the screen leaves.
        clipName = "UI_DailyTrophy_Out";
        DailyTrophyState currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();

        if (currentTrophy == null)
        {
            clipName = "UI_DailyTrophy_Trophy_Out";
        }

        return base._TransitionOut(clipName, onFinishCB);
    }
    #endregion

    //--Displays the rewards using the applicable trophy type.
    public void ShowRewardsDialog()
    {
        var currentTrophy = Manager<GameStateManager>.Instance.GetGameStateProxy((TeamType)0).GetDocument<DailyTrophyState>();

        // Without a current trophy, no dialog is shown.
        if (currentTrophy != null)
        {
            ModalDialogManager.Instance.ShowTrophyRewardsDialog(currentTrophy.dailyTrophyType);
        }
    }
}
