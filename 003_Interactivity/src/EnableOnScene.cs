/*
 * Shows a GameObject only while its scene is the one transitioning in. The scene comes from the
 * serialized Scene name, or else from the nearest ancestor whose name starts with Root_, and Start
 * parses it into Scenes. Listeners stay registered from Start until OnDestroy, so the object keeps
 * receiving transition events while inactive and can re-enable itself.
 */
using UnityEngine;
using System;

public class EnableOnScene : MonoBehaviour 
{
	[SerializeField]
	private string Scene;
	
	private Scenes _parentScene;
	
	// Use this for initialization
	void Start () 
	{
		if(Scene == string.Empty)
		{
			Transform topTransform = gameObject.transform;
		
			while( topTransform != null && 
				   !topTransform.name.StartsWith("Root_"))
			{
				topTransform = topTransform.parent;
			}
			
			string sceneName = string.Empty;
			
			if(topTransform != null)
			{
				// Drops the five-character Root_ prefix, so an ancestor named Root_MatchFlow
				// yields MatchFlow.
				sceneName = topTransform.name.Substring(5);
			}		
		
			// With no matching ancestor the name stays empty and Enum.Parse throws, so Start stops
			// before the listeners are added.
			_parentScene = (Scenes)Enum.Parse(typeof(Scenes), sceneName);
		}
		else
		{
			_parentScene = (Scenes)Enum.Parse(typeof(Scenes), Scene);
		}
		
		EventManager.AddListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
		EventManager.AddListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);
	}
	
	void OnDestroy ()
	{
		EventManager.RemoveListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
		EventManager.RemoveListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);
	}
	
	private void OnScreenTransitionInStart(ScreenEvent.TransitionInStart evt, object target)
	{
		this.gameObject.SetActive(evt.id == _parentScene);
	}
	
	private void OnScreenTransitionOutComplete(ScreenEvent.TransitionOutComplete evt, object target)
	{
		if(evt.id == _parentScene)
		{
			this.gameObject.SetActive(false);
		}
	}
} 
