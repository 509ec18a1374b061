using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using dalnevex.soccer;
using dortelor.tech.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZendaTro;

// The tutorials, the options (sound and music switches, account recovery) and the debug
// tools, on a game booted as stubs/Player starts it against the server stand-in (its boot scene
// carries the TutorialManagerBehaviour). The screens these jobs need are given here as blank
// screens: the screens the tutorial steps wait on and the options screen with its switches and
// team code field.
public class ToolsTests : TestGame
{
    static readonly Scenes[] BlankScreens = { Scenes.MatchFlow, Scenes.MatchFlowCardSelect, Scenes.PostMatchFlow, Scenes.Customize };

    readonly string dataFolder = Directory.CreateTempSubdirectory("toolstests").FullName;
    readonly int port = FreePort();
    readonly SkyServer server;
    bool bootComplete;

    public ToolsTests()
    {
        server = SkyServer.Start(port);
        foreach (Scenes scene in BlankScreens)
        {
            Application.sceneContents[scene.ToString()] = () => BlankScreen<UIScreen>(scene).gameObject.SetActive(true);
        }
        Application.sceneContents[Scenes.Options.ToString()] = OptionsScreen;
        EventManager.AddListener<BootCompleteEvent>(OnBootComplete);
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (Scenes scene in BlankScreens.Append(Scenes.Options))
        {
            Application.sceneContents.Remove(scene.ToString());
        }
        EventManager.RemoveListener<BootCompleteEvent>(OnBootComplete);
        server.Dispose();
    }

    void OnBootComplete(BootCompleteEvent e, object target)
    {
        bootComplete = true;
    }

    /// <summary>
    /// Starts the game with the data folder (one install) as stubs/Player does, against this
    /// test's server.
    /// </summary>
    void Start(string folder = null)
    {
        Boot(port, folder ?? dataFolder);
    }

