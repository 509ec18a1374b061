/*
 * Trophy view whose Enabled flag maps directly to its GameObject's active state. Its Duck override
 * reparents the source under the target at unit scale, keeping local values, then restarts its
 * particle system.
 */
using UnityEngine;
using TMPro;

public class TrophyRewardView : GeneralRewardView
{
	public ParticleSystem ParticleSystem;

  //---------------------------------------------------------------------------
  public override bool Enabled
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}

  //---------------------------------------------------------------------------
  protected override void Duck(GameObject source, GameObject target)
	{
		RectTransform rtSource = source.RectTransform();
		rtSource.SetParent(target.transform, false);
		rtSource.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		if (ParticleSystem != null)
		{
			// Stopping before Play makes the effect restart from the beginning even if it is
			// already playing.
			ParticleSystem.Stop();
			ParticleSystem.Play();
		}
	}
}
