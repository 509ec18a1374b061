/*
 * Each time it is enabled, it gets the ProFlareBatch on ProFlareCamera and switches it to this
 * object's camera.
 */
using UnityEngine;

public class SetLensFlareCamera : MonoBehaviour
{
    public GameObject ProFlareCamera;
    ProFlareBatch ProFlareComponent;
	// Use this for initialization
	void OnEnable () {
	
	ProFlareComponent=ProFlareCamera.GetComponent<ProFlareBatch>();
	ProFlareComponent.SwitchCamera(camera);
	}
	
}
