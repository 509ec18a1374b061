/*
 * While mouse button 0 is held, moves this object to the pointer's world position on the given
 * camera's near clip plane.
 */
using UnityEngine;

public class TouchTrail : MonoBehaviour
{
	public Camera orthoCamera;
	
	void Start() {}
	
	void Update ()
	{
		if (orthoCamera != null && Input.GetMouseButton(0))
		{
			Vector3 vInput = Input.mousePosition;
			vInput.z = orthoCamera.nearClipPlane;
			transform.position = orthoCamera.ScreenToWorldPoint(vInput);
		}
	}
}
