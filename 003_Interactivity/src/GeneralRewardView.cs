/*
 * Base for reward views that get parented under a target object and can play their own animations
 * and particle effects. Subclasses also get default large-card init params.
 */
using UnityEngine;

public abstract class GeneralRewardView : MonoBehaviour
{
    protected GameObject Target;

    [SerializeField]
    private Animation[] Animations;

    [SerializeField]
    private ParticleSystem[] ParticleSystems;

    protected CardTypes.CardInitParams InitParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large);
    
    /// <summary>
    /// Reparents the source under the target and resets its local scale to one and its anchored
    /// position to zero, so it sits at the target's origin.
    /// </summary>
    protected virtual void Duck(GameObject source, GameObject target)
    {
        var rt = source.RectTransform();

        rt.SetParent(target.transform);
        rt.localScale = new Vector3(1f, 1f, 1f);
        rt.anchoredPosition3D = Vector3.zero;
        rt.localRotation = new Quaternion();
    }
    
    public virtual bool Enabled { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
	/// <summary>
	/// A null target is ignored. Otherwise the view is activated and the target recorded before the
	/// view is moved.
	/// </summary>
	public virtual void DuckToTarget(GameObject target)
	{
        if (target == null)
        {
            return;
        }
		Enabled = true;
        Target = target;
        Duck(gameObject, target);
    }

	/// <summary>
	/// Only deactivates the view; it stays parented under the last target.
	/// </summary>
	public virtual void UnDuck()
	{
        Enabled = false;
	}

    public void PlayAnimations()
    {
        if (Animations != null)
        {
            foreach(var anim in Animations)
            {
                anim.Play();
            }
        }
    }

    public void PlayParticles()
    {
        if (ParticleSystems != null)
        {
            foreach (var ps in ParticleSystems)
            {
                ps.Play();
            }
        }
    }
}
