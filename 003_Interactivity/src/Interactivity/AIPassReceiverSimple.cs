using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Opponent receiver of the defending game: walks along the ground to where the pass will reach
	/// it, arriving with the ball. Reset, or a call that is not to receive the ball, stops it where it
	/// stands.
	/// </summary>
	public class AIPassReceiverSimple : MonoBehaviour
	{
		private Vector3 v3MoveFrom;
		private Vector3 v3MoveTo;
		private float fMoveTime;
		private float fElapsedTime;
		private bool bMoving;

		public void Reset()
		{
			bMoving = false;
		}

		public void ReceiveBall(Vector3 receivePos, float timeToReceive, bool bReceive = true)
		{
			v3MoveFrom = transform.position;
			v3MoveTo = new Vector3(receivePos.x, transform.position.y, receivePos.z);
			fMoveTime = timeToReceive;
			fElapsedTime = 0.0f;
			bMoving = bReceive;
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
			}
		}
	}
}
