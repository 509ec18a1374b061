using System;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Opponent keeper of the shooting game. Once the shot's path is known it moves along the ground
	/// toward the point where the ball crosses its plane: all the way, on time, when it is to save
	/// the shot, only half way when the shot is to beat it.
	/// </summary>
	public class AIKickInterceptorScript : AIRunnerScript
	{
		public Action<GameObject, GameObject, Vector3> TouchBallEvent;

		public void Reset(Vector3 resetPos, Vector3 lookAtPos)
		{
			bMoving = false;
			transform.position = resetPos;
			lookAtPos.y = resetPos.y;
			transform.LookAt(lookAtPos);
		}

		/// <summary>
		/// interceptPos and timeToIntercept are where and when the ball crosses the keeper's plane.
		/// </summary>
		public void ShotTaken(Vector3 interceptPos, float timeToIntercept, bool bSave)
		{
			Vector3 target = new Vector3(interceptPos.x, transform.position.y, interceptPos.z);
			if (!bSave)
			{
				target = Vector3.Lerp(transform.position, target, 0.5f);
			}

			MoveTo(target, timeToIntercept);
		}

		public void EmoteResult(bool bSuccess)
		{
			Animator anim = GetComponent<Animator>();
			if (anim != null)
			{
				anim.SetTrigger(bSuccess ? "Happy" : "Sad");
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
