using System;
using UnityEngine;

public class HuntTarget : MonoBehaviour
{
	public Action<GameObject, GameObject, Vector3> TouchBallEvent;
	public int TargetValue;
	public float HighLowThreshold = 1f;
	public Vector3 StartOfRow = Vector3.zero;
	public Vector3 EndOfRow = Vector3.zero;

	public HuntTarget()
	{



	}

	void Awake()
	{

	}

	// Use this for initialization
	void Start ()
	{
		Animator anim = GetComponent<Animator>();
		anim.Play("Jog");
	}
	
	// Update is called once per frame
	void Update ()
	{

		Vector3 rowVector = EndOfRow - StartOfRow;
		float rowLength = rowVector.magnitude;

		// If StartOfRow equals EndOfRow, the length is zero and the direction divides by zero.
		// This is the case with the defaults, so both must be set.
		Vector3 rowNormal = rowVector / rowLength;

		Vector3 targetDist = transform.position - StartOfRow;

		float dist = Vector3.Dot(rowNormal, targetDist);

		// Once the target's projection along the row passes the row's length, it jumps back to the
		// start, so it keeps jogging along the row in a loop.
		if (dist > rowLength)
		{
			transform.position = StartOfRow;
		}
	
	}

	void OnCollisionEnter(Collision collision)
	{


		if (collision.collider.CompareTag("Ball"))
		{
			GameObject ball = collision.collider.gameObject;
			Debug.Log("Hit Defender!");
			string animName = "HitLow";
			// The first contact point decides which reaction plays. Contacts at or above
			// HighLowThreshold count as a hit to the head.
			if (collision.contacts[0].point.y >= HighLowThreshold)
			{
				animName = "HitHigh";
				AudioController.Play("BallHitsFace");
			}
			else
			{
				AudioController.Play("BallHitsBody");
			}

			Animator anim = GetComponent<Animator>();
			anim.SetTrigger(animName);
			anim.SetFloat("Variation", UnityEngine.Random.value);

			//send the ball bouncing off in another direction
			float fSpeed = ball.rigidbody.velocity.magnitude;
			// The ball keeps half its speed and is sent out along the target's forward direction,
			// with a random tilt up, down and sideways.
			ball.rigidbody.velocity = (fSpeed/2.0f)* (transform.forward + UnityEngine.Random.Range (-0.5f, 0.75f) * transform.up + UnityEngine.Random.Range (-0.75f, 0.75f) * transform.right);

			//Get rid of any collision we might already be in or get back in right away
			Collider[] myColliders = GetComponentsInChildren<Collider>();
			for (int i=0; i<myColliders.Length; i++)
			{
				// The ball stops colliding with every collider on this target, so one shot can
				// trigger only one reaction.
				Physics.IgnoreCollision(collision.collider, myColliders[i]);
			}

			//let the controller know what happened
			if (TouchBallEvent != null)
			{
				TouchBallEvent(gameObject, collision.collider.gameObject, collision.collider.transform.position);
			}

		}

	}

	public void PlaySound(string soundID)
	{
		AudioController.Play(soundID);
	}
}
