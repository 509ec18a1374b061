/*
 * Wraps a GameStateData together with the ApiParams used to read it. Its typed accessors call
 * GetDocument<T>(_apiParams) on the state at every access, so results come from the state and are
 * not cached here. Player documents go through the nested PlayerDataDictProxy, which reaches the
 * outer proxy's private state and ApiParams through DataDictProxy and forwards to the state's
 * GetTransformPlayerData methods.
 */
using System.Collections;
using System.Collections.Generic;

using dortelor.tech;

using ZendaTro;
using ZendaTro.RandomExtensions;
using ZendaTro.ClientDisplay;
using Newtonsoft.Json;

namespace ZendaTro
{
/// <summary>
/// Proxy class for a GameStateData object which presents some convenience methods
/// and accessors for that D structure.
/// </summary>
public class GameStateProxy
{
    private ApiParams _apiParams;
    private ITuningData _tuning;
    private GameStateData _state;

    public PlayerDataDictProxy players;

	/// <summary>
	/// apiParams may be null; then tuning is also null and every document lookup receives null
	/// ApiParams.
	/// </summary>
	public GameStateProxy (GameStateData state, ApiParams apiParams = null)
	{
        _state = state;
        _apiParams = apiParams;
        _tuning = apiParams != null ? apiParams.tuning : null;

        players = new PlayerDataDictProxy(this);
	}

    /// <summary>
    /// Holds only a reference to the owning GameStateProxy and reads that proxy's private fields
    /// through it, which a nested type is permitted to do.
    /// </summary>
    public abstract class DataDictProxy<T> where T : ZendaTro.Document
    {
        GameStateProxy _gameState;
        protected DataDictProxy(GameStateProxy state)
        {
            _gameState = state;
        }
        protected ApiParams _apiParams
        {
            get { return _gameState._apiParams; }
        }
        protected GameStateData _state
        {
            get { return _gameState._state; }
        }
    }

    public class PlayerDataDictProxy : DataDictProxy<PlayerData>
    {
        public PlayerDataDictProxy(GameStateProxy state)
            : base(state)
        {
        }

        /// <summary>
        /// Each access performs a fresh lookup on the state. The list overload and All return the
        /// lists that GetTransformPlayerDataList builds.
        /// </summary>
        public PlayerData this[string docid]
        {
            get { return _state.GetTransformPlayerData(_apiParams, docid); }
        }
        public List<PlayerData> this[List<string> playerIDs]
        {
            get { return _state.GetTransformPlayerDataList(_apiParams, playerIDs); }
        }
        public IList<PlayerData> All
        {
            get { return _state.GetTransformPlayerDataList(_apiParams); }
        }
    }

    public ApiParams apiParams
    {
        get
        {
            return _apiParams;
        }
    }
    public ITuningData tuning
    {
        get
        {
            return _tuning;
        }
    }

	public string id
	{
		get { return _state._id; }
		private set { }
	}

    public UserData user
    {
        get
        {
            return _state.GetDocument<UserData>(_apiParams);
        }
    }
    public TeamData userTeam
    {
        get
        {
            return _state.GetDocument<TeamData>(_apiParams);
        }
    }
    public MatchResultData matchResult
    {
        get
        {
            return _state.GetDocument<MatchResultData>(_apiParams);
        }
    }
    public CollectionInventory collection
    {
        get
        {
            return _state.GetDocument<CollectionInventory>(_apiParams);
        }
    }

    public ZendaTro.LadderRewardState ladderRewardState
    {
        get { return _state.GetDocument<ZendaTro.LadderRewardState>(_apiParams); }
    }

    public ZendaTro.RatingPromptState ratingPromptState
    {
        get { return _state.GetDocument<ZendaTro.RatingPromptState>(_apiParams); }
    }

    public ZendaTro.PurchaseHistoryData purchaseHistoryData
    {
        get { return _state.GetDocument<ZendaTro.PurchaseHistoryData>(_apiParams); }
    }

    /// <summary>
    /// Generic form of the typed accessors above, for document types without a dedicated property;
    /// T needs a parameterless constructor.
    /// </summary>
    public T GetDocument<T>() where T : Document, new()
    {
        return _state.GetDocument<T>(_apiParams);
    }

    /// <summary>
    /// Retrieve the player id of the lineup at the specified position
    /// of the user team.
    /// </summary>
    /// <param name="role">The role being select from.</param>
    /// <param name="playerTeam">Not used; the user team is always searched.</param>
    /// <returns>The id of the player in the role.</returns>
    public string GetPlayerIdForPosition( PlayerRole role, bool playerTeam)
    {
        TeamData team = userTeam;
        string playerId = team.lineup.players.Find( ( id )=>
        {
            return players[id].role == role;
        });
        return playerId == null ? string.Empty : playerId;
    }


	public void Validate()
	{
		_state.Validate();
	}

    public string ToJson()
    {
        return _state.Serialize(Formatting.Indented);
    }
}
}
