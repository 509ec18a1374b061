/*
 * Drives a two-level cup picker. The first level is a scroller of cup groups (regions) and the
 * second is a scroller of the cups in one group. OnSetup builds the group cards, then either shows
 * the groups or jumps straight to a cup's group when a CupKey is passed. Choosing a cup from a
 * group card either opens the ladder screen directly or builds the cup cards and animates from one
 * scroller to the other. CurrentScrollerType, _SelectedCupGroupKey and _CupData are shared state,
 * and the back button, the title and the display name all read them.
 */
using UnityEngine;
using System.Collections;
using System;
using ZendaTro;
using I2.Loc;

public class UIScreen_CupMode : UIScreen
{
	/// <summary>
	/// Model passed to Setup. A non-empty CupKey makes the screen open on that cup's group instead
	/// of the group list.
	/// </summary>
	public class SetupParams : IModel
	{
		public ICupViewModel ViewModel;
		public string CupKey;
		public SetupParams(ICupViewModel viewModel)
		{
			this.Id = "CupModeSetupParams";
			this.ViewModel = viewModel;
			this.CupKey = string.Empty;
		}
		
		public string Id { get; set; }
	}
	
	[SerializeField]
	GameObject CupGroupPrefab;
	[SerializeField]
	GameObject CupPrefab;
	[SerializeField]
	Scroller CupGroupsScroller;
	[SerializeField]
	Scroller CupsScroller;
	
    [SerializeField]
    BreadcrumbItemBehaviour breadcrumbPrefab;

    [SerializeField]
    Transform breadcrumbPrefabParent;

	enum ScrollerType
	{
		CupGroups,
		Cups,
	}

	const string GROUP_SCROLLER_IN = "UI_GroupScroller_In";
	const string GROUP_SCROLLER_OUT = "UI_GroupScroller_Out";
	const string CUP_SCROLLER_IN = "UI_CupsScroller_In";
	const string CUP_SCROLLER_OUT = "UI_CupsScroller_Out";
	
	/// <summary>
	/// Tells which scroller is showing. The back button and GetDisplayName branch on it.
	/// </summary>
	ScrollerType CurrentScrollerType;
	
	private ICupViewModel _ViewModel;
	CupData[] _CupData;
	/// <summary>
	/// Group whose cups are in _CupData. It persists across setups, so the group scroller reopens
	/// on the last chosen group.
	/// </summary>
	string _SelectedCupGroupKey;

	GameObject[] _CupGroupPrefabs;
	GameObject[] _CupPrefabs;

	/// <summary>
	/// Group cards are built before the branch. Both paths need them, because the cup path later
	/// animates out of the group scroller.
	/// </summary>
	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = (SetupParams)model;
		_ViewModel = setupParams.ViewModel;
		CreateCupGroupsScrollItems(GetGroupIndexBySelectedKey());

		CurrentScrollerType = ScrollerType.CupGroups;
		
