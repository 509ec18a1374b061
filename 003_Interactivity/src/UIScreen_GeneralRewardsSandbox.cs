/*
 * Sandbox screen whose public click handlers each build one or more ZendaTro.GeneralReward objects
 * with fixed currency, energy, trophy or player-card contents and present them through
 * ScreenManager.Instance.PresentGeneralRewards. Single rewards go through ShowReward, which wraps
 * them in a one-item list, while the chain and trophy handlers pass a whole list through
 * ShowRewards. Player cards come from ZendaTro.PlayerInfo.GetPlayerFromDB, with rank and role
 * picked by DiscretePDF draws on a fresh ApiParams from NewApiParams. OnClickQueueAndShow instead
 * feeds three reward events to Sky.LongLivedConnection.HandleThirdPartyRewardEvent without
 * building any GeneralReward.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class UIScreen_GeneralRewardsSandbox : UIScreen
{
  // ==========================================================================

    private void Start()
    {
    }

    // --------------------------------------------------

    SortedDictionary<ZendaTro.ItemRank, int> CreateRank(ZendaTro.ItemRank rank)
    {
      // Builds a weight table with a single entry of weight 100, so a DiscretePDF draw over it has
      // only the given rank to pick; e.g. CreateRank(Bronze) yields {Bronze: 100}.
      return new SortedDictionary<ZendaTro.ItemRank, int>() {{rank, 100}};
    }

    // --------------------------------------------------

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();
    }

    // ==========================================================================
    
    void ShowReward(ZendaTro.GeneralReward reward)
    {
        // Writes a "reward" line to the log each time a single reward is shown.
        print("reward");
        // A new list is built per call, so the presented list holds just this one reward; the
        // false and null arguments are the same ones ShowRewards passes.
        List<ZendaTro.GeneralReward> rewards = new List<ZendaTro.GeneralReward>();
        rewards.Add(reward);
        ScreenManager.Instance.PresentGeneralRewards(rewards, false, null);
    }

    void ShowRewards(List<ZendaTro.GeneralReward> rewards)
    {
        // Passes the caller's list as it is, so the rewards are handed over in the order they were
        // added.
        ScreenManager.Instance.PresentGeneralRewards(rewards, false, null);
    }

    public void OnClickSmallGold()
    {
        // The six gold and money handlers differ only in currency type (Premium for gold, Standard
        // for money) and amount (10, 100 or 1000); each creates its Currency dictionary before the
        // indexer writes into it.
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Title = "Samll Amount Gold";
        reward.Currency[ZendaTro.CurrencyType.Premium] = 10;
        ShowReward(reward);
    }

    public void OnClickMediumGold()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Title = "Medium Amount Gold";
        ShowReward(reward);
    }

    public void OnClickLargeGold()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 1000;
        reward.Title = "Large Amount Gold";
        ShowReward(reward);
    }

    public void OnClickSmallMoney()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Standard] = 10;
        reward.Title = "Samll Amount Money";
        ShowReward(reward);
    }

    public void OnClickMediumMoney()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;
        reward.Title = "Medium Amount Money";
        ShowReward(reward);
    }

    public void OnClickLargeMoney()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Standard] = 1000;
        reward.Title = "Large Amount Money";
        ShowReward(reward);
    }

    ZendaTro.ApiParams NewApiParams()
    {
      // Gives each handler a fresh params object whose tuning comes from the GameStateManager
      // singleton, with consumeIds and markDirtyDocs both off; a handler then reuses that one
      // instance for every draw and database lookup it makes.
      var p = new ZendaTro.ApiParams();
      p.tuning = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning;
      p.consumeIds = false;
      p.markDirtyDocs = false;
      return p;
    }

    void CreateAndShowPlayer(ZendaTro.ItemRank rank) {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        
        ZendaTro.ApiParams p = NewApiParams();
        // Draws one role from the table CreateRandomRole returns; [0] takes the single element of
        // the one-draw result.
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];

        // Looks up a player of the drawn role and the given rank, using the same params object as
        // the draw.
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);


        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        reward.PlayerCards.Add(player);
        // The title comes from the enum name, e.g. ItemRank.Gold gives "Gold Player".
        reward.Title = rank.ToString() + " Player";
        ShowReward(reward);
    }

    /// <summary>
    /// The eight rank buttons from here to OnClickSuperStarPlayer differ only in the ItemRank
    /// passed; the enum's own name, not the handler name, becomes the title, so
    /// OnClickSuperStarPlayer shows "Superstar Player".
    /// </summary>
    public void OnClickBronzePlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Bronze);
    }

    public void OnClickSilverPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Silver);
    }

    public void OnClickGoldPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Gold);
    }

    public void OnClickPlatinumPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Platinum);
    }

    public void OnClickLegendPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Legend);
    }

    public void OnClickChampionPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Champion);
    }

    public void OnClickAllStarPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.AllStar);
    }

    public void OnClickSuperStarPlayer()
    {
        CreateAndShowPlayer(ZendaTro.ItemRank.Superstar);
    }

    public void OnClickBronzeCardPack()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();

        // The bundle type is read from the User team's game-state proxy tuning, a different path
        // from the tuning NewApiParams copies from the same GameStateManager.
        ZendaTro.GameStateProxy proxy = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
        // RewardBundleTypes is keyed by the enum member's name string, so renaming
        // GeneralRewardBundleType.CardPackTypes changes the key that is looked up.
        reward.BundleType = proxy.tuning.prices.RewardBundleTypes[ZendaTro.GeneralRewardBundleType.CardPackTypes.ToString()];

        
        ZendaTro.ApiParams p = NewApiParams();
        // The rank is drawn from a one-entry table, so all three cards share Bronze.
        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        // A new role is drawn before each lookup, so the three cards can have different roles
        // while keeping the same rank.
        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player2 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player3 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);

        // List order is card order: player, then player2, then player3.
        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        reward.PlayerCards.Add(player);
        reward.PlayerCards.Add(player2);
        reward.PlayerCards.Add(player3);

        reward.Title = "Bronze Card Pack";

        ShowReward(reward);
    }

    public void OnClickGoldAndStandard()
    {
        // Two currency entries, one per type, make this a two-item reward of 100 each.
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Gold & Money";
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;
        ShowReward(reward);
    }

    public void OnClickThreeRewards()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        // The count in the title matches the entries: two currencies plus one Gold player card
        // make 3.
        reward.Title = "3 Rewards";
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;

        ZendaTro.ApiParams p = NewApiParams();

        // Uses Gold rank, unlike the Bronze used by the four- and five-item tests.
        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Gold), 1)[0];
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);


        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        reward.PlayerCards.Add(player);

        ShowReward(reward);
    }

    public void OnClickFourRewards()
    {
        // Two currencies plus two Bronze cards give the four items of the title; here the Title is
        // set at the end, just before showing.
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;

        ZendaTro.ApiParams p = NewApiParams();
        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);

        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player2 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);

        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        reward.PlayerCards.Add(player);
        reward.PlayerCards.Add(player2);

        reward.Title = "4 Rewards";

        ShowReward(reward);
    }

    public void OnClickFiveRewards()
    {
        // Same pattern with three Bronze cards, each with its own role draw: 2 currencies + 3
        // cards = 5.
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;
        ZendaTro.ApiParams p = NewApiParams();
        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player2 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player3 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        
        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        reward.PlayerCards.Add(player);
        reward.PlayerCards.Add(player2);
        reward.PlayerCards.Add(player3);

        reward.Title = "5 Rewards";

        ShowReward(reward);
    }

    
    public void OnClickChainOfRewards()
    {
        // Builds three rewards and presents them as one list, in the order first, second, third.
        List<ZendaTro.GeneralReward> rewards = new List<ZendaTro.GeneralReward>();
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "First Rewards";
        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        // Only reward3 gets a player card; the first two hold currency alone (10000 Premium, then
        // 1000 of each type).
        reward.Currency[ZendaTro.CurrencyType.Premium] = 10000;

        ZendaTro.GeneralReward reward2 = new ZendaTro.GeneralReward();
        reward2.Title = "Second Rewards";
        reward2.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward2.Currency[ZendaTro.CurrencyType.Premium] = 1000;
        reward2.Currency[ZendaTro.CurrencyType.Standard] = 1000;

        ZendaTro.GeneralReward reward3 = new ZendaTro.GeneralReward();
        reward3.Title = "3rd Rewards";
        reward3.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward3.Currency[ZendaTro.CurrencyType.Premium] = 1000;
        reward3.Currency[ZendaTro.CurrencyType.Standard] = 1000;

        ZendaTro.ApiParams p = NewApiParams();

        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);
        reward3.PlayerCards = new List<ZendaTro.PlayerData>();
        reward3.PlayerCards.Add(player);
        // The list holds the reward objects themselves, so the card added to reward3 above is part
        // of what gets shown.
        rewards.Add(reward);
        rewards.Add(reward2);
        rewards.Add(reward3);
        ShowRewards(rewards);
    }

    
    public void OnClickTrophyReward()
    {
        List<ZendaTro.GeneralReward> rewards = new List<ZendaTro.GeneralReward>();
        ZendaTro.GeneralReward reward = null;
        // Walks the TrophyRewardType values by their integer order from FiveRewardTrophies up to
        // but not including Max, so this relies on the enum's numeric layout; any type placed
        // before FiveRewardTrophies is not shown.
        for (int i = (int)ZendaTro.TrophyRewardType.FiveRewardTrophies;
             i < (int)ZendaTro.TrophyRewardType.Max;
             i++) {
            var rewardType = (ZendaTro.TrophyRewardType)i;
            // LargeTrophy and XLargeTrophy are skipped, so the list gets one entry per remaining
            // type in that range.
            if (rewardType == ZendaTro.TrophyRewardType.LargeTrophy
                || rewardType == ZendaTro.TrophyRewardType.XLargeTrophy) {
                continue;
            }
            // A new reward per iteration keeps the list entries distinct even though the variable
            // is declared outside the loop.
            reward = new ZendaTro.GeneralReward();
            // The title uses the enum name, e.g. TrophyRewardType.FiveRewardTrophies becomes
            // "Trophy: FiveRewardTrophies".
            reward.Title = "Trophy: " + rewardType.ToString();
            reward.TrophyType = rewardType;
            rewards.Add(reward);
        }

        // All trophy rewards go out in one call, in enum order.
        ShowRewards(rewards);
    }

    public void OnClickEnergyReward()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Energy";
        reward.Energy = new Dictionary<ZendaTro.EnergyType, int>();
        // Grants 1 GameEnergy; OnClickEnergyEventReward below uses the same title with 2
        // EventEnergy, so only the content tells them apart.
        reward.Energy[ZendaTro.EnergyType.GameEnergy] = 1;
        ShowReward(reward);
    }
    public void OnClickEnergyEventReward()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Energy";
        reward.Energy = new Dictionary<ZendaTro.EnergyType, int>();
        reward.Energy[ZendaTro.EnergyType.EventEnergy] = 2;
        ShowReward(reward);
    }

    public void OnClickQueueAndShow()
    {
        // One event object is reused for all three calls, with only its Reward swapped between
        // them; each call has to run before the next swap, since all three see the same object.
        var eventData = new Sky.ThirdPartyRewardEventData();
        var g = new ZendaTro.CurrencyRewardData();
        g.Reward = new ZendaTro.CurrencyDict();
        // First event: 10 Premium; the second sends 10 Standard and the third 2 GameEnergy.
        g.Reward.Add(ZendaTro.CurrencyType.Premium, 10);
        g.RewardType = ZendaTro.RewardType.Currency;
        eventData.Reward = g;
        Sky.LongLivedConnection.HandleThirdPartyRewardEvent(eventData);
        
        var m = new ZendaTro.CurrencyRewardData();
        m.Reward = new ZendaTro.CurrencyDict();
        m.Reward.Add(ZendaTro.CurrencyType.Standard, 10);
        m.RewardType = ZendaTro.RewardType.Currency;
        eventData.Reward = m;
        Sky.LongLivedConnection.HandleThirdPartyRewardEvent(eventData);
        
        var e = new ZendaTro.EnergyRewardData();
        e.RewardType = ZendaTro.RewardType.Energy;
        // No Reward object is created for the energy data here, so this relies on EnergyRewardData
        // already holding one once constructed.
        e.Reward.EnergyType = ZendaTro.EnergyType.GameEnergy;
        e.Reward.EnergyIncrement = 2;
        eventData.Reward = e;
        
        Sky.LongLivedConnection.HandleThirdPartyRewardEvent(eventData);
    }
    public void OnClickEnergyExtension()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Energy Extension";
        reward.EnergyExtension = new Dictionary<ZendaTro.EnergyType, int>();
        // EnergyExtension is a separate dictionary from Energy; this handler sets GameEnergy to 1,
        // and the next sets EventEnergy to 1 under the same title.
        reward.EnergyExtension[ZendaTro.EnergyType.GameEnergy] = 1;
        ShowReward(reward);
    }
    public void OnClickEnergyEventExtension()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Energy Extension";
        reward.EnergyExtension = new Dictionary<ZendaTro.EnergyType, int>();
        reward.EnergyExtension[ZendaTro.EnergyType.EventEnergy] = 1;
        ShowReward(reward);
    }

    public void OnClickBonusReward()
    {
        ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
        reward.Title = "Bonus Reward";

        ZendaTro.GameStateProxy proxy = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
        // The bundle type comes from the BonusAchievementReward name key, and CardPackType is then
        // set to BonusCardPack.
        reward.BundleType = proxy.tuning.prices.RewardBundleTypes[ZendaTro.GeneralRewardBundleType.BonusAchievementReward.ToString()];

        reward.CardPackType = ZendaTro.GeneralRewardCardPackType.BonusCardPack;

        reward.Currency = new Dictionary<ZendaTro.CurrencyType, int>();
        reward.Currency[ZendaTro.CurrencyType.Premium] = 100;
        reward.Currency[ZendaTro.CurrencyType.Standard] = 100;
        
        ZendaTro.ApiParams p = NewApiParams();
        ZendaTro.ItemRank rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        
        ZendaTro.PlayerRole role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);

        // The rank is drawn again from the same one-entry table, so both cards are Bronze; the
        // role is redrawn, so the two cards can differ in role.
        rank = p.r.DiscretePDF<ZendaTro.ItemRank>(CreateRank(ZendaTro.ItemRank.Bronze), 1)[0];
        role = p.r.DiscretePDF<ZendaTro.PlayerRole>(CreateRandomRole(), 1)[0];
        ZendaTro.PlayerData player2 = ZendaTro.PlayerInfo.GetPlayerFromDB(p, role, rank);

        reward.PlayerCards = new List<ZendaTro.PlayerData>();
        // BonusPlayerCards holds the second drawn card, while the first goes into PlayerCards.
        reward.BonusPlayerCards = new List<ZendaTro.PlayerData>();

        reward.PlayerCards.Add(player);
        reward.BonusPlayerCards.Add(player2);

        ShowReward(reward);
    }

    public void OnClickCupTrophy()
    {
      ZendaTro.GeneralReward reward = new ZendaTro.GeneralReward();
      // Besides the trophy type, this reward names the model to display through TrophyModelName.
      reward.TrophyType = ZendaTro.TrophyRewardType.Cup;
      reward.TrophyModelName = "CupGroup_3Lions_Cup";
      reward.Title = "3 Lions Cup";
      ShowReward(reward);
    }
}
