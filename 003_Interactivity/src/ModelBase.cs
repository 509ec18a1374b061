using UnityEngine;

/// <summary>
/// This has only empty Start and Update methods.
/// </summary>
public class ModelBase : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
