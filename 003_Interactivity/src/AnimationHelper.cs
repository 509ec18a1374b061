using UnityEngine;

/// <summary>
/// Offsets a RectTransform from it's base values.
/// This is often not the behaviour you want for UI.
/// </summary>
[ExecuteInEditMode]
public class AnimationHelper : MonoBehaviour
{
    /// <summary>
    /// Offsets are added to the base values recorded in Awake or from the context menu.
    /// </summary>
    public Vector3 AnchoredPositionOffset = Vector3.zero;
    private Vector3 anchoredPositionOffsetInternal = Vector3.zero;
        
    public Vector3 ScaleOffset = Vector3.zero;
    private Vector3 scaleOffsetInternal = Vector3.zero;

    // base values recorded in the Scene
    private Vector3 basePosition;
    private Vector3 baseScale;
        
    /// <summary>
    /// Re-captures the current position and scale as the base the offsets apply to.
    /// </summary>
    [ContextMenu("Update Base Transform")]
    public void UpdateBaseTransform()
    {
        basePosition = transform.RectTransform().anchoredPosition3D;
        baseScale = transform.localScale;
    }
        
    /// <summary>
    /// The cached offsets are not reset here, so offsets are only reapplied once they change.
    /// </summary>
    public void ResetToBaseTransform()
    {
        RectTransform rt = transform.RectTransform();
				
        rt.localScale = baseScale;
        rt.anchoredPosition3D = basePosition;
    }
		
    void Awake()
    {
        // The base is recorded before the first apply, so offsets are measured from the scene
        // values.
        UpdateBaseTransform();
        UpdateTransform();
    }
		
    void Update()
    {
        UpdateTransform();
    }
		
    /// <summary>
    /// Sets the RectTransform directly.
    /// Probably not how you want to animate UI in a final game, 
    /// but it demonstrates offsets from a base well.
    /// </summary>
    private void UpdateTransform()
    {
        RectTransform rt = transform.RectTransform();
		
        // Writes only when an offset changes. Other changes to the transform are kept until then.
        // Zero offsets are never applied at start, because the cache also starts at zero.
        if (AnchoredPositionOffset != anchoredPositionOffsetInternal)
        {
            rt.anchoredPosition3D = basePosition + AnchoredPositionOffset;
            anchoredPositionOffsetInternal = AnchoredPositionOffset;
        }
		
        if (ScaleOffset != scaleOffsetInternal)
        {
            // Additive, so a ScaleOffset of (0.5, 0.5, 0) on a base of 1 gives 1.5 on x and y.
            rt.localScale = baseScale + ScaleOffset;
            scaleOffsetInternal = ScaleOffset;
        }
    }
}
