/*
 * Loads audio scenes additively and applies the saved music and sound settings, at startup and
 * again through ReLoadAudio. Start stores the component in a static field, so the static call can
 * rerun the same coroutine. The coroutine waits for the global audio scene before calling
 * ReEnable.
 */
using UnityEngine;
using System.Collections;

public class AudioInit : MonoBehaviour
{
	
	void Start () 
	{

        _instance = this;

		StartCoroutine("LoadAudio");
	}

    void Reload()
    {
        StartCoroutine("LoadAudio");
    }

    public static void ReLoadAudio()
    {
        _instance.Reload();
    }

	IEnumerator  LoadAudio()
	{
		GameObject audiointer = GameObject.Find ("Audio_Global");

		if (!audiointer) {
			AsyncOperation op = Application.LoadLevelAdditiveAsync ("Audio_Global");

			// Polls once per frame, so the settings below are applied only after the scene has
			// finished loading.
			while (!op.isDone) {
				yield return null;
			}
		}

        ReEnable();

		audiointer = GameObject.Find ("Audio_Interactivity");
		
		if (audiointer) {
			DestroyImmediate (audiointer);
		}

		audiointer = GameObject.Find ("Audio_FE");

		if (!audiointer) {
			Application.LoadLevelAdditive ("Audio_FE");	
		}
	}


    private void ReEnable()
    {
        // Missing keys default to 1, so first runs start with music and sound on.
        if (!PlayerPrefs.HasKey(MUSIC_STATE_KEY))
        {
            PlayerPrefs.SetInt(MUSIC_STATE_KEY, 1);
        }
        if (!PlayerPrefs.HasKey(SFX_STATE_KEY))
        {
            PlayerPrefs.SetInt(SFX_STATE_KEY, 1);
        }

        int ostState = PlayerPrefs.GetInt(MUSIC_STATE_KEY);
        int sfxState = PlayerPrefs.GetInt(SFX_STATE_KEY);

        // Volume is reset first, so a reload restores it unless the stored state is 0.
        AudioController.GetCategory("Music").Volume = 1.0f;
            if (ostState == 0)
            {
                AudioController.EnableMusic(false);
                AudioController.GetCategory("Music").Volume = 0.0f;
            }

            if (sfxState == 0)
                AudioController.MuteSound(true);
    }

    public void IPodNotification(string message)
    {
        //Do nothing.
    }

    private const string MUSIC_STATE_KEY = "MusicState";
    private const string SFX_STATE_KEY = "SFXState";

    private static AudioInit _instance;
}
