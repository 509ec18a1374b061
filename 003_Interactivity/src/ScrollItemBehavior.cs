/*
 * Base component for items a scroller shows. It gives subclasses a hook for when the item becomes
 * active or inactive, and one for each position update.
 */
using UnityEngine;

public class ScrollItemBehavior : MonoBehaviour 
{
	protected bool itemActive;

	public bool ItemActive
	{
		get 
		{
			return itemActive;
		}

		set 
		{
			// Every assignment runs the hook, even when the value does not change.
			itemActive = value;
			OnActiveStateChanged();
		}
	}

	protected virtual void OnActiveStateChanged()
	{}

	/// <summary>
	/// positionAlpha comes from the scroller; its range is not set here.
	/// </summary>
	public virtual void OnPositionChanged(float positionAlpha)
	{}
}
