/*
 * Fires one burst of particles and pulls every particle toward a target until it arrives, the
 * particles die, or one start lifetime passes. Enabling the component emits the burst and starts
 * the pulling coroutine. Each frame the coroutine reads the particles, moves or kills each one,
 * and writes them back. When the loop ends the component disables itself, and OnDisable stops and
 * clears the system, so each enable gives one burst.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class BurtsToTarget : MonoBehaviour
{
    [Range(0.1f, 0.9f)] private ParticleSystem.Particle[] particles;
    public Transform target;
    /// <summary>
    /// Sets both the particle buffer size (taken once in Awake) and the count emitted and written
    /// back on each pass.
    /// </summary>
    public int _burstSize = 50;

    IEnumerator ScaleParticleVector()
    {
        Debug.Log("PARTICLE SYSTEM REVERSE START");
        // Waits one fixed update so the particles emitted in OnEnable exist before they are read.
        yield return new WaitForFixedUpdate();

        float[] intialVectors = new float[_burstSize];
        particleSystem.GetParticles(particles);

        for (int i = 0; i < particles.Length; i++)
            intialVectors[i] = Vector3.Distance(target.position, particles[i].position);

        particleSystem.SetParticles(particles, _burstSize);

        float time = 0;
        float limit = particleSystem.startLifetime;
        // The pass ends on whichever comes first: the system dies, the component is disabled, or
        // the system's start lifetime has elapsed.
        while (particleSystem.IsAlive() && enabled && time < limit)
        {
            particleSystem.GetParticles(particles);
            float step = time / limit;

            for (int i = 0; i < particles.Length; i++)
            {
                // Uses each particle's own start lifetime, and the move is step squared, so the
                // pull grows over time. For example, at 0.5 s with a 2 s lifetime, step is 0.25
                // and the particle moves at most 0.0625 units this frame.
                step = time / particles[i].startLifetime;
                // Particle positions are compared in this transform's local space. A particle
                // within 0.01 of the target gets zero lifetime and is removed.
                if(particles[i].position.AlmostEquals(transform.InverseTransformPoint(target.position) ,0.01f))
                {
                    particles[i].lifetime = 0;
                }
                else
                {
                    particles[i].position =
                    Vector3.MoveTowards(particles[i].position,
                                        transform.InverseTransformPoint(target.position),
                                        step*step);
                }
            }
            Debug.Log(step * step);

            particleSystem.SetParticles(particles, _burstSize);

            time += Time.deltaTime;
            yield return 0;
        }
        // Disabling here runs OnDisable, which stops and clears the system.
        enabled = false;
        yield return 0;
    }

    void Awake()
    {
        particles = new ParticleSystem.Particle[_burstSize];

    }

    void OnDisable()
    {
        StopCoroutine("ScaleParticleVector");
        Debug.Log("PARTICLE SYSTEM REVERSE DONE");
        particleSystem.Stop();
        particleSystem.Clear();
    }
    void OnEnable()
    {
        particleSystem.Emit(_burstSize);
        StartCoroutine(ScaleParticleVector());
    }
}
