/*
 * Reward view that docks a large card for a template ID. SetTemplateID stores the ID, and
 * DuckToTarget docks the card through a CardProxy on the target slot. UnDuck returns the card and
 * destroys this view's GameObject.
 */
using UnityEngine;
using TMPro;
using ZendaTro;

public class TemplateCardRewardView : GeneralRewardView
{
  private string _TemplateID;
  private CardProxy _CardProxy; 

  //---------------------------------------------------------------------------
  public void SetTemplateID(string id)
  {
    _TemplateID = id;
  }

  //---------------------------------------------------------------------------
  public override void DuckToTarget(GameObject target)
  {
    if (target == null)
      return;

    base.DuckToTarget(target);
    Target = target;

    Debug.Assert(!string.IsNullOrEmpty(_TemplateID), "Attempt to dock null/empty template id");
    _CardProxy = target.AddMissingComponent<CardProxy>();
    // InitParams is reset so only Large size differs from the defaults for this dock.
    InitParams.Reset();
    InitParams.Size = CardTypes.CardSize.Large;
    _CardProxy.DockTemplateCard(_TemplateID, InitParams);
  }

	//---------------------------------------------------------------------------
	public override void UnDuck()
	{
    // Null when DuckToTarget never ran or got a null target; the GameObject is still destroyed.
    if (_CardProxy != null)
    {
      _CardProxy.ReturnDockedCardToManager();
    }
    GameObject.Destroy(gameObject);
	}
}
