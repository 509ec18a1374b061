/*
 * Spins the object about its local axis at speed degrees per second.
 */
using UnityEngine;

public class RotateObject:MonoBehaviour
{
	public float speed;
	public Vector3 axis = Vector3.up;
	
	void Update()
	{
		transform.Rotate(axis * Time.deltaTime * speed);
	}
}
