/*
 * Tracks which notification badges the UI should show and keeps the data behind them in
 * PlayerPrefs-backed pref items. That data covers counters for trophy and tournament rewards,
 * lists of viewed player templates, viewed swap and combine players and viewed cup groups, plus
 * per-country counts. Awake sets the singleton and builds the pref items. Start loads the saved
 * values, subscribes to game events, and starts a coroutine that waits for both the loaded data
 * and game-state initialization before running each item's validation callback to drop stale IDs.
 * Event callbacks change the values in memory, and OnApplicationQuit writes them back. Query
 * methods combine the stored values with the live user team, the current screen and the ShowBadges
 * switch, and player-card queries return a BadgeType bitfield.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZendaTro;
using UnityEngine;

namespace dalnevex.soccer
{
    public class BadgeManagerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// This is ANDed with the tuning flag in GetShowBadges, so setting it false hides every
        /// badge whose query goes through that method, whatever the tuning says.
        /// </summary>
        public bool ShowBadgesOverride = true;

        /// <summary>
        /// Each item owns its data and uses the enum name as its PlayerPrefs key; the API methods
        /// look items up here and cast them to their concrete type.
        /// </summary>
        private Dictionary<BadgePrefItemType, BadgePrefItemBase> _prefItems = null;
        /// <summary>
        /// The singleton set in Awake and read through Instance.
        /// </summary>
        private static BadgeManagerBehaviour _instance = null;
        /// <summary>
        /// AttemptValidation waits until both this flag and _loadedSaveData are true before
        /// validating.
        /// </summary>
        private bool _gameStateInitialized = false;
        private bool _loadedSaveData = false;
        /// <summary>
        /// A shared buffer that RefreshUserPlayers rebuilds as inventory IDs followed by lineup
        /// IDs. The index ranges in GetPlayerCardBadgeTypeHelper rely on that order, and every
        /// caller holding the returned list sees it change on the next refresh.
        /// </summary>
        private List<string> _cachedPlayerIDs = null;

        #region Badge data
        /// <summary>
        /// Each value is its own bit, so one card can carry several badges at once; for example,
        /// Swap | Train is 5.
        /// </summary>
        [Flags]
        public enum BadgeType
        {
            None = 0,
            Swap = 1 << 0,
            Combine = 1 << 1,
            Train = 1 << 2,
            CupModeRegion = 1 << 3,
        }
        #endregion
        /// <summary>
        /// These handles are kept so that UnregisterEventListeners can detach every subscription
        /// made in RegisterEventListeners.
        /// </summary>
        List<EventManager.EventListenerHandle> _eventlisteners = null;
        /// <summary>
        /// The assert fires when Awake has not run yet; in builds without asserts the getter
        /// returns null instead.
        /// </summary>
        public static BadgeManagerBehaviour Instance
        {
            get
            {
                Debug.Assert(_instance != null);
                return _instance;
            }
        }

        #region Unity Lifecycle
        void Awake()
        {
            // Only one instance may exist; a second Awake trips the assert and replaces the
            // reference.
            Debug.Assert(_instance == null);
            _instance = this;
            _cachedPlayerIDs = new List<string>();
            // The pref items must exist before Start, because ReadSaveData, Validate and every
            // query iterate or index _prefItems.
            SetupPrefs();
            _eventlisteners = new List<EventManager.EventListenerHandle>();
        }

        void SetupPrefs()
        {
            _prefItems = new Dictionary<BadgePrefItemType, BadgePrefItemBase>();

            // ViewedPlayers holds template IDs; its validation drops any ID the player database no
            // longer contains.
            _prefItems.Add(BadgePrefItemType.ViewedPlayers, new BadgePrefItem<List<string>>(
                BadgePrefItemType.ViewedPlayers.ToString(),
                new List<string>(),
                (List<string> viewedIds) =>
                {
                    viewedIds.RemoveAll((string id) =>
                    {
                        return !Manager<GameStateManager>.Instance.tuning.playerdb.ByID.ContainsKey(id);
                    });
                }
            ));

            // The three counters default to 0 and have no validation callback.
            _prefItems.Add(BadgePrefItemType.TrophyRewardCount, new BadgePrefItem
            (
                BadgePrefItemType.TrophyRewardCount.ToString(),
                0
            ));

            _prefItems.Add(BadgePrefItemType.TournamentRewardCount, new BadgePrefItem
            (
                BadgePrefItemType.TournamentRewardCount.ToString(),
                0
            ));

            _prefItems.Add(BadgePrefItemType.TournamentActiveCount, new BadgePrefItem
            (
                BadgePrefItemType.TournamentActiveCount.ToString(),
                0
            ));

            // ViewedSwap and ViewedCombine hold player instance IDs; validation keeps only IDs
            // still present in the user's inventory or lineup, as gathered by RefreshUserPlayers.
            _prefItems.Add(BadgePrefItemType.ViewedSwap, new BadgePrefItem<List<string>>(
                BadgePrefItemType.ViewedSwap.ToString(),
                new List<string>(),
                (List<string> viewedIds) =>
                {
                    List<string> userPlayerIds = RefreshUserPlayers();
                    viewedIds.RemoveAll((string id) =>
                    {
                        return !userPlayerIds.Contains(id);
                    });
                }
            ));

            _prefItems.Add(BadgePrefItemType.ViewedCombine, new BadgePrefItem<List<string>>(
                BadgePrefItemType.ViewedCombine.ToString(),
                new List<string>(),
                (List<string> viewedIds) =>
                {
                    List<string> userPlayerIds = RefreshUserPlayers();
                    viewedIds.RemoveAll((string id) =>
                    {
                        return !userPlayerIds.Contains(id);
                    });
                }
            ));


            // Group keys missing from the current cup groups are collected first and removed in a
            // second loop, because removing from groupKeys while a foreach enumerates it would
            // throw.
            _prefItems.Add(BadgePrefItemType.ViewedNewCupGroups, new BadgePrefItem<List<String>>(
                BadgePrefItemType.ViewedNewCupGroups.ToString(),
                new List<string>(),
                (List<String> groupKeys) =>
                {
                var cupViewModel = CupViewModel.Instance();
                    var currentGroups = cupViewModel.GetCupGroups();
                    var invalidKeys = new List<String>();
                    foreach(var groupKey in groupKeys)
                    {
                        bool isValidKey = false;
                        foreach(var groupData in currentGroups)
                        {
                            if(groupData.Key == groupKey)
                            {
                                isValidKey = true;
                                break;
                            }
                        }

                        if(!isValidKey)
                        {
                            invalidKeys.Add(groupKey);
                        }
                    }

                    foreach(var invalidKey in invalidKeys)
                    {
                        groupKeys.Remove(invalidKey);
                    }
                }
            ));

            // CountryCounts has no validation callback, so Validate leaves it untouched.
            _prefItems.Add(BadgePrefItemType.CountryCounts, new BadgePrefItem<Dictionary<Country, int>>(
                BadgePrefItemType.CountryCounts.ToString(),
                new Dictionary<Country, int>()
            ));
        }


        void Start()
        {
            // Save data is read before the listeners are registered, so callbacks always act on
            // the loaded values, which ReadData would otherwise replace.
            ReadSaveData();
            RegisterEventListeners();

            // Validation is deferred because the callbacks read the player database, the user team
            // and the cup groups, which are available only after the game state is initialized.
            CoroutineManager.StartCoroutine(AttemptValidation());
        }

        void OnApplicationQuit()
        {
            // Listeners are detached before writing so no callback changes the values while they
            // are being saved.
            UnregisterEventListeners();
            WriteSaveData();
        }
        #endregion

        #region Event listeners
        void RegisterEventListeners()
        {
            // The first listener only sets _gameStateInitialized; the rest update the counters and
            // viewed lists.
            _eventlisteners.Add(EventManager.AddListener<GameStateManagerInitializedEvent>(OnGameStateInitialized));
            _eventlisteners.Add(EventManager.AddListener<TrophyCompleteEvent>(OnTrophyComplete));
            _eventlisteners.Add(EventManager.AddListener<TrophyRewardsClaimedEvent>(OnTrophyRewardsClaimed));
            _eventlisteners.Add(EventManager.AddListener<TournamentBeginEvent>(OnTournamentBegin));
            _eventlisteners.Add(EventManager.AddListener<TournamentCompleteEvent>(OnTournamentComplete));
            _eventlisteners.Add(EventManager.AddListener<TournamentRewardsClaimedEvent>(OnTournamentRewardsClaimed));
            _eventlisteners.Add(EventManager.AddListener<ClearNewCardEvent>(OnClearNewPlayer));
            _eventlisteners.Add(EventManager.AddListener<ViewCupModeGroupsEvent>(OnCupModeGroupsViewed));
        }

        void UnregisterEventListeners()
        {
            foreach (EventManager.EventListenerHandle handle in _eventlisteners)
            {
                handle.Remove();
            }
            // Clearing the list keeps a second call from removing the same handles again.
            _eventlisteners.Clear();
        }
        #endregion

        #region Validation
        System.Collections.IEnumerator AttemptValidation()
        {
            // Polls once per frame until both the save data and the game state are ready.
            while (!_loadedSaveData || !_gameStateInitialized)
            {
                yield return null;
            }

            Validate();
        }

        /// <summary>
        /// Runs each item's validation callback. Items built without a callback do nothing here.
        /// </summary>
        void Validate()
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);

            GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
            foreach (BadgePrefItemBase prefItem in _prefItems.Values)
            {
                prefItem.ValidateData();
            }
        }
        #endregion

        #region Save data
        /// <summary>
        /// Each item stages its value into PlayerPrefs, then one SaveData call flushes them all.
        /// </summary>
        void WriteSaveData()
        {
            foreach (BadgePrefItemBase prefItem in _prefItems.Values)
            {
                prefItem.WriteData();
            }

            BadgePrefItemBase.SaveData();
        }

        void ReadSaveData()
        {
            foreach (BadgePrefItemBase prefItem in _prefItems.Values)
            {
                prefItem.ReadData();
            }

            // This flag is one of the two conditions AttemptValidation waits on.
            _loadedSaveData = true;
        }
        
		public static void ClearSaveDataInEditor (bool save, bool delete = false) {
		}
        #endregion

        #region API
        /// <summary>
        /// Badges are shown only when the tuning value is exactly 1 and the override is true; a
        /// tuning value of 0 or 2 hides them.
        /// </summary>
        bool GetShowBadges()
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);

            return Manager<GameStateManager>.Instance.tuning.clientdisplay.ShowBadges == 1 && ShowBadgesOverride;
        }

        #region Event listener callbacks
        /// <summary>
        /// The trophy counter rises when a trophy is completed and falls when its rewards are
        /// claimed, so a positive value means rewards are still unclaimed; GetIsValidData shows no
        /// badge at zero or below.
        /// </summary>
        void OnTrophyComplete(TrophyCompleteEvent evt, object target)
        {
            BadgePrefItem trophyItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TrophyRewardCount];
            trophyItem.Increment();
        }

        void OnTrophyRewardsClaimed(TrophyRewardsClaimedEvent evt, object target)
        {
            BadgePrefItem trophyItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TrophyRewardCount];
            trophyItem.Decrement();
        }

        void OnTournamentBegin(TournamentBeginEvent evt, object target)
        {
            BadgePrefItem activeItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentActiveCount];
            activeItem.Increment();
        }

        /// <summary>
        /// A finished tournament is no longer active; the reward counter rises only when the event
        /// says a reward can be claimed, and OnTournamentRewardsClaimed lowers it again.
        /// </summary>
        void OnTournamentComplete(TournamentCompleteEvent evt, object target)
        {
            BadgePrefItem activeItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentActiveCount];
            activeItem.Decrement();

            if (evt.CanClaimReward)
            {
                BadgePrefItem rewardItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentRewardCount];
                rewardItem.Increment();
            }
        }

        void OnTournamentRewardsClaimed(TournamentRewardsClaimedEvent evt, object target)
        {
            BadgePrefItem rewardItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentRewardCount];
            rewardItem.Decrement();
        }

        /// <summary>
        /// Marks every current cup group as viewed by adding its key, without duplicates, to the
        /// list GetData returns; the list is changed in place and saved on the next WriteSaveData.
        /// </summary>
        void OnCupModeGroupsViewed(ViewCupModeGroupsEvent evt, object target)
        {
            var cupViewModel = CupViewModel.Instance();
            var currentGroups = cupViewModel.GetCupGroups();
            var viewedGroups = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedNewCupGroups]).GetData();

            foreach (var groupData in currentGroups)
            {
                if (!viewedGroups.Contains(groupData.Key))
                {
                    viewedGroups.Add(groupData.Key);
                }
            }
        }
        #endregion

        #region Event queries
        /// <summary>
        /// True when the reward counter is positive or a daily trophy state exists and is not
        /// complete, and badges are enabled. A missing trophy document counts as no open trophy.
        /// </summary>
        public bool GetShowTrophyBadge()
        {
            DailyTrophyState trophyState = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).GetDocument<DailyTrophyState>();

            bool hasOpenDailyTrophy = false;
            if(trophyState != null)
            {
                hasOpenDailyTrophy = !trophyState.IsComplete();
            }

            BadgePrefItem trophyItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TrophyRewardCount];
            return (trophyItem.GetIsValidData() || hasOpenDailyTrophy) && GetShowBadges();
        }

        /// <summary>
        /// True when there are unclaimed tournament rewards or an active tournament, and badges are
        /// enabled.
        /// </summary>
        public bool GetShowTournamentBadge()
        {
            BadgePrefItem rewardItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentRewardCount];
            BadgePrefItem activeItem = (BadgePrefItem)_prefItems[BadgePrefItemType.TournamentActiveCount];
            return (rewardItem.GetIsValidData() || activeItem.GetIsValidData()) && GetShowBadges();
        }

        /// <summary>
        /// Counts cup groups whose key is not in the viewed list and returns true when any exist;
        /// this query does not go through GetShowBadges.
        /// </summary>
        public bool GetShowNewCupGroupBadge()
        {
            var cupViewModel = CupViewModel.Instance();
            var currentGroups = cupViewModel.GetCupGroups();
            int newGroupsCount = 0;
            var viewedGroups = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedNewCupGroups]).GetData();

            foreach (var groupData in currentGroups)
            {
                if (!viewedGroups.Contains(groupData.Key))
                {
                    ++newGroupsCount;
                }
            }

            return newGroupsCount > 0;
        }
        #endregion

        #region Country and player counts
        /// <summary>
        /// Returns the stored dictionary itself, so changes made here are what WriteSaveData
        /// persists.
        /// </summary>
        Dictionary<Country, int> GetCountryCounts()
        {
            return ((BadgePrefItem<Dictionary<Country, int>>)_prefItems[BadgePrefItemType.CountryCounts]).GetData();
        }

        /// <summary>
        /// A country with no entry reads as 0.
        /// </summary>
        public int GetCountryCount(ZendaTro.Country country)
        {
            Dictionary<Country, int> countryCounts = GetCountryCounts();
            int count = 0;
            if (countryCounts.ContainsKey(country))
            {
                count = countryCounts[country];
            }

            return count;
        }

        /// <summary>
        /// Inserts the country or overwrites its existing count.
        /// </summary>
        public void UpdateCountryCount(ZendaTro.Country country, int count)
        {
            Dictionary<Country, int> countryCounts = GetCountryCounts();
            if (countryCounts.ContainsKey(country))
            {
                countryCounts[country] = count;
            }
            else
            {
                countryCounts.Add(country, count);
            }
        }
        #endregion

        #region Playercard special badges

        #region Bitfields
        /// <summary>
        /// Tests one bit; for example, with Swap | Train (5), 5 &amp; Swap (1) = 1, which is not
        /// None, so the result is true.
        /// </summary>
        public static bool GetIsSwapBadgeVisible(BadgeType badgeType)
        {
            return (badgeType & BadgeType.Swap) != BadgeType.None;
        }

        public static bool GetIsCombineBadgeVisible(BadgeType badgeType)
        {
            return (badgeType & BadgeType.Combine) != BadgeType.None;
        }

        public static bool GetIsTrainBadgeVisible(BadgeType badgeType)
        {
            return (badgeType & BadgeType.Train) != BadgeType.None;
        }
        #endregion

        /// <summary>
        /// The Train badge needs badges enabled, a valid scene, at least one other player in the
        /// team inventory, and the player not yet at the maximum level for its rank. The card data
        /// is indexed by playerData.rank.
        /// </summary>
        bool GetIsTrainingBadgeVisible(PlayerData playerData, bool validPlayerCardScene)
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);

            bool showTraining = GetShowBadges() && validPlayerCardScene;
            if (showTraining)
            {
                GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
                ZendaTro.TeamData userTeamData = gameStateManager.GetMyTeamData();
                // Collects inventory players other than this one; an empty result means there is
                // nothing to train with, so no badge.
                List<string> teamPlayerIds = userTeamData.inventory.players.FindAll((string id) =>
                {
                    return id != playerData._id;
                });

                showTraining = teamPlayerIds.Count > 0;
                if (showTraining)
                {
                    PlayerLevelsData playerLevelsData = gameStateManager.tuning.playerlevels;
                    PlayerCardGenData cardGenData = gameStateManager.tuning.cardpacks.Cards.Player[playerData.rank];
                    showTraining = !playerData.IsPlayerAtMaxLevelForRank(playerLevelsData, cardGenData);
                }
            }
            return showTraining;
        }

        /// <summary>
        /// True when any ID in the user's collection inventory is missing from the viewed template
        /// list. The loop stops at the first unseen ID, and an empty inventory gives false.
        /// </summary>
        public bool GetHaveNewPlayers()
        {
            bool displayNewPlayerBadge = false;

            if (GetShowBadges())
            {
                Debug.Assert(Manager<GameStateManager>.Initialized);

                GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
                GameStateProxy userProxy = gameStateManager.GetGameStateProxy(TeamType.User);

                CollectionInventory playerInventory = userProxy.GetDocument<CollectionInventory>();

                IList<string> inventoryIds = playerInventory.GetItems();
                List<string> viewedIds = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedPlayers]).GetData();

                bool isInvalidViewedCardId = false;
                foreach (string inventoryId in inventoryIds)
                {
                    isInvalidViewedCardId = !viewedIds.Contains(inventoryId);
                    if (isInvalidViewedCardId)
                    {
                        break;
                    }
                }
                displayNewPlayerBadge = isInvalidViewedCardId;
            }

            return displayNewPlayerBadge;
        }

        /// <summary>
        /// A player counts as new only on the Catalog_Team screen, and only while its template ID
        /// is not in the viewed list.
        /// </summary>
        public bool GetIsNewPlayer(PlayerData playerData)
        {
            bool isNewPlayer = false;

            if (GetShowBadges() && GetIsValidPlayerCardScene(true))
            {
                List<string> viewedIds = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedPlayers]).GetData();
                isNewPlayer = !viewedIds.Contains(playerData.templateId);
            }

            return isNewPlayer;
        }

        /// <summary>
        /// The catalog overload checks only the viewed list, with no badge-setting or scene check;
        /// an empty set gives false.
        /// </summary>
        public bool GetHaveNewPlayers(IList<CardCatalogPlayerData> countrySetPlayers)
        {
            bool haveNewPlayers = false;
            List<string> viewedIds = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedPlayers]).GetData();

            foreach (CardCatalogPlayerData playerData in countrySetPlayers)
            {
                haveNewPlayers = !viewedIds.Contains(playerData.templateId);
                if(haveNewPlayers)
                {
                    break;
                }
            }

            return haveNewPlayers;
        }

        /// <summary>
        /// Records the cleared template as viewed, adding it only once.
        /// </summary>
        void OnClearNewPlayer(ClearNewCardEvent evt, object target)
        {
            List<string> viewedIds = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedPlayers]).GetData();

            if(!viewedIds.Contains(evt.TemplateId))
            {
                viewedIds.Add(evt.TemplateId);
            }
        }

        /// <summary>
        /// Sums every skill value; swap decisions compare players by this total.
        /// </summary>
        static double GetTotalStats(PlayerData playerData)
        {
            double totalStats = 0;
            foreach(double stats in playerData.ro_skills.Values)
            {
                totalStats += stats;
            }
            return totalStats;
        }

        /// <summary>
        /// A pending NextScene takes priority, so a query made during a transition answers for the
        /// destination screen. New-card queries are valid only on Catalog_Team, and other queries
        /// only on Main or PlayerInfo.
        /// </summary>
        static bool GetIsValidPlayerCardScene(bool isNewCardQuery)
        {
            Debug.Assert(ScreenManager.Initialized);

            Scenes currentScene = ScreenManager.Instance.NextScene != Scenes.None ? ScreenManager.Instance.NextScene : ScreenManager.Instance.CurrentScreen;
            bool validScene = false;
            if (isNewCardQuery)
            {
                validScene = Scenes.Catalog_Team == currentScene;
            }
            else
            {
                validScene = currentScene == Scenes.Main || Scenes.PlayerInfo == currentScene;
            }
            return validScene;
        }

        /// <summary>
        /// When no team is passed, the user team comes from the game state. Inventory IDs come
        /// first and lineup IDs after them; if the team is null the buffer is left empty.
        /// </summary>
        List<string> RefreshUserPlayers(TeamData team = null)
        {
            if (team == null)
            {
                Debug.Assert(Manager<GameStateManager>.Initialized);

                GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
                GameStateProxy userProxy = gameStateManager.GetGameStateProxy(TeamType.User);
                team = userProxy.userTeam;
            }

            bool teamValid = team != null;
            Debug.Assert(teamValid, "Cannot find user team!");

            _cachedPlayerIDs.Clear();
            if (teamValid)
            {
                _cachedPlayerIDs.AddRange(team.inventory.players);
                _cachedPlayerIDs.AddRange(team.lineup.players);
            }

            return _cachedPlayerIDs;
        }

        /// <summary>
        /// ORs together the badges of every owned player. The helper is told not to check the scene
        /// and not to refresh, because refreshing would clear _cachedPlayerIDs while this foreach
        /// enumerates it and make the loop throw.
        /// </summary>
        public BadgeType GetTeamBadgeType()
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);

            GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
            GameStateProxy userProxy = gameStateManager.GetGameStateProxy(TeamType.User);

            BadgeType badgeType = BadgeType.None;
            RefreshUserPlayers();
            foreach (string playerId in _cachedPlayerIDs)
            {
                PlayerData playerData = userProxy.players[playerId];
                badgeType |= GetPlayerCardBadgeTypeHelper(playerData, true, false, false);
            }

            return badgeType;
        }

        /// <summary>
        /// Public single-card query; it checks the scene and rebuilds the player buffer first.
        /// </summary>
        public BadgeType GetPlayerCardBadgeType(PlayerData playerData, bool sceneSpecific = true)
        {
            return GetPlayerCardBadgeTypeHelper(playerData, sceneSpecific, true, true);
        }

        BadgeType GetPlayerCardBadgeTypeHelper(PlayerData playerData, bool sceneSpecific, bool queryPlayerCardScene, bool refreshUserPlayers)
        {
            Debug.Assert(playerData != null);

            BadgeType types = BadgeType.None;

            List<string> viewedSwap = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedSwap]).GetData();
            List<string> viewedCombine = ((BadgePrefItem<List<string>>)_prefItems[BadgePrefItemType.ViewedCombine]).GetData();

            // The combine and swap checks are skipped together only when the player is in both
            // viewed lists; otherwise each badge is checked below against its own list.
            bool viewedAlready = viewedCombine.Contains(playerData._id) && viewedSwap.Contains(playerData._id);
            // Without a scene query the scene always counts as valid; with one, it is valid on
            // Main or PlayerInfo, or anywhere when sceneSpecific is false.
            bool validPlayerCardScene = queryPlayerCardScene ? GetIsValidPlayerCardScene(false) || !sceneSpecific : true;
            if (GetShowBadges() && !viewedAlready && validPlayerCardScene)
            {
                Debug.Assert(Manager<GameStateManager>.Initialized);

                GameStateManager gameStateManager = Manager<GameStateManager>.Instance;
                GameStateProxy userProxy = gameStateManager.GetGameStateProxy(TeamType.User);
                TeamData userTeam = userProxy.userTeam;

                if (refreshUserPlayers)
                {
                    RefreshUserPlayers(userTeam);
                }

                bool lineupPopulated = userTeam.lineup.players.Count > 0;
                bool inventoryPopulated = userTeam.inventory.players.Count > 0;

                // The indices describe the buffer layout: inventory occupies 0 to inventory.Count
                // - 1 and the lineup the rest. For example, with 3 inventory and 2 lineup players,
                // inventory is 0 to 2 and lineup is 3 to 4.
                int invalidStartIndex = 0;
                int validStartIndex = userTeam.inventory.players.Count - 1;
                int lineupStartIndex = userTeam.inventory.players.Count;
                int validEndIndex = _cachedPlayerIDs.Count - 1;

                PlayerRole role = playerData.role;
                double totalStats = GetTotalStats(playerData);

                bool playerInLineup = userTeam.IsPlayerInLineup(playerData._id);
                string templateId = playerData.templateId;

                bool playerMastered = playerData.HasReachedMaxEvolutionPotential();

                int validCombinables = 0;
                int validImprovementd = 0;
                for (int i = _cachedPlayerIDs.Count, currIndex = 0; currIndex < i; ++currIndex)
                {
                    PlayerData otherPlayer = userProxy.players[_cachedPlayerIDs[currIndex]];

                    // Combining is considered only for a player not yet viewed for combine, not
                    // mastered and not at the Ace evolution state.
                    if (!viewedCombine.Contains(playerData._id) && !playerMastered && playerData.evolutionState != EvolutionState.Ace)
                    {
                        // A partner needs the same template, must itself not be maxed, and must be
                        // a different object; the comparison is by reference.
                        bool canCombine = templateId == otherPlayer.templateId && !otherPlayer.HasReachedMaxEvolutionPotential() && otherPlayer != playerData;
                        if (canCombine)
                        {
                            // A lineup player counts only partners in the inventory section, while
                            // an inventory player counts partners from either section.
                            if (playerInLineup)
                            {
                                canCombine = inventoryPopulated && currIndex >= invalidStartIndex && currIndex <= validStartIndex;
                            }

                            if (canCombine)
                            {
                                ++validCombinables;
                            }
                        }
                    }

                    if (!viewedSwap.Contains(playerData._id))
                    {
                        // A swap pairs a player with someone on the other side. For example, a
                        // lineup player against inventory index 1 gives false == true, which is
                        // false, negated to true. The role must then match.
                        bool canSwap = !((lineupPopulated && currIndex >= lineupStartIndex && currIndex <= validEndIndex) == playerInLineup);
                        canSwap &= role == otherPlayer.role;
                        if (playerInLineup)
                        {
                            // A lineup player gets the badge when a bench player has higher total
                            // stats; a bench player gets it when it beats a lineup player.
                            canSwap &= GetTotalStats(otherPlayer) > totalStats;
                        }
                        else
                        {
                            canSwap &= GetTotalStats(otherPlayer) < totalStats;
                        }

                        if (canSwap)
                        {
                            ++validImprovementd;
                        }
                    }
                }


                // One qualifying partner is enough to set each bit.
                if (validCombinables > 0)
                {
                    types |= BadgeType.Combine;
                }

                if (validImprovementd > 0)
                {
                    types |= BadgeType.Swap;
                }
            }

            // Train ignores the viewed lists, so it is evaluated even when the combine and swap
            // checks were skipped.
            if (GetIsTrainingBadgeVisible(playerData, validPlayerCardScene))
            {
                types |= BadgeType.Train;
            }

            return types;
        }

        /// <summary>
        /// Together with _loadedSaveData, this releases the wait in AttemptValidation.
        /// </summary>
        void OnGameStateInitialized(GameStateManagerInitializedEvent evt, object target)
        {
            _gameStateInitialized = true;
        }

        #endregion
        #endregion
    }
}
