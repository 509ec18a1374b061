/*
 * Holds a game state as one JSON-serializable object. Most sub-documents live in a string-keyed
 * dictionary and are read and written through typed singleton accessors, while player cards sit in
 * a separate players dictionary keyed by ID. CreateEmpty builds a state with most sub-documents
 * allocated, and DeepCopy clones one through a JSON round trip. Accessors that take an ApiParams
 * record each touched document as dirty when markDirtyDocs is set, and GetStrippedDirtyGameState
 * later builds a reduced state holding only those documents, taken from the full state. The player
 * helpers update the players dictionary together with the team's lineup or inventory ID lists and
 * raise GameStateEvents callbacks.
 */
using System;
using System.Collections.Generic;
using Util = ZendaTro.Util;
using Newtonsoft.Json;
using System.IO;

namespace ZendaTro
{

    /// <summary>
    /// Default member serialization applies, so public fields and members tagged JsonProperty are
    /// written, including the private document properties below.
    /// </summary>
    [JsonObject]
    public class GameStateData : Document
    {
        [JsonProperty]
        public string Hash;

        [JsonProperty]
        public int sequence;

		[JsonProperty]
		public readonly int DataVersion = 8;

		/// <summary>
		/// Player cards keyed by player ID, kept apart from fields; AddDocument and the PlayerData
		/// accessors work on this dictionary directly rather than through the singleton helpers.
		/// </summary>
		[JsonProperty]
        internal PlayerDataDict players;

        /// <summary>
        /// Backing store for every singleton document property below. It is private and has no
        /// JsonProperty, so its contents reach JSON only through those properties. AddDocument
        /// indexes it by a document's Type string.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> fields = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// A property of this kind holds no data of its own: reads and writes go to fields through
        /// getSingletonValue and setSingletonValue, so the property and
        /// GetDocument&lt;T&gt;/SetDocument&lt;T&gt; see the same object.
        /// </summary>
        [JsonProperty]
        internal UserData user {
            get { return fields.getSingletonValue<UserData>(); }
            set { fields.setSingletonValue<UserData>(value); }
        }

        [JsonProperty]
        internal TeamData team {
            get { return fields.getSingletonValue<TeamData>(); }
            set { fields.setSingletonValue<TeamData>(value); }
        }

        [JsonProperty]
        internal MatchResultData matchResultData {
            get { return fields.getSingletonValue<MatchResultData>(); }
            set { fields.setSingletonValue<MatchResultData>(value); }
        }

        [JsonProperty]
        internal MatchInputData matchInputData {
            get { return fields.getSingletonValue<MatchInputData>(); }
            set { fields.setSingletonValue<MatchInputData>(value); }
        }

        [JsonProperty]
        internal TournamentStates tournamentStates {
            get { return fields.getSingletonValue<TournamentStates>(); }
            set { fields.setSingletonValue<TournamentStates>(value); }
        }

        [JsonProperty]
        internal CollectionInventory cardCollectionState {
            get { return fields.getSingletonValue<CollectionInventory>(); }
            set { fields.setSingletonValue<CollectionInventory>(value); }
        }

        [JsonProperty]
        internal CardCatalogRewardState cardCatalogRewardState {
            get { return fields.getSingletonValue<CardCatalogRewardState>(); }
            set { fields.setSingletonValue<CardCatalogRewardState>(value); }
        }

        [JsonProperty]
        internal DailyTrophyState dailyTrophyState {
            get { return fields.getSingletonValue<DailyTrophyState>(); }
            set { fields.setSingletonValue<DailyTrophyState>(value); }
        }

        [JsonProperty]
        internal CupModeState cupModeState
        {
            get { return fields.getSingletonValue<CupModeState>(); }
            set { fields.setSingletonValue<CupModeState>(value); }
        }

        /// <summary>
        /// This property and the others declared without an access modifier are private; code
        /// outside this class reaches them through GetDocument&lt;T&gt; and SetDocument&lt;T&gt;,
        /// which can also mark them dirty.
        /// </summary>
        [JsonProperty]
        LadderRewardState ladderRewardState
        {
            get { return fields.getSingletonValue<LadderRewardState>(); }
            set { fields.setSingletonValue<LadderRewardState>(value); }
        }

