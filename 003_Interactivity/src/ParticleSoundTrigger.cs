/*
 * Plays sounds when the attached particle system's live count changes between frames. A drop plays
 * OnDeathSound and can stop OnBirthSound; a rise plays OnBirthSound.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSoundTrigger : MonoBehaviour 
{
    public string OnBirthSound;
    public string OnDeathSound;
    public bool stopBirthSoundOnDeath;

    private int _particleCount;

    void Update()
    {
        if (!gameObject.activeInHierarchy || (OnBirthSound == null && OnDeathSound == null)) return;

        int count = particleSystem.particleCount;
        // Only the net change since the last frame is seen, so a birth and a death in the same
        // frame cancel out.
        if (count < _particleCount)
        {
            AudioController.Play(OnDeathSound);
            if (stopBirthSoundOnDeath)
            {
                AudioController.Stop(OnBirthSound);
            }
        }
        else if (count > _particleCount)
        {
            AudioController.Play(OnBirthSound);
        }
        _particleCount = count;
    }
}
