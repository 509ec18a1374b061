/*
 * Declares a proxy that docks a player card view for a player from init parameters, then returns
 * the card to its manager or releases it.
 */
using UnityEngine;
using ZendaTro;

public interface ICardProxy
{
  PlayerCardView DockCard(PlayerData p, CardTypes.CardInitParams initParams);
  void ReturnDockedCardToManager();
  GameObject GetDockedCard();
  PlayerCardView GetDockedPlayerCardView();
  void ReleaseDockedCard();
}
