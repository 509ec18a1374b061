/*
 * Recovers a team from a code typed into an input field. It checks the entry, asks the server
 * through a coroutine behind a waiting spinner, then shows a localized success or failure dialog.
 * On success, accepting the dialog loads the returned game state and reboots. On failure or empty
 * input, the field falls back to the user's own private code.
 */
using UnityEngine;
using ZendaTro;
using UnityEngine.UI;
using dalnevex.soccer;

public class RecoverTeamWidget : MonoBehaviour {

	[SerializeField]
	private InputField TeamCode;

	public void SetTeamCode(string teamCode)
	{
		TeamCode.text = teamCode;
	}

	public void BTN_RecoverTeam_OnClick()
	{
		// Clears the field and focuses it so the player can type a code straight away.
		SetTeamCode (string.Empty);

        TeamCode.ActivateInputField();
        TeamCode.Select();
	}

	public void OnSumit()
	{
		// A cancelled or empty entry sends no request and restores the stored code.
		if(TeamCode.wasCanceled || TeamCode.text == string.Empty || TeamCode.text == string.Empty)
		{
			ResetTeamCode();
			return;
		}

		bool finished = false;
		// The spinner polls this closure, so it stays up until one of the callback branches sets
		// finished.
		ModalDialog_WaitingSpinner.WatingFinished waitingFinished = () => { return finished; 
		};
		ModalDialogManager.Instance.ShowWaitingSpinnerDialog(waitingFinished);

		var client = SkyApiSports.GetSkyClient();
		// The code is trimmed and upper-cased before sending, so " ab12 " goes out as "AB12".
		client.StartCoroutine(
			SkyApiSports.AccountRecovery(UserIdentityType.email, TeamCode.text.Trim().ToUpper(),
            (iError, gameState) =>
			{
				// Zero means success; any other error code takes the not-found path.
				if(iError == 0)
				{
					string message = I2.Loc.LocalizationManager.GetTermTranslation("Options Screen/TEAM_RECOVERY_SUCCESS_MESSAGE", false);
					message = message.Replace("[x]",gameState.GetDocument<TeamData>(null).name);

					var dialog = new dortelor.tech.ui.MessageBoxConfig(
						I2.Loc.LocalizationManager.GetTermTranslation("Options Screen/TEAM_RECOVERY_SUCCESS_TITLE", false),
						message,
						dortelor.tech.ui.MessageBoxConfig.ButtonConfig.Accept,
						(button) => { if (button == dortelor.tech.ui.MessageBoxConfig.Button.Accept) {
							TutorialManagerBehaviour.Skip();	// tutorial is done; clean up any stray instructions
							// Loading the server game state and then rebooting replaces the local
							// team with the recovered one.
							Manager<GameStateManager>.Instance.LoadGamestateFromServer(gameState);
							Manager<GameStateManager>.Instance.Reboot();
						}},
						prefabName:"DialogTeamRecoverySuccess");
					dialog.LocalizeText();

					finished = true;

					EventManager.Raise(new dortelor.tech.ui.ShowMessageBoxEvent(dialog), null);
				}
				else{
					var dialog = new dortelor.tech.ui.MessageBoxConfig(
						I2.Loc.LocalizationManager.GetTermTranslation("Options Screen/TEAM_RECOVERY_NOT_FOUND_TITLE", false),
						I2.Loc.LocalizationManager.GetTermTranslation("Options Screen/TEAM_RECOVERY_NOT_FOUND_MESSAGE", false),
						dortelor.tech.ui.MessageBoxConfig.ButtonConfig.Accept,
						(button) => { },
						prefabName:"DialogTeamRecoveryFailed");
					dialog.LocalizeText();

					finished = true;

					EventManager.Raise(new dortelor.tech.ui.ShowMessageBoxEvent(dialog), null);

					// After a failed lookup the typed code is replaced by the user's own private
					// code, if one exists.
					ResetTeamCode();
				}
			}));
	}	

    private void ResetTeamCode()
    {
        var gameState = Manager<GameStateManager>.Instance;
        var proxy = gameState.GetGameStateProxy(TeamType.User);

        if (TeamCode != null && proxy.user != null && proxy.user.privateCode != null)
            SetTeamCode(proxy.user.privateCode);
    }
}
