/*
 * Runs one card-battle moment slot: Init docks the opponent and player cards, sums the opponent's
 * chosen skills once and routes clicks to a callback supplied by the caller. Clicks are forwarded
 * until LockSelection runs. LockSelection compares the player's current skill total with the
 * stored opponent sum, picks a difficulty level and shows it with a signed delta. Two slots can
 * exchange player cards through SwapCards, which the destination moment's allowed roles gate
 * unless forced. Cleanup undoes the listener and card docking that Init set up, so the two calls
 * are paired.
 */
using UnityEngine;
using System.Collections;
using System;
using ZendaTro;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using dalnevex.soccer;

public class CardSelectMoment : MonoBehaviour {

	#region Public Data Members

	public static readonly Color HIGHLIGHT_SKILL_COLOR = Color.yellow;
	public static readonly Color DEFAULT_SKILL_COLOR = Color.white;
	#endregion

	#region Public Methods

	private const string	RESET_ANIM_NAME = "CardSelect_Reset";
                     		 
	[SerializeField] public CardProxy OpponentCard;
	[SerializeField] public GameObject OpponentCardBackingGO;
	[SerializeField] public CardProxy PlayerCard;
    [SerializeField] public GameObject TimeGO;
	[SerializeField] public TextMeshProUGUI TimeText;
    [SerializeField] public GameObject TypeGO;
    [SerializeField] public TextMeshProUGUI TypeText;
	[SerializeField] public SkewedImage DeltaBGImage;
	[SerializeField] public TextMeshProUGUI DeltaTitleText;
	[SerializeField] public TextMeshProUGUI DeltaValueText;
	[SerializeField] public Image StateImage;
	[SerializeField] public Button LockSwapButton;
	
	private Action<PlayerData> _onClickCB;
	private Action _onCardBattleCB;
	private bool _locked;
	
	/// <summary>
	/// Holds -1 cast to the enum until Init stores the real moment. ValidSwap uses this value on
	/// the destination slot to look up its MomentRule.
	/// </summary>
	private MatchFlowData.Moment _moment = (MatchFlowData.Moment)(-1);
	
	private List<SkillTypes> _playerSkills = new List<SkillTypes>();
	private List<SkillTypes> _opponentSkills = new List<SkillTypes>();
	private List<GameObject> _playerSkillGOs = new List<GameObject>();
	private List<GameObject> _opponentSkillGOs = new List<GameObject>();
	/// <summary>
	/// The opponent total is computed once in Init and is not recomputed, since SwapCards only
	/// exchanges the player side.
	/// </summary>
	private int _opponentSum = 0;
	/// <summary>
	/// Set by LockSelection and read by OnCardsCollide to choose the result sound.
	/// </summary>
	public DifficultyLevel _finalDiffLevel;



	/// <summary>
	/// Reverses Init: removes the listener that Init adds and returns both docked cards. Init adds
	/// a new listener on every call, so without this removal a reused slot would fire the click
	/// callback once for each earlier Init.
	/// </summary>
	public void Cleanup()
	{
		LockSwapButton.onClick.RemoveListener(OnPlayerCardButtonClick);
		TimeGO.SetActive(true);
        TypeGO.SetActive(false);
		DeltaBGImage.gameObject.SetActive(false);
		ResetCardAnim();

		// Clear all skills game objects
		_opponentSkillGOs.Clear();
		OpponentCard.ReturnDockedCardToManager ();

		_playerSkillGOs.Clear();
		PlayerCard.ClearCallback();
		PlayerCard.ReturnDockedCardToManager();
	}

