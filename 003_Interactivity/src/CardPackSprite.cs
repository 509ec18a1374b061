using System;
using UnityEngine;
using ZendaTro;

/// <summary>
/// The card pack picture shown for one rank.
/// </summary>
[Serializable]
public class CardPackSprite
{
	public ItemRank rank;
	public Sprite sprite;
}
