/*
 * Shows every reward tier of the selected tournament in a scroller, ordered by MinTier. It can
 * start scrolled to the player's current tier. SetupParams carries the manager and the
 * JumpToCurrentTier flag, which its constructor sets to true. Each tier picks a cell prefab by its
 * reward count.
 */
using dortelor.tech;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIScreen_TournamentRewardsList : UIScreen
{
    // Cell Prefab Indices
    private const int PREFAB_REWARD_COUNT_THRESHOLD = 2;
    /// <summary>
    /// Tiers with at most PREFAB_REWARD_COUNT_THRESHOLD rewards use this index; larger tiers use
    /// PREFAB_MAX_SIX_INDEX. Example: 2 rewards gives 0, and 3 rewards gives 1.
    /// </summary>
    private const int PREFAB_MAX_TWO_INDEX = 0;
    private const int PREFAB_MAX_SIX_INDEX = 1;

    public class SetupParams : IModel
    {
        public ITournamentManager TournamentManager;
        public bool JumpToCurrentTier;

        public SetupParams(ITournamentManager tournamentMgr)
        {
            Id = "TournamentRewardsListSetupParams";
            TournamentManager = tournamentMgr;
            JumpToCurrentTier = true;
        }

        public string Id { get; set; }
    }

    private ITournamentManager _TournamentManager = null;

    [SerializeField] private TournamentRewardsScrollerViewModel _TournamentRewardsScrollerVM;

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        SetupParams setupParams = (SetupParams)model;

        _TournamentManager = setupParams.TournamentManager;
        if (_TournamentManager != null)
        {
            List<ScrollerViewModelItem<ITournamentRewards>> modelItemList = new List<ScrollerViewModelItem<ITournamentRewards>>();

            // Get all Rewards per Reward Tier
            List<ITournamentRewards> allRewardTierRewards = _TournamentManager.SelectedTournament.GetRewardTierRewards(false, 6);

            // Order by Reward Tier Start value
            var allRewardTierRewardsDictionary = allRewardTierRewards.OrderBy(r => r.MinTier);
            List<ITournamentRewards> allRewardTierRewardsList = allRewardTierRewardsDictionary.ToList();

            // Set up Scroller items
            int initialSelection = 0;
            List<ITournamentRewards> currentTierRewards = null;

            if(setupParams.JumpToCurrentTier)
            {
                // Get this player's tier
                currentTierRewards = _TournamentManager.SelectedTournament.GetRewardTierRewards(true, 6);
            }

            for (int i = 0; i < allRewardTierRewardsList.Count; i++)
            {
                ITournamentRewards tournamentReward = allRewardTierRewardsList[i];

                ScrollerViewModelItem<ITournamentRewards> item = new ScrollerViewModelItem<ITournamentRewards>();
                item.Item = tournamentReward;
                item.PrefabIndex = tournamentReward.Count <= PREFAB_REWARD_COUNT_THRESHOLD ? PREFAB_MAX_TWO_INDEX : PREFAB_MAX_SIX_INDEX;
                modelItemList.Add(item);

                // Match by key to get initial scroll position
                if (currentTierRewards != null && currentTierRewards.Count > 0 &&
                    currentTierRewards[0].RewardTierKey == tournamentReward.RewardTierKey)
                {
                    // Matched by RewardTierKey. initialSelection stays 0 when the jump is off, the
                    // player has no tier, or no key matches.
                    initialSelection = i;
                }
            }

            _TournamentRewardsScrollerVM.Setup(modelItemList, initialSelection);
        }
    }

    public override void OnTransitionInComplete()
    {
        _TournamentRewardsScrollerVM.OnTransitionInComplete();
    }

    public override void OnSceneBecameVisible()
    {
        _TournamentRewardsScrollerVM.OnSceneBecameVisible();
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        _TournamentRewardsScrollerVM.Clear();
    }
}
