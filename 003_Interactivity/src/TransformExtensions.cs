using UnityEngine;

/// <summary>
/// Sets a transform's world position and rotation and its local scale in one call.
/// </summary>
public static class TransformExtensions
{
    public static void SetPRS(this Transform transform, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        transform.position = position;
        transform.rotation = rotation;
        transform.localScale = scale;
    }

    /// <summary>
    /// Takes the position, rotation and local scale of another transform.
    /// </summary>
    public static void SetPRS(this Transform transform, Transform source)
    {
        transform.SetPRS(source.position, source.rotation, source.localScale);
    }
}
