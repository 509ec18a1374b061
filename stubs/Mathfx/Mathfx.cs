// Stand-in for Mathfx, the interpolation helpers of the Unify community wiki: the same math.
using UnityEngine;

public sealed class Mathfx
{
    /// <summary>Eases in and out: lerp by the smoothstep of value.</summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    /// <summary>Eases out: lerp each component by sin(value * pi / 2).</summary>
    public static Vector3 Sinerp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Mathf.Lerp(start.x, end.x, Mathf.Sin(value * Mathf.PI * 0.5f)),
                           Mathf.Lerp(start.y, end.y, Mathf.Sin(value * Mathf.PI * 0.5f)),
                           Mathf.Lerp(start.z, end.z, Mathf.Sin(value * Mathf.PI * 0.5f)));
    }
}
