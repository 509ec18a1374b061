using UnityEngine;
using System;
using System.Collections.Generic;
using ZendaTro;

/// <summary>
/// A line of daily reward cards.
/// </summary>
/// <remarks>
/// @ingroup daily_reward
/// </remarks>
public class DailyRewardLine : ScrollerItemViewModel<DailyRewardLineInstance>
{
	/// <summary>
	/// The daily reward prefab.
	/// </summary>
	[SerializeField]
	private GameObject dailyRewardPrefab;

	/// <summary>
	/// List of all daily cards in this line.
	/// </summary>
	private List<DailyRewardCard> prefabList;

	/// <summary>
	/// Setup this instance with the specified model.
	/// </summary>
	/// <param name="model">Model.</param>
	public override void Setup (DailyRewardLineInstance model)
	{
		prefabList = new List<DailyRewardCard>();
		// Each card is placed at offset plus its index times cardWidth. With cardWidth 200, the
		// third card sits 400 units along x from the offset.
		for (int i = 0, iMax = model.daysToShow.Count; i < iMax; ++i)
		{
			// Cards from an earlier Setup are not destroyed here, because a new list simply
			// replaces the old one.
			GameObject go = Instantiate(dailyRewardPrefab) as GameObject;
			DailyRewardCard card = go.GetComponent<DailyRewardCard>()
				.Init(model.daysToShow[i].day, 
					model.daysToShow[i].reward == null ? null : model.daysToShow[i].reward, 
					model.daysToShow[i].claimed, 
					model.daysToShow[i].buttonPressed,
					model.daysToShow[i].targetTime);
			Transform t = go.transform;
			// Passing false keeps the prefab's local values, which are then set explicitly below.
			t.SetParent(transform, false);
			t.localScale = Vector3.one;
			t.localPosition = model.offset + new Vector3(i * model.cardWidth, 0, 0);
			prefabList.Add(card);
		}

	}
	/// <summary>
	/// Returns the prefabs to this instance for animating later.
	/// </summary>
	/// <returns>The prefabs.</returns>
	public List<DailyRewardCard> ReturnPrefabs()
	{
		return prefabList;
	}

}
/// <summary>
/// The data to display with the daily reward line.
/// </summary>
public class DailyRewardLineInstance
{
	/// <summary>
	/// The width for each individual card.
	/// </summary>
	public float cardWidth;
	/// <summary>
	/// The game object to parent this line to.
	/// </summary>
	public Transform parent;
	/// <summary>
	/// The offset to use for all cards.
	/// </summary>
	public Vector3 offset;

	/// <summary>
	/// The days to show.
	/// </summary>
	public List<DailyRewardInstance> daysToShow = new List<DailyRewardInstance>();
	/// <summary>
	/// Represents a card to show.
	/// </summary>
	public class DailyRewardInstance
	{
		/// <summary>
		/// The reward this day represents.
		/// </summary>
		public GeneralReward reward;
		/// <summary>
		/// Has the card been claimed?
		/// </summary>
		public bool claimed;
		/// <summary>
		/// The day this represents in the login streak.
		/// </summary>
		public int day;
		/// <summary>
		/// The callback when this daily card is chosen.
		/// </summary>
		public Action<int> buttonPressed;
		/// <summary>
		/// The target time if the user can claim a free reward. (mainly for day 1).
		/// </summary>
		public DateTime targetTime;
	}
}
