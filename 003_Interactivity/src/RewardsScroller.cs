/*
 * Scroller for ladder rewards. It builds a RewardsScrollerDataSource from rewardsCardPrefab once,
 * reloads it with new reward data on every Initialize, and sets up the base scroller at startIndex
 * only the first time.
 */
using ZendaTro;
using UnityEngine;

public class RewardsScroller : Scroller
{
	[SerializeField] GameObject rewardsCardPrefab;
	private RewardsScrollerDataSource rewardsDataSource;

	public void Initialize(LadderRewardData rewardData, int startIndex)
	{
		if(rewardsDataSource == null)
		{
			rewardsDataSource = new RewardsScrollerDataSource(10, rewardsCardPrefab);
		}

		rewardsDataSource.Initialize(rewardData);

		if(!initialized)
		{
			Initialize(rewardsDataSource, startIndex);
		}
	}

	public override void Terminate () 
	{
		// The data source is terminated before the base scroller.
		this.rewardsDataSource.Terminate();
		base.Terminate();
	}
}
