/*
 * Spins its own transform, or the Object transform if one is assigned, about axis, by an angle
 * that grows with the time Active has been true. Each frame it resets the rotation, can face the
 * rigidbody's velocity, then applies the accumulated spin.
 */
using UnityEngine;

public class Spin : MonoBehaviour 
{
    public bool Active = false;
    public bool OrientToMotion = false;
	public Vector3 axis = Vector3.up;
	public Transform Object;
	public float speed;

	float accumTime = 0;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (Active)
        {
            accumTime += Time.deltaTime;
            Transform toSpin = transform;

            if (Object != null)
            {
                toSpin = Object;
            }

            // Rotation is rebuilt from identity every frame, so the angle comes from accumTime,
            // not from earlier frames.
            toSpin.rotation = Quaternion.identity;
            if ( OrientToMotion )
            {
                // Reorients only when the speed exceeds 0.5; slower motion keeps identity as the
                // base.
                if ( rigidbody.velocity.magnitude > 0.5f )
                {
                    toSpin.LookAt( toSpin.position + rigidbody.velocity.normalized );
                }
            }
            toSpin.Rotate( axis * accumTime * speed );
        }
        else
        {
            // The angle restarts from zero each time Active is switched back on.
            accumTime = 0;
        }
	}
}
