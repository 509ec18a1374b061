using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;
using UnityEngine;

/// <summary>
/// Dialog listing a daily trophy's place rewards, best place first: one reward card per place
/// that has a reward for the trophy type; cards beyond the places are hidden. The places come from
/// the running trophy's snapshot, or from the tuning when no trophy runs.
/// </summary>
public class ModalDialog_DailyTrophy : UI_Custom_Modal_Dialog
{
	[SerializeField] private RewardCardView[] PlaceRewardViews;

	public void SetType(DailyTrophyType dailyTrophyType)
	{
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		DailyTrophyState trophyState = gsm.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();
		DailyTrophyTuningData.SnapshotData snapshot = trophyState != null ? trophyState.tuningSnapshot : gsm.tuning.dailytrophy.Snapshot;
		Dictionary<string, LadderReward> rewards = gsm.tuning.dailytrophy.Rewards[dailyTrophyType];

		List<LadderReward> placeRewards = new List<LadderReward>();
		List<int> places = new List<int>(snapshot.PlaceRewards.Keys);
		places.Sort();
		foreach (int place in places)
		{
			LadderReward reward;
			if (rewards.TryGetValue(snapshot.PlaceRewards[place], out reward))
			{
				placeRewards.Add(reward);
			}
		}

		for (int i = 0; i < PlaceRewardViews.Length; ++i)
		{
			bool shown = i < placeRewards.Count;
			PlaceRewardViews[i].gameObject.SetActive(shown);
			if (shown)
			{
				PlaceRewardViews[i].UpdateRewardData(placeRewards[i]);
			}
		}
	}
}
