/*
 * Drives hue, saturation and value on the shared materials of a set of renderers by building a
 * colour matrix and writing it to each shader's _HSV property. The matrix bases are filled in
 * Start, so matrices built before Start use identity rows. Set applies this controller's settings
 * at once. Play fades from another controller's settings to this one in two timed phases: first a
 * dim, then a return to full settings. Because sharedMaterial is written, every object using those
 * materials changes, in edit mode too.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class HSV_groupController : MonoBehaviour
{

    [Header("These 2 arrays should be the same size")]
    private Material[] materialsToSet;
    public Renderer[] onePartInSceneWithMaterialToSet;

    [Header("Defaults should be 0,1,1")]
    public Vector3[] materialHSVsettings;

    public string label = string.Empty;
    public float TransitionDimAmount = 0.5f;
    public float ScreenChange_transitionTime = 1;
    Matrix4x4 YIQin = Matrix4x4.identity;
    Matrix4x4 YIQout = Matrix4x4.identity;


    void OnEnable()
    {
        // The material cache is rebuilt on each enable, one entry per renderer. A null renderer
        // entry would throw here.
        materialsToSet = new Material[onePartInSceneWithMaterialToSet.Length];

        for (int i = 0; i < onePartInSceneWithMaterialToSet.Length; i++)
        {
            materialsToSet[i] = onePartInSceneWithMaterialToSet[i].sharedMaterial;
        }
    }
    void Start()
    {
        YIQout.SetRow(0, new Vector4(1.0f, 0.956f, 0.621f, 0.0f));
        YIQout.SetRow(1, new Vector4(1.0f, -0.272f, -0.647f, 0.0f));
        YIQout.SetRow(2, new Vector4(1.0f, -1.107f, 1.705f, 0.0f));

        YIQin.SetRow(0, new Vector4(0.299f, 0.587f, 0.114f, 0.0f));
        YIQin.SetRow(1, new Vector4(0.596f, -0.274f, -0.321f, 0.0f));
        YIQin.SetRow(2, new Vector4(0.211f, -0.523f, 0.311f, 0.0f));
    }
    public Matrix4x4 calculateHSVcolorOnMaterial(Vector3 HSV)
    {
        // With hue in degrees, VSU and VSW are V·S·cos(H) and V·S·sin(H). For example, (0,1,1)
        // gives VSU 1 and VSW 0, and (90,1,1) gives roughly VSU 0 and VSW 1.
        float VSU = HSV.z * HSV.y * Mathf.Cos(HSV.x * Mathf.PI * (1.0f / 180.0f));
        float VSW = HSV.z * HSV.y * Mathf.Sin(HSV.x * Mathf.PI * (1.0f / 180.0f));

        Matrix4x4 hsvTexMatrix = Matrix4x4.identity;
        hsvTexMatrix.SetRow(0, new Vector4(HSV.z, 0.0f, 0.0f, 0.0f));
        hsvTexMatrix.SetRow(1, new Vector4(0.0f, VSU, -VSW, 0.0f));
        hsvTexMatrix.SetRow(2, new Vector4(0.0f, VSW, VSU, 0.0f));
        // Applied to a column colour, YIQin acts first, then the value scale and chroma rotation,
        // then YIQout.
        hsvTexMatrix = YIQout * hsvTexMatrix * YIQin;

        return hsvTexMatrix;
    }
    public void SetMaterialHSV(Material mat, Matrix4x4 hsvMatx)
    {
        // Materials whose shader has no _HSV property are skipped silently.
        if (mat.HasProperty("_HSV"))
            mat.SetMatrix("_HSV", hsvMatx);
    }
    private Vector3[] getDefaultHSVarray(int size)
    {
        Vector3[] defArray = new Vector3[size];
        for (int i = 0; i < defArray.Length; i++)
        {
            Vector3 element = defArray[i];
            element.y = 1;
        }
        return defArray;
    }
    private void setMaterials(Vector3[] to)
    {
        for (int i = 0; i < materialsToSet.Length; i++)
        {
            Material mat = materialsToSet[i];
            // The index is clamped to the last element, so a shorter settings array reuses its
            // last entry for the remaining materials.
            SetMaterialHSV(mat, calculateHSVcolorOnMaterial(to[Mathf.Min(i, to.Length - 1)]));
        }

    }

    IEnumerator TransitionHSVValues(Vector3[] from)
    {
        // Every component of midTransition is overwritten in the loop below, so the starting
        // values of this array do not matter.
        Vector3[] midTransition = getDefaultHSVarray(from.Length);
        for (int i = 0; i < midTransition.Length; i++)
        {
            midTransition[i].x = from[i].x;
            midTransition[i].y = from[i].y;
            // The midpoint keeps the source hue and saturation but drops value to
            // TransitionDimAmount.
            midTransition[i].z = TransitionDimAmount;
        }
        float count = 0f;
        // The first 20% of the transition time goes on dimming. With a time of 1, that is 0.2 s of
        // dimming and 0.8 s of return. With a time of 0, both loops are skipped and only the final
        // set runs.
        while (count < ScreenChange_transitionTime * 0.2f)
        {
            float lerp = count / (ScreenChange_transitionTime * 0.2f);
            for (int i = 0; i < materialsToSet.Length; i++)
            {
                Material mat = onePartInSceneWithMaterialToSet[i].sharedMaterial;
                // from is indexed by material index, so the source controller's array must be at
                // least as long as this one's renderers.
                SetMaterialHSV(mat, calculateHSVcolorOnMaterial(Vector3.Lerp(from[i], midTransition[i], lerp)));
            }
            count += Time.deltaTime;
            yield return 0;
        }

        Debug.LogWarning("MIDPOINT");

        for (int i = 0; i < midTransition.Length; i++)
        {
            // Swaps in this controller's hue at the midpoint, so the hue jumps while dimmed and
            // only saturation and value blend during the second phase.
            midTransition[i].x = materialHSVsettings[Mathf.Min(i, materialHSVsettings.Length - 1)].x;
        }

        count = 0f;
        while (count < ScreenChange_transitionTime * 0.8f)
        {
            float lerp = count / (ScreenChange_transitionTime * 0.8f);
            for (int i = 0; i < materialsToSet.Length; i++)
            {
                Material mat = onePartInSceneWithMaterialToSet[i].sharedMaterial;
                int ind = Mathf.Min(i, materialHSVsettings.Length - 1);
                Vector3 to = materialHSVsettings[ind];
                SetMaterialHSV(mat, calculateHSVcolorOnMaterial(Vector3.Lerp(midTransition[ind], to, lerp)));
            }
            count += Time.deltaTime;
            yield return 0;
        }
        // Writes the exact target after the loop, because the last lerp factor stays below 1.
        for (int i = 0; i < materialsToSet.Length; i++)
        {
            Material mat = onePartInSceneWithMaterialToSet[i].sharedMaterial;
            Vector3 to = materialHSVsettings[Mathf.Min(i, materialHSVsettings.Length - 1)];
            SetMaterialHSV(mat, calculateHSVcolorOnMaterial(to));
        }
        Debug.LogWarning("END");
    }
    public void Play(HSV_groupController fromScript)
    {
        // Each call starts a separate coroutine, and nothing here stops one already running.
        StartCoroutine(TransitionHSVValues(fromScript.materialHSVsettings));
    }
    public void Set()
    {
        setMaterials(materialHSVsettings);
    }

}