        [JsonProperty]
        AchievementState achievementState
        {
            get { return fields.getSingletonValue<AchievementState>(); }
            set { fields.setSingletonValue<AchievementState>(value); }
        }

        [JsonProperty]
        AchievementStatTracker achievementStatTracker
        {
            get { return fields.getSingletonValue<AchievementStatTracker>(); }
            set { fields.setSingletonValue<AchievementStatTracker>(value); }
        }

        [JsonProperty]
        internal RatingPromptState ratingPromptState
        {
            get { return fields.getSingletonValue<RatingPromptState>(); }
            set { fields.setSingletonValue<RatingPromptState>(value); }
        }

        [JsonProperty]
        internal PurchaseHistoryData purchaseHistoryData
        {
            get { return fields.getSingletonValue<PurchaseHistoryData>(); }
            set { fields.setSingletonValue<PurchaseHistoryData>(value); }
        }

		[JsonProperty]
		DailyRewardState dailyRewardState
		{
			get { return fields.getSingletonValue<DailyRewardState>(); }
			set { fields.setSingletonValue<DailyRewardState>(value); }
		}

        [JsonProperty]
        StoreOfferState storeOfferState
        {
            get { return fields.getSingletonValue<StoreOfferState>(); }
            set { fields.setSingletonValue<StoreOfferState>(value); }
        }

        [JsonProperty]
        OptimisticRewardState optimisticRewardState
        {
            get { return fields.getSingletonValue<OptimisticRewardState>(); }
            set { fields.setSingletonValue<OptimisticRewardState>(value); }
        }

        /// <summary>
        /// InitDocs never creates team, so a state from CreateEmpty reports empty until a team is
        /// set, for example by InitTestDocs or by deserialization.
        /// </summary>
        public bool IsEmpty() { return team == null; }

        /// <summary>
        /// Returns doc unchanged unless it is null, in which case a fresh T is built; for a
        /// reference type default(T) is null, so the new T() branch is the one taken.
        /// </summary>
        T InitDoc<T>(T doc) where T : new () {
            if (doc == null) {
                doc = (default(T) == null) ? new T() : default(T);
            }
            return doc;
        }

        /// <summary>
        /// Fills only the listed documents plus players and leaves existing ones untouched. User,
        /// team, matchResultData, matchInputData, dailyTrophyState and cupModeState keep whatever
        /// they held, null included. Returns this.
        /// </summary>
        public GameStateData InitDocs()
        {
            cardCollectionState = InitDoc<CollectionInventory> (cardCollectionState);
            cardCatalogRewardState = InitDoc<CardCatalogRewardState> (cardCatalogRewardState);
            ladderRewardState = InitDoc<LadderRewardState> (ladderRewardState);
            achievementState = InitDoc<AchievementState> (achievementState);
            achievementStatTracker = InitDoc<AchievementStatTracker> (achievementStatTracker);
            ratingPromptState = InitDoc<RatingPromptState> (ratingPromptState);
            purchaseHistoryData = InitDoc<PurchaseHistoryData> (purchaseHistoryData);
            tournamentStates = InitDoc<TournamentStates> (tournamentStates);
            dailyRewardState = InitDoc<DailyRewardState>(dailyRewardState);
            storeOfferState = InitDoc<StoreOfferState>(storeOfferState);
            optimisticRewardState = InitDoc<OptimisticRewardState> (optimisticRewardState);
            players = InitDoc<PlayerDataDict> (players);

            return this;
        }

		/// <summary>
		/// Supplies user and team, which InitDocs never creates; afterwards IsEmpty returns false
		/// and the lineup and inventory helpers have a team to work on.
		/// </summary>
		public void InitTestDocs() {
			user = UserData.CreateEmpty(true);
			team = TeamData.Create();
		}

        public static GameStateData CreateEmpty()
		{
			GameStateData state = new GameStateData();
            state.InitDocs();
			return state;
		}

		public string Serialize(Formatting format = Formatting.None)
		{
			return JsonConvert.SerializeObject(this, format, SerializerSettings.WriterSettings);
		}

		/// <summary>
		/// Because everything passes through a string, the copy shares no object with this state.
		/// </summary>
		public GameStateData DeepCopy()
		{
			// this is not the fastest way to make a deep copy but it is the easiest to implement
			// because it guarantees that only effectively serialized members are carried over
			string s = Serialize();
			return JsonConvert.DeserializeObject<GameStateData>(s, SerializerSettings.ReaderSettings);
		}
			
