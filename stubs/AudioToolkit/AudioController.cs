// Stand-in for the Audio Toolkit's AudioController (with AudioItem and AudioCategory): no audio output.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One playable sound, looked up by its id.
/// </summary>
public class AudioItem
{
    public string Name;
    public float Volume = 1f;
}

/// <summary>
/// A group of sounds (e.g. "Music") with a shared volume.
/// </summary>
public class AudioCategory
{
    public float Volume = 1f;
    public AudioItem[] AudioItems = new AudioItem[0];
}

/// <summary>
/// The game's sound front: sound effects and music by id, categories, pause and mute. This host
/// has no audio output, so nothing is heard; the state callers ask about (which music plays, paused,
/// enabled) is kept. Items and categories are made when first asked for.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
    private static readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
    private static readonly Dictionary<string, AudioCategory> _categories = new Dictionary<string, AudioCategory>();
    private static string _currentMusic = null;
    private static bool _musicEnabled = true;
    private static bool _musicPaused = false;
    private static bool _allPaused = false;

    public static AudioItem GetAudioItem(string audioID)
    {
        AudioItem item;
        if (!_items.TryGetValue(audioID, out item))
        {
            item = new AudioItem() { Name = audioID };
            _items[audioID] = item;
        }
        return item;
    }

    public static AudioCategory GetCategory(string name)
    {
        AudioCategory category;
        if (!_categories.TryGetValue(name, out category))
        {
            category = new AudioCategory();
            _categories[name] = category;
        }
        return category;
    }

    public static void Play(string audioID)
    {
        GetAudioItem(audioID);
    }

    public static void Play(string audioID, Transform parent)
    {
        GetAudioItem(audioID);
    }

    public static void Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        GetAudioItem(audioID);
    }

    public static void PlayScheduled(string audioID, double dspTime, Vector3 position, Transform parent = null, float volume = 1f, float startTime = 0f)
    {
        GetAudioItem(audioID);
    }

    /// <summary>
    /// Makes the id the current music; while music is disabled nothing plays.
    /// </summary>
    public static void PlayMusic(string audioID)
    {
        GetAudioItem(audioID);
        if (_musicEnabled)
        {
            _currentMusic = audioID;
            _musicPaused = false;
        }
    }

    public static void StopMusic()
    {
        _currentMusic = null;
        _musicPaused = false;
    }

    public static void Stop(string audioID)
    {
        Stop(audioID, 0f);
    }

    public static void Stop(string audioID, float fadeOut)
    {
        if (audioID == _currentMusic)
        {
            StopMusic();
        }
    }

    /// <summary>
    /// Only music lasts; a sound effect is over as soon as it is played.
    /// </summary>
    public static bool IsPlaying(string audioID)
    {
        return audioID == _currentMusic && !_musicPaused && !_allPaused;
    }

    public static bool IsMusicPaused()
    {
        return _musicPaused;
    }

    public static void PauseMusic(float fadeOut)
    {
        if (_currentMusic != null)
        {
            _musicPaused = true;
        }
    }

    public static void PauseAll(float fadeOut)
    {
        _allPaused = true;
        PauseMusic(fadeOut);
    }

    public static void UnpauseMusic(float fadeIn)
    {
        _musicPaused = false;
    }

    public static void UnpauseAll(float fadeIn)
    {
        _allPaused = false;
        UnpauseMusic(fadeIn);
    }

    /// <summary>
    /// Disabling stops the current music.
    /// </summary>
    public static void EnableMusic(bool enable)
    {
        _musicEnabled = enable;
        if (!enable)
        {
            StopMusic();
        }
    }

    public static void MuteSound(bool mute)
    {
    }
}
