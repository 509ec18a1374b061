/*
 * UI sound hooks. Two methods play an audio ID directly, and Play takes an inspector-editable
 * trigger that pairs an audio ID with a volume.
 */
using UnityEngine;

namespace dalnevex.soccer
{
    public class GUIPlaySound : MonoBehaviour
    {
        [System.Serializable]
        public class GUITriggerDef
        {
            public string audioID;
            /// <summary>
            /// The 0 to 1 range is enforced by the inspector slider only.
            /// </summary>
            [Range(0.0f, 1.0f)]
            public float volume = 1.0f;
        }

        public void PlaySound(string name)
        {
            AudioController.Play(name);
        }

        public void PlaySoundOnClick(string audioID)
        {
            AudioController.Play(audioID);
        }

        public void Play(GUITriggerDef triggerDef)
        {
            if (triggerDef == null)
            {
                Debug.Log("trying to play null triggerdef");
                return;
            }
            // The volume is written onto the audio item looked up by ID before playing, and
            // playback is attached to this object's transform.
            AudioController.GetAudioItem(triggerDef.audioID).Volume = triggerDef.volume;
            AudioController.Play(triggerDef.audioID, transform);
        }
    }
}
