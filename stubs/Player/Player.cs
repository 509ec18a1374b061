// Stands in for the host (the engine's player): does the engine's part of starting the game and no
// more. It sets the data folders, creates the boot scene's object (dalnevex.soccer.MainBootstrap,
// with the Sky.SkyClient that the boot scene carries and SkyApiSports finds) and runs frames until
// the game raises BootCompleteEvent (exit code 0) or the frame limit is reached (exit code 1). The
// game's log goes to the console.
//
// Arguments: [data folder (persistentDataPath; default: a folder under the temp folder)] [frame limit]
using System;
using System.Diagnostics;
using System.IO;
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
        Directory.CreateDirectory(dataFolder);

        Application.dataPath = Path.Combine(FindRepoFolder(), "003_Interactivity");
        Application.streamingAssetsPath = Path.Combine(Application.dataPath, "StreamingAssets");
        Application.persistentDataPath = dataFolder;
        Console.WriteLine("Player: data " + Application.dataPath + ", persistent data " + Application.persistentDataPath);

        EventManager.AddListener<BootCompleteEvent>(OnBootComplete);

        GameObject boot = new GameObject("Boot");
        boot.AddComponent<Sky.SkyClient>();
        boot.AddComponent<dalnevex.soccer.MainBootstrap>();

        // Each frame is given the real time since the last one, so waits and HTTP replies line up.
        Stopwatch clock = Stopwatch.StartNew();
        int frame = 0;
        while (!bootComplete && frame < frameLimit)
        {
            Thread.Sleep(FrameMilliseconds);
            float deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Application.RunFrame(deltaTime);
            frame++;
        }

        if (bootComplete)
        {
            Console.WriteLine("Player: boot complete after " + frame + " frames");
            return 0;
        }
        Console.WriteLine("Player: no boot complete within " + frameLimit + " frames");
        return 1;
    }

    static void OnBootComplete(BootCompleteEvent e, object target)
    {
        bootComplete = true;
    }

    static string FindRepoFolder()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
            {
                if (Directory.Exists(Path.Combine(folder.FullName, "003_Interactivity")))
                {
                    return folder.FullName;
                }
            }
        }
        return Directory.GetCurrentDirectory();
    }
}
