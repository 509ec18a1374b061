/*
 * Places this object between two transforms picked by index, blending both position and rotation
 * by an eased amount each frame, in edit mode as well as play. An index of -1, an index past the
 * end of the array, or a null entry all fall back to this object's own transform. When
 * gravitateTowards is set, the object steps toward the blended point instead of snapping to it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionConstraint : MonoBehaviour
{
    public Transform[] targets;

    [Range(0, 1)]
    public float amount;

    public bool gravitateTowards;

    [Header("Index of target in array. -1 = self/ none")]
    public int currentTarget = -1;
    public int nextTarget = -1;

    // external control methods
    public void setAmount(float amount)
    {
        this.amount = Mathf.Clamp01(amount);
    }

    // internal logic
    void Update()
    {
        // Skips all work while time is paused.
        if (Time.timeScale == 0)
            return;
        
        // Indices at or past the array end are reset to -1, and the reset stays in the serialized
        // field.
        currentTarget = currentTarget >= targets.Length ? -1 : currentTarget;
        nextTarget = nextTarget >= targets.Length ? -1 : nextTarget;

        // smoothly interpolate between them:
        float amount = Mathfx.Hermite(0, 1, this.amount);


        var selfComponent = currentTarget != -1 ? targets[currentTarget] : transform;
        var nextComponent = nextTarget != -1 ? targets[nextTarget] : transform;
        // A destroyed or empty slot counts as false and falls back to this transform.
        selfComponent = selfComponent ? selfComponent : transform;
        nextComponent = nextComponent ? nextComponent : transform;

        // translate between their positions AND their rotations:
        Vector3 translateFrom = selfComponent.position;
        Vector3 translateTo = nextComponent.position;

        Quaternion rotateFrom = selfComponent.rotation;
        Quaternion rotateTo = nextComponent.rotation;


        // lerp between the two:
        Vector3 position = Vector3.Lerp(translateFrom, translateTo, amount);

        if (gravitateTowards)
        {
            float distance = Vector3.Distance(transform.position, position);
            // The step applies only when the distance is not near zero within a tolerance of 1.
            if (!distance.AlmostEquals(0f, 1f))
            {
                // Lerping by 1/distance moves exactly one unit toward the blended point per
                // update. For example, at distance 4 the factor is 0.25, which covers 1 of the 4
                // units.
                float adjustment = 1f / distance;
                position = Vector3.Lerp(transform.position, position, adjustment);
            }
        }
        transform.position = position;
        // Rotation is always blended directly, even when gravitateTowards is set.
        transform.rotation = Quaternion.Lerp(rotateFrom, rotateTo, amount);
    }
}
