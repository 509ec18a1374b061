/*
 * Simulates matchmaking as an overlay. OnSetup saves and disables global input, then schedules
 * DoOpponentAdd and a repeating CycleShield. DoOpponentAdd places one globe marker per attempt and
 * reschedules itself until no players are left to find. It then speeds up the shield cycling and
 * schedules FinishedSearching, which restores input, hides the overlay and fires the model's close
 * callback. The SetupParams model cached by UIScreen.Setup holds the shared count. All timers are
 * named method strings, so renaming these methods breaks the scheduling.
 */
using System;
using UnityEngine;

public class UIOverlay_FindOpponents : UIOverlay
{
    // For fake functionality when no server is in place.
    [SerializeField]
    private float FakeWaitTime = 0.01f;
    /// <summary>
    /// A roll in [0, 1] at or below this value counts as a failed attempt while fails remain. At
    /// 0.95, about 19 in 20 unforced attempts fail.
    /// </summary>
    [SerializeField]
    private float FakeFailChance = 0.95f;
    [SerializeField]
    private float FakeConnectionDelay = 2.0f;
    /// <summary>
    /// This value is copied into FailsRemaning each time the overlay transitions in. Once that
    /// budget reaches zero, every unforced attempt succeeds.
    /// </summary>
    [SerializeField]
    private int FakeMaxNumFailedConnections = 500;

    [DynamicAsset("dortelor/ui/OpponentGlobe", "GlobeHolder")]
    private GlobeBehaviour Globe;
    [SerializeField]
    private LogoShield Shield;

    // Gotta keep track of how many times we fail, adding a new opponent might fail more than once
    private int FailsRemaning;

    /// <summary>
    /// Set in OnFirstTimeInitialize from the game state tuning data; CycleShield reads its
    /// palettes.
    /// </summary>
    private ZendaTro.TextureDBData texturedb;

    // Stores the current global input enabled state so we can restore it later
    private bool _cachedGlobalInputEnabled = true;

    protected override void Awake() 
	{
		base.Awake();
    }

    public override void OnFirstTimeInitialize()
    {
        dalnevex.soccer.GameStateManager gameStateManager = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;
        texturedb = gameStateManager.tuning.texturedb;
        base.OnFirstTimeInitialize();
    }

    protected override void OnPreTransitionIn()
    {
        // Resets the failure budget on every showing, so each search starts with the full
        // allowance.
        FailsRemaning = FakeMaxNumFailedConnections;
        base.OnPreTransitionIn();
    }

    public override void OnPreTransitionOut()
    {
        base.OnPreTransitionOut();
    }

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
    }

    /// <summary>
    /// Stopping and rewinding makes the shield animation restart from its beginning on each cycle.
    /// Random.Range with int bounds excludes the upper bound, so any palette index from 0 to
    /// Count-1 can be picked.
    /// </summary>
    private void CycleShield()
    {
        Shield.gameObject.animation.Stop();
        Shield.gameObject.animation.Rewind();

        string colorSetKey = texturedb.paletteIdList[UnityEngine.Random.Range(0, texturedb.paletteIdList.Count)];
        Shield.AssignColorSet(texturedb.Palettes[colorSetKey]);

        Shield.gameObject.animation.Play();

        AudioController.Play("TeamShieldSonar");
    }

    private void DoOpponentAdd()
    {
        // Requires that Setup was called with a SetupParams; the cast fails for any other model
        // type.
        SetupParams setupParams = GetCachedModel<SetupParams>();

        // This will stall becaase they keep failing, and the matchmaker is securing the final straw
        bool forceSucess = (setupParams.PlayersLeftToFind == 1) && !setupParams.Matchmaker.IsComplete();

        // Because && binds tighter than ||, the fail branch runs whenever forceSucess holds,
        // whatever FailsRemaning is. Otherwise it runs only when the roll is at or below
        // FakeFailChance and fails remain. Only the other branch decrements PlayersLeftToFind.
        if (forceSucess || (UnityEngine.Random.Range(0.0f, 1.0f) <= FakeFailChance) && FailsRemaning > 0)
        {
            Globe.PlaceMarker(false); // Nope, we're sold out.
            FailsRemaning--;
        }
        else
        {
            Globe.PlaceMarker(true); //beep beep

            setupParams.PlayersLeftToFind--;
        }

        // Each attempt schedules the next one FakeWaitTime later, until the count drops to zero or
        // below.
        if (setupParams.PlayersLeftToFind > 0)
        {
            Invoke("DoOpponentAdd", FakeWaitTime);
        }
        else
        {
            // The cancel removes the 0.15 s repeat started in OnSetup before a new one starts at
            // once with a 0.3 s interval. Without it, both repeats would run together.
            CancelInvoke("CycleShield");
            InvokeRepeating("CycleShield", 0.0f, 0.3f);
            Invoke("FinishedSearching", FakeConnectionDelay);
        }
    }

    private void FinishedSearching()
    {
        Debug.Assert(ScreenManager.Initialized);
        ScreenManager screenManager = ScreenManager.Instance;

        // Restore prior global input state
        screenManager.ToggleGlobalInput(_cachedGlobalInputEnabled);

        // Passing true to CallCloseCB clears the callback after it runs, so it fires at most once
        // per SetupParams.
        screenManager.HideOverlay<UIOverlay_FindOpponents>(UIScreen.DEFAULT_TRANSITION_OUT, null);
        GetCachedModel<SetupParams>().CallCloseCB(true);
        // Stops the repeating shield animation and sound started when the last player was found.
        CancelInvoke("CycleShield");
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        // Example: with FakeConnectionDelay 2.0, the first attempt and the first shield cycle both
        // come 1.0 s after setup.
        Invoke("DoOpponentAdd", FakeConnectionDelay / 2.0f);
        InvokeRepeating("CycleShield", FakeConnectionDelay / 2.0f, 0.15f);
        Debug.Assert(ScreenManager.Initialized);
        ScreenManager screenManager = ScreenManager.Instance;

        // The current state is saved before input is disabled, so FinishedSearching can put back
        // whatever was set before.
        _cachedGlobalInputEnabled = screenManager.IsGlobalInputEnabled();

        screenManager.ToggleGlobalInput(false);
        
    }

    /// <summary>
    /// Model handed to Setup. DoOpponentAdd counts PlayersLeftToFind down, and FinishedSearching
    /// passes Matchmaker to CloseCallback.
    /// </summary>
    public class SetupParams : IModel
    {

        public IMatchmaker Matchmaker;
        public Action<IMatchmaker> CloseCallback;
        public int PlayersLeftToFind;

        public SetupParams(IMatchmaker matchmaker)
        {
            Id = "FindOpponentsSetupParams";
            Matchmaker = matchmaker;
            CloseCallback = null;
            // With a null matchmaker the count is 0. The first DoOpponentAdd then places one
            // marker and goes straight to the finishing branch.
            PlayersLeftToFind = (matchmaker != null) ? matchmaker.GetNumOpponents() : 0;
        }

        public string Id { get; set; }

        /// <summary>
        /// Invokes the callback, if one is set, with this model's matchmaker. When clearAfterCall
        /// is true, the callback is dropped afterwards.
        /// </summary>
        public void CallCloseCB(bool clearAfterCall)
        {
            if (CloseCallback != null)
            {
                CloseCallback(Matchmaker);
            }
            if (clearAfterCall)
            {
                CloseCallback = null;
            }
        }
    }
}
