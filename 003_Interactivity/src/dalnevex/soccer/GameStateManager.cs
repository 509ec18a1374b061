/*
 * Keeps the local user's and the current opponent's game state, each wrapped in a proxy, and sends
 * state changes through a TransformManager whose queued transforms the TransactionManager posts to
 * the server. Init sets the JSON settings and the per-team slots, OnTuningLoaded builds the
 * TransformManager, and LoadGamestateFromServer then installs the user state (or creates a new
 * team), prepares the opponent slot and raises GameStateManagerInitializedEvent. Queued transforms
 * are flushed on a timer in LateUpdate, on pause and on quit. On resume the app restores audio,
 * syncs time with the server, then records a resume transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using ZendaTro;
using ZendaTro.Util;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using dortelor.game;
using Sky;

namespace dalnevex.soccer
{
  public class GameStateManager : Manager<GameStateManager>,
    ISubmitTransform
  {
    /// <summary>
    /// One slot per TeamType value below SIZE, indexed by casting the enum; the User slot is filled
    /// by LoadGameState, the Opponent slot by InitClientGameState or SetOpponentState.
    /// </summary>
    private GameStateManagerData[] gameStateManagerData;
    private TransformManager TransformManager;
    public ITuningData tuning;
    /// <summary>
    /// Unscaled seconds since the last interval check; LateUpdate resets it to zero each time the
    /// threshold is crossed.
    /// </summary>
    private float intervalElapsedTime = 0.0f;
    public TransactionManager TransactionManager
    {
      get;
      set;
    }
    /// <summary>
    /// Set only when a pause was handled with a game state loaded, so the resume branch runs once
    /// per handled pause.
    /// </summary>
    private bool WasApplicationPaused = false;

    /// <summary>
    /// Readiness depends on tuning alone, which OnTuningLoaded stores; until then LateUpdate
    /// returns early.
    /// </summary>
    protected override bool IsInitialized()
    {
      return this.tuning != null;
    }

    public override void Init()
    {
      // Initialize managers
      this.TransactionManager = new TransactionManager();

      // Json Serialization settings - keep synchronized with BaseTransformTests.::OverrideSerializationSettings
      JsonSerializerSettings serializerSettings =
          SerializerSettings.CreateWriterInstance(TypeNameHandling.Auto,
          System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
      // The writer uses TypeNameHandling.Auto, so type names are written where the runtime type
      // differs from the declared one; the reader gets EventDataConverter for event data.
      JsonSerializerSettings deserializerSettings = SerializerSettings.CreateReaderInstance();
      deserializerSettings.Converters.Add(new Sky.EventDataConverter());
      SkySerializer.SetJsonSerializerSettings(serializerSettings, deserializerSettings);

      // clear out any current notifications
      this.CancelAllNotifications();

      // Initialize our game state
      gameStateManagerData = new GameStateManagerData[(int)TeamType.SIZE];
      // Each slot starts with null state and null proxy until its Init runs.
      for (int i = 0; i < (int)TeamType.SIZE; i++)
      {
        gameStateManagerData[i] = new GameStateManagerData();
      }
    }

    public override void OnStart()
    {
      EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
      base.OnStart();
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
      EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
      SkyApiSports.OnError -= this.OnSkyError;
    }

    private void OnScreenLoadComplete(ScreenLoadComplete e, object target)
		{
			// Removing before adding keeps a single OnSkyError subscription even when several
			// screens finish loading.
			SkyApiSports.OnError -= this.OnSkyError;
			SkyApiSports.OnError += this.OnSkyError;
		}

    public int GetDataVersion()
    {
      // Stays -1 when no user state is loaded; otherwise the user state's DataVersion.
      int result = -1;

      if (this.gameStateManagerData[(int)TeamType.User].gameStateData != null)
        result = this.gameStateManagerData[(int)TeamType.User].gameStateData.DataVersion;

      return result;
    }

    public void OnTuningLoaded(ITuningData tuning)
    {
      ZendaTro.Util.Debug.output += (string s) => { Debug.Log(s, "tuning"); };
      ApiParams apiParams = new ApiParams() { tuning = tuning };
      apiParams.consumeIds = false;
      this.tuning = tuning;
      // TransactionManager is created in Init, so Init must run before this; the TransformManager
      // is then rebuilt with the tuning, its signature and the library hash.
      TransactionManager.Init();
      TransformManager = new TransformManager();
      TransformManager.InitParams initParams = new TransformManager.InitParams()
      {
        tuning = tuning,
        tuningSignature = Sky.TuningCache.Instance.tuningSignature,
        DLLHash = dortelor.game.BuildConfig.ZendaTroLibHash
      };
      this.TransformManager.Init(initParams);
    }

    public void OnVersionUpdated()
    {
      GameStateProxy proxy = this.GetGameStateProxy(TeamType.User);
      // Any answer other than Unanswered is recorded again as No, with the current games played
      // and a response time of zero.
      if (proxy.ratingPromptState.response != RatingPromptState.Response.Unanswered)
      {
        TransformApi.RatingResponseParams rrp = new TransformApi.RatingResponseParams();
        rrp.gamesPlayed = proxy.userTeam.record.GamesPlayed;
        rrp.response = RatingPromptState.Response.No;
        rrp.responseTime = 0L;
        this.DoTransform<TransformApi.RatingResponseParams>(TransformApi.UpdateRatingResponse, rrp);
      }
    }

    public void ResetTransactionManager()
    {
      this.TransactionManager.Reset();
    }

    public void Reboot()
    {
      // The sync-error reboot runs first, then the reset prepares an empty transaction.
      this.TransactionManager.SyncErrorReboot();

      // Initialize the transaction manager for the next transaction
      ResetTransactionManager();
    }

    public void SendCurrentTransactionToServer(string postReason, System.Action<int, bool, string> scriptCallback = null)
    {
      // Does nothing when TransactionManager is null; postReason labels what triggered the send.
      if (this.TransactionManager != null)
      {
        // Send the transaction to the server
        this.TransactionManager.SendToServer(this.TransformManager, postReason, scriptCallback);
      }
    }

    public override void LateUpdate()
    {
      if(!Initialized)
        return;

      intervalElapsedTime += Time.unscaledDeltaTime;
      // Example: with TransactionSyncTimeSeconds at 5, the check fires on the first frame after 5
      // unscaled seconds; it sends only if transforms are queued and resets the timer either way.
      // Unscaled time keeps counting while timeScale is 0.
      if (intervalElapsedTime > this.tuning.clientdisplay.TransactionSyncTimeSeconds)
      {
        if (TransformManager.HasTransforms())
        {
          this.SendCurrentTransactionToServer("Interval");
        }
        intervalElapsedTime = 0.0f;
      }
    }

    /// <summary>
    /// Endless coroutine: every `seconds` it waits until the end of that frame before sending, if
    /// transforms are queued; the caller must stop it.
    /// </summary>
    public IEnumerator WaitToSendTransaction(float seconds, int minTransforms)
    {
      while (true) {
        yield return new WaitForSeconds(seconds);
        if (TransformManager.HasTransforms()) {
          yield return new WaitForEndOfFrame();
          this.SendCurrentTransactionToServer("Interval");
        }
      }
    }

    public GameStateProxy GetGameStateProxy(TeamType t)
    {
      // Null until that slot's state has been set.
      return this.gameStateManagerData[(int)t].proxy;
    }

    public void SetOpponentState(GameStateData gs)
    {
      this.gameStateManagerData[(int)TeamType.Opponent].gameStateData = gs;
    }

    public string GetPlayerMaterialId(PlayerData player)
    {
      if (player == null)
      {
        return string.Empty;
      }
      // An empty teamid is treated as the local team.
      string id = string.IsNullOrEmpty(player.teamid) ? GetLocalTeamId() : player.teamid;

      TeamData team = GetTeam(id);
      Debug.Assert(!String.IsNullOrEmpty(team.paletteId));  // gracefully handle fat fingers by game designers
      Debug.Assert(!String.IsNullOrEmpty(team.textureId));  // gracefully handle fat fingers by game designers
      // Example: textureId "kitA" with a null paletteId gives "kitA_".
      return team.textureId + "_" + (team.paletteId == null ? string.Empty : team.paletteId);
    }

    // can only access current opponent and home team
    public TeamData GetTeam(string id)
    {
      // Only the user and opponent proxies are searched; the first slot whose team _id matches
      // wins, else null.
      for (int i = 0; i < (int)TeamType.SIZE; ++i)
      {
        if (this.gameStateManagerData[i].proxy.userTeam._id == id)
          return this.gameStateManagerData[i].proxy.userTeam;
      }
      return null;
    }

    public TeamData GetMyTeamData()
    {
      return this.GetGameStateProxy(TeamType.User).userTeam;
    }

    public string GetLocalTeamId()
    {
      GameStateData state = this.gameStateManagerData[(int)TeamType.User].gameStateData;
      // Null when no user state has been loaded.
      return state == null ? null : state.GetDocument<TeamData>()._id;
    }

    public void InitClientGameState()
    {
      // Replaces the opponent slot with a fresh empty state, overriding any opponent set earlier.
      gameStateManagerData[(int)TeamType.Opponent].Init(GameStateData.CreateEmpty(), this.tuning);
    }

    public void LoadGameState(GameStateData state)
    {
      // The TransformManager gets the state before the user slot wraps the same object in a proxy;
      // OnTuningLoaded must have run so the TransformManager exists.
      TransformManager.SetGameState(state);
      gameStateManagerData[(int)TeamType.User].Init(state, this.tuning);
    }
    public override void OnApplicationQuit()
    {
      Debug.Log("GameStateManager: OnApplicationQuit - Sending Transaction");
      this.SetLocalNotifications();
      this.SendCurrentTransactionToServer("OnApplicationQuit");
    }

    public void ReEnableAudio()
    {
      // Sometimes we can be preloading, and no audio object has been placed. 
      if (UnityEngine.GameObject.Find("Audio_Global") == null)
      {
        return;
      }
      // Turn back on anything that may have been turned off.
      bool musicEnable = UnityEngine.PlayerPrefs.GetInt("MusicState") == 1;
      if (!musicEnable)
      {
        AudioController.StopMusic();
      }
      if (AudioController.IsMusicPaused())
      {
        AudioController.UnpauseAll(0.0f);
        AudioController.UnpauseMusic(0.0f);
      }
      // After unpausing, a game still paused via timeScale 0 has its music stopped.
      if (UnityEngine.Time.timeScale == 0)
      {
        AudioController.StopMusic();
      }
      AudioController.EnableMusic(musicEnable);

      bool sfxEnable = UnityEngine.PlayerPrefs.GetInt("SFXState") == 1;
      AudioController.MuteSound(!sfxEnable);
    }

    public override void OnApplicationPause(bool enteringPause)
    {
      //Prevent these from being called too early
      if (TransactionManager != null && gameStateManagerData != null && gameStateManagerData[0].gameStateData != null)
      {
        Debug.Log("dev: OnApplicationPause " + DateTime.UtcNow + " enteringPause=" + enteringPause.ToString() + " WasApplicationPaused=" + WasApplicationPaused.ToString());
        if (enteringPause)
        {
          //only do something if we have a gamestate
          DoTransform(TransformApi.ApplicationPause);
          this.SetLocalNotifications();
          this.SendCurrentTransactionToServer("OnApplicationPause");
          WasApplicationPaused = true;
        }
        else if (WasApplicationPaused)
        {
          ReEnableAudio();
          CancelAllNotifications();

          //only do something if we have a gamestate
          WasApplicationPaused = false;

          // The resume transform runs in the sync callback whatever error it reports, so it
          // follows the time sync.
          CoroutineManager.StartCoroutine(SkyApiSports.SyncTimeWithServer((error) =>
					{
						DoTransform(TransformApi.ApplicationResume);
					})
				);
        }
      }
    }

    private void CancelAllNotifications()
    {
    }

    private void SetLocalNotifications()
    {
      Debug.Log("GameStateManager: OnApplicationPause - finished local notifications");
    }

    private void createLocalNotification(System.DateTime notifTime, string action, string body)
    {
    }

    //####################################################################
    // Optimistic rewards should be on all the time.
    public bool isVideoRewardsOptimistic()
    {
      int configOptimisticVideos = tuning.rewardgenerator.MaxOptimisticVideos;
			int optimisticVideosCount = gameStateManagerData[(int)TeamType.User].gameStateData.GetDocument<OptimisticRewardState>().optimisticVideoRequests.Count<VideoRequest>();
      return (optimisticVideosCount < configOptimisticVideos);
    }
    // Post-Game rewards should be day-by-day flagged.
    public bool isPostGameVideoRewardEnabled()
    {
			// Reads the flag from the user state's OptimisticRewardState document; requires a
			// loaded user state.
			bool isEnabled = gameStateManagerData[(int)TeamType.User].gameStateData.GetDocument<OptimisticRewardState>().postGameRewardEnabled;
      return isEnabled;
    }

    private GameStateManagerData GetGameStateManagerData(bool useClientStateData)
    {
      GameStateManagerData result;

      // True selects the opponent slot, false the user slot.
      if (useClientStateData)
        result = this.gameStateManagerData[(int)TeamType.Opponent];
      else
        result = this.gameStateManagerData[(int)TeamType.User];

      return result;
    }

    public void UpdateTeamPrivateCode(string privateCode)
    {
      // Sets the code directly on the user's UserData document; no transform is recorded.
      var userData = this.gameStateManagerData[(int)TeamType.User].gameStateData.GetDocument<UserData>();
      userData.privateCode = privateCode;
    }

    public string GetTeamPrivateCode()
    {
      // Returns empty when there is no user state or the stored code is null or empty.
      if(this.gameStateManagerData[(int)TeamType.User] != null
        && this.gameStateManagerData[(int)TeamType.User].gameStateData != null)
      {
        string code = this.gameStateManagerData[(int)TeamType.User].gameStateData.GetDocument<UserData>().privateCode;
        if(code != null && code != "")
          return code;
      }
      return string.Empty;
    }
    
    public void LoadGamestateFromServer(GameStateData state)
    {
      if (state != null)
      {
        // Takes the game state that we received from the server and makes it the ClientGameState
        this.LoadGameState(state);
        Debug.Log("Loaded server game state at sequence " + state.sequence);
      }
      else
      {
        // If we didn't receive a game state, then the server doesn't have a team for this player, so create a new team
        Debug.Log("Didn't find a gamestate on the server.  Creating new team");

        // An empty state is loaded first so the CreateNewTeam transform has a state to act on; the
        // team is then sent to the server right away.
        this.LoadGameState(GameStateData.CreateEmpty());

        MainBootstrap.StartEvent("CreateNewTeam");

       
        var createTeamParams = new TransformApi.CreateNewTeamParams();
        // Starter players are drawn from a grab bag built from the starter pack's player
        // distributions.
        createTeamParams.players = new GrabBagItemPool<PlayerType>(tuning.cardpacks.StarterPack.Dists.Players);
        createTeamParams.doGiveCurrency = true;
        this.DoTransform(ZendaTro.TransformApi.CreateNewTeam, createTeamParams);

        MainBootstrap.EndEvent("CreateNewTeam");
        Manager<GameStateManager>.Instance.SendCurrentTransactionToServer("LoadGamestateFromServer");

        
      }

      //create our proxy objects
      this.InitClientGameState();

      InterfaceInjector.Initialize(this.TransformManager, this.GetGameStateProxy(TeamType.User), tuning);

      EventManager.Raise(new GameStateManagerInitializedEvent());
    }

    private void OnSkyError(SkyApiSports.ErrorCode code, Newtonsoft.Json.Linq.JObject responseNode)
    {
      // Sky API errors are shown through the TransactionManager's server error box.
      this.TransactionManager.ShowServerErrorMessageBox(code, responseNode);
    }


    public void DoTransform(Action<ApiParams, GameStateData> f)
    {
      // Only this overload tolerates a missing TransformManager; the other overloads need
      // OnTuningLoaded to have run.
      if (TransformManager != null)
      {
        TransformManager.DoTransform(f);
      }
    }

    public void DoTransform<T1>(Action<ApiParams, GameStateData, T1> f, T1 p1) where T1 : TransformApi.IParams 
    {
      TransformManager.DoTransform<T1>(f, p1);
    }

    public RETURN DoTransformWithResult<RETURN, T1>(Func<ApiParams, GameStateData, T1, RETURN> f, T1 p1) where T1 : TransformApi.IParams
    {
      return TransformManager.DoTransformWithResult<RETURN, T1>(f,p1);
    }

    public RETURN DoTransformWithResult<RETURN>(Func<ApiParams, GameStateData, RETURN> f)
    {
      return TransformManager.DoTransformWithResult<RETURN>(f);
    }

    /// <summary>
    /// Pairs one team's game state with a GameStateProxy built from it.
    /// </summary>
    private class GameStateManagerData
    {
      private GameStateData _gameStateData;
      public GameStateProxy proxy;
      public ITuningData _tuning;

      public GameStateData gameStateData
      {
        get
        {
          return _gameStateData;
        }
        set
        {
          // The proxy is rebuilt only when a different object is assigned; assigning the same
          // state keeps the existing proxy.
          if (_gameStateData != value)
          {
            _gameStateData = value;
            ApiParams p = new ApiParams();
            p.tuning = this._tuning;
            // The proxy's ApiParams get consumeIds, markDirtyDocs and addToDocIds all set to
            // false.
            p.consumeIds = p.markDirtyDocs = p.addToDocIds = p.consumeIds = false;
            proxy = new GameStateProxy(value, p);
          }
        }
      }

      public void Init(GameStateData state, ITuningData tuning)
      {
        // Tuning must be stored before the state, because the setter copies _tuning into the new
        // proxy's ApiParams.
        this._tuning = tuning;
        this.gameStateData = state;
      }
    }
  }
}
