using UnityEngine;

/// <summary>
/// Comparisons within a tolerance, for values that come out of float arithmetic.
/// </summary>
public static class MathExtensions
{
	public static bool AlmostEquals(this float value, float other, float precision)
	{
		return Mathf.Abs(value - other) <= precision;
	}

	/// <summary>
	/// True when the two points are no farther apart than precision.
	/// </summary>
	public static bool AlmostEquals(this Vector3 value, Vector3 other, float precision)
	{
		return (value - other).sqrMagnitude <= precision * precision;
	}
}
