/*
 * Plays the target-hit sound and restarts the hitFX child's particles the first time PlayHit is
 * called; subclasses can override _PlayHit to change the effect.
 */
using UnityEngine;

namespace Interactivity
{
	public class BoomFX : MonoBehaviour
	{
		private bool bTriggered = false;
		private Transform hitFX;

		//===============================================================================
		public BoomFX()
		{
		}
		
		//===============================================================================
		public void Awake()
		{
			hitFX = transform.FindChildOnlyByName("hitFX");
		}

		//===============================================================================
		public void PlayHit()
		{
			// bTriggered is never cleared here, so each instance plays at most one hit.
			if (!bTriggered)
			{
				_PlayHit();
				bTriggered = true;
			}
		}

		//===============================================================================
		protected virtual void _PlayHit()
		{
			Debug.Assert(hitFX != null);
			AudioController.Play("TargetHit");
			hitFX.gameObject.particleSystem.Clear();
			hitFX.gameObject.particleSystem.Play();
		}
	}
}
