/*
 * Lazily created singleton that queues general rewards and shows them on the rewards screen.
 * Rewards are added with Add and presented by GoToGeneralRewardScreen. They are cleared when that
 * screen moves on to the main screen or when a RebootEvent arrives. The reboot listener is
 * registered once, in the private constructor, when Instance is first read.
 */
using UnityEngine;
using ZendaTro;
using System.Collections.Generic;
using System;

public class GeneralRewardManager
{
	private static GeneralRewardManager _Instance;

	private List<GeneralReward> _Rewards;

	private GeneralRewardManager()
	{
		_Rewards = new List<GeneralReward>();
		
		EventManager.AddListener<RebootEvent>(Reboot);
	}


	/// <summary>
	/// Static so it can be registered before the instance field is assigned; it clears the queue
	/// only if an instance exists.
	/// </summary>
	private static void Reboot(RebootEvent e, object target)
	{
		if (_Instance != null) 
		{
			_Instance.Clear();
		}

	}

	public static GeneralRewardManager Instance
	{
		get
		{
			if(_Instance == null)
			{
				_Instance = new GeneralRewardManager();
			}
			return _Instance;
		}
	}
	
	public void Add(GeneralReward reward)
	{
		_Rewards.Add(reward);
	}

	/// <summary>
	/// Returns the live list, so callers that modify it change the queue itself.
	/// </summary>
	public List<GeneralReward> Rewards
	{
		get { return _Rewards;}
	}

	public void Clear()
	{
		_Rewards.Clear();
	}

	public void GoToGeneralRewardScreen()
	{
		// While any match-flow scene is active nothing is shown and the rewards stay queued for a
		// later call.
		if (!ScreenManager.Instance.GetIsSceneActive (Scenes.MatchFlow) && 
		     !ScreenManager.Instance.GetIsSceneActive (Scenes.PreMatchFlow) &&
		     !ScreenManager.Instance.GetIsSceneActive (Scenes.PostMatchFlow)) 
		{
			
			// Runs when the player leaves the rewards screen: empties the queue, then shows the
			// main screen.
			Action defaultNext = () => 
			{
				Clear();
				
				ScreenManager.Instance.ShowScreen<UIScreen_Main>("Default_In", "Default_Out", 
				                                                 null, 
				                                                 animateOut: true, 
				                                                 previousScreenBehaviour: PreviousScreenBehaviour.Add);
			};

			ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>("Default_In", "Default_Out", 
			     (screen) => 
			     	{
						UIScreen_GeneralRewards.SetupParams setupParam = new UIScreen_GeneralRewards.SetupParams();
						setupParam.NextScreen = defaultNext;
						// Hands the screen the rewards queued at this moment; the queue is emptied
						// later by defaultNext.
						setupParam.Rewards.AddRange(Rewards);
						screen.Setup(setupParam);
			     	}, 
			     animateOut:true,
			     previousScreenBehaviour: PreviousScreenBehaviour.Add);
		}
	}

}
