using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ClientInterfaces;
using dalnevex.soccer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZendaTro;

// The store: card packs for game currency, currency for money through the billing
// stand-in, energy, store offers and rewarded videos, each through the classes the store screen
// and its items call, on a new team made as the game makes it on boot (a new install booted
// against the server stand-in).
public class StoreTests : TestGame
{
    const string GoldLarge = "com.mirorex.google.bbsoccer.gold_large";
    const string BucksSmall = "com.mirorex.google.bbsoccer.bucks_small";
    const string StarterOffer = "com.mirorex.google.bbsoccer.starter_offer";

    readonly int port = FreePort();
    readonly Process server;

    /// <summary>
    /// The server in a process of its own, as the README starts it: in this process its replay of
    /// a purchase would run the game's analytics hooks on its own thread, beside the game's next one.
    /// </summary>
    public StoreTests()
    {
        server = StartServerProcess(port);
    }

    public override void Dispose()
    {
        base.Dispose();
        server.Kill();
        server.WaitForExit();
    }

    static UserData User(GameStateManager gsm)
    {
        return gsm.GetGameStateProxy(TeamType.User).user;
    }

    static int MaxEnergy(GameStateManager gsm)
    {
        return User(gsm).GetEnergyByType(EnergyType.GameEnergy).GetEnergyMaxValue(gsm.tuning);
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) Application.RunFrame(0.05f);
    }

    /// <summary>
    /// Buys a billing item as its store tile does (IAPUICurrencyItem) and runs frames until the
    /// billing answer is in; returns the reward of a paid purchase, null for a failed one.
    /// </summary>
    static GeneralReward BuyWithMoney(string storeId, out bool failed)
    {
        GeneralReward bought = null;
        bool fail = false;
        Action<GeneralReward> onPurchased = reward => bought = reward;
        Action onFailed = () => fail = true;
        PurchaseManager.Instance.onPurchased += onPurchased;
        PurchaseManager.Instance.onFailed += onFailed;
        var tile = new GameObject("Tile").AddComponent<IAPUICurrencyItem>();
        Assert.True(RunFramesUntil(() => Unibiller.GetPurchasableItemByLocalId(storeId) != null));   // listed after the boot
        tile.item = Unibiller.GetPurchasableItemByLocalId(storeId);
        tile.PerformTransaction();
        Assert.True(PurchaseManager.Instance.TranscationPending);
        bool answered = RunFramesUntil(() => !PurchaseManager.Instance.TranscationPending);
        PurchaseManager.Instance.onPurchased -= onPurchased;
        PurchaseManager.Instance.onFailed -= onFailed;
        Assert.True(answered);
        failed = fail;
        return bought;
    }

    /// <summary>
    /// Buys a card pack as its store tile does (IAPUICardPackItem); returns the reward, or null
    /// when the transaction ended with nothing bought.
    /// </summary>
    static GeneralReward BuyPack(string cardPackType)
    {
        GeneralReward bought = null;
        Action<GeneralReward> onPurchased = reward => bought = reward;
        PurchaseManager.Instance.onPurchased += onPurchased;
        var tile = new GameObject("Pack").AddComponent<IAPUICardPackItem>();
        tile.cardPackType = cardPackType;
        tile.PerformTransaction();
        PurchaseManager.Instance.onPurchased -= onPurchased;
        Assert.False(PurchaseManager.Instance.TranscationPending);
        return bought;
    }

    /// <summary>
    /// Plays a rewarded video as the store's video tile does and runs frames until the ad
    /// stand-in has played it to the end.
    /// </summary>
    static void WatchVideo(string rewardType)
    {
        var tile = new GameObject("Video").AddComponent<IAPUIRewardedVideoItem>();
        tile.RewardType = rewardType;
        tile.PerformTransaction();
        RunFrames(8);
    }

    static List<VideoRequest> OptimisticVideos(GameStateManager gsm)
    {
        return gsm.GetGameStateProxy(TeamType.User).GetDocument<OptimisticRewardState>().optimisticVideoRequests;
    }

    // ---- the jobs ----

    [Fact]
    public void ACardPackIsPaidWithGoldAndAddsItsCardsAndTooLittleGoldIsRefused()
    {
        GameStateManager gsm = Boot(port);
        int gold = Balance(gsm, CurrencyType.Premium);
        TeamData team = gsm.GetMyTeamData();
        int cards = team.inventory.players.Count;

        GeneralReward bought = BuyPack("BronzePack");

        PlayerData card = Assert.Single(bought.PlayerCards);
        Assert.Equal(gold - 20, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(cards + 1, team.inventory.players.Count);
        Assert.Contains(card._id, team.inventory.players);
        Assert.Equal(ItemRank.Bronze, card.rank);

        // 30 gold left: the 50 gold pack is refused (the tile then ends the transaction and asks
        // for gold in a dialog) and the state stays as it was.
        var multi = new TransformApi.PurchaseCardPackParams { cardPackType = "BronzePack_x3" };
        Assert.Null(gsm.DoTransformWithResult<InventoryItemList, TransformApi.PurchaseCardPackParams>(TransformApi.PurchaseCardPack, multi));
        Assert.Equal(gold - 20, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(cards + 1, team.inventory.players.Count);
        Assert.True(ServerAccepts(gsm));
    }

    [Fact]
    public void GoldBoughtWithMoneyIsUnpaidUntilMarkedPaidThenCreditedWithItsBonus()
    {
        GameStateManager gsm = Boot(port);
        int gold = Balance(gsm, CurrencyType.Premium);
        int maxEnergy = MaxEnergy(gsm);

        bool failed;
        Assert.Null(BuyWithMoney(GoldLarge, out failed));
        Assert.True(failed);
        Assert.Equal(gold, Balance(gsm, CurrencyType.Premium));

        Unibiller.MarkPaidForTest(GoldLarge);
        GeneralReward reward = BuyWithMoney(GoldLarge, out failed);

        Assert.False(failed);
        Assert.Equal(600, reward.Currency[CurrencyType.Premium]);
        Assert.True(reward.IsBonusIncluded);
        Assert.Equal(5, reward.EnergyExtension[EnergyType.GameEnergy]);
        Assert.Equal(gold + 600, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(maxEnergy + 5, MaxEnergy(gsm));
        Assert.True(ServerAccepts(gsm));
    }

    /// <summary>
    /// Shows the energy dialog as a play button does without energy and presses its refill button.
    /// </summary>
    static UI_Modal_Dialog PressRefill()
    {
        ModalDialogManager.Instance.ShowEnergyDialog();
        RunFrames(1);
        UI_Modal_Dialog dialog = PressEnergyRefill();
        RunFrames(2);
        return dialog;
    }

    [Fact]
    public void EnergyIsRefilledForGoldThroughTheEnergyDialogWhichAsksForGoldWhenTooLittleIsLeft()
    {
        GameStateManager gsm = Boot(port);
        BuyPack("BronzePack");
        BuyPack("BronzePack");
        gsm.DoTransform(TransformApi.__DebugClearEnergy);
        Assert.Equal(0, Energy(gsm));

        PressRefill();
        Assert.Equal(10, Energy(gsm));
        Assert.Equal(0, Balance(gsm, CurrencyType.Premium));
        Assert.True(ServerAccepts(gsm));

        // Without gold, the second energy dialog's refill asks for gold: the gold dialog stays up.
        gsm.DoTransform(TransformApi.__DebugClearEnergy);
        UI_Modal_Dialog dialog = PressRefill();
        Assert.True(dialog.IsActive());
        Assert.NotNull(dialog.transform.Find("ModalDialogBox/ButtonListVertical/Gold_OfferWall_Button(Clone)"));
        Assert.Equal(0, Energy(gsm));

        gsm.DoTransform(TransformApi.LevelRefillEnergy);
        Assert.Equal(10, Energy(gsm));
        Assert.Equal(0, Balance(gsm, CurrencyType.Premium));
    }

    [Fact]
    public void OffersAreActivatedWhenListedAndClaimedAndAOneTimeOfferIsClaimedOnce()
    {
        GameStateManager gsm = Boot(port);
        int bucks = Balance(gsm, CurrencyType.Standard);
        int gold = Balance(gsm, CurrencyType.Premium);
        IStoreOfferModel model = InterfaceInjector.GetInterface<IStoreOfferModel>();
        List<IStoreOffer> offers = model.GetActiveOffers();
        Assert.Equal(2, offers.Count);
        IStoreOffer daily = offers.Single(o => o.IsOfferRepeating());
        IStoreOffer starter = offers.Single(o => !o.IsOfferRepeating());
        Assert.Equal(StoreOfferClaimResult.OK, daily.CanClaimOffer());

        bool claimed = false;
        GeneralReward reward = null;
        daily.ClaimOffer(true, (success, r) => { claimed = success; reward = r; });
        Assert.True(claimed);
        Assert.Equal(250, reward.Currency[CurrencyType.Standard]);
        Assert.Equal(bucks + 250, Balance(gsm, CurrencyType.Standard));

        // The one-time offer is bought with money: its claim pays nothing here and ends it.
        starter.ClaimOffer(true, (success, r) => claimed = success);
        Assert.True(claimed);
        Assert.Equal(gold, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(StoreOfferClaimResult.OfferClaimed, starter.CanClaimOffer());
        Assert.DoesNotContain(model.GetActiveOffers(), o => !o.IsOfferRepeating());
        starter.ClaimOffer(true, (success, r) => claimed = success);
        Assert.False(claimed);
    }

    [Fact]
    public void AnOfferSoldForMoneyIsClaimedFromItsDialogOnlyOnceItsPurchaseIsPaid()
    {
        GameStateManager gsm = Boot(port);
        Assert.True(RunFramesUntil(() => Unibiller.GetPurchasableItemByLocalId(StarterOffer) != null));   // listed after the boot
        int gold = Balance(gsm, CurrencyType.Premium);
        IStoreOffer starter = InterfaceInjector.GetInterface<IStoreOfferModel>().GetActiveOffers().Single(o => !o.IsOfferRepeating());
        var dialog = new GameObject("OfferPack").AddComponent<StoreOfferViewModel>();
        Button buy = new GameObject("Buy").AddComponent<Button>();
        SetField(dialog, "BuyButton", buy);
        SetField(dialog, "RemainingTime", new GameObject("Time").AddComponent<TMPro.TextMeshProUGUI>());
        dialog.Setup(starter, true);

        buy.onClick.Invoke();
        RunFrames(2);
        Assert.Equal(StoreOfferClaimResult.OK, starter.CanClaimOffer());
        Assert.Equal(gold, Balance(gsm, CurrencyType.Premium));
        Assert.NotEqual(Scenes.GeneralRewards, ScreenManager.Instance.CurrentScreen);

        Unibiller.MarkPaidForTest(StarterOffer);
        buy.onClick.Invoke();
        RunFrames(2);
        Assert.Equal(StoreOfferClaimResult.OfferClaimed, starter.CanClaimOffer());
        Assert.Equal(gold + 300, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(Scenes.GeneralRewards, ScreenManager.Instance.CurrentScreen);

        // The claimed offer's dialog still counts down and takes a tap without a throw.
        var exceptions = new List<string>();
        Application.RegisterLogCallback((condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); });
        RunFrames(30);
        buy.onClick.Invoke();
        Application.RegisterLogCallback(null);
        Assert.Empty(exceptions);
        Assert.True(ServerAccepts(gsm));
    }

    [Fact]
    public void AWatchedVideoIsRewardedAndTheServersRewardAndValidationEventsGrantAndDropOne()
    {
        GameStateManager gsm = Boot(port);
        int bucks = Balance(gsm, CurrencyType.Standard);
        int gold = Balance(gsm, CurrencyType.Premium);

        WatchVideo("Standard");

        Assert.Equal(bucks + 500, Balance(gsm, CurrencyType.Standard));
        VideoRequest request = Assert.Single(OptimisticVideos(gsm));
        Assert.Null(gsm.GetGameStateProxy(TeamType.User).GetDocument<OptimisticRewardState>().pending);

        var currency = new CurrencyRewardData { RewardType = RewardType.Currency, Reward = new CurrencyDict() };
        currency.Reward.Add(CurrencyType.Premium, 10);
        Sky.LongLivedConnection.HandleThirdPartyRewardEvent(new Sky.ThirdPartyRewardEventData { _id = "reward-1", Reward = currency, Type = "TapJoyReward" });
        Assert.Equal(gold + 10, Balance(gsm, CurrencyType.Premium));

        Sky.LongLivedConnection.HandleThirdPartyValidationEvent(new Sky.ThirdPartyVideoValidationData { _id = "validation-1", VideoHash = request.GetId() });
        Assert.Empty(OptimisticVideos(gsm));
        Assert.True(ServerAccepts(gsm));
    }

    // ---- the rules they rest on ----

    [Fact]
    public void AMultiPackDealsItsRoleListInOrderAndAnUnsoldPackIsRefused()
    {
        GameStateManager gsm = Boot(port);

        GeneralReward bought = BuyPack("BronzePack_x3");

        Assert.Equal(new[] { PlayerRole.DEF, PlayerRole.MID, PlayerRole.FWD }, bought.PlayerCards.Select(p => p.role));
        Assert.Equal(0, Balance(gsm, CurrencyType.Premium));
        var unsold = new TransformApi.PurchaseCardPackParams { cardPackType = "StarterPack" };
        Assert.Null(gsm.DoTransformWithResult<InventoryItemList, TransformApi.PurchaseCardPackParams>(TransformApi.PurchaseCardPack, unsold));
    }

    [Fact]
    public void APaidItemIsCreditedAsItsStoreListSaysAndItsBonusOnlyUpToItsRedemptions()
    {
        GameStateManager gsm = Boot(port);
        int gold = Balance(gsm, CurrencyType.Premium);
        int bucks = Balance(gsm, CurrencyType.Standard);
        int maxEnergy = MaxEnergy(gsm);
        bool failed;

        Unibiller.MarkPaidForTest(BucksSmall);
        GeneralReward reward = BuyWithMoney(BucksSmall, out failed);
        Assert.Equal(5000, reward.Currency[CurrencyType.Standard]);
        Assert.False(reward.IsBonusIncluded);
        Assert.Equal(bucks + 5000, Balance(gsm, CurrencyType.Standard));

        // The offer's item (the Specials list) gives its reward: gold and an energy extension.
        Unibiller.MarkPaidForTest(StarterOffer);
        reward = BuyWithMoney(StarterOffer, out failed);
        Assert.Equal(300, reward.Currency[CurrencyType.Premium]);
        Assert.Equal(gold + 300, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(maxEnergy + 2, MaxEnergy(gsm));

        // The energy bonus may be redeemed once: the second large pack comes without it.
        Unibiller.MarkPaidForTest(GoldLarge);
        Assert.True(BuyWithMoney(GoldLarge, out failed).IsBonusIncluded);
        Unibiller.MarkPaidForTest(GoldLarge);
        Assert.False(BuyWithMoney(GoldLarge, out failed).IsBonusIncluded);
        Assert.Equal(gold + 300 + 1200, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(maxEnergy + 2 + 5, MaxEnergy(gsm));
        Assert.Equal(2, gsm.GetGameStateProxy(TeamType.User).purchaseHistoryData.purchaseRecords[GoldLarge].Count);
        Assert.True(ServerAccepts(gsm));
    }

    [Fact]
    public void EnergyIsNotSoldForTooLittleGoldNorUnderAnUnknownName()
    {
        GameStateManager gsm = Boot(port);
        BuyPack("BronzePack_x3");
        gsm.DoTransform(TransformApi.__DebugClearEnergy);

        var refill = new TransformApi.PurchaseEnergyParams { type = EnergyType.GameEnergy, energyChangeType = "GameEnergy_Refill" };
        Assert.False(gsm.DoTransformWithResult<bool, TransformApi.PurchaseEnergyParams>(TransformApi.PurchaseEnergy, refill));
        refill.energyChangeType = "GameEnergy_Full";
        Assert.False(gsm.DoTransformWithResult<bool, TransformApi.PurchaseEnergyParams>(TransformApi.PurchaseEnergy, refill));
        Assert.Equal(0, Energy(gsm));
        Assert.Equal(0, Balance(gsm, CurrencyType.Premium));
    }

    [Fact]
    public void AClaimedRepeatingOfferWaitsOutItsCooldownAndStaysListed()
    {
        GameStateManager gsm = Boot(port);
        IStoreOfferModel model = InterfaceInjector.GetInterface<IStoreOfferModel>();
        IStoreOffer daily = model.GetActiveOffers().Single(o => o.IsOfferRepeating());
        daily.ClaimOffer(true, (success, r) => { });
        int bucks = Balance(gsm, CurrencyType.Standard);

        bool claimed = true;
        GeneralReward reward = null;
        daily.ClaimOffer(true, (success, r) => { claimed = success; reward = r; });

        Assert.False(claimed);
        Assert.Null(reward.Currency);
        Assert.Equal(bucks, Balance(gsm, CurrencyType.Standard));
        Assert.Equal(StoreOfferClaimResult.OfferOnCoolDown, daily.CanClaimOffer());
        Assert.Contains(model.GetActiveOffers(), o => o.IsOfferRepeating());
        Assert.Equal(250, daily.GetRewardItems().Currency[CurrencyType.Standard]);
    }

    [Fact]
    public void VideosAreRewardedAtOnceOnlyUpToTheOptimisticLimitAndAClaimedServerRewardGivesNothing()
    {
        GameStateManager gsm = Boot(port);
        int gold = Balance(gsm, CurrencyType.Premium);

        // A gold video gives the amount drawn from the reward generator's table (5 here).
        for (int video = 0; video < 4; video++)
        {
            WatchVideo("Premium");
        }
        Assert.Equal(gold + 3 * 5, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(3, OptimisticVideos(gsm).Count);

        var currency = new CurrencyRewardData { RewardType = RewardType.Currency, Reward = new CurrencyDict() };
        currency.Reward.Add(CurrencyType.Premium, 10);
        Sky.LongLivedConnection.HandleThirdPartyRewardEvent(new Sky.ThirdPartyRewardEventData { _id = "reward-1", Reward = currency, Type = "TapJoyReward", Claimed = true });
        Assert.Equal(gold + 3 * 5, Balance(gsm, CurrencyType.Premium));

        // Once the server has validated one, the next video is rewarded at once again.
        Sky.LongLivedConnection.HandleThirdPartyValidationEvent(new Sky.ThirdPartyVideoValidationData { VideoHash = OptimisticVideos(gsm)[0].GetId() });
        WatchVideo("Premium");
        Assert.Equal(gold + 4 * 5, Balance(gsm, CurrencyType.Premium));
    }
}
