/*
 * Fills one league table row from a rank and a team entry. Setup writes the rank, name, games
 * played, record, goal difference and points into text fields and then picks the row background.
 * The player's own team gets the highlight plus the first-place colour object, and every other
 * team gets the default colour object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LadderRowView : MonoBehaviour
{
    private TeamEntryData _TeamData;

    private int _Rank;

    [SerializeField]
    private TextMeshProUGUI Rank;
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI GamesPlayed;
    [SerializeField]
    private TextMeshProUGUI WinDrawLose;
    [SerializeField]
    private TextMeshProUGUI GD;
    [SerializeField]
    private TextMeshProUGUI Points;
    [SerializeField]
    private GameObject Highlight;
    [SerializeField]
    private GameObject FristPlaceColor;
    [SerializeField]
    private GameObject SecondPlaceColor;
    [SerializeField]
    private GameObject ThirdPlaceColor;
    [SerializeField]
    private GameObject AdvancedPlaceColor;
    [SerializeField]
    private GameObject DefaultPlaceColor;

	// Use this for initialization
	public void Setup(int rank, TeamEntryData teamData, bool isMyTeam)
    {
        _Rank = rank;
        _TeamData = teamData;
        Rank.text = _Rank.ToString();           //Current Rank
        Name.text = _TeamData.Name;    //Team Name
        GamesPlayed.text = _TeamData.Record.GamesPlayed.ToString();    //GP
        // The win, draw and lose column takes the record's own ToString output as it is.
        WinDrawLose.text = _TeamData.Record.ToString();                  //WDL
        GD.text = _TeamData.Record.GoalDiffrential.ToString();          //GD
        Points.text = _TeamData.Record.Points.ToString();              //PTS
        
        // Setup only switches objects on and never off. The second, third and advanced colour
        // objects are not changed here at all.
        if (isMyTeam == true)
        {
            Highlight.SetActive(true);
            FristPlaceColor.SetActive(true);
        }
        else
        {
            DefaultPlaceColor.SetActive(true);
        }
	}
}
