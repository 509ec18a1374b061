using UnityEngine;

namespace Interactivity
{
    /// <summary>
    /// AI kicker that shoots at one of five spots around a target centre, driven by animation
    /// callbacks.
    /// </summary>
    public class SoccerAIShooter : MonoBehaviour
	{
		private const int NUM_SHOTSPEEDS = 3;
		private Transform mount_JNT;
		private Animator mAnimator;
		private GameObject TargetCentreObj;
		private ZendaTro.BallSpeed eBallSpeed;
		private BallShotDirection eBallShotDir;

		public float KickHeight_Low = 1.5f;
		/// <summary>
		/// The first spot is both low and wide; this spot is higher and uses the Med side distance.
		/// </summary>
		public float KickHeight_Med = 1.5f;// Calculated kick height different based on shot type
		public float KickHeight_High = 1.5f;// Calculated kick height different based on shot type
		public float KickSideDistance_Low = 1.5f;
		public float KickSideDistance_Med = 1.5f;
		// Kick High side is 0.0f

		private int iShot;
		private float fKickSpeed;
		private Vector3 v3KickDirection;
		
	    public System.Action OnKick;
        private void Awake()
		{
			mAnimator = GetComponent<Animator>();
		}
		
		private void Start()
		{
			// Get the MatchFlow controller and watch for reset events
			GameScript gameScript = GetComponentInParent<GameScript>();
			if (gameScript != null)
			{
				// Return to Ready whenever the game resets.
				gameScript.OnReset += this.Reset;
			}
		}

		public void SetMountJNT(Transform newMountJNT)
		{
			mount_JNT = newMountJNT;
		}

		public void SetupKickParams(BallShotDirection ballDirection, ZendaTro.BallSpeed ballSpeed)
		{
			eBallShotDir = ballDirection;
			eBallSpeed = ballSpeed;

			GameObject ball = Ball.GetInstance();
			Ball ballScript = ball.GetComponent<Ball>();
			ballScript.SetBallSpeed(eBallSpeed);
		}

		public void Reset()
		{
			mAnimator = GetComponent<Animator>();
			mAnimator.Play("Ready");
		}

		// Anim callback : kick contact - release the ball from the foot and kick it towards the target
		public void KickContact()
		{
			DetachBall();
			BeginKick(TargetCentreObj);
			AudioController.Play("BallKick");
			AudioController.Play("BallKickWhoosh");
			
			GameObject ball = Ball.GetInstance();

			Debug.DrawLine(ball.transform.position, ball.transform.position + v3KickDirection, Color.red, 3.0f);

			Ball ballScript = ball.GetComponent<Ball>();

			ballScript.Kick(v3KickDirection, fKickSpeed, Vector3.zero, 0.0f);

		    if (OnKick != null)
		    {
		        OnKick();
		    }
		}

		// Animation callback : This should be called on frame when planted foot is on the ground
		public void AttachBall()
		{
			AttachObjectScript attachScript = GetComponent<AttachObjectScript>();
			if (attachScript != null && mount_JNT != null)
			{
				GameObject ball = Ball.GetInstance();
				// The ball follows the foot joint until kick contact; nothing happens without a
				// joint set.
				attachScript.Attach(ball, mount_JNT, true);
			}
		}

		// Animation callback : This should be called after kick contact frame
		public void DetachBall()
		{
			AttachObjectScript attachScript = GetComponent<AttachObjectScript>();
			if (attachScript != null)
			{
				attachScript.Detach(Vector3.zero, 0.0f);
			}
		}

		// Animation callback : plays the given sound
		public void PlaySound(string soundID)
		{
			AudioController.Play(soundID); 
		}

		private float GetKickSpeed()
		{
			// The speed table is indexed by ball speed, so it must hold a value for every
			// BallSpeed.
			float result = Util.Tuning.KickInterceptorGames.ShotSpeeds[eBallSpeed];
			return result;
		}

		private void Update()
		{
		}

		public void EmoteResult(bool bSuccess)
		{
			mAnimator = GetComponent<Animator>();
			if (bSuccess)
			{
				mAnimator.SetTrigger("Success");
			}
			else
			{
				mAnimator.SetTrigger("Fail");
			}
		}

		public void SetTargetCentreObject(GameObject targetCentreObj)
		{
			TargetCentreObj = targetCentreObj;
		}

