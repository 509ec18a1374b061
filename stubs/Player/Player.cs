// Stands in for the host (the engine's player): does the engine's part of starting the game and no
// more. It sets the data folders, loads the boot scene (LoadBootScene: the objects the boot scene
// carries, which the game finds by name or type, with dalnevex.soccer.MainBootstrap, the
// Sky.SkyClient that SkyApiSports finds and the TutorialManagerBehaviour that runs the tutorial)
// and runs frames until the game raises BootCompleteEvent (exit code 0) or the frame limit is
// reached (exit code 1). The game's log goes to the console.
// Scenes and prefabs are not written: a prefab field the code uses holds a blank placeholder object
// carrying the component the field is typed as (or that the code takes from it) and the parts the code
// reads, and the one scene the boot needs the content of, the
// interactivity scene, is given to the engine stand-in (Application.sceneContents). The screens'
// scenes are not: ScreenManager records a screen asked for; only the modal-dialog screen, which the
// boot scene's ModalDialogManager shows message boxes and dialogs on, is in the boot scene.
//
// Arguments: [data folder (persistentDataPath, the cache in its cache folder; default: a folder under
// the temp folder)] [frame limit]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Player
{
    const int DefaultFrameLimit = 3000;
    const int FrameMilliseconds = 15;

    static bool bootComplete;

    public static int Main(string[] args)
    {
        string dataFolder = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Path.GetTempPath(), "soccer-player");
        int frameLimit = args.Length > 1 ? int.Parse(args[1]) : DefaultFrameLimit;

        LoadBootScene(dataFolder);
        Console.WriteLine("Player: data " + Application.dataPath + ", persistent data " + Application.persistentDataPath);

        if (RunUntilBoot(frameLimit))
        {
            Console.WriteLine("Player: boot complete after " + Time.frameCount + " frames");
            return 0;
        }
        Console.WriteLine("Player: no boot complete within " + frameLimit + " frames");
        return 1;
    }

    /// <summary>
    /// Sets the data folders (the saved data in dataFolder; the game's data is the engine stand-in's
    /// own find, the repository's 003_Interactivity) and creates the boot scene's objects; returns the one with MainBootstrap, which
    /// boots from the next frame on.
    /// </summary>
    public static GameObject LoadBootScene(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Application.temporaryCachePath = Path.Combine(dataFolder, "cache");

        bootComplete = false;
        EventManager.RemoveListener<BootCompleteEvent>(OnBootComplete);
        EventManager.AddListener<BootCompleteEvent>(OnBootComplete);

        new GameObject(DebugManager.GameObjectName).AddComponent<DebugManager>();
        ScreenManager screens = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        screens.UICamera = Child(screens.gameObject, "UICamera").AddComponent<Camera>();

        GameObject cards = new GameObject("CardManager");
        cards.SetActive(false);
        CardManager cardManager = cards.AddComponent<CardManager>();
        foreach (string field in new[] { "PlayerCardLargePrefab", "PlayerCardMatchFlowPrefab", "PlayerCardMiniPrefab" })
        {
            SetField(cardManager, field, CardPrefab(field));
        }
        cards.SetActive(true);

        // The tutorial manager finds its camera child and its back button listener in Awake.
        GameObject tutorials = new GameObject("TutorialManager");
        tutorials.SetActive(false);
        new GameObject("TutorialCamera").AddComponent<Camera>().transform.SetParent(tutorials.transform);
        tutorials.AddComponent<BackButtonListener>();
        tutorials.AddComponent<TutorialManagerBehaviour>();
        tutorials.SetActive(true);

        LoadModalDialogs();

        Application.sceneContents["Interactivity"] = LoadInteractivityScene;

        GameObject boot = new GameObject("Boot");
        boot.AddComponent<Sky.SkyClient>();
        boot.AddComponent<dalnevex.soccer.MainBootstrap>();
        return boot;
    }

    /// <summary>
    /// The ModalDialogManager with its back button listener and the placeholder prefabs it instantiates
    /// (the energy, gold and bucks dialogs' extra buttons with the texts it sets; the custom dialogs:
    /// tutorial, ratings, waiting spinner, offer pack, trophy rewards, energy purchase bonus), and the
    /// modal-dialog screen, which registers with ScreenManager when the boot binds the loaded screens,
    /// with the parts its code reads: the button prefab, the button lists, the texts, the decorators
    /// (the battery ones with the game and event energy bars), the close button, the dialog box and the
    /// parent of custom dialogs.
    /// </summary>
    static void LoadModalDialogs()
    {
        GameObject dialogs = new GameObject("ModalDialogManager");
        dialogs.SetActive(false);
        dialogs.AddComponent<BackButtonListener>();
        ModalDialogManager manager = dialogs.AddComponent<ModalDialogManager>();
        SetField(manager, "Energy_Refill_Button", ButtonPrefab("Energy_Refill_Button", "TextMeshPro Text", "CostText").gameObject);
        SetField(manager, "Energy_Movie_Button", ButtonPrefab("Energy_Movie_Button").gameObject);
        SetField(manager, "Energy_Wait_Button", ButtonPrefab("Energy_Wait_Button", "WaitTimeText").gameObject);
        SetField(manager, "Gold_OfferWall_Button", ButtonPrefab("Gold_OfferWall_Button").gameObject);
        SetField(manager, "Bucks_Movie_Button", ButtonPrefab("Bucks_Movie_Button").gameObject);
        ModalDialog_Tutorial tutorial = DialogPrefab<ModalDialog_Tutorial>("Dialog_Tut_Prefab", "Button");
        foreach (string field in new[] { "Title", "TopMessage", "BottomMessage", "ButtonText" })
        {
            SetField(tutorial, field, Part(tutorial.gameObject, "Dialog_Tut_Prefab/" + field).AddComponent<TMPro.TextMeshProUGUI>());
        }
        SetField(manager, "Dialog_Tut_Prefab", tutorial.gameObject);
        SetField(manager, "RatingsDialogPrefab", DialogPrefab<UI_Custom_Modal_Dialog>("RatingsDialog", "CloseButton").gameObject);
        SetField(manager, "WaitingSpinnerDialogPrefab", DialogPrefab<ModalDialog_WaitingSpinner>("WaitingSpinnerDialog").gameObject);
        UI_Custom_Modal_Dialog offer = DialogPrefab<UI_Custom_Modal_Dialog>("StoreOfferPackDialog", "CloseButton", "BuyButton");
        if (offer.GetComponent<StoreOfferViewModel>() == null)
        {
            SetField(offer.gameObject.AddComponent<StoreOfferViewModel>(), "BuyButton", offer.GetButtons()[1].button);
        }
        SetField(manager, "StoreOfferPackDialogPrefab", offer.gameObject);
        ModalDialog_DailyTrophy trophy = DialogPrefab<ModalDialog_DailyTrophy>("TrophyRewardsDialog", "CloseButton");
        SetField(trophy, "PlaceRewardViews", new RewardCardView[0]);
        SetField(manager, "TrophyRewardsDialogPrefab", trophy.gameObject);
        ModalDialog_EnergyExtensionPurchaseBonus bonus = DialogPrefab<ModalDialog_EnergyExtensionPurchaseBonus>("EnergyPurchaseBonusDialog", "OkButton", "ProceedButton", "CancelButton");
        foreach (string field in new[] { "OkButtonLayout", "ConfirmationButtonLayout" })
        {
            SetField(bonus, field, Part(bonus.gameObject, "EnergyPurchaseBonusDialog/" + field));
        }
        SetField(bonus, "ProceedButton", bonus.GetButtons()[1].button);
        SetField(manager, "EnergyPurchaseBonusDialogPrefab", bonus.gameObject);
        dialogs.SetActive(true);

        GameObject screen = new GameObject("Root_ModalDialog");
        screen.SetActive(false);
        screen.AddComponent<Canvas>();
        screen.AddComponent<Animation>();
        UI_Modal_Dialog dialog = screen.AddComponent<UI_Modal_Dialog>();
        dialog.SceneType = Scenes.ModalDialog;
        SetField(dialog, "GenericModalButtonPrefab", ButtonPrefab("GenericModalButton"));
        GameObject box = Child(screen, "ModalDialogBox");
        SetField(dialog, "DialogBoxParent", screen);
        SetField(dialog, "ModalDialogBox", box);
        SetField(dialog, "TitleText", Child(box, "TitleText").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(dialog, "MessageText", Child(box, "MessageText").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(dialog, "ButtonListHorizontal", Child(box, "ButtonListHorizontal"));
        SetField(dialog, "ButtonListVertical", Child(box, "ButtonListVertical"));
        GameObject grid = Child(box, "ButtonListGrid");
        grid.AddComponent<UnityEngine.UI.GridLayoutGroup>();
        SetField(dialog, "ButtonListGrid", grid);
        GameObject decorator = Child(box, "DecoratorObject");
        SetField(dialog, "DecoratorObject", decorator);
        foreach (string field in new[] { "BatteryGameDecoratorObject", "BatteryEventDecoratorObject", "GoldDecoratorObject", "BucksDecoratorObject", "TrophyDecoratorObject" })
        {
            SetField(dialog, field, Child(decorator, field));
        }
        dialog.gameEnergy = EnergyBar(decorator.transform.Find("BatteryGameDecoratorObject").gameObject, ZendaTro.EnergyType.GameEnergy);
        dialog.eventEnergy = EnergyBar(decorator.transform.Find("BatteryEventDecoratorObject").gameObject, ZendaTro.EnergyType.EventEnergy);
        // The close button closes the dialog, as the scene wires it.
        UnityEngine.UI.Button close = Child(box, "CloseButton").AddComponent<UnityEngine.UI.Button>();
        close.onClick.AddListener(dialog.ForceClose);
        SetField(dialog, "CloseButton", close);
        screen.SetActive(true);
    }

    /// <summary>
    /// A blank placeholder prefab carrying a button and its labels (by default one, "Text").
    /// </summary>
    static UnityEngine.UI.Button ButtonPrefab(string name, params string[] labels)
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        if (prefab.GetComponent<UnityEngine.UI.Button>() == null)
        {
            prefab.AddComponent<UnityEngine.UI.Button>();
            foreach (string label in labels.Length > 0 ? labels : new[] { "Text" })
            {
                Part(prefab, name + "/" + label).AddComponent<TMPro.TextMeshProUGUI>();
            }
        }
        return prefab.GetComponent<UnityEngine.UI.Button>();
    }

    /// <summary>
    /// A blank placeholder prefab carrying the custom dialog T and its buttons, each of which closes
    /// the dialog; the first one also answers the back button.
    /// </summary>
    static T DialogPrefab<T>(string name, params string[] buttons) where T : UI_Custom_Modal_Dialog
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        if (prefab.GetComponent<T>() != null)
        {
            return prefab.GetComponent<T>();
        }
        T dialog = prefab.AddComponent<T>();
        UI_Custom_Modal_Dialog.CustomButton[] customButtons = new UI_Custom_Modal_Dialog.CustomButton[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            customButtons[i] = new UI_Custom_Modal_Dialog.CustomButton();
            customButtons[i].button = Part(prefab, name + "/" + buttons[i]).AddComponent<UnityEngine.UI.Button>();
        }
        SetField(dialog, "Buttons", customButtons);
        SetField(dialog, "BackButton", buttons.Length > 0 ? customButtons[0].button : null);
        return dialog;
    }

    /// <summary>
    /// An energy bar of the modal-dialog screen with the parts it reads: the slider, the energy
    /// text and the flash and full-recharge animations.
    /// </summary>
    static EnergyBarPercentage EnergyBar(GameObject parent, ZendaTro.EnergyType type)
    {
        EnergyBarPercentage bar = Child(parent, type + "Bar").AddComponent<EnergyBarPercentage>();
        bar.ActiveEnergy = type;
        SetField(bar, "slider", Child(bar.gameObject, "Slider").AddComponent<UnityEngine.UI.Slider>());
        SetField(bar, "energyText", Child(bar.gameObject, "EnergyText").AddComponent<TMPro.TextMeshProUGUI>());
        SetField(bar, "energyFlash", Child(bar.gameObject, "EnergyFlash").AddComponent<Animation>());
        SetField(bar, "fullRecharge", Child(bar.gameObject, "FullRecharge").AddComponent<Animation>());
        return bar;
    }

    /// <summary>
    /// The interactivity scene's root, which the game loads during the boot: the manager and one child
    /// per mini-game, named as MatchFlowData.MomentNames.
    /// </summary>
    static void LoadInteractivityScene()
    {
        GameObject interactivity = new GameObject("Root_Interactivity");
        interactivity.SetActive(false);
        foreach (string moment in new HashSet<string>(ZendaTro.MatchFlowData.MomentNames.Values))
        {
            new GameObject(moment).transform.SetParent(interactivity.transform);
        }
        interactivity.tag = "GameScriptObject";
        interactivity.AddComponent<Interactivity.InteractivityManager>().GenericPlayerDbg = GenericPlayer();
        Child(interactivity, "temp");
        Child(interactivity, "temp_nis");
        GameObject shared = Child(interactivity, "SharedObjects");
        Child(Child(shared, "CutsceneCameraRig"), "Camera").AddComponent<BloomAndDOF>();
        GameObject hud = Child(shared, "InteractiveCanvas");
        Child(hud, "FeedbackLabel").AddComponent<TMPro.TextMeshProUGUI>();
        Child(hud, "ScoreDisplay").AddComponent<TMPro.TextMeshProUGUI>();
        Child(hud, "WhiteOutPanel");
        Child(hud, "TimerSprite").AddComponent<UnityEngine.UI.Image>();
        GameObject wind = Child(hud, "WindIndicator");
        wind.AddComponent<WindIndicatorControl>();
        wind.AddComponent<Animation>();
        LoadShootingGame(interactivity.transform.Find(ZendaTro.MatchFlowData.MomentNames[ZendaTro.MatchFlowData.Moment.Shoot]).gameObject);
        interactivity.SetActive(true);
    }

    /// <summary>
    /// The shooting game's objects: its script with the kicker, the goalies, the kick-to point,
    /// the target positions and the placeholder prefabs of the ball and the target; its camera.
    /// </summary>
    static void LoadShootingGame(GameObject game)
    {
        GameObject camera = Child(Child(game, "root"), "Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<BloomAndDOF>();
        camera.AddComponent<CameraBlend>();
        Child(camera, "Windfx");
        Interactivity.ShootingGameScript script = game.AddComponent<Interactivity.ShootingGameScript>();
        script.Kicker = Child(game, "Kicker");
        script.Kicker.AddComponent<Animator>();
        Interactivity.BallKicker2 kicker = script.Kicker.AddComponent<Interactivity.BallKicker2>();
        kicker.maxHeightObject = kicker.highHeightObject = kicker.centreHeightObject = kicker.bottomHeightObject = Child(game, "Net");
        script.OpponentGoalie = Child(game, "OpponentGoalie");
        script.OpponentGoalie.AddComponent<Animator>();
        script.PlayerGoalie = Child(game, "PlayerGoalie");
        script.PlayerGoalie.AddComponent<Animator>();
        script.KickToPosObject = Child(game, "KickToPos");
        script.TargetPositions = Child(game, "TargetPositions");
        Child(script.TargetPositions, "TargetPosition0");
        script.BallHitDecalObj = Child(game, "BallHitDecal");
        script.Target = Resources.Load<GameObject>("Target");
        script.BallPrefab = Resources.Load<GameObject>("Ball");
        if (script.BallPrefab.GetComponent<Interactivity.Ball>() == null)
        {
            script.BallPrefab.tag = "Ball";
            foreach (string trail in new[] { "trail_default", "trail_slow", "trail_med", "trail_fast" })
            {
                Part(script.BallPrefab, "Ball/" + trail);
            }
            script.BallPrefab.AddComponent<Rigidbody>();
            script.BallPrefab.AddComponent<Interactivity.Ball>();
        }
    }

    /// <summary>
    /// The generic player model the mini-games put on their characters outside a match: a
    /// placeholder prefab with its animator, its skinned mesh and its skeleton.
    /// </summary>
    static GameObject GenericPlayer()
    {
        GameObject prefab = Resources.Load<GameObject>("GenericPlayerDbg");
        if (prefab.GetComponent<Animator>() == null)
        {
            prefab.AddComponent<Animator>();
            Part(prefab, "GenericPlayerDbg/mesh").AddComponent<SkinnedMeshRenderer>();
            Part(prefab, "GenericPlayerDbg/skeleton");
        }
        return prefab;
    }

    /// <summary>
    /// Runs frames, each given the real time since the last one so that waits and HTTP replies line
    /// up, until BootCompleteEvent or frameLimit frames; onFrame (may be null) runs after each frame.
    /// </summary>
    public static bool RunUntilBoot(int frameLimit, Action onFrame = null)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 0; !bootComplete && frame < frameLimit; frame++)
        {
            Thread.Sleep(FrameMilliseconds);
            float deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Application.RunFrame(deltaTime);
            if (onFrame != null)
            {
                onFrame();
            }
        }
        return bootComplete;
    }

    static void OnBootComplete(BootCompleteEvent e, object target)
    {
        bootComplete = true;
    }

    /// <summary>
    /// A blank placeholder prefab (as the engine stand-in's Resources.Load gives) carrying a
    /// PlayerCardView and the parts its Awake reads: five stat rows (an animated row holding the name
    /// and value labels), the glow image and the loading sprite.
    /// </summary>
    static PlayerCardView CardPrefab(string name)
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        if (prefab.GetComponent<PlayerCardView>() != null)
        {
            return prefab.GetComponent<PlayerCardView>();
        }
        prefab.SetActive(false);
        PlayerCardView card = prefab.AddComponent<PlayerCardView>();
        PlayerCardView.PlayerStat[] stats = new PlayerCardView.PlayerStat[5];
        for (int i = 0; i < stats.Length; i++)
        {
            GameObject row = Part(prefab, name + "/Stat" + i);
            row.AddComponent<Animator>();
            stats[i] = new PlayerCardView.PlayerStat();
            stats[i].Name = Part(row, name + "/Stat" + i + "/Name").AddComponent<TMPro.TextMeshProUGUI>();
            stats[i].Value = Part(row, name + "/Stat" + i + "/Value").AddComponent<TMPro.TextMeshProUGUI>();
        }
        SetField(card, "Stats", stats);
        SetField(card, "CardGlowImage", Part(prefab, name + "/Glow").AddComponent<UnityEngine.UI.Image>());
        Texture2D texture = new Texture2D(4, 4);
        SetField(card, "loadingSprite", Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero));
        return card;
    }

    static GameObject Part(GameObject parent, string path)
    {
        GameObject part = Resources.Load<GameObject>(path);
        part.transform.SetParent(parent.transform);
        return part;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static void SetField(object target, string name, object value)
    {
        Type type = target.GetType();
        while (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
        {
            type = type.BaseType;
        }
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
