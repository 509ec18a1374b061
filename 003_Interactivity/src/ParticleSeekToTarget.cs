/*
 * Each frame pulls every live particle of the attached system toward Target. When Setup gave a
 * non-zero origin, it also pins the emitter there.
 */
using UnityEngine;

public class ParticleSeekToTarget : MonoBehaviour
{
    
    private ParticleSystem p;    
    public Transform Target;
    public float Duration;
    ParticleSystem.Particle[] _particles;
    private Vector3 origin;
    // Use this for initialization
    void Start () 
    {
        p = gameObject.GetComponent<ParticleSystem>();
        // Buffer sized to the system's particle limit so GetParticles can return all live
        // particles.
        _particles = new ParticleSystem.Particle[p.maxParticles];
    }
	
	// Update is called once per frame
	void Update () 
    {
        int count = p.GetParticles(_particles);
        if (origin != Vector3.zero)
        {
            this.transform.position = origin;
        }
        for (int i = 0; i < count; ++i)
        {
			// Each frame moves a particle deltaTime / Duration of the remaining distance. At 0.02
			// s per frame and Duration 0.5 that is 4% per frame, easing in; Lerp clamps, so a
			// frame at least Duration long snaps to Target.
			_particles[i].position = Vector3.Lerp(_particles[i].position, Target.position, Time.deltaTime/Duration);
        }

        p.SetParticles(_particles, count);
	}

    internal void Setup(Transform target, Vector3 origin)
    {
        this.Target = target;
        this.origin = origin;
    }
}
