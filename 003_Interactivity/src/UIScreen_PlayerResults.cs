/*
 * Shows the result of a Train or Combine card upgrade. OnSetup stores the upgraded card, its stat
 * snapshot and either the fodder list (Train) or the combined snapshot (Combine), and primes the
 * upgrade presentation with them. The OK button is disabled before the screen transitions in and
 * is enabled only when the matching presentation coroutine finishes. Pressing OK sends an
 * analytics event after a short delay and opens the player info screen for the same card. It then
 * clears the stored card and type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ZendaTro;
using dalnevex.soccer;

public class UIScreen_PlayerResults : UIScreen {

	/// <summary>
	/// None is the value Clean resets to, and OnSetup's switch rejects it.
	/// </summary>
	public enum UpgradeType {
		None,
		Train,
		Combine
	};

	[SerializeField]
	private Button BTN_OK;
	[SerializeField]
	private Transform CardProxyTransform;
	[SerializeField]
	private Transform SelectedCardParentTransform;
	[SerializeField]
	private PlayerCardView SelectedPlayerCard;
	[SerializeField]
	private PlayerCardView CombinePlayerCard;
	[SerializeField]
	private List<Animator> StatAnimatorList;
	[SerializeField]
	private CardUpgradePresentationBehaviour UpgradePresentation;

	private PlayerCardView _selectedCard;
	private List<PlayerData> _fodderPlayerData;
	private PlayerCardView _combinedCard;
	private UpgradeType _upgradeType;
	private PlayerCardStatComparer _selectedCardStatComparer;
	private PlayerCardStatComparer _combinedCardStatComparer;

	public class SetupParams : IModel {

		public string Id { get; set; }
	
		public UpgradeType Type;
		public PlayerCardView Card;
		public PlayerCardStatComparer SelectedPlayerStatComparer;
		public List<PlayerData> FodderPlayers;
		public PlayerCardStatComparer CombinedPlayer;

		public SetupParams () {
			Id = "PlayerResultsSetupParams";
		}
	}

	protected override void OnSetup(IModel model, bool cachedModel) {
		// `as` yields null for any other model type, and the switch below would then throw a
		// NullReferenceException.
		SetupParams setupModel = model as SetupParams;
		switch (setupModel.Type) {
		case UpgradeType.Combine:
			_combinedCardStatComparer = setupModel.CombinedPlayer;
			UpgradePresentation.UpdateCombinePresentationViews(setupModel.SelectedPlayerStatComparer, 
			                                               									setupModel.CombinedPlayer);
			break;
		case UpgradeType.Train:
			_fodderPlayerData = setupModel.FodderPlayers;
			UpgradePresentation.UpdateTrainPresentationView(setupModel.SelectedPlayerStatComparer);
			break;
		// Only the assert reacts to an unsupported type; the fields below are still stored
		// afterwards.
		default:
			Debug.Assert(false, "Unsupported Upgrade Type: " + setupModel.Type.ToString());
			break;
		}

		_upgradeType = setupModel.Type;
		_selectedCard = setupModel.Card;
		_selectedCardStatComparer = setupModel.SelectedPlayerStatComparer;
	}

	private IEnumerator MaybeShowAd(float delay)
	{
		// The type is copied before the wait because Clean, run in the OK handler's callback, can
		// reset _upgradeType to None during the delay.
		UpgradeType theType = _upgradeType;
		yield return new WaitForSeconds(delay);
		if( theType == UpgradeType.Train ) {
			string eventName = "client.adzone.FuseSuccess";
			dalnevex.soccer.Analytics.SendEventWithDefaults(eventName);
		} else if( theType == UpgradeType.Combine ) {
			string eventName = "client.adzone.CombineSuccess";
			dalnevex.soccer.Analytics.SendEventWithDefaults(eventName);
		}
	}
	
	public void BTN_OK_OnClick() {
		StartCoroutine(MaybeShowAd(0.5f));

		ScreenManager.Instance.ShowScreen<UIScreen_PlayerInfo>( DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, 
		playerinfoScreen => {
			UIScreen_PlayerInfo.SetupParams setup = new UIScreen_PlayerInfo.SetupParams(_selectedCard);
			playerinfoScreen.Setup(setup);
			Clean();	
		}, true, false, PreviousScreenBehaviour.Add );
	}

	protected override void OnPreTransitionIn() {
		BTN_OK.interactable = false;
	}

	public override void OnTransitionInComplete() {
		// Every type other than Combine takes the Train path, which reads _fodderPlayerData.Count;
		// that list is set only in the Train case of OnSetup.
		if (_upgradeType == UpgradeType.Combine)
			StartCoroutine(StartPresentation_Combine());
		else
			StartCoroutine(StartPresentation_Train());
	}

	// Animation Events

	public void AnimEvent_OnCombineBarSwap() {
		SelectedPlayerCard.UpdateAceVisuals(false);
	}

	// Main Presentations
	IEnumerator StartPresentation_Combine () {
		// The passed-in card is reparented and hidden while the screen's own SelectedPlayerCard
		// view is shown for the animation.
		_selectedCard.transform.SetParent(SelectedCardParentTransform);
		_selectedCard.gameObject.SetActive(false);
		
		SelectedPlayerCard.gameObject.SetActive(true);

		yield return StartCoroutine(UpgradePresentation.PlayPresentation_Combine());
		// OK is enabled only after the presentation has completed, so the player cannot leave
		// partway through.
		BTN_OK.interactable = true;
	}

	IEnumerator StartPresentation_Train () {
		_selectedCard.transform.SetParent(SelectedCardParentTransform);
		_selectedCard.gameObject.SetActive(false);
		
		SelectedPlayerCard.gameObject.SetActive(true);

		yield return StartCoroutine(UpgradePresentation.PlayPresentation_Train(_selectedCardStatComparer, _fodderPlayerData.Count));
		BTN_OK.interactable = true;
	}

	/// <summary>
	/// Only the card reference and the type are reset; the comparers and fodder list keep their
	/// values until the next OnSetup replaces them.
	/// </summary>
	private void Clean () {
		_selectedCard = null;
		_upgradeType = UpgradeType.None;
	}
	
}
