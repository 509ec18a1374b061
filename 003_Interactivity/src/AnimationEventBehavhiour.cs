/*
 * Provides an empty public handler taking a string id, callable from animation events.
 */
using UnityEngine;
using dalnevex.soccer;

public class AnimationEventBehavhiour : MonoBehaviour {

	public void OnAnimationFinished(string id)
	{
	}
}
