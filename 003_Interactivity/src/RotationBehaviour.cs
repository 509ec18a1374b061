/*
 * Spins the object about its own Z axis at speed degrees per second of scaled time.
 */
using UnityEngine;

public class RotationBehaviour : MonoBehaviour 
{
	public float speed;
    
	void Update()
    {
        transform.Rotate(new Vector3(0, 0, 1) * (Time.deltaTime * speed));
    }
}
