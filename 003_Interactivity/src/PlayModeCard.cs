/*
 * Base for play-mode menu cards: Set stores a click callback and index, caches the subclass's card
 * type, then calls OnSetup, and OnClick reports that type and index back to the callback.
 */
using System;
using UnityEngine;

public abstract class PlayModeCard : MonoBehaviour
{
	public enum Type
	{
		Catalog,
		Rewards,
		Store,
		MyTeam,
		CupMode,
		DailyTrophy,
		Tournaments,
		QuickMatch,
		DailyReward,
		Options,
		Count
	}

	private int _index;

	private Action<Type, int> _onClick;

	private Type _cardType;

	protected abstract Type GetType();

	public void Set(Action<Type, int> onClick, int index)
	{
		_onClick = onClick;
		_index = index;
		_cardType = this.GetType();
		this.OnSetup();
	}

	public virtual void Refresh()
	{
	}

	protected virtual void OnSetup()
	{
	}

	public virtual void OnClick()
	{
		// A card that was never given a callback through Set does nothing here.
		if (_onClick != null)
		{
			_onClick(_cardType, _index);
		}
	}
}
