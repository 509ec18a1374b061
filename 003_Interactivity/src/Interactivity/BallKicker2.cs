using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Drives the kicker animation and turns the swipe inputs (direction, desired hit position,
	/// speed) into a launch direction and curve force, which KickContact hands to the ball.
	/// </summary>
	public class BallKicker2 : MonoBehaviour
	{
		public GameObject maxHeightObject;
		public GameObject highHeightObject;
		public GameObject centreHeightObject;
		public GameObject bottomHeightObject;

		private bool bMainSwipeComplete;
		public event System.Action BallDetachedEvent;
		public event System.Action<Vector3, float> BallKickedEvent;

		// managed params
		public float fKickSpeed { get; private set; }

		public float fKickHeightFactor { get; private set; }

		public float fCurveForce { get; private set; }

		public Vector3 v3CurveForceDirection { get; private set; }

		// This is the desired hit position within the ball kicker area.  It has x,y,z components (screen space)
		public Vector3 v3DesiredHitPosition { get; private set; }

		// This determines the final kick direction of the ball
		public Vector3 v3KickDirection;

		public bool bFlubKick { get; private set; }

		// currently managed here since animator is available
		private Animator mAnimator;

		// Debug Only
		private bool Debug_HaveKickData;
		private Vector3 Debug_CalculatedCurveForceDirection;
		private float Debug_CalculatedCurveForce;
		private Vector3 Debug_InputKickDirection;
		private Vector3 Debug_CalculatedKickDirection;
		private Vector3 Debug_InputEndPoint;
		private Vector3 Debug_InputBallPos;
		private float Debug_ExpectedKickTime;

		private Transform mount_JNT;

		public Camera mInteractivityCamera { get; private set; }

		void Awake()
		{
		}

		void Start()
		{
			mAnimator = GetComponent<Animator>();

			KickingGameScript parentScript = GetComponentInParent<KickingGameScript>();
			if (parentScript != null)
			{
				parentScript.OnMinSwipeEnd += MainSwipeComplete;
				parentScript.OnCurveForceChangeRequired += SetKickParams;
				parentScript.OnReset += Reset;
			}
		}

		public void SetCamera(Camera camera)
		{
			mInteractivityCamera = camera;
		}

		public void PlaySound(string soundID)
		{
			AudioController.Play(soundID);
		}

		public void SetMountJNT(Transform newMountJNT)
		{
			mount_JNT = newMountJNT;
		}

		public void Reset()
		{
			mAnimator = GetComponent<Animator>();
			mAnimator.SetBool("ProceedWithKick", false);
			// animation momentum caused ball kicker to stutter at the kick point
			// restart the animation
			mAnimator.Play("Ready", 0, 0.0f);

			bMainSwipeComplete = false;
			bFlubKick = false;

			Debug_CalculatedCurveForceDirection = Vector3.zero;
			Debug_CalculatedCurveForce = 0f;
			Debug_InputKickDirection = Vector3.zero;
			Debug_CalculatedKickDirection = Vector3.zero;
			Debug_InputEndPoint = Vector3.zero;
			Debug_InputBallPos = Vector3.zero;
			Debug_HaveKickData = false;
			Debug_ExpectedKickTime = 0f;

			v3DesiredHitPosition = Vector3.zero;
		}

		void BallKicked()
		{
			if (BallKickedEvent != null)
			{
				BallKickedEvent.Invoke(v3KickDirection, 0);
			}

			CameraTracking followBallCamera = mInteractivityCamera.GetComponent<CameraTracking>();
			if (followBallCamera)
			{
				followBallCamera.StartTracking(Ball.GetInstance().transform, 1);
			}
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

		public void SetKickSpeed(float speed)
		{
			fKickSpeed = speed;
		}

		/// <summary>
		/// Returns the lowest launch angle in radians that carries the ball the XZ distance to the
		/// hit position and up the clamped height difference at fKickSpeed.
		/// </summary>
		float GetKickAngle()
		{
			// currently I just care about x and z components of the vector
			// compares the distance between the current ball position and the desired hit position
			// I really want the x and z values which comes from screen space
			Vector3 hitpos = new Vector3(v3DesiredHitPosition.x, 0, v3DesiredHitPosition.z);
			Vector3 ballpos = new Vector3 (Ball.GetInstance().transform.position.x, 0, Ball.GetInstance().transform.position.z);
			float dist = (hitpos - ballpos).magnitude;

			// The desired height is clamped to the tuned kick band before the ball's own height is
			// subtracted, so a target below the ball gives a negative height.
			float height = Mathf.Clamp(v3DesiredHitPosition.y, Util.Tuning.KickingGames.LowHeightKick, Util.Tuning.KickingGames.HighHeightKick);
						
			height -= Ball.GetInstance().transform.position.y;
			
			float angle = Util.GetLowestLaunchAngle(fKickSpeed, dist, height);
			return angle;
		}

		/// <summary>
		/// Tilts the normalized kick direction upward by the launch angle, rotating about the
		/// horizontal axis perpendicular to it.
		/// </summary>
		public Vector3 ComputeKickDirection(ref Vector3 v3KickDir)
		{
			Vector3 kickDirection =  Vector3.Normalize (v3KickDir);
			
			// compute the angle of the launch between the hit position and the ball position
			float angle = GetKickAngle();
			
			float angleInDeg = angle * Mathf.Rad2Deg;
			
			// the rotation axis is a cross product between the up vector a the kick vector
			Vector3 axis = Vector3.Cross(kickDirection, Vector3.up);
			kickDirection = Quaternion.AngleAxis(angleInDeg, axis ) * kickDirection;
			
			return kickDirection;
		}

		/// <summary>
		/// Computes the final launch direction and sets v3CurveForceDirection and fCurveForce so
		/// the ball drifts laterally toward v3DesiredHitPosition.
		/// </summary>
		public Vector3 ComputeKickDirection2()
		{
			Debug_HaveKickData = true;
			Debug_InputKickDirection = v3KickDirection;
			Debug_InputEndPoint = v3DesiredHitPosition;
			BallKickerDebug.Log("BallKicker2: ComputeKickDirection2: Debug_HaveKickData = '" + Debug_HaveKickData.ToString() + 
			                    "', Debug_InputKickDirection = '" + Debug_InputKickDirection.ToString() + "', Debug_InputEndPoint = '" +
			                    Debug_InputEndPoint.ToString() + "', fHeightFactor = '" + fKickHeightFactor + "'");

			Vector3 ballPosition = Ball.GetInstance().transform.position;
			Debug_InputBallPos = ballPosition;

			///////////////////////////////////////////////
			// Compute Kick Direction
			///////////////////////////////////////////////
			Vector3 kickDirection = ComputeKickDirection(ref v3KickDirection);
			kickDirection.Normalize();
			
			///////////////////////////////////////////////
			// Compute Curve Force
			///////////////////////////////////////////////
			Vector3 endPoint = v3DesiredHitPosition - ballPosition;
			endPoint.y = 0;			// XZ plan distance
			float distance = endPoint.magnitude;

			// The end point is always in 3rd person camera world space relative to the ball's start position so less correction is required here.
			// toEnd is the direction that we wish the ball would be heading at the end.
			Vector3 toEnd = endPoint.normalized;
			Debug.Assert(toEnd != Vector3.up, "didn't handle the case of kicking straight up since it shouldn't happen");

			// Horizontal unit vector perpendicular to the straight line from ball to target; the
			// curve force acts only along it.
			v3CurveForceDirection = Vector3.Cross(toEnd, Vector3.up).normalized;

			// Now determine my screen space kick direction.
			float ccForce		= Vector3.Dot(v3CurveForceDirection, kickDirection) * fKickSpeed;
			// Speed along the ball-to-target line; if it is zero or negative, time below becomes
			// infinite or negative.
			float endDirection	= Vector3.Dot(toEnd, kickDirection) * fKickSpeed;

			// 1d kinematics with known final position and initial velocity, solve for time.
			float time = distance / endDirection;
			Debug_ExpectedKickTime = time;

			// now solve for the kick force required as per 1D kinematics, distance = initialVelocity * time + 0.5 * accel * time * time
			// an input is my desired drift distance, so in this case, laterally how much more do I want the ball to travel beyond the initial shoot direction over
			// some time?  Solve for acceleration, then I have my required force, via f = ma
			float halfTime = time / 2.0f;	// reference against the center of the curve.
			// Cancels the sideways speed by the halfway point of the flight: sideways speed 3 with
			// time 2 gives acceleration -3 / 1 = -3.
			float acceleration = -ccForce / halfTime;
			GameObject ball = Ball.GetInstance();
			fCurveForce = ball.rigidbody.mass * acceleration;

			Debug_CalculatedCurveForceDirection = v3CurveForceDirection;
			Debug_CalculatedKickDirection = kickDirection;
			Debug_CalculatedCurveForce = fCurveForce;
			BallKickerDebug.Log("BallKicker2: ComputeKickDirection2: Debug_CalculatedCurveForceDirection = '" + Debug_CalculatedCurveForceDirection.ToString() +
			                    "', Debug_CalculatedKickDirection = '" + Debug_CalculatedKickDirection.ToString() + "', Debug_CalculatedCurveForce = '" + Debug_CalculatedCurveForce.ToString() +
			                    "'");

			////////////////////////////////////////////////
			// Draw the flight from the ball.  Works but only displays in editor view mode.
			////////////////////////////////////////////////
			Vector3 totalCurveForce = v3CurveForceDirection * fCurveForce;
			// Horizontal components come from the curve force; vertical is plain gravity, so this
			// line only approximates the flight.
			Vector3 curveAcc = new Vector3(totalCurveForce.x / ball.rigidbody.mass, Physics.gravity.y, totalCurveForce.z / ball.rigidbody.mass);
			
			float dirXCompSpeed = fKickSpeed * kickDirection.x;
			float dirYCompSpeed = fKickSpeed * kickDirection.y;
			float dirZCompSpeed = fKickSpeed * kickDirection.z;
			
			// calculate the end position of the ball with respect to time
			float endXPos = dirXCompSpeed * time + 0.5f * curveAcc.x * (time * time) + ballPosition.x;
			float endYPos = dirYCompSpeed * time + 0.5f * curveAcc.y * (time * time) + ballPosition.y;
			float endZPos = dirZCompSpeed * time + 0.5f * curveAcc.z * (time * time) + ballPosition.z;
			
			
			Vector3 endPosWithCurveForce = new Vector3(endXPos, endYPos, endZPos);
			Debug.DrawLine(ballPosition, endPosWithCurveForce, Color.blue, 5.0f);
			
			return kickDirection;
		}
		
		// KickAnim contacts this event when the ball should actually be kicked
		public void KickContact()
		{
			BallKickerDebug.Log("BallKicker2: KickContact has occurred, Ball Pos = " + Ball.GetInstance().transform.position.ToString());
			
			GameObject ball			= Ball.GetInstance();
			Ball ballScript			= ball.GetComponent<Ball>();
			
			DetachBall();
			
			if (v3KickDirection != Vector3.zero)
			{
				// the kick direction of the ball
				v3KickDirection = ComputeKickDirection2();
			}
			else
			{
				bFlubKick = true;
			}
		
			// should we have a flub
			if (bFlubKick)
			{
				// A flub drops any curve, so the ball leaves along v3KickDirection unchanged.
				fCurveForce = 0;
				v3CurveForceDirection = Vector3.zero;
				
				AudioController.Play("ShotTimerExpireKick");
			}
			else
			{		
				AudioController.Play("BallKick");
			}
			// Caps the curve force magnitude on both sides.
			float curveForce = Mathf.Clamp(fCurveForce, -Util.Tuning.KickingGames.MaxCurveForce, Util.Tuning.KickingGames.MaxCurveForce);
			
			BallKickerDebug.Log("BallKicker: FlubKick? " + bFlubKick);
			ballScript.Kick(v3KickDirection, fKickSpeed, v3CurveForceDirection, curveForce);

			BallKicked();
		}

		// each time the animation loops, this function is called to reattach the ball to the kickers boot
		public void AttachBall()
		{
			BallKickerDebug.Log("Try to Attach Ball to ball kicker");
			
			AttachObjectScript attachScript = GetComponent<AttachObjectScript>();
			
			if (attachScript != null && mount_JNT != null)
			{
				BallKickerDebug.Log("Attaching Ball to ball kicker");
				GameObject ball = Ball.GetInstance();
				
				attachScript.Attach(ball, mount_JNT, true);
			}
			else
			{
				BallKickerDebug.Log("Failed to Attach Ball to ball kicker, have script = " + (attachScript != null) + ", have joint = " + (mount_JNT != null));
			}
		}

		// called via animation event when the animation finishes
		public void DetachBall()
		{
			AttachObjectScript attachScript = GetComponent<AttachObjectScript>();
			
			if (attachScript != null)
			{
				attachScript.Detach(new Vector3 (), 0);
			}
			
			if (BallDetachedEvent != null)
			{
				BallDetachedEvent.Invoke();
			}
		}

		// This should be called when a flub is detected
		public void FlubKick(Vector3 direction)
		{
			// Ignored once the main swipe has finished, so a late flub cannot overwrite a real
			// kick's parameters.
			if (!bMainSwipeComplete)
			{
				fKickHeightFactor	= Random.value;
				v3KickDirection		= direction;
				fCurveForce			= 0;
				v3CurveForceDirection		= Vector3.zero;
				bFlubKick			= true;
				bMainSwipeComplete	= true;
				
				Animator animator = GetComponent<Animator>();
				animator.SetBool("ProceedWithKick", true);
				
				Debug.Log("FlubKick, setting parameters for KickContact, Set 'ProceedWithKick' animation bool.  BallVelocity = " + Ball.GetInstance().rigidbody.velocity, "Interactivity");
			}
		}

		/// <summary>
		/// Called on each curve-change notification from the parent game; KickContact later reads
		/// these values.
		/// </summary>
		public void SetKickParams(float curveForce, Vector3 kickDir, float heightFactor, Vector3 inputPosition)
		{
			fCurveForce				= curveForce;
			v3KickDirection			= kickDir;
			fKickHeightFactor		= heightFactor;
			v3DesiredHitPosition	= inputPosition;
		}

		/// <summary>
		/// Releases the animation to the contact frame, where KickContact fires.
		/// </summary>
		void MainSwipeComplete()
		{
			Animator animator = GetComponent<Animator>();
			animator.SetBool("ProceedWithKick", true);

			bMainSwipeComplete = true;
		}

		void OnDrawGizmos()
		{
			
		}

		void Update()
		{
			GameObject ball = Ball.GetInstance();
			if (Debug_HaveKickData && ball != null)
			{
				// these are the inputs to the prediction
				Debug.DrawLine(Debug_InputBallPos, Debug_InputBallPos + Debug_InputKickDirection, Color.blue);
				Debug.DrawLine(Debug_InputBallPos, Debug_InputBallPos + Debug_CalculatedKickDirection, Color.yellow);
				Debug.DrawLine(Debug_InputBallPos, Debug_InputEndPoint, Color.white);

				// display the force we are currently calculating against, draw with a lateral shift from the middle of the curve
				float acceleration = fCurveForce / ball.rigidbody.mass;
				// Lateral drift at mid-flight under constant acceleration, a·(t/2)²/2, drawn from
				// the midpoint of the ball-to-target line.
				float lateralDist = acceleration * (Debug_ExpectedKickTime / 2f) * (Debug_ExpectedKickTime / 2f) / 2f;
				// Red means fCurveForce was changed after ComputeKickDirection2 calculated it.
				Color c = Mathf.Approximately(fCurveForce, Debug_CalculatedCurveForce) ? Color.blue : Color.red;	// shows up red if the curve force is not the same as calculated
				Debug.DrawLine((Debug_InputBallPos + Debug_InputEndPoint) / 2f, (Debug_InputBallPos + Debug_InputEndPoint) / 2f + (-Debug_CalculatedCurveForceDirection) * lateralDist, c);
			}
		}



		/// <summary>
		/// Result of PredictShotLocation; when found is false, v3PointInNetPlane is not a valid
		/// crossing point.
		/// </summary>
		public struct ShotLocation
		{
			public bool found;

			public Vector3 v3TargetPos;

			public Vector3 v3PointInNetPlane;

			public bool isTargetHit;
		}

		// Shootout mode predicts where the shot is going to travel to.
		public ShotLocation PredictShotLocation(Ball ball)
		{
			Rigidbody ballRB = ball.rigidbody;
			Vector3 kickDir = ComputeKickDirection2();
			TrajectoryPredictor3D pred = ball.PredictTrajectory(kickDir * fKickSpeed, ballRB.mass, ballRB.transform.position, fCurveForce * v3CurveForceDirection);

			Vector3 pointInNetPlane	= Vector3.zero;
			GameObject netTrigger		= NetTrigger.GetInstance();
			float curveTime			= 0f;
			// Crossing point with the net trigger's z plane; curveTime is not used.
			bool found					= pred.FindPointAtZ(netTrigger.transform.position.z, out pointInNetPlane, out curveTime);
			Vector3 targetPos			= SoccerUtil.GetActiveTargetPos();
			bool isTargetHit			= SoccerUtil.IsTargetHit(pointInNetPlane) >= 0;
			return new ShotLocation() { found = found, v3PointInNetPlane = pointInNetPlane, v3TargetPos = targetPos, isTargetHit = isTargetHit };
		}

	}
}
