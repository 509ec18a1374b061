using System;
using UnityEngine;

/// <summary>
/// Sits on the object that plays the card swap animations; the animation's end event calls
/// OnSwapAnimationFinished, which runs the callback given to Init.
/// </summary>
public class SwapAnimationCallback : MonoBehaviour
{
	private Action _onFinished;

	public void Init(Action onFinished)
	{
		_onFinished = onFinished;
	}

	public void OnSwapAnimationFinished()
	{
		if (_onFinished != null)
		{
			_onFinished();
		}
	}
}
