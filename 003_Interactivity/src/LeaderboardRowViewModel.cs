/*
 * Fills one leaderboard row from an item model: rank, team name, win/draw/loss text, points and
 * games played go into their text fields, the row is highlighted when it is the player's own, and
 * one place marker is switched on according to the rank. The one-argument Setup treats the row as
 * not the player's own.
 */
using ClientInterfaces;
using TMPro;
using UnityEngine;

public class LeaderboardRowViewModel : ViewModelBase<ILeaderboardItemModel>
{
    #region UI Elements Wired in Inspector
    [SerializeField]
    private TextMeshProUGUI Rank;
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI GamesPlayed;
    [SerializeField]
    private TextMeshProUGUI Point;
    [SerializeField]
    private TextMeshProUGUI WDL;
    [SerializeField]
    private TextMeshProUGUI Streaks;

    [SerializeField]
    private GameObject Highlight;

    [SerializeField]
    private GameObject FirstPlace;
    [SerializeField]
    private GameObject SecondPlace;
    [SerializeField]
    private GameObject ThirdPlace;
    [SerializeField]
    private GameObject DefaultPlace;

    #endregion

    public override void Setup(ILeaderboardItemModel model)
    {
        Setup(model, false);
    }

    /// <summary>
    /// Base Setup runs first so Model is stored before the fields are filled. Ranks 1, 2 and 3 each
    /// switch on their own place object, and any other rank, including 0 or a negative value,
    /// switches on DefaultPlace.
    /// </summary>
    public void Setup(ILeaderboardItemModel model, bool isMyRow)
    {
        base.Setup(model);
        SetText(Rank, model.Rank);
        SetText(Name, model.TeamName);
        SetText(WDL, model.WLD);
        SetText(Point, model.Points);
        SetText(GamesPlayed, model.GamesPlayed);
        if (isMyRow)
            Highlight.SetActive(true);
        switch (model.Rank)
        {
            case 1:
                SetActiveState(FirstPlace, true);
                break;
            case 2:
                SetActiveState(SecondPlace, true);
                break;
            case 3:
                SetActiveState(ThirdPlace, true);
                break;
            default:
                SetActiveState(DefaultPlace, true);
                break;

        }
    }
}
