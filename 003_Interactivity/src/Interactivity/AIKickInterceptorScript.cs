using System;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Opponent keeper of the shooting game. Once the shot's path is known it moves along the ground
	/// toward the point where the ball crosses its plane: all the way, on time, when it is to save
	/// the shot, only half way when the shot is to beat it.
	/// </summary>
	public class AIKickInterceptorScript : MonoBehaviour
	{
		public Action<GameObject, GameObject, Vector3> TouchBallEvent;

		private Vector3 v3MoveFrom;
		private Vector3 v3MoveTo;
		private float fMoveTime;
		private float fElapsedTime;
		private bool bMoving;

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

			v3MoveFrom = transform.position;
			v3MoveTo = target;
			fMoveTime = timeToIntercept;
			fElapsedTime = 0.0f;
			bMoving = true;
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