	/// <summary>
	/// A coroutine that yields twice, once after docking the opponent card and once at the end. The
	/// player card, skill objects, callbacks and _locked are only set after the first yield, so it
	/// must finish before LockSelection, SetCardsEnabled or SwapCards run.
	/// </summary>
	public IEnumerator Init (PlayerData opponentData, List<SkillTypes> opponentSkills, PlayerData playerData, List<SkillTypes> playerSkills, MatchFlowData.Moment moment, int totalSeconds, CardTypes.CardInitParams cardInitParams, Action<PlayerData> clickCB, Action onCardBattleCB)
	{
		_moment = moment;
		SetTime(totalSeconds);
		SetMoment(moment);
		
		// Opponent Card
		_opponentSum = 0;
		// If the opponent's skills are [A, B] rated 70 and 85, then _opponentSum is 155.
		for (int i = 0; i < opponentSkills.Count; ++i)
		{
			SkillTypes skill = opponentSkills[i];
			_opponentSum += (int)opponentData.ro_skills[skill];
		}
		_opponentSkills.Clear();
		_opponentSkills.AddRange(opponentSkills);
		
		OpponentCardBackingGO.SetActive(true);
		OpponentCard.DockCard(opponentData, cardInitParams);		
		OpponentCard.GetDockedPlayerCardView ().VisualizeSkillsDbgHack (opponentSkills, HIGHLIGHT_SKILL_COLOR);
		FindSkillGOs(_opponentSkillGOs, OpponentCard.GetDockedPlayerCardView());

		yield return null;

		_playerSkills.Clear();
		_playerSkills.AddRange(playerSkills);
		
		// Player Card
		PlayerCard.Setup(OnPlayerCardClick);
		PlayerCard.DockCard(playerData, cardInitParams);
		FindSkillGOs(_playerSkillGOs, PlayerCard.GetDockedPlayerCardView());
		
		// SetCardsEnabled indexes both lists with the player count, so the two counts must match.
		Debug.Assert(_playerSkillGOs.Count == _opponentSkillGOs.Count, "Player and Opponent Total Skill Count Differs! (" + _playerSkillGOs.Count + " vs. " + _opponentSkillGOs.Count + "!");

		_onClickCB = clickCB;
		_locked = false;
		_onCardBattleCB = onCardBattleCB;

		if(LockSwapButton.onClick == null)
		{
			LockSwapButton.onClick = new Button.ButtonClickedEvent();
		}

		LockSwapButton.onClick.AddListener(OnPlayerCardButtonClick);

		TimeGO.SetActive(true);
        TypeGO.SetActive(false);
        DeltaBGImage.gameObject.SetActive(false);
		ResetCardAnim();

		yield return null;
	}
	
	public void ResetCardAnim()
	{
		if(animation != null)
		{
			this.animation.Play(RESET_ANIM_NAME);
		}
	}

	private static void FindSkillGOs(List<GameObject> skillGOs, PlayerCardView playerCardView)
	{
		skillGOs.Clear ();
		// Adds one child object for each name in CardBattleFlow.kStatNames, in that order, so
		// index i is the same stat on both cards. If a child is missing, FindChild returns null
		// and the .gameObject access throws.
		for (int i = 0; i < CardBattleFlow.kStatNames.Length; i++) {
			skillGOs.Add (playerCardView.transform.FindChild(CardBattleFlow.kStatNames[i]).gameObject);
		}
	}
	
	private void SetTime(int totalSeconds)
	{
		// Integer division floors the value: 125 seconds shows "2'", and 5400 seconds shows "90'
		// +".
		int minutesValue = totalSeconds / 60;
		TimeText.text = minutesValue.ToString() + '\'';
		
		if (minutesValue >= 90) {
			TimeText.text += " +";
		}
	}
	
	public static string GetMomentCalloutText(MatchFlowData.Moment moment)
	{
		// Builds the key from the prefix plus the enum member name, for example MOMENT_CALLOUT_
		// followed by the moment's name, with "Card Battle" passed as the second argument.
		return ZendaTro.LocalizationHelper.Localize("MOMENT_CALLOUT_" + moment.ToString(), "Card Battle");
	}
	
	private void SetMoment(MatchFlowData.Moment moment)
	{
		TypeText.text = GetMomentCalloutText(moment);
	}
	
	private void OnPlayerCardButtonClick()
	{
		// Both click paths ignore input once LockSelection has set _locked. They pass the player
		// data docked at that moment, which SwapCards may have replaced.
		if (_onClickCB != null && !_locked) {
			_onClickCB(PlayerCard.GetDockedPlayerCardView().GetPlayerData());
		}
	}
	
