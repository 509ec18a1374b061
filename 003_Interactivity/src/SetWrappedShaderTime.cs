/*
 * Adds scaled and unscaled frame time to two counters that wrap by 1000 seconds, and publishes
 * both as global shader floats every frame, in edit mode too.
 */
using UnityEngine;


[ExecuteInEditMode]
public class SetWrappedShaderTime : MonoBehaviour
{
    public float WrappedUnscaledShaderTime;
    public float WrappedShaderTime;
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        WrappedUnscaledShaderTime += Time.unscaledDeltaTime;

        // Subtracting instead of zeroing keeps the overshoot: 1000.02 becomes 0.02.
        if (WrappedUnscaledShaderTime > 1000f)
            WrappedUnscaledShaderTime -= 1000f;

        WrappedShaderTime += Time.deltaTime;
        if (WrappedShaderTime > 1000f)
            WrappedShaderTime -= 1000f;

		

        Shader.SetGlobalFloat("_WrappedUnscaledTime",WrappedUnscaledShaderTime);
        Shader.SetGlobalFloat("_WrappedShaderTime", WrappedShaderTime);
    }
}
