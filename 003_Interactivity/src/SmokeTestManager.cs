using System;
using System.IO;
using UnityEngine;
using dalnevex.soccer;

/// <summary>
/// Runs the game under a scripted smoke test when SmokeTestData.json in the cache folder turns it
/// on: the tutorial system then plays Script instead of the tutorials, and the run's steps are
/// written to SmokeTest.log in the same folder. Off when the file is missing.
/// </summary>
public class SmokeTestManager : Manager<SmokeTestManager>
{
    private class SmokeTestData
    {
        public bool enabled = false;
        public ScreenTutorial Script = null;
    }

    private static string dataFilename = "SmokeTestData.json";
    private static string logFilename = "SmokeTest.log";

    private SmokeTestData _data;
    private string _logPath;
    private int _startTick;

    public static bool IsEnabled
    {
        get { return (_instance != null) && _instance._data.enabled; }
    }

    public override void Init()
    {
        string folder = Application.temporaryCachePath + "/";
        _data = GameMessageManager.ReadDataFromFile<SmokeTestData>(folder, folder + dataFilename, dataFilename);
        _logPath = folder + logFilename;
    }

    /// <summary>
    /// The tutorial script the smoke test plays.
    /// </summary>
    public static ScreenTutorial GetScript()
    {
        return Instance._data.Script;
    }

    public void Log(string message)
    {
        string line = string.Format("[{0}] {1}", DateTime.UtcNow.ToString("o"), message);
        Debug.Log(line, "smoketest");
        File.AppendAllText(_logPath, line + Environment.NewLine);
    }

    public void OnSmokeTestStart()
    {
        _startTick = Environment.TickCount;
        Log("SMOKE_TEST_START");
    }

    public void OnSmokeTestEnd()
    {
        Log(string.Format("SMOKE_TEST_END after {0} ms", Environment.TickCount - _startTick));
    }
}