	private void OnPlayerCardClick(PlayerCardView playerCardView)
	{
		if (_onClickCB != null && !_locked) {
			_onClickCB(playerCardView.GetPlayerData());
		}
	}
	
	/// <summary>
	/// Locking happens once per Init. A second call only logs an error and keeps the first
	/// difficulty result.
	/// </summary>
	public void LockSelection(InteractiveTutorialData tutData)
	{
		if (!_locked) {
			_locked = true;
			
			OpponentCardBackingGO.SetActive(false);
			
			TimeGO.SetActive(false);
			TypeGO.SetActive(true);
			DeltaBGImage.gameObject.SetActive(true);

			// Count stands for "no override" when there is no tutorial data. Otherwise the
			// tutorial's target difficulty goes to GetDifficultyLevel along with the delta.
			DifficultyLevel targetDifficultyOverride = DifficultyLevel.Count;
			if (tutData != null) {
				targetDifficultyOverride = tutData.TargetDifficultyOverride;
			}

			int delta = GetDelta();
			_finalDiffLevel = MatchFlowUtil.GetDifficultyLevel(delta, targetDifficultyOverride);
			string difficultyLevelLoc = MatchFlowUtil.GetDifficultyLevelLoc(_finalDiffLevel);
			string deltaValueStr = delta.ToString();
			// Only positive values get an explicit sign: 10 shows "+10", 0 shows "0", and -5
			// already reads "-5" from ToString.
			string deltaValueStrWithSign = (delta > 0) ? ('+' + deltaValueStr) : deltaValueStr;
			
			DeltaTitleText.text = difficultyLevelLoc;
			DeltaValueText.text = deltaValueStrWithSign;
			
			DeltaBGImage.color = MatchFlowUtil.DIFFICULTY_TO_COLOR[_finalDiffLevel];
		} else {
			Debug.LogError("Already locked!", gameObject);
		}
	}

	public void OnCardsCollide() {
		// Values outside these five cases, such as Count, play no sound.
		switch (_finalDiffLevel)
		{
			case DifficultyLevel.EASY:
			case DifficultyLevel.AVERAGE:
				AudioController.Play("MFCS_ResultGreen");
				break;
			case DifficultyLevel.HARD:
				AudioController.Play("MFCS_ResultYellow");
				break;
			case DifficultyLevel.VERY_HARD:
			case DifficultyLevel.VERY_EASY:
				AudioController.Play("MFCS_ResultRed");
				break;
		}
	}

	public void OnCardBattleFinished() {
		// Throws NullReferenceException if Init was given a null onCardBattleCB.
		_onCardBattleCB();
	}
	
	private int GetDelta()
	{
		int playerSum = GetPlayerSkillTotal();
		// Example: a player sum of 150 against an opponent sum of 155 gives -5.
		int delta = playerSum - _opponentSum;
		return delta;
	}
	
	public void SetCardsEnabled(bool enabled, bool updateSkills = true)
	{
		if(PlayerCard && PlayerCard.GetDockedPlayerCardView() && OpponentCard && OpponentCard.GetDockedPlayerCardView())
		{
			SetPlayerCardEnabled(enabled);
			SetOpponentCardEnabled(enabled);

			if (updateSkills) {
				// Uses the player list's count to index the opponent list as well, which relies on
				// the equal counts asserted in Init.
				for(int i=0; i<_playerSkillGOs.Count; ++i)
				{
					// Calls SetActive only when the state differs, which avoids redundant toggles.
					if (_playerSkillGOs[i].activeSelf != enabled)
						_playerSkillGOs[i].SetActive(enabled);
					
					if (_opponentSkillGOs[i].activeSelf != enabled)
						_opponentSkillGOs[i].SetActive(enabled);
				}

				if(enabled)
				{
					OpponentCard.GetDockedPlayerCardView ().SetUpgradeStatActive (false);
					PlayerCard.GetDockedPlayerCardView ().SetUpgradeStatActive (false);
				}
			}
		}
	}

