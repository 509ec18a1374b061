using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using dalnevex.soccer;
using UnityEngine;
using Xunit;
using ZendaTro;

// The tests' start of the game: as stubs/Player starts it (Player.LoadBootScene, Player.RunUntilBoot)
// against the server stand-in on a free loopback port, or a new team made without a server. The game
// keeps its state in statics (the engine's objects, the event listeners, the managers and other
// singletons), so each test starts and ends with Unload, which leaves them as a new process has them.
public abstract class TestGame : IDisposable
{
    public const int FrameLimit = 600;

    protected TestGame()
    {
        Unload();
    }

    public virtual void Dispose()
    {
        Unload();
    }

    /// <summary>
    /// The server stand-in, the player and the engine stand-in find the repository above the current
    /// folder, wherever the tests are built.
    /// </summary>
    [ModuleInitializer]
    internal static void RunInTheRepository()
    {
        Directory.SetCurrentDirectory(RepoFolder());
    }

    public static string RepoFolder([CallerFilePath] string here = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", ".."));
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static object Static(Type type, string name)
    {
        return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>
    /// Ends the last start as the process' end would: no scene object, no coroutine, no listener of
    /// the game (a test's own stay until it removes them), no manager or singleton that a start
    /// made, no saved tutorial state in memory, no queued callback and no listed billing item is left.
    /// </summary>
    public static void Unload()
    {
        foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(root);
        }
        foreach (IList listeners in ((IDictionary)Static(typeof(EventManager), "_listeners")).Values)
        {
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                Delegate listener = (Delegate)listeners[i].GetType().GetField("listener").GetValue(listeners[i]);
                if (listener.Method.DeclaringType.Assembly != typeof(TestGame).Assembly)
                {
                    listeners.RemoveAt(i);
                }
            }
        }
        foreach (Type type in typeof(GameStateManager).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Manager<>)))
        {
            IManager manager = (IManager)Static(type.BaseType, "_instance");
            if (manager != null)
            {
                manager.OnDestroy();
                manager.Terminate();
            }
        }
        SetStatic(typeof(GeneralRewardManager), "_Instance", null);
        SetStatic(typeof(CupViewModel), "_Instance", null);
        SetStatic(typeof(TournamentManager), "_Instance", null);
        SetStatic(typeof(ModalDialogManager), "_instance", null);
        CupModeSim.ClearOpponentGameStateData();
        SetStatic(typeof(TutorialManagerBehaviour), "userState", null);
        TutorialManagerBehaviour.screenTutorials = null;
        SetStatic(typeof(MatchResultsFileCache), "_cache", null);
        SetStatic(typeof(GameMessageManager), "fileWithPath", null);
        ((IList)Static(typeof(dortelor.tech.Loom), "_queued")).Clear();
        ((ConcurrentQueue<Action>)Static(typeof(BestHTTP.HTTPUpdateDelegator), "finished")).Clear();
        SkyApiSports.OnError = null;
        dalnevex.soccer.Analytics.Terminate();
        SetStatic(typeof(Unibiller), "items", null);
        Application.streamingAssetsPath = null;
    }

    /// <summary>
    /// Loads the boot scene as stubs/Player does for the install in dataFolder, with the shipped
    /// streaming assets copied into it and BuildConfig.json pointed at port.
    /// </summary>
    public static void LoadBootScene(string dataFolder, int port)
    {
        Unload();
        Player.LoadBootScene(dataFolder);
        string shipped = Path.Combine(Application.dataPath, "StreamingAssets");
        string streamingAssets = Path.Combine(dataFolder, "StreamingAssets");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(streamingAssets, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.WriteAllText(copy, File.ReadAllText(file).Replace("127.0.0.1:5080", "127.0.0.1:" + port));
        }
        Application.streamingAssetsPath = streamingAssets;
    }

    /// <summary>
    /// Boots the install in dataFolder (a new install when null) against the server on port until
    /// BootCompleteEvent.
    /// </summary>
    public static GameStateManager Boot(int port, string dataFolder = null)
    {
        LoadBootScene(dataFolder ?? Directory.CreateTempSubdirectory("game").FullName, port);
        Assert.True(Player.RunUntilBoot(FrameLimit));
        return Manager<GameStateManager>.Instance;
    }

    /// <summary>
    /// Boots a new install and waits until the server has accepted its new team (it answers with
    /// the team's private code).
    /// </summary>
    public static GameStateManager BootNewTeam(int port)
    {
        GameStateManager game = Boot(port);
        Assert.True(RunFramesUntil(() => game.GetTeamPrivateCode() != string.Empty));
        return game;
    }

    /// <summary>
    /// A new team as the boot makes it when the server has none, without a server.
    /// </summary>
    public static GameStateManager NewTeam()
    {
        Unload();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        Application.temporaryCachePath = Path.Combine(Application.persistentDataPath, "cache");
        new GameObject(DebugManager.GameObjectName).AddComponent<DebugManager>();
        dortelor.game.BuildConfig.Load();
        Sky.TuningCache.Instance.Init();
        Sky.TuningCache.Instance.PopulateLocalTuningCache();
        Sky.TuningCache.Instance.LoadCachedTuningFromDisk();
        GameStateManager game = Manager<GameStateManager>.Instance;
        game.OnTuningLoaded(Sky.TuningCache.Instance.tuningData);
        game.LoadGamestateFromServer(null);
        return game;
    }

    /// <summary>
    /// Runs frames of the booted game, in real time so that the server's replies come in, until
    /// done() or the frame limit; returns done().
    /// </summary>
    public static bool RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < FrameLimit && !done(); frame++)
        {
            Thread.Sleep(15);
            Application.RunFrame(0.015f);
        }
        return done();
    }

    /// <summary>
    /// Sends the transforms made so far as the game's interval send does; true when the server
    /// stand-in, replaying them, accepts the result.
    /// </summary>
    public static bool ServerAccepts(GameStateManager game)
    {
        bool? accepted = null;
        game.SendCurrentTransactionToServer("Test", (error, valid, id) => accepted = error == 0 && valid);
        return RunFramesUntil(() => accepted.HasValue) && accepted.Value;
    }

    public static int Balance(GameStateManager game, CurrencyType type)
    {
        int amount;
        game.GetGameStateProxy(TeamType.User).user.currency.balance.TryGetValue(type, out amount);
        return amount;
    }

    public static int Energy(GameStateManager game)
    {
        return game.GetGameStateProxy(TeamType.User).user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(game.tuning).energyLevel;
    }

    /// <summary>
    /// The server stand-in in a process of its own, as the README starts it, once it listens.
    /// </summary>
    public static Process StartServerProcess(int port)
    {
        Process server = Process.Start(new ProcessStartInfo("dotnet", "\"" + typeof(SkyServer).Assembly.Location + "\" " + port) { RedirectStandardOutput = true });
        ManualResetEventSlim listening = new ManualResetEventSlim();
        server.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.StartsWith("SkyServer listening")) listening.Set(); };
        server.BeginOutputReadLine();
        Assert.True(listening.Wait(TimeSpan.FromSeconds(60)));
        return server;
    }

    /// <summary>
    /// A screen as its scene gives it (a "Root_" object with a canvas), without art.
    /// </summary>
    public static T BlankScreen<T>(Scenes scene) where T : UIScreen
    {
        GameObject root = new GameObject("Root_" + scene);
        root.SetActive(false);
        root.AddComponent<Canvas>();
        T screen = root.AddComponent<T>();
        screen.SceneType = scene;
        return screen;
    }

    public static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static T GetField<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// Presses the refill button of the energy dialog that is up; returns the dialog.
    /// </summary>
    public static UI_Modal_Dialog PressEnergyRefill()
    {
        UI_Modal_Dialog dialog = ModalDialogManager.Instance.GetDialog();
        dialog.transform.Find("ModalDialogBox/ButtonListVertical/Energy_Refill_Button(Clone)").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
        return dialog;
    }
}
