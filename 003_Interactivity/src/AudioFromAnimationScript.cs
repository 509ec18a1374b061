using UnityEngine;

public class AudioFromAnimationScript : MonoBehaviour 
{
	// these functions get called directly from the animations
    void PlaySound(string soundID)
    {
        AudioController.Play(soundID);
    }
	
}
