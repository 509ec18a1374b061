/*
 * Shows one cup inside a cup group. Setup first clears any earlier label, lock and trophy, then
 * loads a trophy prefab from Resources by the cup's model name: the "_Off" gray variant when not
 * won, the plain model when won, or an animated drop-in when newly won. It then shows the
 * in-progress label only for active cups. It shows the lock for locked and newly unlocked cups,
 * and for newly unlocked ones it plays a delayed unlock clip with sounds. The spawned trophy is
 * kept in _Trophy so the next Setup can destroy it. A click raises OnCupSelected with the cup's
 * key.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;

public class CupGroupCupView : MonoBehaviour {
	public delegate void CupSelectedHandler(String cupKey);
	public event CupSelectedHandler OnCupSelected;

	private const String UNLOCKING_ANIMATION = "CornerLockPopoff";

	private CupData _CupData;
	/// <summary>
	/// The single trophy instance this view owns, parented under TrophyContainer; it is replaced on
	/// every Setup.
	/// </summary>
	private GameObject _Trophy;
	
	[SerializeField]
	private GameObject TrophyContainer;
	[SerializeField]
	private TextMeshProUGUI Title;
	[SerializeField]
	private GameObject InProgressLabel;
	[SerializeField]
	private GameObject Lock;
	[SerializeField]
	private Animation UnlockAnimation;

	//--------- PUBLICs ---------

	public void Setup(CupData cupData) {
		_CupData = cupData;
		
		if(Title != null) {
			Title.text = cupData.Data.Title;
		}

		// Clears label, lock and trophy first so a reused view does not keep the previous cup's state.
		SetToDefault();

		// NewlyWon runs as a coroutine, so that trophy finishes its entrance over later frames,
		// after Setup has returned.
		switch(_CupData.WonState) {
			case CupWonState.None:
				ShowTrophyGrayout();
				break;
			case CupWonState.Won:
				ShowTrophyModel();
				break;
			case CupWonState.NewlyWon:
				StartCoroutine(ShowNewlyWonTrophy());
				break;
		}

		switch (_CupData.State) {
			case CupState.Active:
				InProgressLabel.SetActive(true);
				break;
			case CupState.Available:
				InProgressLabel.SetActive(false);
				break;
			case CupState.Unavailable:
				InProgressLabel.SetActive(false);
				break;
		}
		
		switch (_CupData.LockState) {
			case CupLockState.Locked:
				Lock.SetActive(true);
				break;
			case CupLockState.Unlocked:
				Lock.SetActive(false);
				break;
			// The lock is made visible first, and the coroutine plays the unlock clip on it after
			// its delay.
			case CupLockState.NewlyUnlocked:
				Lock.SetActive(true);
				StartCoroutine(ShowUnlockAnimation());
				break;
		}
	}

	//--------- PRIVATEs ---------

	IEnumerator ShowUnlockAnimation() {
		// Waits 2.5 seconds of scaled game time before the sounds and the unlock clip start.
		yield return new WaitForSeconds(2.5f);
		AudioController.Play("CupUnlockMech");
		AudioController.Play("CupUnlockCheer");
		AudioController.Play("BoomTextSpecial");

		if(UnlockAnimation != null)
		{
			UnlockAnimation.Play(UNLOCKING_ANIMATION);
		}
	}

	void SetToDefault() {
		if(InProgressLabel != null) {
			InProgressLabel.SetActive(false);
		}

		if(Lock != null) {
			Lock.SetActive(false);
		}

		if(_Trophy != null) {
			Destroy(_Trophy);
			_Trophy = null;
		}
	}

	void UnlockCup() {

	}

	IEnumerator ShowNewlyWonTrophy() {
		String prefabPath = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName;
		_Trophy = (GameObject)Instantiate(Resources.Load(prefabPath));
		
		if(_Trophy != null && TrophyContainer != null) {
			// The local position is set before SetParent with worldPositionStays false, so the
			// trophy keeps that local value and starts 2000 units above the container's origin,
			// where the presentation clip takes over.
			_Trophy.transform.localPosition = new Vector3(0f, 2000f, 0f);
			_Trophy.transform.SetParent(TrophyContainer.transform, false);
			_Trophy.animation.enabled = true;
			
			yield return new WaitForSeconds(1f);
			AudioController.Play("TrophySlideIn");
			_Trophy.animation.Play("CupMode_CupWonPresentation");
			// Polls once per frame until the presentation clip stops, then plays the landing sound
			// and switches to the rotating clip.
			while (_Trophy.animation.IsPlaying("CupMode_CupWonPresentation")) {
				yield return null;
			}
			AudioController.Play("TrophyLand");
			_Trophy.animation.Play("UI_DailyTrophy_RotatingTrophy");
		}
	}

	void ShowTrophyModel() {
		String prefabPath = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName;
		_Trophy = (GameObject)Instantiate(Resources.Load(prefabPath));
		
		if(_Trophy != null && TrophyContainer != null) {
			_Trophy.transform.SetParent(TrophyContainer.transform, false);
			_Trophy.transform.localPosition = Vector2.zero;
		}
	}
	
	void ShowTrophyGrayout() {
		// The gray variant uses the same model path with "_Off" appended.
		String prefabPath = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName + "_Off";
		_Trophy = (GameObject)Instantiate(Resources.Load(prefabPath));

		if(_Trophy != null && TrophyContainer != null) {
			_Trophy.transform.SetParent(TrophyContainer.transform, false);
			_Trophy.transform.localPosition = Vector2.zero;
		}
	}

	/// <summary>
	/// Does nothing if nobody subscribed; otherwise passes only this cup's key.
	/// </summary>
	public void OnClickSelectButton() {
		if(OnCupSelected != null) {
			OnCupSelected(_CupData.Key);
		}
	}
}
