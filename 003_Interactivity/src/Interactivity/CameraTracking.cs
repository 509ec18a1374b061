using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Turns the camera to follow a target after the frame's movement. The turn eases in from the
	/// rotation the camera had when tracking started over blendTime seconds.
	/// </summary>
	public class CameraTracking : MonoBehaviour
	{
		private Transform mTarget;
		private Quaternion mStartRotation;
		private float fBlendTime;
		private float fElapsedTime;

		public void StartTracking(Transform target, float blendTime)
		{
			mTarget = target;
			mStartRotation = transform.rotation;
			fBlendTime = blendTime;
			fElapsedTime = 0.0f;
		}

		public void StopTracking()
		{
			mTarget = null;
		}

		void LateUpdate()
		{
			if (mTarget == null)
			{
				return;
			}

			Vector3 toTarget = mTarget.position - transform.position;
			if (toTarget == Vector3.zero)
			{
				return;
			}

			fElapsedTime += Time.deltaTime;
			float weight = fBlendTime > 0.0f ? Mathf.Clamp01(fElapsedTime / fBlendTime) : 1.0f;
			transform.rotation = Quaternion.Slerp(mStartRotation, Quaternion.LookRotation(toTarget), weight);
		}
	}
}
