/*
 * Maps interface types to view-model instances. Initialize builds the game map from the transform
 * manager, game state and tuning data. GetInterface looks there first and falls back to a fixed
 * table of test implementations, which ForceTestInterface reads directly. A type found in neither
 * map throws NullReferenceException, and before Initialize only the test table is used.
 */
using UnityEngine;
using System.Collections.Generic;
using ZendaTro;
using ClientInterfaces;

public class InterfaceInjector 
{
	private static Dictionary<System.Type, object> gameInterfaces;
	//Temporary hardcoded implementations. To be removed when final interfaces are setup.
	private static Dictionary<System.Type, object> debugInterfaces = new Dictionary<System.Type, object>()
	{
		{typeof(IDailyReward), new TestDailyRewardViewModel()},
		{typeof(ICupViewModel), new TestCupViewModel()},
		{typeof(IStoreOfferModel), new TestStoreOfferModel()}
	};
	
	public static void Initialize(TransformManager tm, ZendaTro.GameStateProxy gs, ITuningData tuningData)
	{
		// Each call replaces the whole map, so instances from an earlier call are dropped.
		gameInterfaces = new Dictionary<System.Type, object>();
		gameInterfaces.Add(typeof(IDailyReward), new DailyRewardViewModel(tm, gs, tuningData.dailyreward, null));
		gameInterfaces.Add(typeof(ICupViewModel), CupViewModel.Instance());
        gameInterfaces.Add(typeof(IStoreOfferModel), new StoreOfferModel(tm, gs, tuningData.storeoffers));
    }

	public static T GetInterface<T>()
	{
		System.Type type = typeof(T);
		
		if(gameInterfaces != null && gameInterfaces.ContainsKey(type))
		{
			// The cast to T works because each map entry is stored under the interface type it
			// implements.
			return (T)gameInterfaces[type];
		}
		else if(debugInterfaces.ContainsKey((type)))
		{
			return (T)debugInterfaces[type];
		}
		else
		{
			throw new System.NullReferenceException("Interface " + type + " Does not exist in Injector");
		}
	}
	
	public static T ForceTestInterface<T>()
	{
		System.Type type = typeof(T);
		
		if(debugInterfaces.ContainsKey((type)))
		{
			return (T)debugInterfaces[type];
		}
		else
		{
			throw new System.NullReferenceException("Interface " + type + " Does not exist in Injector");
		}
	}
}
