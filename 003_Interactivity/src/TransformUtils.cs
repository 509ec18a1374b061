using UnityEngine;

public static class TransformUtils
{
	public static TransformData Clone(this Transform transform)
	{
		return new TransformData{position = transform.position,
			localPosition = transform.localPosition,
			rotation = transform.rotation,
			localRotation = transform.localRotation,
			localScale = transform.localScale,
			parent = transform.parent};
	}

	/// <summary>
	/// The saved parent is set first, so the world position and rotation set after it hold.
	/// </summary>
	public static void Apply(this Transform transform, TransformData data)
	{
		transform.SetParent(data.parent, false);
		transform.position = data.position;
		transform.rotation = data.rotation;
		transform.localScale = data.localScale;
	}
}