		// Animation callback : This should be called after the ball has been attached to the foot - pre kick contact
		public void BeginKick(GameObject targetCentreObj)
		{
			// Overwrites any target set through SetTargetCentreObject.
			TargetCentreObj = targetCentreObj;
			Vector3 TargetTarget = TargetCentreObj.transform.position;

			// Offsets are in the target's local frame, so the five spots turn with it; any other
			// direction aims at the centre.
			if (eBallShotDir == BallShotDirection.LowLeft)
			{
				Vector3 LowLeftOffset = TargetCentreObj.transform.rotation * new Vector3(-1.0f * KickSideDistance_Low, KickHeight_Low, 0.0f);
				TargetTarget += LowLeftOffset;
			}
			else if (eBallShotDir == BallShotDirection.HighLeft)
			{
				Vector3 HighLeftOffset = TargetCentreObj.transform.rotation * new Vector3(-1.0f * KickSideDistance_Med, KickHeight_Med, 0.0f);
				TargetTarget += HighLeftOffset;
			}
			else if (eBallShotDir == BallShotDirection.Up)
			{
				Vector3 UpOffset = TargetCentreObj.transform.rotation * new Vector3(0.0f, KickHeight_High, 0.0f);
				TargetTarget += UpOffset;
			}
			else if (eBallShotDir == BallShotDirection.HighRight)
			{
				Vector3 HighRightOffset = TargetCentreObj.transform.rotation * new Vector3(1.0f * KickSideDistance_Med, KickHeight_Med, 0.0f);
				TargetTarget += HighRightOffset;
			}
			else if (eBallShotDir == BallShotDirection.LowRight)
			{
				Vector3 LowRightOffset = TargetCentreObj.transform.rotation * new Vector3(1.0f * KickSideDistance_Low, KickHeight_Low, 0.0f);
				TargetTarget += LowRightOffset;
			}

			iShot++;

			GameObject ball = Ball.GetInstance();
            // Taken at ball height so the distance is flat and the launch angle accounts for the
            // rise on its own.
            v3KickDirection = new Vector3(TargetTarget.x, ball.transform.position.y, TargetTarget.z) - ball.transform.position;
			
			float fKickDistance = v3KickDirection.magnitude;
			fKickSpeed = GetKickSpeed();

            // The lowest angle that reaches the given flat distance and height at this speed.
            float fKickAngleRad = Util.GetLowestLaunchAngle(fKickSpeed, fKickDistance, TargetTarget.y - ball.transform.position.y);
			float fKickAngleDeg = (float)(fKickAngleRad * Mathf.Rad2Deg);

			// Tilting about the axis across the kick direction raises it by the launch angle.
			Vector3 v3RotAxis = Vector3.Cross(v3KickDirection, Vector3.up);
			v3KickDirection = Quaternion.AngleAxis(fKickAngleDeg, v3RotAxis) * v3KickDirection;
			
			v3KickDirection.Normalize();
		}
		
		/// <summary>
		/// Draws all five spots, whatever direction is chosen, to check the offsets.
		/// </summary>
		private void OnDrawGizmos()
		{
			// DEBUGGING
			if (TargetCentreObj != null)
			{
				Vector3 TargetCentre = TargetCentreObj.transform.position;
				Vector3 LowLeftOffset = TargetCentreObj.transform.rotation * new Vector3(-1.0f * KickSideDistance_Low, KickHeight_Low, 0.0f);
				Vector3 LowLeftTarget = TargetCentre + LowLeftOffset;

				Vector3 HighLeftOffset = TargetCentreObj.transform.rotation * new Vector3(-1.0f * KickSideDistance_Med, KickHeight_Med, 0.0f);
				Vector3 HighLeftTarget = TargetCentre + HighLeftOffset;

				Vector3 UpOffset = TargetCentreObj.transform.rotation * new Vector3(0.0f, KickHeight_High, 0.0f);
				Vector3 UpTarget = TargetCentre + UpOffset;

				Vector3 HighRightOffset = TargetCentreObj.transform.rotation * new Vector3(1.0f * KickSideDistance_Med, KickHeight_Med, 0.0f);
				Vector3 HighRightTarget = TargetCentre + HighRightOffset;

				Vector3 LowRightOffset = TargetCentreObj.transform.rotation * new Vector3(1.0f * KickSideDistance_Low, KickHeight_Low, 0.0f);
				Vector3 LowRightTarget = TargetCentre + LowRightOffset;

				Gizmos.DrawWireSphere(LowLeftTarget, 0.25f);
				Gizmos.DrawWireSphere(HighLeftTarget, 0.25f);
				Gizmos.DrawWireSphere(UpTarget, 0.25f);
				Gizmos.DrawWireSphere(HighRightTarget, 0.25f);
				Gizmos.DrawWireSphere(LowRightTarget, 0.25f);
			}
		}
	}
}
