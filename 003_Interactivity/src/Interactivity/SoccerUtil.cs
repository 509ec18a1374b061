/*
 * Provides static helpers for the kicking games to test whether a point lands inside target rings.
 * The rings come from a cached NetTrigger or from a target object's "Target" child. A ring's
 * radius is its lossyScale.x. One IsInRing measures distance in the ring's plane and can widen it
 * by half the ball's size. The other flattens the point onto the ring's z and adds a given hit
 * radius. Both skip inactive rings, and the ring searches return the index of the first ring that
 * contains the point, or -1.
 */
using UnityEngine;

namespace Interactivity
{
    /// <summary>
    /// This class provides some generic helper fuctions that are shared by the different game scripts for the Soccer minigames.
    /// </summary>
    public class SoccerUtil : MonoBehaviour
    {
        /// <summary>
        /// Cached after the first successful lookup; looked up again whenever it is null, including
        /// after the object is destroyed.
        /// </summary>
        private static NetTrigger netTrigger;
        private static System.Predicate<Transform> vg;

        private static NetTrigger GetNetTrigger()
        {
            if (netTrigger == null)
            {
                GameObject inst = NetTrigger.GetInstance();
                if (inst != null)
                {
                    netTrigger = inst.GetComponent<NetTrigger>();
                }
            }
            return netTrigger;
        }

        public static Transform[] GetRings()
        {
            if (GetNetTrigger())
            {
                return GetNetTrigger().Rings;
            }
            return null;
        }

        public static int IsTargetHit(Vector3 hitPosition)
        {
            var rings = GetRings();
            // Rings are tested in array order, so with overlapping rings the lowest index wins.
            for (int i = 0; i < rings.Length; ++i)
            {
                Transform vRing = rings[i];
                if (IsInRing(hitPosition, vRing))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int IsTargetHit(GameObject targetObject, Vector3 hitPosition, float hitRadius, ref float distancePercent)
        {
            Transform parentRing = targetObject.transform.Find("Target");

            // Children are looked up by name, Ring0, Ring1 and so on, up to the number of children
            // under Target.
            for (int ringCount = 0; ringCount < parentRing.childCount; ++ringCount)
            {
                Transform eachRing = parentRing.transform.Find("Ring" + ringCount);
                // distancePercent is overwritten by every active ring tested, so after a miss it
                // holds the last active ring's value.
                if (IsInRing(eachRing, hitPosition, hitRadius, ref distancePercent))
                {
                    return (ringCount);
                }
            }

            Debug.Log("Util: Miss!");

            return -1;
        }

        private static bool IsInRing(Transform Ring, Vector3 point, float hitRadius, ref float distancePercent)
        {
            if (Ring != null && Ring.gameObject.activeInHierarchy)
            {
                //---Use Radius
                float ringRadius = Ring.lossyScale.x;
                // Moves the point onto the ring's z, so only x and y distance from the centre
                // counts.
                point.z = Ring.position.z;
                Vector3 centreToPoint = point - Ring.position;

                Debug.Log("ringCentreToPoint " + centreToPoint.magnitude + " ringRadius " + ringRadius + " hitRadius " + hitRadius);
                // Distance as a fraction of the ring radius; for example, 1 unit from a ring of
                // scale 2 gives 0.5.
                distancePercent = centreToPoint.magnitude / ringRadius;
                Debug.Log("distancePercent " + distancePercent);

                if (centreToPoint.magnitude <= (ringRadius + hitRadius))
                {
                    Debug.Log("Util: In Ring " + Ring.name);
                    return true;
                }
            }
            return false;
        }

        public static Vector3 GetActiveTargetPos()
        {
            // Uses the first active ring; with none active, the net trigger's own position is
            // returned.
            var activeRing = System.Array.Find(GetRings(), t => t.gameObject.activeInHierarchy);
            if (activeRing == null)
            {
                return GetNetTrigger().gameObject.transform.position;
            }
            else
            {
                return activeRing.position;
            }
        }

        private static bool IsInRing(Vector3 point, Transform Ring)
        {
            if (Ring != null && Ring.gameObject.activeInHierarchy)
            {
                float ringRadius = Ring.lossyScale.x;
                float ballRadius = 0;
                // When nicking counts as a hit, the ring's radius grows by half the ball's scale.
                if (Util.Tuning.KickingGames.NickingTargetCountsAsHit)
                {
                    ballRadius = Ball.GetInstance().transform.lossyScale.x / 2;
                }

                Vector3 ringCentreToPoint = point - Ring.position;
                // Removes the offset along the ring's forward axis, leaving only the distance
                // within the ring's plane.
                ringCentreToPoint -= Vector3.Dot(ringCentreToPoint, Ring.transform.forward) * Ring.transform.forward;

                float radiusSqr = (ringRadius + ballRadius);
                // With ring scale 2 and ball scale 0.5 the limit is 2.25, compared with a squared
                // distance against 5.0625.
                if (ringCentreToPoint.sqrMagnitude <= radiusSqr * radiusSqr)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsInputAvailable()
        {
            return Util.CanGetInputPosition();
        }
    }
}