		if(String.IsNullOrEmpty(setupParams.CupKey)){
			
			EventManager.Raise(new dalnevex.soccer.ViewCupModeGroupsEvent(), null);
			this.ChangeTitle( LocalizationManager.GetTermTranslation("Scenes/RegionSelect") );
			animation.Play(GROUP_SCROLLER_IN);
		}else{
			CupData cupData = _ViewModel.GetCupData(setupParams.CupKey);
			// Routes through the same logic as tapping a cup on a group card. An active, unlocked
			// cup therefore goes straight to the ladder.
			OnCupGroupCupSelected(cupData.GroupKey, cupData.Key);
		}
	}
	
	public override string GetDisplayName ()
	{
		switch(CurrentScrollerType){
		case ScrollerType.Cups:
			return "FE_CUP_" + GetGroupByKey(_SelectedCupGroupKey).Data.Title;

		case ScrollerType.CupGroups:
			return "RegionSelect";

		default:
			return base.GetDisplayName();
		}
	}

    public override void BackButtonSelected()
	{
		switch(CurrentScrollerType)
		{
		case ScrollerType.CupGroups:
			ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
			break;
		case ScrollerType.Cups:
			StartCoroutine(SwitchToCupGroupsScroller());
			break;
		}
    }
	
	protected override void OnBackButtonUndefined()
	{
		ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
	}
	
	void OnCupGroupSelected(string groupKey)
	{
	}
	
	/// <summary>
	/// Linear search of the current group's cups. Returns an empty string when no key matches.
	/// </summary>
	string GetCupName(string key)
	{
		foreach(CupData data in _CupData)
		{
			if(data.Key == key)
			{
				return data.Data.Title;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// An active cup opens its ladder immediately. An inactive cup may cost currency to start
	/// first.
	/// </summary>
	void OnCupSelected(string key)
	{
		var cupViewModel = InterfaceInjector.GetInterface<ICupViewModel>();
		if(cupViewModel.GetIsCupActive(key))
		{
			StartCoroutine(GoToLadderScreenFromCupScroller(key));
		}
		else
		{
			Debug.Assert(dalnevex.soccer.GameStateManager.Initialized);
			var gameStateManager = dalnevex.soccer.GameStateManager.Instance;
			// Standard currency is checked before Premium, and CurrencyType.Count means no cost
			// was found. For example, Standard 0 and Premium 5 shows a dialog for 5 Premium, while
			// both at 0 skips the dialog.
			var restartCost = gameStateManager.tuning.cupmode.Setup.Snapshot.RestartCost;
			var currencyType = ZendaTro.CurrencyType.Count;
			var currencyValue = -1;
			if(restartCost.currencyCost[CurrencyType.Standard] > 0)
			{
				currencyType = ZendaTro.CurrencyType.Standard;
				currencyValue = restartCost.currencyCost[CurrencyType.Standard];
			}
			else if(restartCost.currencyCost[CurrencyType.Premium] > 0)
			{
				currencyType = ZendaTro.CurrencyType.Premium;
				currencyValue = restartCost.currencyCost[CurrencyType.Premium];
			}

			if(currencyValue > 0 && currencyType != ZendaTro.CurrencyType.Count)
			{
				// Passes the ladder coroutine method itself, so the dialog decides whether the
				// ladder screen is reached.
				ModalDialogManager.Instance.ShowStartCupDialog(GoToLadderScreenFromCupScroller, key, currencyType, currencyValue);
			}
			else
			{
				StartCoroutine(GoToLadderScreenFromCupScroller(key));
			}
		}
	}
	/// <summary>
	/// Waits frame by frame for the out animation to finish before showing the ladder. The setup
	/// callback hands the ladder the cup key and a fresh view model from InterfaceInjector.
	/// </summary>
	private IEnumerator GoToLadderScreenHelper(string cupKey, string outAnim)
	{
		animation.Play(outAnim);
		while(animation.IsPlaying(outAnim))
		{
			yield return null;
		}
		ScreenManager.Instance.ShowScreen<UIScreen_Ladder>(DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT,
		   (screen) => {
			UIScreen_Ladder.SetupParams ladderModel = new UIScreen_Ladder.SetupParams(InterfaceInjector.GetInterface<ICupViewModel>());
			ladderModel.CupKey = cupKey;
			screen.Setup(ladderModel);
		}, true, false, PreviousScreenBehaviour.Add);
	}
	/// <summary>
	/// The two wrappers differ only in which scroller's out animation plays, matching whichever
	/// scroller is visible.
	/// </summary>
	private IEnumerator GoToLadderScreenFromCupScroller(string cupKey)
	{
		return GoToLadderScreenHelper(cupKey, CUP_SCROLLER_OUT);
	}
	private IEnumerator GoToLadderScreenFromGroupScroller(string cupKey)
	{
		return GoToLadderScreenHelper(cupKey, GROUP_SCROLLER_OUT);
	}
	/// <summary>
	/// _CupData and _SelectedCupGroupKey are set first because GetCupIndexByKey, card creation and
	/// the title all read them.
	/// </summary>
	void OnCupGroupCupSelected(string groupKey, string cupKey)
	{
		 _CupData = _ViewModel.GetCupsForGroup(groupKey);
		 _SelectedCupGroupKey = groupKey;

		int index;
		CupData cupData;
		GetCupIndexByKey(cupKey, out index, out cupData);

		// The cup must be found, Active and Unlocked to skip the cup list. Otherwise the cup
		// scroller opens at the cup's index, which is 0 when the key isn't found.
		if(cupData != null 
		   && cupData.State == CupState.Active 
		   && cupData.LockState == CupLockState.Unlocked)
		{
			StartCoroutine(GoToLadderScreenFromGroupScroller(cupKey));
		}
		else
		{
			CreateCupScrollItemsForCupGroup(groupKey, index);

			StartCoroutine(SwitchToCupsScroller(cupKey));
		}
	}

    /// <summary>
    /// Falls back to index 0 when there is no view model or no group key matches, including the
    /// null key on first setup.
    /// </summary>
    int GetGroupIndexBySelectedKey()
    {
        int index = 0;
        if (_ViewModel != null)
        {
            CupGroupData[] cupGroupData = _ViewModel.GetCupGroups(false);
            for (int i = 0; i < cupGroupData.Length; i++)
            {
                CupGroupData data = cupGroupData[i];
				if(data.Key == _SelectedCupGroupKey)
				{
					index = i;
					break;
				}
            }
        }
        return index;
    }

	/// <summary>
	/// Outputs index 0 and a null cupData when _CupData is null or no cup matches.
	/// </summary>
	void GetCupIndexByKey(string cupKey, out int index, out CupData cupData)
	{
		index = 0;
		cupData = null;
		if(_CupData != null)
		{
			for(int i = 0; i < _CupData.Length; i ++)
			{
				CupData data = _CupData[i];
				if(data.Key == cupKey)
				{
					index = i;
					cupData = data;
					break;
				}
			}
		}
	}

	void ChangeTitle(string name)
	{
		ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().SetTitleName(name);
	}

    /// <summary>
    /// Rebuilds the group cards, which also terminates the cup scroller. The state is switched
    /// before the animations, so a back press or a title read during them already sees the group
    /// view.
    /// </summary>
    IEnumerator SwitchToCupGroupsScroller()
	{
		CreateCupGroupsScrollItems(GetGroupIndexBySelectedKey());
		// When already on the group view, this waits one frame and then continues through the same
		// steps.
		if(CurrentScrollerType == UIScreen_CupMode.ScrollerType.CupGroups)
		{
			yield return null;
		}

		ChangeTitle(LocalizationManager.GetTermTranslation("Scenes/RegionSelect"));

		CurrentScrollerType = ScrollerType.CupGroups;
		
		animation.Play(CUP_SCROLLER_OUT);
		while(animation.IsPlaying(CUP_SCROLLER_OUT))
		{
			yield return null;
		}
		
		animation.Play(GROUP_SCROLLER_IN);
		while(animation.IsPlaying(GROUP_SCROLLER_IN))
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Clears the view model's newly-won and newly-unlocked cup marks as the cup list opens. The
	/// title term is built from the group's title, so the group key must resolve.
	/// </summary>
	IEnumerator SwitchToCupsScroller(string cupKey)
	{
		if(CurrentScrollerType == UIScreen_CupMode.ScrollerType.Cups)
		{
			yield return null;
		}

		_ViewModel.ClearNewlyWonCups();
		_ViewModel.ClearNewlyUnlockedCups();
		
		ChangeTitle(LocalizationManager.GetTermTranslation("Scenes/FE_CUP_" + GetGroupByKey(_SelectedCupGroupKey).Data.Title));
		
		CurrentScrollerType = ScrollerType.Cups;
		
		animation.Play(GROUP_SCROLLER_OUT);
		while(animation.IsPlaying(GROUP_SCROLLER_OUT))
		{
			yield return null;
		}
		
		animation.Play(CUP_SCROLLER_IN);
		
		while(animation.IsPlaying(CUP_SCROLLER_IN))
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns null when no group has the key.
	/// </summary>
	CupGroupData GetGroupByKey(string key)
	{
		foreach(CupGroupData item in _ViewModel.GetCupGroups(false))
			{
				if(item.Key == key)
					return item;
			}

		return null;
		
	}
	
	/// <summary>
	/// Destroys the old group cards and makes one card per cup group. Card i is paired with element
	/// i of a fresh GetCupGroups(false) call, so each call must return the groups in the same
	/// order.
	/// </summary>
	void CreateCupGroupsScrollItems(int initialIndex)
	{
		ClearGroupCards();
		
		// create different prefab for each item
		_CupGroupPrefabs = GameObjectFactory.Duplicate(CupGroupPrefab, _ViewModel.GetCupGroups(false).Length);

		foreach(GameObject obj in _CupGroupPrefabs)
		{
			// Every new card starts at local position (0, 3000, 0) before the scroller is
			// initialised with it.
			obj.transform.localPosition = new Vector3(0, 3000, 0);
		}

		for(int i = 0; i < _CupGroupPrefabs.Length; i ++)
		{
			CupGroupView view = _CupGroupPrefabs[i].GetComponent<CupGroupView>();
			if(view != null)
			{
				var groupData = _ViewModel.GetCupGroups(false)[i];
				view.Setup(groupData, _ViewModel.GetCupsForGroup(groupData.Key));
				// Group cards report a group key and a cup key, which feed OnCupGroupCupSelected.
				view.OnCupSelected += OnCupGroupCupSelected;
			}
		}

		// Both scrollers are terminated before one is initialised, so only the newly built
		// scroller is active.
		TerminateAllScrollers();
		var initData = new ScrollerDataSource(_CupGroupPrefabs, breadcrumbPrefab, breadcrumbPrefabParent);
		CupGroupsScroller.Initialize(initData, initialIndex);
	}
	
	/// <summary>
	/// Builds one card per entry in _CupData, so _CupData must already hold the chosen group's
	/// cups.
	/// </summary>
	void CreateCupScrollItemsForCupGroup(string groupKey, int initialIndex)
	{
		ClearCupCards();
		
		_CupPrefabs = GameObjectFactory.Duplicate(CupPrefab, _CupData.Length);

		foreach(GameObject obj in _CupPrefabs)
		{
			obj.transform.localPosition = new Vector3(0, 3000, 0);
		}
		
		for(int i = 0; i < _CupData.Length; i ++)
		{
			CupView view = _CupPrefabs[i].GetComponent<CupView>();
			if(view != null)
			{
				view.Setup(_CupData[i]);
				view.OnCupSelected += OnCupSelected;
			}
		}
		TerminateAllScrollers();
		var initData = new ScrollerDataSource(_CupPrefabs, breadcrumbPrefab, breadcrumbPrefabParent);
		CupsScroller.Initialize(initData, initialIndex);
	}

	void TerminateAllScrollers()
	{
		CupsScroller.Terminate();
		CupGroupsScroller.Terminate();
	}

    /// <summary>
    /// Clears each card's view before destroying its object, then nulls the array so a repeat call
    /// does nothing.
    /// </summary>
    void ClearCupCards()
    {
        if(_CupPrefabs != null)
        {
            foreach (GameObject prefab in _CupPrefabs)
            {
                CupView view = prefab.GetComponent<CupView>();
                if (view != null)
                {
                    view.Clear();
                }
                Destroy(prefab);
            }
            _CupPrefabs = null;
        }
    }

    void ClearGroupCards()
    {
        if(_CupGroupPrefabs != null)
        {
            foreach (GameObject prefab in _CupGroupPrefabs)
            {
                CupGroupView view = prefab.GetComponent<CupGroupView>();
                if (view != null)
                {
                    view.Clear();
                }
                Destroy(prefab);
            }
          _CupGroupPrefabs = null;
        }
    }

    void ClearScreen()
    {
        ClearCupCards();
        ClearGroupCards();
    }
	
	/// <summary>
	/// Stops pending animation and ladder coroutines, so they can't resume once the screen starts
	/// leaving.
	/// </summary>
	public override void OnPreTransitionOut()
	{
		base.OnPreTransitionOut();
		this.StopAllCoroutines();
	}
	
	/// <summary>
	/// Destroys all cards and scrollers after the screen has left, and clears the newly-won and
	/// newly-unlocked marks again.
	/// </summary>
	public override void OnTransitionOutComplete ()
	{
		base.OnTransitionOutComplete ();
        ClearScreen();
		TerminateAllScrollers();
		_ViewModel.ClearNewlyWonCups();
		_ViewModel.ClearNewlyUnlockedCups();
	}
}
