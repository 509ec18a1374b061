/*
 * Shows a card pack reward by picking the pack's image from SpriteList, using the bundle type's
 * ImageIndex. The type can be given directly, or by name, which is looked up in the user team's
 * price tuning.
 */
using System.Collections.Generic;
using ZendaTro;
using dalnevex.soccer;
using UnityEngine.UI;
using UnityEngine;

public class CardPackRewardView : GeneralRewardView
{
    private RewardBundleTypes _PackType;
    private Vector3 _position;
    public Image ImageView;
    public List<Sprite> SpriteList;

    public CardPackRewardView() { }

	public void SetPackType(RewardBundleTypes packType)
    {
        _PackType = packType;
        SetImageBaseOnType();
    }

    public void SetPackType(string type)
    {
        // An empty name leaves the current type and image unchanged.
        if (type == string.Empty)
        {
            return;
        }

        GameStateProxy gameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
        RewardBundleTypes packType = gameStateProxy.tuning.prices.RewardBundleTypes[type];
        SetPackType(packType);
    }

    private void SetImageBaseOnType()
    {
        if (ImageView == null)
        {
            return;
        }

        // A missing list, or an index past its end, logs an error and keeps the current sprite.
        if(SpriteList == null || _PackType.ImageIndex >= SpriteList.Count)
        {
            Debug.LogError("Error, No Sprite list set. GameObject:" + gameObject.name + " Image Index: " + _PackType.ImageIndex, gameObject, "CardPackRewardView");
            return;
        }

        ImageView.sprite = SpriteList[_PackType.ImageIndex];
    }

    /// <summary>
    /// Ducking does nothing for this view.
    /// </summary>
    public override void DuckToTarget(GameObject target)
    {
    }

    public override void UnDuck()
    {
    }
}
