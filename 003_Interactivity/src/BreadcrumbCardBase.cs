/*
 * Unity component exposing a protected badge-visibility flag; Setup does nothing unless
 * overridden.
 */
using UnityEngine;

public class BreadcrumbCardBase : MonoBehaviour
{
    protected bool _badgeVisible;

    public virtual void Setup()
    {
    }

    public bool GetIsBadgeVisible()
    {
        return _badgeVisible;
    }
}
