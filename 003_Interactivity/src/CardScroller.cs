/*
 * Shows a list of player cards in a scroller and handles sorting and selection. Initialize sorts
 * the players, sizes the cards from the prefab and fills a CardScrollerDataSource. The base
 * scroller is set up only on the first call. Changing the sort reorders the same data, keeps the
 * highlighted player in view and refreshes the cards on screen. Selection works in one of two
 * ways. In MultiSelect mode, tapping a card toggles its player in selectedPlayers, and an optional
 * callback can veto the change. In Highlighted mode, the selection follows the highlighted card.
 */
using System.Collections.Generic;
using ZendaTro;
using UnityEngine;
using System.Linq;

public class CardScroller : Scroller 
{
	public enum SortOrder
	{
		Ascending,
		Decending
	}
	public enum SortType
	{
		Position,
		Name,
		Number,
		Level,
		Nationality,
		Rank,
		Stats
	}
	public enum SelectionMode 
	{
		MultiSelect,
		Highlighted,
		None
	}
	[SerializeField] private GameObject cardPrefab;
	[SerializeField] private SelectionMode selectionMode = SelectionMode.None;
	[SerializeField] private bool enableTween = true;
	[SerializeField] private int maxCachedItems = 7;
	[SerializeField] private CardTypes.CardSize cardSize = CardTypes.CardSize.Medium;

	private CardScrollerDataSource cardDataSource;
	/// <summary>
	/// The bool it returns decides whether OnCardSelected applies the toggle; false vetoes it.
	/// </summary>
	public delegate bool OnCardSelectedCallback(PlayerCardView cardView, bool selected);															//Callback invoked when the player selects a card
	private OnCardSelectedCallback cardSelectedCallback;
	/// <summary>
	/// Selection is tracked by player data, not by card, so recycled cards can get their state back
	/// in OnItemBecameActive.
	/// </summary>
	private List<PlayerData> selectedPlayers = new List<PlayerData>();

	public List<PlayerData> SelectedPlayers
	{
		get
		{
			return this.selectedPlayers;
		}
	}

	public PlayerCardView HighlightedCard
	{
		get
		{
			return this.HighlightedItem.GetComponent<CardProxy>().GetDockedPlayerCardView();
		}
	}

	// Sorting data
	SortType sortType = SortType.Rank;
	SortOrder sortOrder = SortOrder.Decending;

	public void Initialize(IEnumerable<PlayerData> playerData, PlayerData selectedPlayer = null) 
	{
		if(cardDataSource == null)
		{
			cardDataSource = new CardScrollerDataSource(7);
		}

		// Clear selected players, since we are no longer selected
		this.selectedPlayers.Clear();

		// Sort the player data before initializing it
		var sortedData = SortPlayerData(playerData).ToList();
		// A player that is not in the sorted list gives -1 from IndexOf, and that -1 is passed on
		// unchanged.
		int selectedPlayerIndex = (selectedPlayer == null) ? 0 : sortedData.IndexOf(selectedPlayer);

		var prefabRect = this.cardPrefab.RectTransform().sizeDelta;
		// The item size is the prefab size times the scale for cardSize, e.g. a 200x300 prefab at
		// scale 0.5 gives 100x150.
		Vector2 itemSize = prefabRect * PlayerCardView.GetCardScale(cardSize);

		cardDataSource.Initialize(sortedData, itemSize);

		if(selectionMode == SelectionMode.Highlighted)
		{
			this.HighlightedCard.SetSelected(true);
		}

		// Later calls only refresh the data source; the base scroller keeps its setup from the
		// first call.
		if(!this.initialized)
		{
			Initialize(cardDataSource, selectedPlayerIndex);
		}
	}

	public int GetCardIndex(PlayerData playerData)
	{
		return this.cardDataSource.DataItems.IndexOf(playerData);
	}

	public SortType GetSortType ()
	{
		return this.sortType;
	}
	