		/// <summary>
		/// Copies identity, sequence and Hash from original, then adds each document listed in
		/// apiParams.dirtyDocs by reference to original's entry. Nothing else is initialized, so
		/// singletons that were not marked dirty stay null, and players stays null unless a dirty
		/// PlayerData is present in original.
		/// </summary>
		public static GameStateData GetStrippedDirtyGameState(GameStateData original, ApiParams apiParams)
		{
			GameStateData newState = new GameStateData();
			newState._id = original._id;
			newState.sequence = original.sequence;
            newState.Hash = original.Hash;
			foreach(Document doc in apiParams.dirtyDocs)
			{
				newState.AddDocument(doc, original);
			}
			return newState;
		}

		/// <summary>
		/// The passed doc supplies only its Type and _id. The stored object always comes from
		/// original, so both states then share the same entry.
		/// </summary>
		public void AddDocument<T>(T doc, GameStateData original)
			where T : Document
		{
            if (doc.Type == "ZendaTro.PlayerData") {
                // A PlayerData whose ID is absent from original.players is skipped silently.
                // Players is created lazily, so a stripped state without dirty players keeps it
                // null.
                if (original.players.ContainsKey(doc._id)) {
                    if (players == null) {
                        players = new PlayerDataDict();
                    }

                    if (original.players.ContainsKey(doc._id)) {
                        players[doc._id] = (PlayerData)original.players[doc._id];
                    }
                }
            } else {
                string key = doc.Type;
                Util.Debug.Log(string.Format("Adding Dirty Doc, Type:{0} id:{1}" , doc.Type, key));
                // Dictionary indexing throws KeyNotFoundException if original has no entry under
                // this Type; a second dirty doc of the same Type overwrites the first with the
                // same entry.
                fields[key] = original.fields[key];
            }
		}
        #region Type-strict document accessors

		/// <summary>
		/// Returns null when the document is absent and never creates one. Only a found document is
		/// recorded as dirty, and only when apiParams is given with markDirtyDocs set.
		/// </summary>
		public T GetDocument<T>(ApiParams apiParams = null) 
			where T : Document, new()
		{
            T doc = fields.getSingletonValue<T>();
            if (doc != null && apiParams != null && apiParams.markDirtyDocs) 
            {
                apiParams.AddDirtyDoc(doc);
            }

			return doc;
		}

		/// <summary>
		/// Replaces the stored singleton of type T; the dirty mark follows the same apiParams rule
		/// as GetDocument.
		/// </summary>
		public void SetDocument<T>(ApiParams apiParams, T doc)
			where T : Document
		{
            fields.setSingletonValue<T>(doc);

			if (apiParams != null && apiParams.markDirtyDocs)
			{
				apiParams.AddDirtyDoc(doc);
			}
		}

		#endregion

		#region PlayerData Accessors

		/// <summary>
		/// A missing ID yields null and marks nothing. Marking happens on read, so a caller that
		/// only inspects a player still adds it to the dirty set when markDirtyDocs is on.
		/// </summary>
		public PlayerData GetTransformPlayerData(ApiParams apiParams, string playerID)
		{
            PlayerData playerData;
            players.TryGetValue(playerID, out playerData);

			if (playerData != null && apiParams != null && apiParams.markDirtyDocs) 
			{
				apiParams.AddDirtyDoc(playerData);
			}

			return playerData;
		}

		/// <summary>
		/// Returns one entry per requested ID in the same order, with null in place of IDs not
		/// found in players.
		/// </summary>
		public List<PlayerData> GetTransformPlayerDataList(ApiParams apiParams, List<string> playerIDs)
		{
			List<PlayerData> playerDataList = new List<PlayerData>();

			foreach(string playerId in playerIDs)
			{
				playerDataList.Add(GetTransformPlayerData(apiParams, playerId));
			}

			return playerDataList;
		}

