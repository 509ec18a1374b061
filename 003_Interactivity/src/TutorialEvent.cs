/*
 * EventManager event that carries a TutorialEventData payload to listeners.
 */
using UnityEngine;
using ZendaTro;

public class TutorialEvent : EventManager.BaseEvent
{
	public TutorialEventData Event;
}
