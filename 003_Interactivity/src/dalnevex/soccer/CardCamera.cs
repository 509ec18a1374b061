/*
 * Keeps per-type locators where subjects are placed in front of the card camera. Each lookup scans
 * the serialized array for the first entry of the requested type and falls back to null, to the
 * camera's own clip planes, or to doing nothing when no entry matches.
 */
using System;
using UnityEngine;

namespace dalnevex.soccer
{
    /// <summary>
    /// The camera that renders card subjects into textures. Each locator is a child where a subject
    /// of its type is placed, with the clip planes that frame it.
    /// </summary>
    public class CardCamera : MonoBehaviour
    {
        public enum LocatorType
        {
            Player
        }

        [Serializable]
        private class Locator
        {
            public LocatorType type;
            public Transform transform;
            public float nearClipPlane;
            public float farClipPlane;
        }

        public Camera theCamera;

        [SerializeField]
        private Locator[] locators = new Locator[0];

        /// <summary>
        /// A linear scan in which the first match wins, so later entries of the same type are never
        /// used. It returns null when no entry has the type.
        /// </summary>
        private Locator Find(LocatorType type)
        {
            foreach (Locator locator in locators)
            {
                if (locator.type == type)
                {
                    return locator;
                }
            }
            return null;
        }

        public Transform GetLocatorTransform(LocatorType type)
        {
            Locator locator = Find(type);
            return locator != null ? locator.transform : null;
        }

        public void GetClipPlaneData(LocatorType type, out float nearClipPlane, out float farClipPlane)
        {
            Locator locator = Find(type);
            // Without a locator of this type, the camera's own planes are returned, so both out
            // values are always set.
            nearClipPlane = locator != null ? locator.nearClipPlane : theCamera.nearClipPlane;
            farClipPlane = locator != null ? locator.farClipPlane : theCamera.farClipPlane;
        }

        public void EnableLocator(LocatorType type, bool enable)
        {
            Locator locator = Find(type);
            // Nothing happens when the type has no locator or its transform is unassigned.
            if (locator != null && locator.transform != null)
            {
                locator.transform.gameObject.SetActive(enable);
            }
        }

        public void DisableLocators()
        {
            // Hides every locator that has a transform, whatever its type.
            foreach (Locator locator in locators)
            {
                if (locator.transform != null)
                {
                    locator.transform.gameObject.SetActive(false);
                }
            }
        }
    }
}