		/// <summary>
		/// Lists the team's lineup players first, then its inventory players. Team, its lineup and
		/// its inventory are dereferenced, so all three must be set.
		/// </summary>
		public List<PlayerData> GetTransformPlayerDataList(ApiParams apiParams)
		{
			List<PlayerData> playerDataList = new List<PlayerData>();

			foreach(string playerId in team.lineup.players)
			{
				playerDataList.Add(GetTransformPlayerData(apiParams, playerId));
			}

			foreach(string playerId in team.inventory.players)
			{
				playerDataList.Add(GetTransformPlayerData(apiParams, playerId));
			}

			return playerDataList;
		}

		public void AddTransformPlayerData(ApiParams apiParams, PlayerData player)
		{
			// The template ID goes into the card collection before any check, so it is recorded
			// even when the player is then rejected as a dummy or a duplicate. The collection
			// document must already exist, which InitDocs ensures.
			this.GetDocument<CollectionInventory> (apiParams).Add (player.templateId);

            if (player._id == "DUMMY") {
                Util.Debug.Assert(false, "Attempt to add player card with Dummy Item id! " + player._id);
            } else if (!players.ContainsKey(player._id)) {
                players.Add(player._id, player);
                // Marked dirty without checking markDirtyDocs. Because apiParams is dereferenced
                // here, a null apiParams fails at this point.
                apiParams.AddDirtyDoc(player);
            } else {
                // something's wrong if gamestate already contains this player
                Util.Debug.Assert(false, "Gamestate already contains playerid: " + player._id);
            }


		}

		/// <summary>
		/// Adds the player to players first, then appends its ID to the team's inventory list with
		/// an empty team slot and raises OnPlayerAdded with false. The team is fetched through
		/// GetDocument, so it is marked dirty under the usual rule.
		/// </summary>
		public void AddTransformPlayerDataToInventory(ApiParams apiParams, PlayerData player)
		{
			AddTransformPlayerData(apiParams, player);
			TeamData team = GetDocument<TeamData>(apiParams);
			// A duplicate in the inventory list only asserts; by then the player has already been
			// added to players.
			if(!team.inventory.players.Contains(player._id)) 
			{
				player.teamid = team._id;
				player.teamSlot = TeamSlotType.None;
				team.inventory.players.Add(player._id);
				if (GameStateEvents.OnPlayerAdded != null) {
					GameStateEvents.OnPlayerAdded(player, team._id, false);
				}
			}
			else 
			{
				// something's wrong if gamestate already contains this player
				Util.Debug.Assert(false, "Inventory already contains playerid: " + player._id);
			}
		}

		/// <summary>
		/// Same order as the inventory variant, but it targets the lineup, leaves teamSlot
		/// unchanged and passes true to OnPlayerAdded.
		/// </summary>
		public void AddTransformPlayerDataToLineup(ApiParams apiParams, PlayerData player)
		{
			AddTransformPlayerData(apiParams, player);
			TeamData team = GetDocument<TeamData>(apiParams);
			if(!team.lineup.players.Contains(player._id)) 
			{
				player.teamid = team._id;
				team.lineup.players.Add(player._id);
				if (GameStateEvents.OnPlayerAdded != null) {
					GameStateEvents.OnPlayerAdded(player, team._id, true);
				}
			}
			else 
			{
				// something's wrong if gamestate already contains this player
				Util.Debug.Assert(false, "Lineup already contains playerid: " + player._id);
			}
		}

		/// <summary>
		/// Takes the team as an argument instead of using this state's team. The player is looked
		/// up through GetTransformPlayerData, so it is marked dirty before it is removed.
		/// </summary>
		public PlayerData RemoveTransformPlayer(ApiParams apiParams, string playerID, TeamData team)
		{
			PlayerData playerData = GetTransformPlayerData(apiParams, playerID);

			if (playerData == null)
			{
				throw new InvalidTransformationException("Player not found in GameState");
			}

            players.Remove(playerData._id);

			playerData.teamid = null;

			// Whichever list GetPlayerList returns, the ID leaves the team by being removed from
			// it; IList.Remove just returns false if the ID is not there.
			IList<string> playerList = team.GetPlayerList(playerID);

			playerList.Remove(playerID);

			// Subscribers run after the player is gone from players and from the team list, with
			// teamid already null.
			if (GameStateEvents.OnPlayerRemoved != null)
			{
				GameStateEvents.OnPlayerRemoved(playerData);
			}

			return playerData;
		}

		#endregion
	}
}
