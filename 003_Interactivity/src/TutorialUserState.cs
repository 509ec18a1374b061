/*
 * Stores a user's tutorial progress, and only the fields marked JsonProperty are serialized. It
 * picks the current tutorial from the active sequence by skipping completed names, lists trigger
 * tutorials not yet completed, and advances when a tutorial is completed. With the smoke test
 * manager enabled, Skip reads false, no trigger tutorials are returned, every tutorial counts as
 * complete and a smoke-test script is served as the current tutorial; otherwise the skip flag
 * turns tutorials off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class UserTutorialLocalState
{
	public static float CURRENT_TUTORIAL_VERSION = 2f;

	[JsonProperty]
	string _currentTutorial;
	[JsonProperty]
	List<string>_completedTutorials = new List<string>();
	public bool Skip {
		get {
			return !SmokeTestManager.IsEnabled && _skip;
		}
	}
	[JsonProperty]
	public bool UserHasRated;
	[JsonProperty]
	public bool UserAllowNotification;
	[JsonProperty]
	public float Version; //Verion of the user state. This gets verrify on load.
	[JsonProperty]
	bool _skip;
	[JsonProperty] public List<string> _sentAnalyticEvents = new List<string>();
	
	public UserTutorialLocalState(bool skip, float version = 0)
	{
		Version = version;
		_skip = skip;
	}
	
	public List<ScreenTutorial> GetTriggerTutorials(ScreenTutorials tutorials)
	{
		var result = new List<ScreenTutorial>();
		if(SmokeTestManager.IsEnabled)
		{
			return result;
		}
		if(_skip)
		{
			return result;
		}

		if(tutorials != null && tutorials.Trigger != null)
		{
			foreach(var triggerTutName in tutorials.Trigger)
			{
				if(!_completedTutorials.Contains(triggerTutName))
				{
					ScreenTutorial tut;
					if(tutorials.Tutorials.TryGetValue(triggerTutName, out tut))
					{
						// Name is not stored in JSON, so it is filled from the trigger key here;
						// tut is the same object held in the Tutorials dictionary, so the
						// assignment stays on that entry.
						tut.Name = triggerTutName;
						result.Add( tut );
					}
					else
					{
						Debug.Assert(false, "Missing Trigger tutorial '" + triggerTutName + "'.");
					}
				}
			}
		}
		
		return result;
	}
	
		public string GetCurrentTutorial(ScreenTutorials tutorials)
	{
		if(SmokeTestManager.IsEnabled)
		{
			string smokeTestTutorialName = "___SmokeTest";
			// Registers the smoke-test script once under a fixed key, and that key is returned
			// every time.
			if(!tutorials.Tutorials.ContainsKey(smokeTestTutorialName))
	    	{
				tutorials.Tutorials.Add(smokeTestTutorialName, SmokeTestManager.GetScript());
			}
			return smokeTestTutorialName;
		}

		if(_skip)
		{
			return null;
		}	
		
		if(tutorials != null)
		{
			int index = -1;
			if(string.IsNullOrEmpty(_currentTutorial) == false)
			{
				// A current tutorial that is not in the active sequence is treated as none, so a
				// fresh one is searched for.
				index = tutorials.Sequence.FindIndex((x) => x == _currentTutorial);
			}

			if(index == -1)
			{
				//No Current Tutorial. Find one.				
				_currentTutorial = FindNextTutorial(tutorials);
			}
			else
			{
				_currentTutorial = tutorials.Sequence[index];
			}
		}
		return _currentTutorial;
	}
	
	public string FindNextTutorial( ScreenTutorials tutorials )
	{
		if(_skip)
		{
			return null;
		}

		if(tutorials != null)
		{
			int index = 0;
			index = tutorials.Sequence.FindIndex((x) => x == _currentTutorial);
			// Scanning starts at the current tutorial, or at the sequence start if it is not
			// found. Example: sequence [A, B, C], current A, completed {A}: A is passed over and B
			// is returned; if all are completed the result is null.
			index = index < 0 ? 0 : index;
			for(; index < tutorials.Sequence.Count; ++index)
			{
				if(!_completedTutorials.Contains(tutorials.Sequence[index]))
				{
					return tutorials.Sequence[index];
				}
			}			
		}
		return null;
	}
	
	public void SetCurrentToNextTutorial(ScreenTutorials tutorials, string nextTutorial)
	{
		_currentTutorial = nextTutorial;
	}
	
	public bool IsTutorialComplete(string name)
	{
		if(SmokeTestManager.IsEnabled)
		{
			return true;
		}
		
		return _completedTutorials.Contains(name);
	}
	
	/// <summary>
	/// Complete the specified tutorial. If sucessful, name is marked as complete and it moves to next tutorial.
	/// This still returns true of the name is already completed.
	/// </summary>
	/// <param name="name">Name of the tutorial.</param>
	/// <param name="tutorials">Tutorials.</param>
	public bool CompleteTutorial(string name, ScreenTutorials tutorials)
	{
		// Returns false when the name is already completed. Only a new completion adds the name
		// and moves _currentTutorial to the next uncompleted entry.
		bool result = false;
		Debug.Assert(!String.IsNullOrEmpty(name));
		
		if(!_completedTutorials.Contains(name))
		{
			_completedTutorials.Add(name);	
			_currentTutorial = FindNextTutorial(tutorials);
			result = true;
		}
		
		return result;
	}
}
