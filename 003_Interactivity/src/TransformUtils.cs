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
	/// World position and rotation are set before SetParent with false, which keeps local values.
	/// The world pose holds only if the parent is unchanged.
	/// </summary>
	public static void Apply(this Transform transform, TransformData data)
	{
		transform.position = data.position;
		transform.rotation = data.rotation;
		transform.localScale = data.localScale;
		transform.SetParent(data.parent, false);
	}
}
