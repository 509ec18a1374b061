using System;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Receiver or defender of the passing game. It runs along the ground to the point where the
	/// pass crosses its plane and gets there EarlyArrivalTime seconds before the ball; with no time
	/// left it is placed there at once. It only turns to meet the ball when it is to receive it.
	/// </summary>
	public class AIPassReceiver : MonoBehaviour
	{
		public float EarlyArrivalTime = 0.25f;

		public Action<GameObject, GameObject, Vector3> TouchBallEvent;

		private Vector3 v3MoveFrom;
		private Vector3 v3MoveTo;
		private float fMoveTime;
		private float fElapsedTime;
		private bool bMoving;
		private bool bReceiving;

		public void ReceiveBall(Vector3 receivePos, float timeToReceive, bool bReceive)
		{
			v3MoveFrom = transform.position;
			v3MoveTo = new Vector3(receivePos.x, transform.position.y, receivePos.z);
			fMoveTime = timeToReceive - EarlyArrivalTime;
			fElapsedTime = 0.0f;
			bMoving = true;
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

		void Update()
		{
			if (!bMoving)
			{
				return;
			}

			fElapsedTime += Time.deltaTime;
			float t = fMoveTime > 0.0f ? Mathf.Clamp01(fElapsedTime / fMoveTime) : 1.0f;
			transform.position = Vector3.Lerp(v3MoveFrom, v3MoveTo, t);
			if (t >= 1.0f)
			{
				bMoving = false;
				GameObject ball = Ball.GetInstance();
				if (bReceiving && ball != null)
				{
					transform.LookAt(new Vector3(ball.transform.position.x, transform.position.y, ball.transform.position.z));
				}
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
