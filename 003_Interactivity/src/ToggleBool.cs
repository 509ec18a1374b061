/*
 * Flips the named bool parameter on the attached Animator, for example when called from a
 * UnityEvent with the parameter name as argument.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ToggleBool : MonoBehaviour 
{
	public void DoToggleBool(string id)
	{
		Animator animator = GetComponent<Animator>();
		
		animator.SetBool(id, !animator.GetBool(id));
	}
}
