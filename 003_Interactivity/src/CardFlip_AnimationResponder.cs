/*
 * Forwards card-select and card-fall completion to the parent UIScreen_CardFlip and named audio
 * events to AudioController; parent must be assigned before those two handlers run.
 */
using UnityEngine;

public class CardFlip_AnimationResponder : MonoBehaviour {

	public UIScreen_CardFlip parent;

	public void OnBonusWiggleDone()
	{

	}

	public void OnCardSelectComplete()
	{
		parent.OnCardSelectComplete ();
	}

	public void OnCardAddedToInventoryComplete()
	{

	}

	public void OnCardPositionRestored()
	{

	}

	public void PlayAudio(string audioEvent)
	{
		AudioController.Play( audioEvent );
	}

	public void OnCardFallComplete()
	{
		parent.OnCardFallComplete ();
	}
}
