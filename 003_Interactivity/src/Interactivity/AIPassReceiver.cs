using System;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Receiver or defender of the passing game. It runs along the ground to the point where the
	/// pass crosses its plane and gets there EarlyArrivalTime seconds before the ball; with no time
	/// left it is placed there at once. It only turns to meet the ball when it is to receive it.
	/// </summary>
	public class AIPassReceiver : AIRunnerScript
	{
		public float EarlyArrivalTime = 0.25f;

		public Action<GameObject, GameObject, Vector3> TouchBallEvent;

		private bool bReceiving;

		public void ReceiveBall(Vector3 receivePos, float timeToReceive, bool bReceive)
		{
			MoveTo(new Vector3(receivePos.x, transform.position.y, receivePos.z), timeToReceive - EarlyArrivalTime);
			bReceiving = bReceive;
		}

		public void EmoteResult(bool bSuccess)
		{
			Animator anim = GetComponent<Animator>();
			if (anim != null)
			{
				anim.SetTrigger(bSuccess ? "Happy" : "Sad");
			}
		}

		protected override void OnArrived()
		{
			GameObject ball = Ball.GetInstance();
			if (bReceiving && ball != null)
			{
				transform.LookAt(new Vector3(ball.transform.position.x, transform.position.y, ball.transform.position.z));
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			if (collision.collider.gameObject == Ball.GetInstance() && TouchBallEvent != null)
			{
				TouchBallEvent(gameObject, collision.collider.gameObject, collision.collider.transform.position);
			}
		}
	}
}