	/// <summary>
	/// The sort is redone only when the type or the order actually changes, because UpdateSort
	/// rebuilds the data source and scrolls.
	/// </summary>
	public void SetSortType (SortType sortType,SortOrder sortOrder)
	{
		if(this.sortType != sortType || this.sortOrder != sortOrder)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			UpdateSort();
		}
	}

	public void SetSortType (SortType sortType)
	{
		if(this.sortType != sortType)
		{
			this.sortType = sortType;
			UpdateSort();
		}
	}

	public SortOrder GetSortOrder ()
	{
		return this.sortOrder;
	}

	public void SetSortOrder (SortOrder sortOrder)
	{
		if(this.sortOrder != sortOrder)
		{
			this.sortOrder = sortOrder;
			UpdateSort();
		}
	}

	/// <summary>
	/// Players in the user team's lineup are split off first, ordered by role descending. They are
	/// put back in front at the end, so sortType and sortOrder never move them.
	/// </summary>
	IEnumerable<PlayerData> SortPlayerData(IEnumerable<PlayerData> playerData)
	{
		//assign secondary sort based on Lineup
		var gameState = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;
		TeamData team = gameState.GetGameStateProxy (TeamType.User).userTeam;
		var activePlayers = playerData.Where(x => team.IsPlayerInLineup(x._id));
		activePlayers = activePlayers.OrderByDescending(x => x.role);
		playerData = playerData.Where(x => !activePlayers.Contains(x));

		switch (this.sortType)
		{
			case SortType.Position:
			playerData = playerData.OrderBy(x => x.role);
			break;

			case SortType.Name:
			playerData = playerData.OrderBy(x => x.lastName);
			break;

			case SortType.Number:
			playerData = playerData.OrderBy(x => x.number);
			break;

			case SortType.Level:
			playerData = playerData.OrderBy(x => x.xp);
			break;

			case SortType.Nationality:
			playerData = playerData.OrderBy(x => x.country);
			break;

			case SortType.Stats:
			playerData = playerData.OrderBy(x => x.GetTotalSkillPoints());
			break;

			// Groups players by ascending rank, with ascending xp inside each group. Ranks 2,1,2
			// with xp 5,3,1 give 1(3), 2(1), 2(5); Decending then reverses the whole list.
			case SortType.Rank:
			playerData = playerData.OrderBy(x => x.rank);

			var orderedList = new List<PlayerData>();

			//sort secondary by Level
			foreach(var rank in playerData.Select(x => x.rank).Distinct())
			{
				var subList = playerData.Where(x => x.rank == rank).OrderBy(x => x.xp);
				orderedList.AddRange(subList);
			}
			playerData = orderedList.AsEnumerable();
			break;
		}

		// Reversing after the ascending sort is how Decending is done for every sort type, tie
		// order included.
		if(this.sortOrder == SortOrder.Decending)
		{
			playerData = playerData.Reverse();
		}

		//put active players back at the top
		playerData = activePlayers.Concat(playerData);
		return playerData;
	}

	void UpdateSort ()
	{
		if(this.cardDataSource != null)
		{
			var playerDataEnum = this.cardDataSource.DataItems.AsEnumerable();
			if(playerDataEnum != null)
			{
				playerDataEnum = SortPlayerData(playerDataEnum);

				//remember which item was highlighted beforehand
				var highlightedCardData = this.HighlightedCard.GetPlayerData();
				
				var dataItemList = playerDataEnum.ToList();

				//remember the data index of the previously highlighted item, so we can carry over the highlight after refresh
				int highlightedCardIndex = dataItemList.IndexOf(highlightedCardData);

				//re-init the datasource with the sorted items, and set the size
				this.cardDataSource.Initialize(dataItemList, this.cardDataSource.CardSize);
				
				//update view items
				this.ScrollToIndex(highlightedCardIndex, instant: true);
				// Cards already on screen keep their old data until UpdateItem pushes in the
				// player now at their index.
				foreach(KeyValuePair<int,ScrollItemBehavior> kvp in this.displayedItems)
				{
					this.cardDataSource.UpdateItem(kvp.Key,kvp.Value);
				}
			}
		}
	}

	public void RemoveCard(PlayerData playerData)
	{
		var dataItems = cardDataSource.DataItems;
		int playerIndex = dataItems.IndexOf(playerData);
		RemoveItem(playerIndex);
	}

	public override void Terminate() 
	{
		this.cardDataSource.Terminate();
		base.Terminate();
	}

	public void SetSelectionMode(SelectionMode selectionMode)
	{
		this.selectionMode = selectionMode;
		if(selectionMode == SelectionMode.MultiSelect)
		{
			SetCardSelectedCallback(OnCardSelected);
		}
		else
		{
			SetCardSelectedCallback(null);
		}
	}
	
	public void SetSelectionCallback(OnCardSelectedCallback callback)
	{
		this.cardSelectedCallback = callback;
	}

	/// <summary>
	/// Stores the caller's list itself, so later toggles and ClearSelected change that same list.
	/// Cards only gain the selected look here; cards of players not in the list are left as they
	/// are.
	/// </summary>
	public void SetSelectedPlayers(List<PlayerData> playerDataList)
	{
		this.selectedPlayers = playerDataList;
		foreach(KeyValuePair<int,ScrollItemBehavior> kvp in displayedItems)
		{
			var cardProxy = kvp.Value.GetComponent<CardProxy>();
			PlayerCardView cardView = cardProxy.GetDockedPlayerCardView();
			if(cardView != null && playerDataList.Contains(cardView.GetPlayerData()))
			{
				cardView.SetSelected(true);
			}
		}
	}

	/// <summary>
	/// Clears both the veto callback and the tap handlers on the cards, so taps do nothing
	/// afterwards.
	/// </summary>
	public void ClearSelectionCallback()
	{
		this.cardSelectedCallback = null;
		SetCardSelectedCallback(null);
	}

	public void ClearSelected()
	{
		this.selectedPlayers.Clear();
		foreach(KeyValuePair<int,ScrollItemBehavior> kvp in displayedItems)
		{
			var cardProxy = kvp.Value.GetComponent<CardProxy>();
			cardProxy.GetDockedPlayerCardView().SetSelected(false);
		}
	}

	public void ForceUpdate()
	{
		foreach(ScrollItemBehavior item in this.displayedItems.Values)
		{
			var scrollBehavior = item.GetComponent<CardScrollItemBehavior>();
			// MinimalUpdate is set before the forced refresh so that refresh runs in minimal mode.
			scrollBehavior.MinimalUpdate = true;
			scrollBehavior.ForceUpdatePlayerCardData();
		}
	}

	protected void SetCardSelectedCallback(System.Action<PlayerCardView> callback)
	{			
		var items = cardDataSource.GetItems();
		foreach(ScrollItemBehavior item in items)
		{
			if(item != null)
			{
				var cardProxy = item.GetComponent<CardProxy>();
				cardProxy.ClearCallback();
				cardProxy.Setup(callback);
			}
		}
	}

	/// <summary>
	/// Toggles by membership: a player already in selectedPlayers is deselected, otherwise
	/// selected. With no callback set, every toggle is accepted.
	/// </summary>
	protected void OnCardSelected(PlayerCardView cardView)
	{
		PlayerData playerData = cardView.GetPlayerData();
		var selected = !this.selectedPlayers.Contains(playerData);
		if(cardSelectedCallback == null || cardSelectedCallback(cardView, selected))
		{
			if(selected)
			{
				AudioController.Play("GenCardBlueBorder");
				cardView.SetSelected(true);
				this.selectedPlayers.Add(playerData);
			}
			else
			{
				cardView.SetSelected(false);
				this.selectedPlayers.Remove(playerData);
			}
		}
	}

	/// <summary>
	/// In Highlighted mode every card is cleared first, so only the highlighted card ends up
	/// selected.
	/// </summary>
	protected override void OnHighlightedItemChanged()
	{
		base.OnHighlightedItemChanged();
		if(selectionMode == SelectionMode.Highlighted)
		{
			var items = this.cardDataSource.GetItems();
			foreach(ScrollItemBehavior item in items)
			{
				if(item != null)
				{
					var cardProxy = item.GetComponent<CardProxy>();
					var cardView = cardProxy.GetDockedPlayerCardView();
					if(cardView)
					{
						cardView.SetSelected(false);
					}
				}
			}
			this.HighlightedCard.SetSelected(true);
		}
	}

	/// <summary>
	/// While horizontal speed is under the snap threshold, the card data on screen is refreshed
	/// every late update. During a fast scroll these refreshes are skipped.
	/// </summary>
	protected override void OnLateUpdate()
	{
		if(Mathf.Abs(velocity.x) < velocitySnapThreshold)
		{
			foreach (ScrollItemBehavior item in this.displayedItems.Values)
			{
				item.GetComponent<CardScrollItemBehavior>().ForceUpdatePlayerCardData();
			}
		}
	}

	/// <summary>
	/// Runs when an item comes into view. It rewires taps in MultiSelect mode, applies the tween
	/// and size settings, and sets the selected look from selectedPlayers, because the card may
	/// show a different player than before.
	/// </summary>
	protected override void OnItemBecameActive(ScrollItemBehavior item)
	{
		CardScrollItemBehavior card = item as CardScrollItemBehavior;
		var cardProxy = card.GetComponent<CardProxy>();
		if(selectionMode == SelectionMode.MultiSelect)
		{
			cardProxy.ClearCallback();
			cardProxy.Setup(OnCardSelected);
		}

		card.EnableTween = this.enableTween;
		card.CardSize = this.cardSize;

		var cardView = cardProxy.GetDockedPlayerCardView();
		cardView.SetSelected(this.selectedPlayers.Contains(cardView.GetPlayerData()));
	}
}
