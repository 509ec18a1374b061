/*
 * Fires a serialized UnityEvent once in Start and again on request. Invoke fires only when no key
 * is set, ForceInvoke always fires, and InvokeUniqueEvent fires when the given key equals the
 * configured one.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokeEvent : MonoBehaviour 
{
	[SerializeField]
	private UnityEvent actions;

	// Use this for initialization
	void Start () 
	{
		actions.Invoke();		
	}

    [SerializeField]
    private string eventKey = string.Empty;

    public void Invoke()
    {
        // no key was defined
        if (string.IsNullOrEmpty(eventKey))
        {
            actions.Invoke();
        }
    }
    public void ForceInvoke()
    {
        actions.Invoke();
    }
    public void InvokeUniqueEvent(string eventKey)
    {
        // The parameter hides the field, so the field is read through this; an empty configured
        // key matches an empty argument.
        if (eventKey == this.eventKey)
        {
            actions.Invoke();
        }
    }
}
