/*
 * Shows a quick-match opponent on a button: its name, its team rating against the user's, shield
 * colours, a difficulty label and colour, and the match's energy cost. SetOpponent fills the
 * button from a game state, and the lock state can hide the team behind its description. The
 * energy cost is refreshed each time a screen finishes loading. Clicks are forwarded to a callback
 * set through SetOnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;
using dortelor.tech;
using dortelor.tech.ui;
using ZendaTro;
using TMPro;
using dortelor.loaders.images;
using dortelor.tech.ui;

public class SelectTeamButton : MonoBehaviour {
	[SerializeField]
	private ButtonLockState lockState;
	[SerializeField]
	private LogoShield Shield;
	[SerializeField]
	private TextMeshProUGUI Name;
	[SerializeField]
	private TextMeshProUGUI Record;
	[SerializeField]
	private TextMeshProUGUI DifficultyLabel;
    [SerializeField]
    private TextMeshProUGUI RewardLabel;
    [SerializeField]
    private TextMeshProUGUI MatchCost;
    [SerializeField]
    private GameObject EnergyGame;
    [SerializeField]
    private GameObject EnergyEvent;
    [SerializeField]
    private GameObject MatchCostGO;
    [SerializeField]
	private SkewedImage DifficultyBacking;

	[SerializeField]
	private string difficulty;

	public string Difficulty { get { return difficulty; } }


	Action _onClick = null;
	public void SetOnClick(Action cb) {
		_onClick = cb;
	}

	private Button button;

	private string teamName = null;

	void Awake() {
		if (lockState != null) {
			lockState.OnUnlock += UpdateLockState;
		}
		button = GetComponent<Button>();
		// Paired with the removal in OnDestroy so a destroyed button is not left registered for
		// screen events.
		EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
	}

	void OnDestroy()
	{
		EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
	}

	void OnScreenLoadComplete(ScreenLoadComplete evt, object target)
	{
		SetupMatchCost();
	}
    
	void SetupMatchCost()
	{
		var matchInfo = Manager<GameStateManager>.Instance.tuning.quickmatch.MatchInfo;
        EnergyGame.SetActive(matchInfo.energyType == EnergyType.GameEnergy);
        EnergyEvent.SetActive(matchInfo.energyType == EnergyType.EventEnergy);

        // The cost text is set with no check on its value, so a zero cost still shows "0".
        MatchCost.text = matchInfo.energyCost.ToString();
	}

	void UpdateLockState() {
		// lock state might have been resut; consider us unlocked if so
		if (lockState == null || lockState.IsUnlocked()) {
			// teamName is null until SetOpponent runs, so an unlock before that keeps the current
			// text.
			if (teamName != null) {
				Name.text = teamName;
			}
			Shield.gameObject.SetActive(true);
            RewardLabel.text = LocalizationHelper.Localize("FE_QM_REWARD_DESCRIPTION_DIFFICULTY_" + Difficulty, "Menus");
            button.interactable = true;
            MatchCostGO.SetActive(true);
        }
        else {
			// While locked, the name label is reused for the lock description, which is why
			// teamName is kept separately.
			Name.text = lockState.GetDescription();
			Shield.gameObject.SetActive(false);
            RewardLabel.text = string.Empty;
            button.interactable = false;
            MatchCostGO.SetActive(false);
        }
	}

	public void OnClick() {
		if (_onClick != null) {
			_onClick();
		}
	}

	public void SetOpponent(GameStateData teamGameState) {
		Debug.Assert(Manager<GameStateManager>.Initialized);
		var gamestate = Manager<GameStateManager>.Instance;
		var myTeam = gamestate.GetGameStateProxy(TeamType.User);
		
		var team = teamGameState.GetDocument<TeamData>(null);
		teamName = team.name;
		Name.text = teamName;
		int teamRating = (int)team.CalculateTeamRating(teamGameState);
		// The rating gap is the user's lineup rating minus the opponent's, each cut down to int.
		int playRating = (int)myTeam.userTeam.CalculateTeamRating(myTeam.players[myTeam.userTeam.lineup.players]) - teamRating;

		// A plus sign is added only for a positive gap: opponent 70 with user 75 shows "70 (+5)",
		// with user 67 "70 (-3)", and equal ratings show "70 (0)".
		Record.text = string.Format("{0} ({1}{2})", teamRating, playRating <= 0 ?string.Empty : "+", playRating);
		Shield.AssignColorSet(team);

		// Called after the name is set so that a still-locked button overwrites it with the lock
		// description.
		UpdateLockState();
		DifficultyLabel.text = LocalizationHelper.Localize("QM_"+Difficulty, "Quick Match");
		DifficultyBacking.color = ImageCombiner.ToUnityColor(gamestate.tuning.opponentdifficulty.GetColour(Difficulty));
	}
}
