/*
 * Fills one cup tile from a CupData and reacts to clicks on it. Setup stores the data and writes
 * the title, a league description, prerequisites, difficulty, the first reward, the trophy and the
 * lock and progress visuals. OnClick reads the stored data, so Setup has to run first. For an
 * available or active cup, OnClick raises OnCupSelected with the cup key; for any other state it
 * asks the modal dialog manager for a restart dialog. Clear hands the card docked during reward
 * setup back to its manager.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Custom button that displays cup info.  NOTE: This does not inherit from the selectable stuff so it can only be used with a grid container.
/// </summary>
public class CupView : MonoBehaviour
{
    /// <summary>
    /// Receives the selected cup's key, which OnClick takes from the stored CupData.
    /// </summary>
    public delegate void CupSelectedHandler(string groupKey);

    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI Desc;
    [SerializeField]
    private TextMeshProUGUI Difficulty;

    [SerializeField]
    private GameObject InProgress;  //The banner that displays if the cup is active.

    [SerializeField]
    private GameObject Locked;      //Locked state
    [SerializeField]
    private GameObject RewardContainer;

    [SerializeField]
    private CurrencyRewardView PremiumCurrency;

    [SerializeField]
    private CurrencyRewardView SecondaryCurrency;

    [SerializeField]
    private CardProxy PlayerCardReward;

    [SerializeField]
    private GameObject RewardRibbon;

    [SerializeField]
    private TextMeshProUGUI Prereqs;
    [SerializeField]
    private TextMeshProUGUI RewardDesc;

    [SerializeField]
    private SkewedImage DifficulyBanner;
    [SerializeField]
    private Color HardDiffColor;
    [SerializeField]
    private Color ParityDiffColor;
    [SerializeField]
    private Color AmateurDiffColor;
    [SerializeField]
    private Color BeginnerDiffColor;

    [SerializeField]
    private Image Dimmer;   //A way for the cup ui elements to determine whether it should dim itself.

    [SerializeField]
    private GameObject CheckMark;

    /// <summary>
    /// Set by Setup and read later by the trophy helpers and OnClick, so those need Setup to have
    /// run.
    /// </summary>
    private CupData _CupData;

    /// <summary>
    /// Holds whichever trophy instance Setup spawned, full or grayed out; it stays null for a
    /// locked cup that has not been won.
    /// </summary>
    private GameObject _Trophy;

    [SerializeField]
    private GameObject TrophyContainer;

	public event CupSelectedHandler OnCupSelected;	//Select another cup button callback.

	// Use this for initialization
	public void Setup(CupData cupData)
	{
		_CupData = cupData;

        if (Name != null)
            Name.text = _CupData.Data.Title;    //Cup Name

        if (Desc != null)
        {
            // Only the table structure writes a description; any other structure leaves Desc with
            // its current text.
            switch (_CupData.Data.Structure)
            {
                case ZendaTro.CupModeTuningData.StructureType.Table:
                    string numTeamsMatchesFormat = ZendaTro.LocalizationHelper.Localize("FE_CUP_NUM_TEAMS_MATCHES", "Cups Menus");
                    StringBuilder strb = new StringBuilder();
                    numTeamsMatchesFormat = numTeamsMatchesFormat.Replace("[x]", _CupData.Data.TableTeamCount.ToString());
                    // This equals play count × (team count − 1): for 8 teams and a play count of 2
                    // it gives 2 × 8 − 2 = 14, which replaces the [y] token.
                    int matchesAmount = ((_CupData.Data.TableTeamPlayCount) * _CupData.Data.TableTeamCount - _CupData.Data.TableTeamPlayCount);
                    numTeamsMatchesFormat = numTeamsMatchesFormat.Replace("[y]", matchesAmount.ToString());

                    strb.Append(numTeamsMatchesFormat);
                    string cupTypeLocalized = ZendaTro.LocalizationHelper.Localize("FE_CUP_TYPE_LEAGUE", "Cups Menus");
                    // The localized league label goes on its own line after the counts, and
                    // AppendLine leaves a trailing line break in the text.
                    strb.AppendLine(); strb.AppendLine(cupTypeLocalized);

                    Desc.text = strb.ToString();
                    break;
                default:
                    break;
            }
        }

        if (Prereqs != null)
        {
            StringBuilder sb = new StringBuilder();
            // With no prerequisite list the Prereqs text keeps whatever it already showed.
            if (cupData.Prereqs != null)
            {
                for (int i = 0; i < cupData.Prereqs.Length; i++)
                {
                    sb.Append(cupData.Prereqs[i].Title);
                    sb.Append(", ");
                }
                string requirementLocalized = ZendaTro.LocalizationHelper.Localize("FE_CUP_UNLOCK_REQ", "Cups Menus");
                // TrimEnd strips trailing commas and spaces, so titles A and B build "A, B, " and
                // end up as "A, B" in place of the [x] token.
                Prereqs.text = requirementLocalized.Replace("[x]", sb.ToString().TrimEnd(", ".ToCharArray()));
            }
        }

        if (Difficulty != null)
            Difficulty.text = ZendaTro.LocalizationHelper.Localize(_CupData.Data.CupDifficultyLocKey, "Cups Menus");
		
		// Only the first reward entry is displayed; any further entries are not shown.
		if (_CupData.Data.Rewards != null && _CupData.Data.Rewards.Length > 0)
		{
			SetReward(_CupData.Data.Rewards[0]);
		}
		
        if (DifficulyBanner != null)
            DifficulyBanner.color = _CupData.DifficultyColour;

        // Won cups show the check mark and the full trophy and hide the reward area, but only when
        // both the check mark and reward container are assigned. Unlocked cups that are not won
        // get the grayed trophy, and locked cups that are not won get no trophy.
        if (_CupData.WonState == CupWonState.Won || _CupData.WonState == CupWonState.NewlyWon)
        {
            if(CheckMark != null && RewardContainer != null)
            {
                CheckMark.SetActive(true);
                RewardContainer.SetActive(false);
            }
            ShowTrophyModel();
        }
        else if (_CupData.LockState == CupLockState.Unlocked || _CupData.LockState == CupLockState.NewlyUnlocked)
        {
            ShowTrophyGrayout();
        }


        // State is applied before lock, so the lock block below has the last word: a locked cup
        // ends with Locked shown and Dimmer on even when its state is Active.
        if (_CupData.State == CupState.Active)
        {
            InProgress.SetActive(true);
            Locked.SetActive(false);
            Dimmer.enabled = false;
        }
        else if (_CupData.State == CupState.Available)
        {
            InProgress.SetActive(false);
            Dimmer.enabled = false;
        }
        else if (_CupData.State == CupState.Unavailable)
        {
            InProgress.SetActive(false);
            Dimmer.enabled = false;
        }        
        
        if (_CupData.LockState == CupLockState.Locked)
        {
            Locked.SetActive(true);
            RewardDesc.gameObject.SetActive(true);
            Dimmer.enabled = true;

            // Locked cups also stop a Button on this object from responding, if one is attached.
            DisableInteractiable();
        }
        else if (_CupData.LockState == CupLockState.Unlocked || _CupData.LockState == CupLockState.NewlyUnlocked)
        {
            RewardDesc.gameObject.SetActive(false);
            Dimmer.enabled = false;
            Locked.SetActive(false);
        }

    }

    /// <summary>
    /// Premium currency takes priority, and standard currency shows only when no premium amount is
    /// present. A card reward can show alongside either currency, and each shown reward also turns
    /// on the ribbon.
    /// </summary>
    private void SetReward(ZendaTro.GeneralReward reward)
    {
        if (reward == null)
            return;

        if (reward.Currency != null)
        {
            if (reward.Currency.ContainsKey(ZendaTro.CurrencyType.Premium) && PremiumCurrency != null)
            {
                int value = reward.Currency[ZendaTro.CurrencyType.Premium];
                PremiumCurrency.SetAmount(value);
                PremiumCurrency.gameObject.SetActive(true);
                RewardRibbon.gameObject.SetActive(true);
            }
            #region additional Currenc
            else if (reward.Currency.ContainsKey(ZendaTro.CurrencyType.Standard) && SecondaryCurrency != null)
            {
                int value = reward.Currency[ZendaTro.CurrencyType.Standard];
                SecondaryCurrency.SetAmount(value);
                SecondaryCurrency.gameObject.SetActive(true);
                RewardRibbon.gameObject.SetActive(true);
            }
            #endregion
        }

        if (reward.TemplateCardIDs != null && PlayerCardReward != null)
        {
            // The parameters are built, reset and then set to the small card size before the card
            // is docked.
            CardTypes.CardInitParams cip = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null);
            cip.Reset();

            cip.Size = CardTypes.CardSize.Small;

            PlayerCardReward.gameObject.SetActive(true);
            RewardRibbon.gameObject.SetActive(true);

            // The card proxy and ribbon are shown even for an empty ID list, but a card is docked
            // only when an ID exists, and then only the first one.
            if (reward.TemplateCardIDs.Count > 0)
            {
                PlayerCardReward.DockTemplateCard(reward.TemplateCardIDs[0], cip);
            }
        }

    }

    private void DisableInteractiable()
    {
        Button button = GetComponent<Button>();
        if(button != null)
        {
            button.interactable = false;
        }
    }

    private void ShowTrophyModel()
    {
        // Loads the trophy prefab by model name from a Resources folder; the grayed variant below
        // adds an _Off suffix to the same name.
        string trophyModelName = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName;

        _Trophy = (GameObject)Instantiate(Resources.Load(trophyModelName));
        if (_Trophy != null && TrophyContainer != null)
        {
            // Passing false keeps the prefab's local transform under the container, and zeroing
            // the local position then centres it on the container.
            _Trophy.transform.SetParent(TrophyContainer.transform, false);
            _Trophy.transform.localPosition = Vector2.zero;
        }
    }

    private void ShowTrophyGrayout()
    {
        string trophyModelName = "Dortelor/cups/" + _CupData.Data.TrophyInfo.ModelName + "_Off";

        _Trophy = (GameObject)Instantiate(Resources.Load(trophyModelName));
        if (_Trophy != null && TrophyContainer != null)
        {
            _Trophy.transform.SetParent(TrophyContainer.transform, false);
            _Trophy.transform.localPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Call this when you click the button.
    /// </summary>
    public void OnClick()
    {
        // Available or active cups notify any listener with the cup key; every other state,
        // including Unavailable, opens the restart cup dialog for this cup instead.
        if (_CupData.State == CupState.Available || _CupData.State == CupState.Active)
        {
			//user clicks on the cup, acknowledge the cup select event
			if (OnCupSelected != null)
				OnCupSelected(_CupData.Key);
        }
        else
        {
            //Prompt a restart dialog box.
            ModalDialogManager.Instance.ShowRestartCupDialog(Scenes.CupMode, CupViewModel.Instance(), _CupData.Key);
        }
    }
	

    /// <summary>
    /// Destroys any potential gameobject we created dynamically.
    /// </summary>
    public void Clear()
    {
        //relinquish card asset
        if (PlayerCardReward != null)
            PlayerCardReward.ReturnDockedCardToManager();
    }
}
