using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// This script is used as a way for animation events to call back to code for setting the player audio and attaching the ball!
	/// </summary>
	[RequireComponent(typeof(AttachObjectScript))]
	public class BasicPlayerScript : MonoBehaviour
	{
		private Transform mount_JNT;

		//============================================================================
		private void PlaySound(string soundId)
		{
			AudioController.Play(soundId);
		}

		//============================================================================
		public void SetMountJNT(Transform newMountJNT)
		{
			mount_JNT = newMountJNT;
		}

		//============================================================================
		private void AttachBall()
		{
			// Called from animation events; needs SetMountJNT to have run first or the ball is not
			// attached.
			BallKickerDebug.Log("Try to Attach Ball to GameObject: " + gameObject.ToString());
			AttachObjectScript kickerScript = GetComponent<AttachObjectScript>();
			if (kickerScript != null && mount_JNT != null)
			{
				BallKickerDebug.Log("Attaching Ball to ball kicker");

				var theBall = Interactivity.Ball.GetInstance();
				// Passes true so the ball takes the joint's rotation as well as its position.
				kickerScript.Attach(theBall, mount_JNT, true);
			}
			else
			{
				BallKickerDebug.Log("Failed to Attach Ball to ball kicker, have script = " + (kickerScript != null) + ", have joint = " + (mount_JNT != null));
			}
		}
	}
}
