using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Moves an AI player in a straight line to a point in a given time (at once with no time left);
	/// the base of the AI scripts of the mini-games.
	/// </summary>
	public class AIRunnerScript : MonoBehaviour
	{
		private Vector3 v3MoveFrom;
		private Vector3 v3MoveTo;
		private float fMoveTime;
		private float fElapsedTime;
		protected bool bMoving;

		protected void MoveTo(Vector3 target, float moveTime)
		{
			v3MoveFrom = transform.position;
			v3MoveTo = target;
			fMoveTime = moveTime;
			fElapsedTime = 0.0f;
			bMoving = true;
		}

		protected virtual void OnArrived()
		{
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
				OnArrived();
			}
		}
	}
}
