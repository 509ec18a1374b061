using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Raises an event with the ball's position when a collider tagged "Ball" enters this trigger.
	/// </summary>
	public class NetPlane : MonoBehaviour
	{
		public float VelocityThreshold = 10.0f;

		public event NetPlaneHitByBallEventHandler NetPlaneHitByBallEvent;

		// Use this for initialization
		void Start()
		{
	
		}
	
		// Update is called once per frame
		void Update()
		{
	
		}

		void OnTriggerEnter(Collider collider)
		{
			if (collider.CompareTag("Ball"))
			{
				// Null when nothing is subscribed.
				if (NetPlaneHitByBallEvent != null) 
				{
					NetPlaneHitByBallEvent.Invoke(collider.transform.position);
				}
			}
		}
	}
}
