using System;
using ZendaTro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Interactivity
{
	/// <summary>
	/// This is the master ball script. It deals with handling from the moment we create the ball
	/// until it finishes it's flight. It can Launch the ball like a free kick or Kick the ball in the direction balled pointing which is more a penalty or a goal
	/// the functions Launch and kick are start points for the physics calculations.
	/// 
	/// 
	/// This scripts has responsiblity to predict the trajectory of the ball when launched and kicked. This is for general physics reasons,
	/// and also for the multiplayer game so we can simulate the path. However it may not be good enough to have the exact physics calculated here.
	/// 
	/// 
	/// </summary>
	public class Ball : MonoBehaviour
	{
		/// <summary>
		/// Cached first object tagged "Ball"; filled lazily by GetInstance.
		/// </summary>
		private static GameObject sTheBall;

		private GameObject TrajectoryPredictor;
		public float FeedbackScale = 1.0f;
		public float CurveFallOffTime = 2;
		private Vector3 v3WindForce = Vector3.zero;
		public float SpeedForMotionTrail = 10.0f;
		private BallSpeed mBallSpeed = BallSpeed.Count;
		private Vector3 v3PrevPosition = new Vector3();

		private Vector3 v3Force = new Vector3();

		private TrajectoryPredictor3D trajPredictorScript;
		private Transform TrailDefault;
		private Transform TrailSlow;
		private Transform TrailMed;
		private Transform TrailFast;


		///////////////////////////////
		// DEBUG VALUES
		private bool Debug_BallKicked;
		private float Debug_TimeSinceKick;
		////////////////////////////////
		private Spin mSpinScript;
		private GameObject mBallMesh;

		//============================================================================
		public static int TickCount;

		public event TrajectoryPredictedEventHandler TrajectoryPredictedEvent;
		public event BallHitGroundEventHandler BallHitGroundEvent;


		//============================================================================
		public GameObject BallMesh
		{
			get
			{
				return mBallMesh;
			}
		}

		//============================================================================
		private void Awake()
		{
			Debug.Log("Ball has Awoke");
			mBallMesh = gameObject;
			TrajectoryPredictor = GameObject.Find("TrajectoryPredictorInstance");
			if (TrajectoryPredictor != null)
			{
				trajPredictorScript = TrajectoryPredictor.GetComponent<TrajectoryPredictor3D>();
			}

			mSpinScript = transform.GetComponent<Spin>();
			if (mSpinScript != null)
			{
				mSpinScript.Active = false;
			}

			TrailDefault = transform.FindChildOnlyByName("trail_default");
			TrailSlow = transform.FindChildOnlyByName("trail_slow");
			TrailMed = transform.FindChildOnlyByName("trail_med");
			TrailFast = transform.FindChildOnlyByName("trail_fast");
			bTrailOn = false;

			v3PrevPosition = transform.position;
			v3Force = Vector3.zero;
		}

		//============================================================================
		/// <summary>
		/// Set the spin axis and speed
		/// the spin will cause a rotation from the center of the ball on the specified axis.
		/// </summary>
		/// <param name="spinAxis">Spin axis.</param>
		/// <param name="spinSpeed">Spin speed.</param>
		public void SetSpin(Vector3 spinAxis, float spinSpeed)
		{
			if(mSpinScript != null)
			{
				mSpinScript.axis = spinAxis;
				mSpinScript.speed = spinSpeed;
				mSpinScript.Active = true;
			}
		}

		//============================================================================
		void OnDestroy()
		{
			Debug.Log("Ball has been destroyed");
		}

		//============================================================================
		// Use this for initialization
		private void Start()
		{
		}

		//============================================================================
		public static GameObject GetInstance()
		{
			// If no tagged ball exists this returns null and searches again on the next call.
			if (sTheBall == null)
			{
				GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
				if (balls.Length > 1) 
				{
					Debug.LogWarning("More than one ball.");
				}

				if (balls.Length > 0) 
				{
					sTheBall = balls[0];
				}
			}
			return sTheBall;
		}

		//============================================================================
		public void SetBallSpeed(ZendaTro.BallSpeed ballSpeed)
		{
			mBallSpeed = ballSpeed;
		}

		//============================================================================
		public void SetWindForce(Vector3 windForce)
		{
			Debug.Log("Setting Wind on Ball = " + windForce.ToString());
			v3WindForce = windForce;
		}

		//============================================================================
		public void Kick(Vector3 kickDirection, float kickSpeed, Vector3 curveDirection, float curveForce)
		{	
			// Lifts the ball to half its scale height plus 0.01 so it does not start inside the
			// ground.
			if(rigidbody.position.y < transform.localScale.y / 2.0f)
			{
				rigidbody.position = new Vector3(rigidbody.position.x, transform.localScale.y / 2.0f + 0.01f, rigidbody.position.z);
			}

			Debug.Log("Ball: Kick: apply initial force, ballpos = " + transform.position.ToString() +
				", kickDirection " + kickDirection.ToString() + ", kickSpeed '" + kickSpeed + " curveDirection " +
				curveDirection.ToString()  + ", curveForce " + curveForce);

			Debug.DrawLine(transform.position, transform.position + kickDirection.normalized * 5.0f, Color.red, 5.0f);

			// Curve and wind are combined into one constant force that FixedUpdate applies every
			// physics step until a collision clears it.
			Vector3 curve = (curveForce * curveDirection.normalized) + v3WindForce;
			
			SetForces(curve);
			
			// kickDirection is not normalised here, so its length scales the launch speed.
			Vector3 launchVelocity = kickDirection * kickSpeed;
			rigidbody.velocity = launchVelocity; 

			// Torque is purely visual spin; it grows with kick speed, four times stronger about
			// the right axis.
			rigidbody.AddTorque(transform.up * kickSpeed);
			rigidbody.AddTorque(transform.right * 4.0f * kickSpeed);

			Debug_BallKicked = true;
			Debug_TimeSinceKick = 0.0f;


			////////////////////////////// Update the trajectory Predictor
			if(trajPredictorScript != null)
			{
				// Prediction runs before the force is applied, from the launch velocity and the
				// constant force.
				PredictTrajectory(launchVelocity, rigidbody.mass, rigidbody.transform.position, v3Force);
				if(TrajectoryPredictedEvent != null)
				{
					TrajectoryPredictedEvent(trajPredictorScript);
				}
			}


			rigidbody.AddForce(v3Force);

			// now rewind time or at least add the velocity we've just added to the player.
			Vector3 offset = curve / rigidbody.mass;
			offset.y += Physics.gravity.y; // physics gravity is -9.81
			Vector3 newVel = launchVelocity - offset * TargetFrameRate.FIXED_DELTA;

			rigidbody.velocity = (launchVelocity + newVel) / 2;

		}

		//============================================================================
		private void FixedUpdate()
		{
			// Applied every physics step; cleared only by OnCollisionEnter or SetForces.
			rigidbody.AddForce(v3Force);

			Debug.DrawLine(v3PrevPosition, gameObject.transform.position, Color.green, 3);
			v3PrevPosition = gameObject.transform.position;

		}

		//============================================================================
		public TrajectoryPredictor3D PredictTrajectory(Vector3 velocity, float mass, Vector3 startPos, Vector3 v3ExternalForce)
		{
			TrajectoryPredictor3D trajector = trajPredictorScript;
			// Get the ball's velocity in the direction of the ball's movement forward vector.
			float velocityMag = velocity.magnitude;
			trajector.velocity = velocityMag;
			// Set the gravity acceleration in the Y direction
			trajector.gravity.y = -Physics.gravity.y;
			// the wind can be applied here
			trajector.gravity.x = v3ExternalForce.x / mass;
			trajector.gravity.z = v3ExternalForce.z / mass;

			// Set the position of the trajectory projector equal to the position of the ball

			TrajectoryPredictor.transform.position = startPos;
			// Rotate the projector gameobject to go the direction of the ball's velocity
			TrajectoryPredictor.transform.LookAt(TrajectoryPredictor.transform.position + velocity /velocityMag);

			BallLogger.Log("speed {0}, mass {1}, pos {2}, v3ExternalForce {3}", velocityMag, mass, startPos, v3ExternalForce);
			trajector.ManualUpdate();

			return trajector;
		}

		//============================================================================
		// Update is called once per frame
		private void Update()
		{
			TickCount++;
			// The default trail only shows at or above SpeedForMotionTrail; the speed-specific
			// trails show whatever the speed.
			if (bTrailOn)
			{
				bool motionTrail = rigidbody.velocity.magnitude >= SpeedForMotionTrail;

				switch (mBallSpeed)
				{
					case BallSpeed.Slow:
						TrailSlow.gameObject.SetActive(true);
						TrailMed.gameObject.SetActive(false);
						TrailFast.gameObject.SetActive(false);
						TrailDefault.gameObject.SetActive(false);
						break;
					case BallSpeed.Medium:
						TrailSlow.gameObject.SetActive(false);
						TrailMed.gameObject.SetActive(true);
						TrailFast.gameObject.SetActive(false);
						TrailDefault.gameObject.SetActive(false);
						break;
					case BallSpeed.Fast:
						TrailSlow.gameObject.SetActive(false);
						TrailMed.gameObject.SetActive(false);
						TrailFast.gameObject.SetActive(true);
						TrailDefault.gameObject.SetActive(false);
						break;
					default:
						TrailSlow.gameObject.SetActive(false);
						TrailMed.gameObject.SetActive(false);
						TrailFast.gameObject.SetActive(false);
						TrailDefault.gameObject.SetActive(motionTrail);
						break;
				}
			}
			else
			{
				TrailSlow.gameObject.SetActive(false);
				TrailMed.gameObject.SetActive(false);
				TrailFast.gameObject.SetActive(false);
				TrailDefault.gameObject.SetActive(false);
			}

			if(Debug_BallKicked)
			{
				Debug_TimeSinceKick += Time.deltaTime;
			}
		}
	
		/// <summary>
		/// Sets the constant force FixedUpdate applies each step.
		/// </summary>
		public void SetForces(Vector3 force)

		{
			v3Force = force;
		}
	
		//============================================================================
		/// <summary>
		/// Launch the ball, mostly used for free kicks and corners
		/// </summary>
		/// <param name="launchDirection">Launch direction.</param>
		/// <param name="launchSpeed">Launch speed.</param>
		/// <param name="curveDirection">Curve direction.</param>
		/// <param name="curveForce">Curve force.</param>
		public void Launch(Vector3 launchDirection, float launchSpeed, Vector3 curveDirection, float curveForce)
		{
			Debug.DrawLine(transform.position, transform.position + launchDirection.normalized * 5.0f, Color.red, 5.0f);
			rigidbody.velocity = launchDirection.normalized * launchSpeed;

			if (mSpinScript)
			{
				mSpinScript.Active = true;
			}

			SetForces(v3WindForce + curveDirection * curveForce);
			rigidbody.AddForce(curveDirection * curveForce);
		}

		//============================================================================
		/// <summary>
		/// pass the ball from the current position to the specified target pos at the given speed.
		/// This is a  limited system that actually seem to work, quite well.
		/// </summary>
		/// <param name="targetPos">Target position.</param>
		/// <param name="launchSpeed">Launch speed.</param>
		public void PassTo(Vector3 targetPos, float launchSpeed)
		{
			// Works out the angle in the horizontal plane from distance and height change, then
			// tilts the flat direction up about the axis across it.
			Vector3 flatDir = targetPos - transform.position;
			flatDir.y = 0.0f;
			float distance = flatDir.magnitude;
			float yOffset = targetPos.y - transform.position.y;

			float launchAngle = Util.GetLowestLaunchAngle(launchSpeed, distance, yOffset);
			
			// since we got the angle in radians, convert it to degrees as that is what the Quaternion system is expecting.
			float launchAngleDeg = launchAngle * Mathf.Rad2Deg;
			
			// Cross of flat direction and up gives the horizontal axis at right angles to the
			// pass, so the rotation pitches the direction.
			Vector3 rotationAxis = Vector3.Cross(flatDir, Vector3.up);
			Vector3 launchDirection =  Quaternion.AngleAxis(launchAngleDeg, rotationAxis) * flatDir;
			
			Launch(launchDirection, launchSpeed, Vector3.zero, 0.0f); 
		}

		//============================================================================
		/// <summary>
		/// Calls back when the ball has collided with another entity
		/// </summary>
		/// <param name="collision">Collision.</param>
		private void OnCollisionEnter(Collision collision)
		{
			Debug.Log("Ball Collision occurred: collision.collider.tag = " + collision.collider.tag + ", Ball Position = " + transform.position.ToString(), "Interactivity");
			bool isGround = collision.collider.CompareTag("Ground");
			bool isNet = collision.collider.CompareTag("Net");
			bool isPost = collision.collider.CompareTag("Post");

			bool notNetTarget = !collision.collider.CompareTag("NetTarget");

			// Hits on "NetTarget" colliders leave the curve force and spin untouched.
			if (notNetTarget)
			{
				// Contacts slower than 0.1 are ignored so a resting or rolling ball does not keep
				// replaying sounds.
				if (rigidbody.velocity.magnitude > 0.1f)
				{
					v3Force = Vector3.zero;
					if (mSpinScript)
					{
						mSpinScript.Active = false;
					}

					if( isGround)
					{
						if(BallHitGroundEvent != null)
						{
							BallHitGroundEvent();
						}
						AudioController.Play("BallHitGround");
					}
					
					if(isNet)
					{
						AudioController.Play("BallHitNet");
					}

					if(isPost)
					{
						AudioController.Play("BallHitPost");
					}
				}
			}
		}

		public bool bTrailOn { get; set; }
	}
}
