/*
 * Shows a match's energy cost on a play button, picking the game or event battery icon by the
 * match's energy type.
 */
using dalnevex.soccer;
using ZendaTro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class PlayButton : MonoBehaviour {
    [SerializeField]
    private GameObject batteryGame;
    [SerializeField]
    private GameObject batteryEvent;
    [SerializeField]
    private TextMeshProUGUI energyRequirement;
    [SerializeField]
    private GameObject eventEnergyBackground;

	
	public void SetupPlayButton (MatchInfoData matchInfo) {
        // A null match or a cost of zero or less hides every energy element, e.g. cost 3 of
        // EventEnergy shows the event battery, its background and "3".
        var showEnergy = matchInfo != null && matchInfo.energyCost > 0;
        batteryGame.SetActive(showEnergy && matchInfo.energyType == EnergyType.GameEnergy);
        batteryEvent.SetActive(showEnergy && matchInfo.energyType == EnergyType.EventEnergy);
        eventEnergyBackground.SetActive(showEnergy && matchInfo.energyType == EnergyType.EventEnergy);
        energyRequirement.gameObject.SetActive(showEnergy);
		if (showEnergy) {
                energyRequirement.text = matchInfo.energyCost.ToString();
        }
	}
}
