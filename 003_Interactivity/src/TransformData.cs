using UnityEngine;

/// <summary>
/// A copy of a transform's pose and parent, taken by TransformUtils.Clone and put back by Apply.
/// </summary>
public class TransformData
{
	public Vector3 position;
	public Vector3 localPosition;
	public Quaternion rotation;
	public Quaternion localRotation;
	public Vector3 localScale;
	public Transform parent;
}
