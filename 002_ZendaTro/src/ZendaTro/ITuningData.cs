/*
 * Gives read-only access to each tuning section through one lower-case property per section. Code
 * that takes an ITuningData reaches nested tuning through these getters.
 */
namespace ZendaTro
{
    /// <summary>
    /// The tuning sections as the game state code reads them; TuningData holds them.
    /// </summary>
    public interface ITuningData
    {
        TextureDBData texturedb { get; }
        CardCatalogData cardcatalog { get; }
        LadderRewardData ladderrewards { get; }
        AssetBundleData textbibles { get; }
        TeamNamesData teamnames { get; }
        /// <summary>
        /// Holds the card pack store prices; CardPackStoreItem.CanPurchase reads them through
        /// prices.CardPackStore.NewCardPackStoreItems.
        /// </summary>
        PricesData prices { get; }
        CardPacksData cardpacks { get; }
        PlayerDBData playerdb { get; }
        RewardGeneratorTuningData rewardgenerator { get; }
        PlayerLevelsData playerlevels { get; }
        PlayerMeshAssetBundleData playermeshes { get; }
        SwrveableInteractivityTunables interactivitytunables { get; }
        MatchupInfoTunables matchupinfotunables { get; }
        DailyTrophyTuningData dailytrophy { get; }
        /// <summary>
        /// Defines the Reward type that IDailyReward.GetRewardList returns in its out list.
        /// </summary>
        DailyRewardTuningData dailyreward { get; }
        /// <summary>
        /// StoreOfferTuningData also defines the OfferView that OfferViewInstance keeps.
        /// </summary>
        StoreOfferTuningData storeoffers { get; }
        CupModeTuningData cupmode { get; }
        QuickMatchTuningData quickmatch { get; }
        WelcomeFlow welcomeflow { get; }
        ClientDisplayData clientdisplay { get; }
        TournamentTuningData tournament { get; }
        MatchFlowData matchflow { get; }
        RatingPromptData ratingprompt { get; }
        AchievementTuningData achievements { get; }
        OpponentDifficultyData opponentdifficulty { get; }
        MarketingTuningData marketing { get; }
        CharacterGenerator charactergenerator { get; }
        PlayerRegionsData playerregions { get; }
    }
}
