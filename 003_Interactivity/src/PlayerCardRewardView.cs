/*
 * Reward view for one player card. SetPlayerData stores the data, and DuckToTarget later docks a
 * large card for it through a CardProxy on the target slot. UnDuck hands the card back through
 * that proxy and destroys this view's own GameObject. GetRankText and GetRankPlaceHolder look up a
 * rank label under the current Target.
 */
using UnityEngine;
using TMPro;
using ZendaTro;
using dalnevex.soccer;

public class PlayerCardRewardView : GeneralRewardView
{
	private PlayerData _PlayerData;
	private CardProxy _CardProxy;

  //---------------------------------------------------------------------------
	public void SetPlayerData(PlayerData playerData)
	{
		_PlayerData = playerData;
	}

  //---------------------------------------------------------------------------
	public override void DuckToTarget(GameObject target)
	{
		if (target == null)
			return;

		base.DuckToTarget(target);
		Target = target;

    _CardProxy = target.AddMissingComponent<CardProxy>();
    // Resetting InitParams before setting Size stops settings from an earlier dock from carrying
    // over.
    InitParams.Reset();
    InitParams.Size = CardTypes.CardSize.Large;

    _CardProxy.DockCard(_PlayerData, InitParams);    
	}

  //---------------------------------------------------------------------------
  protected SkewedImage GetRankPlaceHolder()
  {
    TextMeshProUGUI uiRankLabel = GetRankText();

    if (uiRankLabel != null)
    {
      // The placeholder is the SkewedImage on the rank label's parent object; null when no label
      // was found.
      return uiRankLabel.transform.parent.gameObject.GetComponent<SkewedImage>();
    }
    return null; 
  }

  //---------------------------------------------------------------------------
  protected TextMeshProUGUI GetRankText()
  {
    TextMeshProUGUI tmProRank = null;
    TextMeshProUGUI[] labels = this.Target.GetComponentsInChildren<TextMeshProUGUI>();

    // If several children are named TMPro_RankTitle, the last one found is returned; null when
    // none match.
    foreach (TextMeshProUGUI label in labels)
    {
      print(label.name);
      if (label.name == "TMPro_RankTitle")
      {
        tmProRank = label; 
      }
    }
    return tmProRank;
  }

	//---------------------------------------------------------------------------
	public override void UnDuck() 
	{
		// _CardProxy stays null if DuckToTarget never ran or got a null target; the GameObject is
		// destroyed either way.
		if (_CardProxy != null)
		{
      _CardProxy.ReturnDockedCardToManager();
		}

		GameObject.Destroy(gameObject);
	}
}
