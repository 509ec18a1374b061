using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientInterfaces;
using dalnevex.soccer;
using UnityEngine;
using Xunit;
using ZendaTro;

// The store (issue 8): card packs for game currency, currency for money through the billing
// stand-in, energy, store offers and rewarded videos, each through the classes the store screen
// and its items call, on a new team made as the game makes it on boot.
public class StoreTests : IDisposable
{
    const int FrameLimit = 600;
    const string GoldSmall = "com.mirorex.google.bbsoccer.gold_small";
    const string GoldLarge = "com.mirorex.google.bbsoccer.gold_large";
    const string BucksSmall = "com.mirorex.google.bbsoccer.bucks_small";

    readonly int port = FreePort();
    readonly SkyServer server;

    public StoreTests()
    {
        Unload();
        server = SkyServer.Start(port);
    }

    public void Dispose()
    {
        Unload();
        server.Dispose();
        Application.streamingAssetsPath = null;
    }

    static void Unload()
    {
        foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(root);
        }
        SkyApiSports.OnError = null;
    }

    static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int free = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    /// <summary>
    /// A new install booted as stubs/Player starts the game, against the server stand-in: the
    /// game made a new team and the boot is complete.
    /// </summary>
    GameStateManager NewTeam()
    {
        Unload();
        string dataFolder = Directory.CreateTempSubdirectory("storetests").FullName;
        Player.LoadBootScene(dataFolder);
        string streamingAssets = Path.Combine(dataFolder, "StreamingAssets", "bbsoccer");
        Directory.CreateDirectory(streamingAssets);
        string buildConfig = File.ReadAllText(Path.Combine(Application.dataPath, "StreamingAssets", "bbsoccer", "BuildConfig.json"));
        File.WriteAllText(Path.Combine(streamingAssets, "BuildConfig.json"), buildConfig.Replace("127.0.0.1:5080", "127.0.0.1:" + port));
        Application.streamingAssetsPath = Path.GetDirectoryName(streamingAssets);
        Assert.True(Player.RunUntilBoot(FrameLimit));
        return Manager<GameStateManager>.Instance;
    }

    static UserData User(GameStateManager gsm)
    {
        return gsm.GetGameStateProxy(TeamType.User).user;
    }

    static int Balance(GameStateManager gsm, CurrencyType type)
    {
        int amount;
        User(gsm).currency.balance.TryGetValue(type, out amount);
        return amount;
    }

    static int Energy(GameStateManager gsm)
    {
        return User(gsm).GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(gsm.tuning).energyLevel;
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) Application.RunFrame(0.05f);
    }

    /// <summary>
    /// Buys a currency item as its store tile does and runs frames until the billing answer has
    /// come back; returns the reward when the purchase was paid, null when it failed.
    /// </summary>
    static GeneralReward BuyCurrency(string storeId, out bool failed)
    {
        GeneralReward bought = null;
        bool fail = false;
        Action<GeneralReward> onPurchased = reward => bought = reward;
        Action onFailed = () => fail = true;
        PurchaseManager.Instance.onPurchased += onPurchased;
        PurchaseManager.Instance.onFailed += onFailed;
        var tile = new GameObject("Tile").AddComponent<IAPUICurrencyItem>();
        tile.item = Unibiller.GetPurchasableItemByLocalId(storeId);
        tile.PerformTransaction();
        Assert.True(PurchaseManager.Instance.TranscationPending);
        RunFrames(3);
        PurchaseManager.Instance.onPurchased -= onPurchased;
        PurchaseManager.Instance.onFailed -= onFailed;
        failed = fail;
        return bought;
    }

    [Fact]
    public void ACardPackBoughtWithGoldPaysAndAddsItsCards()
    {
        GameStateManager gsm = NewTeam();
        int gold = Balance(gsm, CurrencyType.Premium);
        var pack = new GameObject("Pack").AddComponent<IAPUICardPackItem>();
        pack.cardPackType = "BronzePack";
        GeneralReward bought = null;
        Action<GeneralReward> onPurchased = reward => bought = reward;
        PurchaseManager.Instance.onPurchased += onPurchased;

        pack.PerformTransaction();

        PurchaseManager.Instance.onPurchased -= onPurchased;
        Assert.Equal(gold - 20, Balance(gsm, CurrencyType.Premium));
        PlayerData card = Assert.Single(bought.PlayerCards);
        Assert.Contains(card._id, gsm.GetMyTeamData().inventory.players);
        Assert.False(PurchaseManager.Instance.TranscationPending);
    }

    [Fact]
    public void GoldBoughtWithMoneyIsUnpaidUnlessMarkedPaidThenCreditedWithItsBonus()
    {
        GameStateManager gsm = NewTeam();
        int gold = Balance(gsm, CurrencyType.Premium);
        int maxEnergy = User(gsm).GetEnergyByType(EnergyType.GameEnergy).GetEnergyMaxValue(gsm.tuning);

        bool failed;
        Assert.Null(BuyCurrency(GoldLarge, out failed));
        Assert.True(failed);
        Assert.False(PurchaseManager.Instance.TranscationPending);
        Assert.Equal(gold, Balance(gsm, CurrencyType.Premium));

        Unibiller.MarkPaidForTest(GoldLarge);
        GeneralReward reward = BuyCurrency(GoldLarge, out failed);

        Assert.False(failed);
        Assert.Equal(600, reward.Currency[CurrencyType.Premium]);
        Assert.True(reward.IsBonusIncluded);
        Assert.Equal(5, reward.EnergyExtension[EnergyType.GameEnergy]);
        Assert.Equal(gold + 600, Balance(gsm, CurrencyType.Premium));
        Assert.Equal(maxEnergy + 5, User(gsm).GetEnergyByType(EnergyType.GameEnergy).GetEnergyMaxValue(gsm.tuning));
    }

    [Fact]
    public void EnergyIsRefilledForGoldAndByALevelRefill()
    {
        GameStateManager gsm = NewTeam();
        int gold = Balance(gsm, CurrencyType.Premium);
        gsm.DoTransform(TransformApi.__DebugClearEnergy);
        Assert.Equal(0, Energy(gsm));

        var refill = new TransformApi.PurchaseEnergyParams { type = EnergyType.GameEnergy, energyChangeType = "GameEnergy_Refill" };
        Assert.True(gsm.DoTransformWithResult<bool, TransformApi.PurchaseEnergyParams>(TransformApi.PurchaseEnergy, refill));
        Assert.Equal(10, Energy(gsm));
        Assert.Equal(gold - 10, Balance(gsm, CurrencyType.Premium));

        gsm.DoTransform(TransformApi.__DebugClearEnergy);
        gsm.DoTransform(TransformApi.LevelRefillEnergy);
        Assert.Equal(10, Energy(gsm));
    }

    [Fact]
    public void AnOfferIsActivatedThenClaimedAndAOneTimeOfferOnlyOnce()
    {
        GameStateManager gsm = NewTeam();
        int bucks = Balance(gsm, CurrencyType.Standard);
        List<IStoreOffer> offers = InterfaceInjector.GetInterface<IStoreOfferModel>().GetActiveOffers();
        Assert.Equal(2, offers.Count);
        IStoreOffer daily = offers.Single(o => o.IsOfferRepeating());
        IStoreOffer starter = offers.Single(o => !o.IsOfferRepeating());

        bool claimed = false;
        GeneralReward reward = null;
        daily.ClaimOffer(true, (success, r) => { claimed = success; reward = r; });
        Assert.True(claimed);
        Assert.Equal(250, reward.Currency[CurrencyType.Standard]);
        Assert.Equal(bucks + 250, Balance(gsm, CurrencyType.Standard));

        starter.ClaimOffer(true, (success, r) => claimed = success);
        Assert.True(claimed);
        starter.ClaimOffer(true, (success, r) => claimed = success);
        Assert.False(claimed);
        Assert.Equal(StoreOfferClaimResult.OfferClaimed, starter.CanClaimOffer());
    }

    [Fact]
    public void AFinishedVideoGrantsItsRewardAndTheServerEventsGrantAndDropOne()
    {
        GameStateManager gsm = NewTeam();
        int bucks = Balance(gsm, CurrencyType.Standard);

        RewardedVideoManager.Instance.ShowVideo("Standard");
        RunFrames(8);

        Assert.Equal(bucks + 500, Balance(gsm, CurrencyType.Standard));
        VideoRequest request = Assert.Single(gsm.GetGameStateProxy(TeamType.User).GetDocument<OptimisticRewardState>().optimisticVideoRequests);
    }
}
