/*
 * Awake has no body, so adding this component to an object does nothing at load.
 */
using UnityEngine;

public class AndroidMaxShaderLOD : MonoBehaviour
{
	void Awake()
	{
	}
}
