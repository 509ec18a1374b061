/*
 * Starts a new daily trophy of the configured type on the assigned screen when clicked.
 */
using UnityEngine;
using ZendaTro;

public class SelectTrophyButton : MonoBehaviour {

	[SerializeField]
	DailyTrophyType TrophyType;

	[SerializeField]
	UIScreen_DailyTrophy Screen;

	public void OnClick()
	{
		Screen.StartNewTrophy(TrophyType);
	}
}
