/*
 * Shows or hides the particle systems under a scene object found by name by switching only their
 * renderers on or off; an unknown name does nothing, and the systems themselves are never played
 * or stopped.
 */
using UnityEngine;

public class ToggleParticleSystem
{
    public static void Play(string particleName)
    {
        GameObject go = GameObject.Find(particleName);
        if (go != null)
        {
            ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                p.renderer.enabled = true;
            }
        }
    }

    public static void Stop(string particleName)
    {
        GameObject go = GameObject.Find(particleName);
        if (go != null)
        {
            ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in ps)
            {
                p.renderer.enabled = false;
            }
        }
    }
}
