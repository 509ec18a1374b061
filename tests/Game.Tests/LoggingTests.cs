/*
 * Drives the global Debug logger, set up for the editor platform, and captures both of its
 * outputs: the engine's log callback, which receives the formatter's text, and Debug.OnLog, which
 * receives a fixed type, tag and message form. Each test calls Initialize, then Listen, then logs,
 * and ends with Dispose.
 */
using System.Collections.Generic;
using PelveVio;
using UnityEngine;
using Xunit;

public class LoggingTests
{
    /// <summary>
    /// Lets every tag through except "Hidden", which FilteredMessageReachesNeither uses to drop a
    /// message.
    /// </summary>
    class TagFilter : IFilter
    {
        public bool CanDisplayMessage(string tag, LogType type, string message) { return tag != "Hidden"; }
    }

    /// <summary>
    /// Produces "type|tag|message", so a warning tagged Ref reads Warning|Ref|offside.
    /// </summary>
    class ShortFormatter : IFormatter
    {
        public string FormatMessage(string tag, string message, LogType type) { return type + "|" + tag + "|" + message; }
    }

    static (List<string> console, List<string> listeners) Listen()
    {
        // Only this test's thread: a request of an earlier test may still log from the thread pool.
        int thread = System.Environment.CurrentManagedThreadId;
        var console = new List<string>();
        var listeners = new List<string>();
        // Each console entry is prefixed with its LogType, so Log|Game|kick off is stored as
        // Log:Log|Game|kick off.
        Application.RegisterLogCallback((condition, stack, type) => { if (System.Environment.CurrentManagedThreadId == thread) console.Add(type + ":" + condition); });
        global::Debug.OnLog = message => { if (System.Environment.CurrentManagedThreadId == thread) listeners.Add(message); };
        return (console, listeners);
    }

    [Fact]
    public void LogsReachTheEditorConsoleAndListeners()
    {
        // An untagged call takes the default tag "Game", as the first expected console entry
        // shows.
        global::Debug.Initialize(global::Debug.Platform.Editor, new ShortFormatter(), new TagFilter(), "Game", false);
        var (console, listeners) = Listen();

        global::Debug.Log("kick off");
        global::Debug.LogWarning("offside", "Ref");
        global::Debug.LogError("foul", (Object)null, "Ref");

        Assert.Equal(new[] { "Log:Log|Game|kick off", "Warning:Warning|Ref|offside", "Error:Error|Ref|foul" }, console);
        // Listeners leave the default tag out ("Log: kick off") and join any other tag to the type
        // ("Warning-Ref: offside").
        Assert.Equal(new[] { "Log: kick off", "Warning-Ref: offside", "Error-Ref: foul" }, listeners);
        global::Debug.Dispose();
    }

    [Fact]
    public void FilteredMessageReachesNeither()
    {
        global::Debug.Initialize(global::Debug.Platform.Editor, new ShortFormatter(), new TagFilter(), "Game", false);
        var (console, listeners) = Listen();

        global::Debug.Log("secret", "Hidden");

        Assert.Empty(console);
        Assert.Empty(listeners);
        global::Debug.Dispose();
    }

    [Fact]
    public void NullFormatterFilterAndEmptyTagFallBack()
    {
        // With no formatter and an empty tag, the console text falls back to "[Type]-[Default]:
        // message".
        global::Debug.Initialize(global::Debug.Platform.Editor, null, null, "", false);
        var (console, listeners) = Listen();

        global::Debug.LogWarning("rain");
        global::Debug.Log("goal", "Default");

        Assert.Equal(new[] { "Warning:[Warning]-[Default]: rain", "Log:[Log]-[Default]: goal" }, console);
        Assert.Equal(new[] { "Warning: rain", "Log: goal" }, listeners);
        global::Debug.Dispose();
    }
}