	private void SetPlayerCardEnabled(bool enabled)
	{
		PlayerCard.GetDockedPlayerCardView().SetEnabled(enabled);
	}

	private void SetOpponentCardEnabled(bool enabled)
	{
		OpponentCard.GetDockedPlayerCardView().SetEnabled(enabled);
	}

	private int GetPlayerSkillTotal()
	{
		int playerSum = 0;
		for (int i = 0; i < _playerSkills.Count; i++)
		{
			SkillTypes skill = _playerSkills[i];
			// Reads ratings from whoever is docked now, so after SwapCards the total is the new
			// player's ratings for this slot's skills.
			playerSum += (int)GetPlayerData().ro_skills[skill];
		}

		return playerSum;
	}
	
	public void GetSkillTotals(out int playerSkillTotal, out int opponentSkillTotal)
	{
		playerSkillTotal = GetPlayerSkillTotal();
		opponentSkillTotal = _opponentSum;
	}

    //presents the selection after we reviewed the cards and delta before going into a moment.
    public void PresentSelection()
    {
        TimeGO.SetActive(false);
        TypeGO.SetActive(true);
        DeltaBGImage.gameObject.SetActive(false);
    }
	
	public void RefreshSkillsHighlightState()
	{
		if(PlayerCard && PlayerCard.GetDockedPlayerCardView() && OpponentCard && OpponentCard.GetDockedPlayerCardView())
		{
			PlayerCard.GetDockedPlayerCardView().VisualizeSkillsDbgHack(_playerSkills, HIGHLIGHT_SKILL_COLOR);
			OpponentCard.GetDockedPlayerCardView().VisualizeSkillsDbgHack(_opponentSkills, HIGHLIGHT_SKILL_COLOR);
		}
	}

	public void UpdateHighlightState(CardSelectMoment src)
	{
		PlayerCard.GetDockedPlayerCardView().VisualizeSkillsDbgHack(src._playerSkills, HIGHLIGHT_SKILL_COLOR);
	}

	/// <summary>
	/// Checks only that the source player's role fits the destination moment's rule. The reverse
	/// direction is not checked here.
	/// </summary>
	public static bool ValidSwap(CardSelectMoment src, CardSelectMoment dst) {
		MatchFlowData.MomentRule rule = MatchFlowBehaviour.GetMatchFlowData().MomentRules[dst._moment];
		bool validSwap = rule.ValidPlayerRoles.Contains(src.GetPlayerData().role);
		return validSwap;
	}
	
	public static bool SwapCards(CardSelectMoment src, CardSelectMoment dst, bool force=false)
	{

		bool swapped = ValidSwap(src, dst) || force;

		if(swapped)
		{

			// Copied before the data exchange. Both cards are then highlighted with the source
			// slot's skill list.
			List<SkillTypes> playerSkills = new List<SkillTypes>(src._playerSkills);

			PlayerData srcData = src.GetPlayerData();
			// Only the player data shown on each docked view is exchanged. Each slot keeps its own
			// skill lists, moment and opponent sum.
			src.SetPlayerData(dst.GetPlayerData());
			dst.SetPlayerData(srcData);


			src.PlayerCard.GetDockedPlayerCardView().VisualizeSkillsDbgHack (playerSkills, HIGHLIGHT_SKILL_COLOR);
			dst.PlayerCard.GetDockedPlayerCardView().VisualizeSkillsDbgHack (playerSkills, HIGHLIGHT_SKILL_COLOR);
		}

		return swapped;
	}
	
	public PlayerData GetOpponentData()
	{
		return OpponentCard.GetDockedPlayerCardView().GetPlayerData();
	}
	
	public PlayerData GetPlayerData()
	{
		return PlayerCard.GetDockedPlayerCardView().GetPlayerData();
	}

	private void SetPlayerData(PlayerData player)
	{
		PlayerCard.GetDockedPlayerCardView().UpdateView(player, null);
	}

	public void PlayAudio(string audioEvent)
	{
		AudioController.Play(audioEvent);
	}
	#endregion


	#region Private Data Members

	#endregion
}