    /// <summary>
    /// Shows a screen as the game does and runs frames until its transition is over.
    /// </summary>
    static void Show(Scenes scene)
    {
        ScreenManager.Instance.ShowScreen(scene);
        Assert.True(RunFramesUntil(() => ScreenManager.Instance.CurrentScreen == scene && !ScreenManager.Instance.IsInTransition));
    }

    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent.transform);
        return part.AddComponent<T>();
    }


    /// <summary>
    /// The options screen: the music, sound and alert switches (on, as the scene has them), the
    /// credits text, the sandbox button and the team code widget with its input field.
    /// </summary>
    static void OptionsScreen()
    {
        UIScreen_Options options = BlankScreen<UIScreen_Options>(Scenes.Options);
        foreach (string toggle in new[] { "MusicToggle", "SFXToggle", "AlertToggle" })
        {
            Toggle part = Part<Toggle>(options.gameObject, toggle);
            part.isOn = true;
            SetField(options, toggle, part);
        }
        SetField(options, "CreditsText", Part<TMPro.TextMeshProUGUI>(options.gameObject, "Credits"));
        SetField(options, "SandboxButton", new GameObject("Sandbox"));
        RecoverTeamWidget widget = Part<RecoverTeamWidget>(options.gameObject, "TeamCode");
        SetField(widget, "TeamCode", Part<InputField>(widget.gameObject, "Field"));
        SetField(options, "TeamCode", widget);
        options.gameObject.SetActive(true);
    }

    static GameStateManager Game
    {
        get { return Manager<GameStateManager>.Instance; }
    }

    static string TutorialStateFile
    {
        get { return Path.Combine(Application.persistentDataPath, "UserTutorialState.json"); }
    }

    // ------------------------------------------------------------------ tutorials

    /// <summary>
    /// Runs frames until the tutorial dialog that a step shows is up, closes it with its button and
    /// runs frames until the modal-dialog screen is down.
    /// </summary>
    static void CloseTutorialDialog()
    {
        Assert.True(RunFramesUntil(() => ModalDialogManager.Instance.IsDialogActive()));
        ModalDialog_Tutorial tutorial = ModalDialogManager.Instance.GetDialog().GetComponentInChildren<ModalDialog_Tutorial>();
        tutorial.GetButtons()[0].button.OnPointerClick(null);
        Assert.True(RunFramesUntil(() => !ModalDialogManager.Instance.GetDialog().GetSceneActiveState()));
    }

    [Fact]
    public void ANewTeamStartsOnTheTutorialsScreenAndItsStepsAdvanceOnScreenEventsAndAreKept()
    {
        Start();
        Assert.True(TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
        Assert.NotNull(TutorialManagerBehaviour.GetInitialScreenOverride());
        Assert.Equal(Scenes.Splash, ScreenManager.Instance.CurrentScreen);
        Assert.False(TutorialManagerBehaviour.IsTutorialComplete("Interactivity"));

        // The first match: each step shows its tutorial dialog when its screen is left and is done
        // when the dialog is closed.
        Show(Scenes.MatchFlow);
        Show(Scenes.MatchFlowCardSelect);
        Assert.False(TutorialManagerBehaviour.IsTutorialComplete("Interactivity"));
        CloseTutorialDialog();
        Assert.True(TutorialManagerBehaviour.IsTutorialComplete("Interactivity"));
        Assert.False(TutorialManagerBehaviour.IsTutorialComplete("SelectPlayer_1"));
        Show(Scenes.PostMatchFlow);
        CloseTutorialDialog();
        Show(Scenes.Customize);
        CloseTutorialDialog();
        Assert.True(TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B"));
        Assert.False(TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B_2"));
        Assert.True(RunFramesUntil(() => File.Exists(TutorialStateFile) && File.ReadAllText(TutorialStateFile).Contains("PostMatch_B_2\"")));

        // The second start reads the state back and opens the screen of the step it is at.
        Start();
        Assert.Equal(Scenes.Customize, ScreenManager.Instance.CurrentScreen);
        Assert.True(TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B"));
        Assert.True(TutorialManagerBehaviour.IsTutorialSequenceFlowActive());

        Show(Scenes.MatchFlow);
        CloseTutorialDialog();
        Assert.True(TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B_2"));
        Assert.False(TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
        Assert.Null(TutorialManagerBehaviour.GetInitialScreenOverride());
    }

    [Fact]
    public void AStateSavedByAnOlderTutorialVersionStartsSkipped()
    {
        File.WriteAllText(Path.Combine(dataFolder, "UserTutorialState.json"), "{\"_currentTutorial\":\"Interactivity\",\"_completedTutorials\":[],\"Version\":1.0,\"_skip\":false}");
        Start();
        Assert.True(TutorialManagerBehaviour.IsTutorialComplete("Interactivity"));
        Assert.False(TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
        Assert.Null(TutorialManagerBehaviour.GetInitialScreenOverride());
        Assert.Contains("\"_skip\":true", File.ReadAllText(TutorialStateFile));
    }

    static ScreenTutorials ShippedTutorials()
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<ScreenTutorials>(File.ReadAllText(Path.Combine(RepoFolder(), "003_Interactivity/StreamingAssets/bbsoccer/screentutorials.json")));
    }

    [Fact]
    public void TheUserStateGoesToTheFirstUnfinishedTutorialFromTheCurrentOneAndKeepsItsProgressInJson()
    {
        ScreenTutorials tutorials = ShippedTutorials();
        UserTutorialLocalState state = new UserTutorialLocalState(false, UserTutorialLocalState.CURRENT_TUTORIAL_VERSION);
        Assert.Equal("Interactivity", state.GetCurrentTutorial(tutorials));

        // A later one done first leaves the current one; finishing the current one passes over it.
        Assert.True(state.CompleteTutorial("SelectPlayer_1", tutorials));
        Assert.Equal("Interactivity", state.GetCurrentTutorial(tutorials));
        Assert.True(state.CompleteTutorial("Interactivity", tutorials));
        Assert.Equal("PostMatch_B", state.GetCurrentTutorial(tutorials));
        Assert.False(state.CompleteTutorial("Interactivity", tutorials));

        UserTutorialLocalState read = Newtonsoft.Json.JsonConvert.DeserializeObject<UserTutorialLocalState>(Newtonsoft.Json.JsonConvert.SerializeObject(state));
        Assert.Equal("PostMatch_B", read.GetCurrentTutorial(tutorials));
        Assert.True(read.IsTutorialComplete("SelectPlayer_1"));
        Assert.Equal(UserTutorialLocalState.CURRENT_TUTORIAL_VERSION, read.Version);

        UserTutorialLocalState skipped = new UserTutorialLocalState(true, 0);
        Assert.Null(skipped.GetCurrentTutorial(tutorials));
        Assert.Empty(skipped.GetTriggerTutorials(tutorials));
    }

    [Fact]
    public void TheTutorialDataReaderKeepsTheDefaultsOfWhatATutorialLeavesOutAndSkipsUnknownKeys()
    {
        ScreenTutorials tutorials = Newtonsoft.Json.JsonConvert.DeserializeObject<ScreenTutorials>(
            "{\"SequenceKey\":\"A\",\"Sequences\":{\"A\":[\"One\",\"Two\"],\"B\":[\"Two\"]},\"Tutorials\":{" +
            "\"One\":{\"Note\":{\"Nested\":[1,{\"ShowScreen\":\"Store\"}]},\"ShowScreen\":\"Main\",\"ScreenTrigger\":{\"Trigger_OnScreenTransitionInComplete\":\"Main\"},\"Script\":[{\"Call\":[{\"Log\":{}}]}]}," +
            "\"Two\":{\"AutoMarkComplete\":false,\"LoopCount\":3,\"Trigger_OnTutorialEvent\":[\"OnCode\",\"Play\"]}}}");
        Assert.Equal(new[] { "One", "Two" }, tutorials.Sequence);
        ScreenTutorial one = tutorials.Tutorials["One"];
        Assert.Equal("Main", one.ShowScreen);
        Assert.Equal("Main", one.ScreenTrigger[TutorialTrigger.Trigger_OnScreenTransitionInComplete]);
        Assert.Single(one.Script);
        Assert.True(one.AutoMarkComplete);
        Assert.Equal(1, one.LoopCount);
        Assert.False(tutorials.Tutorials["Two"].AutoMarkComplete);
        Assert.Equal(3, tutorials.Tutorials["Two"].LoopCount);
        Assert.Equal(-1, tutorials.Tutorials["Two"].InventoryModifer);
        Assert.Equal(TutorialEventType.OnCode, tutorials.Tutorials["Two"].Trigger_OnTutorialEvent.EventType);
        Assert.Equal("Play", tutorials.Tutorials["Two"].Trigger_OnTutorialEvent.EventData);
        tutorials.SequenceKey = "B";
        Assert.Equal(new[] { "Two" }, tutorials.Sequence);
    }

    // ------------------------------------------------------------------ options

    [Fact]
    public void TheMusicAndSoundSwitchesAreKeptAcrossStarts()
    {
        Start();
        Show(Scenes.Options);
        UIScreen_Options options = ScreenManager.Instance.GetScreen<UIScreen_Options>();
        GetField<Toggle>(options, "MusicToggle").isOn = false;
        options.BTN_Music_OnClick();
        GetField<Toggle>(options, "SFXToggle").isOn = false;
        options.BTN_SFX_OnClick();
        Assert.Equal(0f, AudioController.GetCategory("Music").Volume);
        Assert.False(AudioController.IsPlaying("Boot"));

        Start();
        Show(Scenes.Options);
        options = ScreenManager.Instance.GetScreen<UIScreen_Options>();
        Assert.False(GetField<Toggle>(options, "MusicToggle").isOn);
        Assert.False(GetField<Toggle>(options, "SFXToggle").isOn);
        Assert.True(GetField<Toggle>(options, "AlertToggle").isOn);

        GetField<Toggle>(options, "MusicToggle").isOn = true;
        options.BTN_Music_OnClick();
        GetField<Toggle>(options, "SFXToggle").isOn = true;
        options.BTN_SFX_OnClick();
        Assert.Equal(1f, AudioController.GetCategory("Music").Volume);
        Assert.True(AudioController.IsPlaying("Boot"));
        Assert.Equal(1, PlayerPrefs.GetInt("SFXState"));

        // Music paused while the game was in the background plays again when it comes back.
        new GameObject("Audio_Global");
        AudioController.PauseMusic(0f);
        ManagerBehaviour.Instance.gameObject.SendMessage("OnApplicationPause", true);
        ManagerBehaviour.Instance.gameObject.SendMessage("OnApplicationPause", false);
        Assert.True(AudioController.IsPlaying("Boot"));
    }

    /// <summary>
    /// Asks the server for the team of a code as the options screen's team code field does (its
    /// OnSumit, which also puts up a waiting spinner through ModalDialogManager) and runs frames
    /// until the answer is in.
    /// </summary>
    static int Recover(string typed, out GameStateData gameState)
    {
        int error = -1;
        GameStateData recovered = null;
        SkyApiSports.GetSkyClient().StartCoroutine(SkyApiSports.AccountRecovery(UserIdentityType.email, typed.Trim().ToUpper(), (iError, state) =>
        {
            error = iError;
            recovered = state;
        }));
        Assert.True(RunFramesUntil(() => error != -1));
        gameState = recovered;
        return error;
    }

    [Fact]
    public void TheTeamsCodeRecoversItsTeamOnAnotherInstallAndAnUnknownCodeIsRefused()
    {
        Start();
        Assert.True(RunFramesUntil(() => Game.GetTeamPrivateCode() != string.Empty));
        string team = Game.GetLocalTeamId();
        string code = Game.GetTeamPrivateCode();

        Start(Directory.CreateTempSubdirectory("toolstests").FullName);
        Assert.True(RunFramesUntil(() => Game.GetTeamPrivateCode() != string.Empty));
        Assert.NotEqual(team, Game.GetLocalTeamId());
        Show(Scenes.Options);
        Assert.Equal(Game.GetTeamPrivateCode(), GetField<InputField>(GetField<RecoverTeamWidget>(ScreenManager.Instance.GetScreen<UIScreen_Options>(), "TeamCode"), "TeamCode").text);

        GameStateData gameState;
        Assert.Equal(1, Recover("NOSUCHCODE", out gameState));
        Assert.Null(gameState);

        Assert.Equal(0, Recover(" " + code.ToLowerInvariant() + " ", out gameState));
        Assert.Equal(team, gameState.GetDocument<TeamData>(null)._id);

        // Accepting the success message: the recovered team replaces the local one and the game
        // boots again with it (the reboot clears the dialogs of the boot scene's ModalDialogManager
        // and sets a layer on the screens' camera).
        bootComplete = false;
        TutorialManagerBehaviour.Skip();
        Game.LoadGamestateFromServer(gameState);
        Game.Reboot();
        Assert.True(RunFramesUntil(() => bootComplete));
        Assert.Equal(team, Game.GetLocalTeamId());
        Assert.Equal(code, Game.GetTeamPrivateCode());
        Assert.False(TutorialManagerBehaviour.IsTutorialSequenceFlowActive());
    }

    // ------------------------------------------------------------------ debug tools

    [Fact]
    public void TheDebugMenusEntriesAndSubmenusRunTheirActions()
    {
        GameObject holder = new GameObject("DebugMenu");
        holder.SetActive(false);
        GUIDebugMenu menu = holder.AddComponent<GUIDebugMenu>();
        menu.PlatformSettingsList = new List<GUIDebugMenuDisplaySettings>();
        holder.SetActive(true);
        Assert.Same(menu, GUIDebugMenu.GetDebugMenu());

        GUIDebugMenuEntrySubmenu root = menu.GetRootMenu();
        GUIDebugMenuEntrySubmenu tools = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Tools", menu, root));
        menu.AddMenu(root, tools);
        object chosen = null;
        GUIDebugMenuEntry speed = new GUIDebugMenuEntry(new GUIDebugMenuItemDefinition
        {
            label = "Speed", parentMenu = menu, parentItem = tools, queryCurrentValue = entry => 1, updateCallback = value => chosen = value
        });
        GUIDebugMenuEntrySubmenu.QueryCurrentValue(tools).Add(speed);

        Assert.Equal(new GUIDebugMenuEntry[] { tools }, (List<GUIDebugMenuEntry>)root.GetCurrentValue());
        tools.OnChange(tools);
        Assert.Same(tools, menu.GetActiveSubmenu());
        speed.OnChange(2);
        Assert.Equal(2, chosen);
        Assert.Equal(1, speed.GetCurrentValue());
        Assert.Equal(menu.DisplaySettings.guiElementHeight, speed.GetHeight());
        Assert.Same(root, tools.GetRootMenuItem());
        Assert.Same(tools, menu.PopActiveSubmenu());
        Assert.Null(menu.GetActiveSubmenu());
        UnityEngine.Object.DestroyImmediate(holder);
    }

    [Fact]
    public void TheCommandExecutorCallsTheNamedMethodWithItsArgumentsParsed()
    {
        int resultCode;
        Assert.Null(DebugCommandExecutor.Execute("DebugMenuConfiguration.TestMethod(a, 2.5, 3);", out resultCode));
        Assert.Equal(0, resultCode);
        Assert.Equal(Path.Combine("a", "b"), DebugCommandExecutor.Execute("System.Runtime:System.IO.Path.Combine(a,b);", out resultCode));
        Assert.Equal(0, resultCode);

        // Not terminated, no such method, or another number of arguments: nothing runs.
        foreach (string command in new[] { "DebugMenuConfiguration.TestMethod(a, 2.5, 3)", "DebugMenuConfiguration.NoMethod(a, 2.5, 3);", "DebugMenuConfiguration.TestMethod(a, 2.5);" })
        {
            Assert.Null(DebugCommandExecutor.Execute(command, out resultCode));
            Assert.Equal(-1, resultCode);
        }
    }

    [Fact]
    public void TheSandboxsDebugTransformsChangeTheTeam()
    {
        Start();
        GameStateProxy user = Game.GetGameStateProxy(TeamType.User);
        int lineup = user.userTeam.lineup.players.Count;
        int players = user.players.All.Count;

        Game.DoTransform(TransformApi.__DebugCreateBronzePlayer);
        // The sandbox's player button takes each rank by name; the tuning holds a template of each.
        for (ItemRank rank = ItemRank.Silver; rank <= ItemRank.Legend; rank++)
        {
            Game.DoTransform<TransformApi.CreatePlayerParams>(TransformApi.__DebugCreatePlayer, new TransformApi.CreatePlayerParams() { role = PlayerRole.KPR, rank = rank });
        }
        Assert.Equal(players + 8, user.players.All.Count);

        Game.DoTransform(TransformApi.__DebugClearUnusedCards);
        Assert.Equal(lineup, user.players.All.Count);
        Assert.All(user.players.All, player => Assert.Contains(player._id, user.userTeam.lineup.players));

        Game.DoTransform(TransformApi.__DebugClearEnergy);
        Assert.Equal(0, user.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(Game.tuning).energyLevel);

        // The transforms are sent to the server as any other and kept there.
        int sendError = -1;
        bool valid = false;
        Game.SendCurrentTransactionToServer("Sandbox", (error, isValid, transactionID) => { sendError = error; valid = isValid; });
        Assert.True(RunFramesUntil(() => sendError != -1));
        Assert.Equal(0, sendError);
        Assert.True(valid);
    }
}
