using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Opponent receiver of the defending game: walks along the ground to where the pass will reach
	/// it, arriving with the ball. Reset, or a call that is not to receive the ball, stops it where it
	/// stands.
	/// </summary>
	public class AIPassReceiverSimple : AIRunnerScript
	{
		public void Reset()
		{
			bMoving = false;
		}

		public void ReceiveBall(Vector3 receivePos, float timeToReceive, bool bReceive = true)
		{
			MoveTo(new Vector3(receivePos.x, transform.position.y, receivePos.z), timeToReceive);
			bMoving = bReceive;
		}
	}
}
