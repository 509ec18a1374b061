/*
 * Runs a stack of post-match screens and then goes to the screen for the game type. Entries run
 * last-pushed first, and each receives ShowAllScreens as its next callback, so the chain advances
 * only when a screen calls it. For example, pushing A then B shows B, then A after B calls next,
 * then the game type's screen after A calls next.
 */
using ZendaTro;

public class ScreenFlowControl
{
    /// <summary>
    /// A screen step; it must call next once when it is done, or the flow stops there.
    /// </summary>
    public delegate void Screen(System.Action next);

    public System.Collections.Generic.List<Screen> entryList;
    private GameType gameType;

    public ScreenFlowControl(GameType gameType)
    {
        this.gameType = gameType;
        entryList = new System.Collections.Generic.List<Screen>();
    }


    public void PushEntry(Screen entry)
    {
        entryList.Add(entry);
    }

    /// <summary>
    /// Removes the entry before calling it, so a screen that calls next reaches the following entry
    /// rather than itself.
    /// </summary>
    public void ShowAllScreens()
    {
        if (entryList.Count > 0)
        {
            Screen screen = entryList[entryList.Count - 1];
            entryList.RemoveAt(entryList.Count - 1);
            try
            {
                screen(ShowAllScreens);
            }
            catch (System.Exception ex)
            {
                // A throwing screen is logged and skipped, so the remaining screens and the final
                // navigation still run.
                Debug.LogError("Error in Match Result Flow " + ex);
                ShowAllScreens();
            }
        }
        else
            GetNextScreenByGameType(gameType);
    }

    /// <summary>
    /// Does nothing when there is no ScreenManager instance; every branch opens its screen with
    /// PreviousScreenBehaviour.NoAdd.
    /// </summary>
    public void GetNextScreenByGameType(GameType gameType)
    {
        if (ScreenManager.Instance == null)
            return;

        switch (gameType)
        {
            case GameType.QUICK_MATCH:
                ScreenManager.Instance.ShowScreen<UIScreen_PlayMode>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
                break;
            case GameType.DAILY_TROPHY:
                ScreenManager.Instance.ShowScreen<UIScreen_DailyTrophy>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
                break;
            case GameType.CUP_MODE:
                // The ladder screen is set up with the cup view model inside the callback passed
                // to ShowScreen.
                ScreenManager.Instance.ShowScreen<UIScreen_Ladder>("Default_In", "Default_Out",
                    delegate (UIScreen_Ladder screen)
                    {
                        var setupParams = new UIScreen_Ladder.SetupParams(CupViewModel.Instance());
                        screen.Setup(setupParams);
                    }, true, false, PreviousScreenBehaviour.NoAdd); break;
            case GameType.TOURNAMENT:
                ScreenManager.Instance.GoToSelectedTournament(TournamentManager.Instance(), PreviousScreenBehaviour.NoAdd);
                break;
            // Game types not listed fall back to the same play-mode screen as quick match.
            default:
                ScreenManager.Instance.ShowScreen<UIScreen_PlayMode>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
                break;
        }
    }
}
