/*
 * Advances a playing or paused ParticleSystem each frame by unscaled time, capped at
 * Time.maximumDeltaTime, so it keeps moving when timeScale is low or zero.
 */
using UnityEngine;

public class ParticleAnimatorNotScaled : MonoBehaviour
{
	private ParticleSystem particle;
	
	private void Awake()
	{
		particle = base.GetComponent<ParticleSystem>();
	}
	
	
	
	
	private void Start()
	{
	}
	
	
	
	
	// Simulates the particle system with unscaled time
	private void Update()
	{
		if (particle.isPlaying || particle.isPaused)
		{
		  	float num = Time.fixedDeltaTime;
			
			Time.fixedDeltaTime = 1.0f / 50.0f; // use 50FPS
			float deltaTime = Time.unscaledDeltaTime;
			
			if (deltaTime > Time.maximumDeltaTime)
			{
            	deltaTime = Time.maximumDeltaTime;
       		}	
			
			particle.Simulate (deltaTime, true, false);
			// fixedDeltaTime is 1/50 only during Simulate and is then restored.
			Time.fixedDeltaTime = num;
		}
	}
	
}
