/*
 * Starts the music track named by audioID when the object wakes, unless that track is already
 * playing.
 */
using UnityEngine;
 
public class PlayMusicSequence : MonoBehaviour
{
    public string audioID;
	
	void Start()
	{
	}

    void Awake()
    {
        playMusic();
    }

    public void playMusic()
    {
        if(!AudioController.IsPlaying(audioID))
            AudioController.PlayMusic(audioID);
    }
}
