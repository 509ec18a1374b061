using UnityEngine;
using System;
using System.Collections.Generic;

public class SingletonEnforcer : MonoBehaviour 
{
	public MonoBehaviour Singleton;
	public static List<Type> activeSingletons = new List<Type>();
	/// <summary>
	/// The first enforcer for a type keeps its object, and later ones destroy their whole
	/// GameObject. The static list is never cleared here.
	/// </summary>
	private void Awake()
	{
		//Prevent Entire Game From Breaking If Unassigned In Scene
		if(Singleton == null)
		{
			return;
		}
		
		//Prefabs are saved GameObjects that are entirely "un-instantiated" and sitting in the project folder.
		//If an instance is currently in the scene its now a GameObject until it is destroyed
		if(activeSingletons.Contains(Singleton.GetType()))
		{
			Debug.Log("Destroying Event System", "SINGLETONENFORCER");
			Destroy(gameObject);
		}
		else
		{
			activeSingletons.Add(Singleton.GetType());
		}
	}
}
