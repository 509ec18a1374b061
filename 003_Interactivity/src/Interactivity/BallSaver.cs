/*
 * Drives a goalkeeper or outfield blocker that reacts to swipes and to contact with the ball.
 * Start hooks the parent KickInterceptorGameScript so that a swipe plays the matching dive state
 * and a reset returns the character to Idle. When the ball hits the body, OnCollisionEnter reads
 * the current animator state to choose a bias force and spawns a net blocker. It then raises
 * TouchBallEvent. While bBallAttached is set, the ball is carried on mount_JNT and its collisions
 * are ignored.
 */
using UnityEngine;

namespace Interactivity
{
	public class BallSaver : MonoBehaviour
	{
		public GameObject NetBlockerPrefab;
		public bool IsGoalie = true;
		public float SaveForce = 1000f;

		/// <summary>
		/// Awake fills animHash by each value's index, and Count sizes that array. New states must
		/// therefore be added before Count.
		/// </summary>
		enum Anims
		{
			Idle = 0,
			Up,
			LowLeft,
			HighLeft,
			LowRight,
			HighRight,
			Count
		}

		public System.Action<GameObject, GameObject, Vector3> TouchBallEvent;
		
		Vector3 v3GoalieResetPos;
		Animator mAnimator;
		private bool	bBallSaved;
		GameObject netBlockerInstance;
		private Transform mount_JNT;
		private bool bBallAttached;
		int[] animHash;

		/// <summary>
		/// animator state machines can not take advantage of the state path because 
		/// calling foo.Play("Base Layer.Up") will not work
		/// the fundamental issue is you can only call the partial path for a child state machine
		/// so the path Base Layer.anims.Up is not callable
		/// </summary>
		private int _animHash(Anims a)
		{
			// Awake must have built animHash first. Valid indices run from 0 to Count-1, which is
			// 0 to 5.
			return animHash[(int)a];
		}

		void Awake()
		{
			mAnimator = GetComponent<Animator>();
			animHash = new int[(int)Anims.Count];

			for(int i = 0; i < animHash.Length; ++i)
			{
				string layerName = ((Anims)i).ToString();
				// For example, LowLeft becomes the hash of "Base Layer.LowLeft". Update and
				// OnCollisionEnter compare these hashes with the animator's nameHash.
				animHash[i] = Animator.StringToHash("Base Layer." + layerName);
			}
		}


		void Start()
		{
			// This is the default spawn point for the net blocker; InitPosition replaces it later.
			v3GoalieResetPos = transform.position;
			
			KickInterceptorGameScript parentScript = GetComponentInParent<KickInterceptorGameScript>();
			// With no parent game script, no swipe or reset events are subscribed.
			if (parentScript != null)
			{
				parentScript.OnSwipeDetected += OnSwipeEvent;
				parentScript.OnReset += Reset;
			}
		}
		
		public void SetMountJNT(Transform newMountJNT)
	    {
	        mount_JNT = newMountJNT;
 		}
        

		public void Reset()
		{
			mAnimator = GetComponent<Animator>();

            // Idle restarts at a random normalized time between 0 and 1.
            mAnimator.Play(_animHash(Anims.Idle), 0, UnityEngine.Random.value);

			bBallSaved = false;
			bBallAttached = false;
			// Removes the blocker spawned by an earlier save.
			if (netBlockerInstance != null)
			{
				Destroy(netBlockerInstance);
			}
		}

		


		public void InitPosition(Vector3 resetPos, Vector3 lookAtPos)
		{
			Debug.Assert(!this.gameObject.activeInHierarchy, "Reseting an active gameobject this will cause poping, glitches and possibly unexpected collisions");
			Reset();

			v3GoalieResetPos = resetPos;

			transform.position = resetPos;
			transform.LookAt(lookAtPos);


		}

        void Update()
        {
	        // This branch runs only in the outfield role. Once a save has set bBallSaved and the
	        // animator is in Idle, the character turns toward the ball on the ground plane and
	        // GoRun is triggered. bBallSaved stays true until Reset, so the trigger is set on
	        // every frame spent in Idle.
	        if (IsGoalie == false)
			{
				if (mAnimator.GetCurrentAnimatorStateInfo(0).nameHash == _animHash(Anims.Idle) && bBallSaved == true)
				{
					Vector3 pos = Ball.GetInstance().transform.position;
					transform.LookAt(new Vector3(pos.x, 0, pos.z));
					
					// start running around
					mAnimator.SetTrigger("GoRun");
				}
			}
			
			Debug.DrawLine(transform.position, transform.position + transform.forward * 10.0f, Color.green, 5);


		}

		public void AttachBall()
		{

			AttachObjectScript attachScript = GetComponent<AttachObjectScript>();

            // Attaches only when both the script and the joint exist. The flag then makes
            // OnCollisionEnter ignore the ball.
            if (attachScript != null && mount_JNT != null)
            {
				GameObject ball = Ball.GetInstance();

				attachScript.Attach(ball, mount_JNT, true);

				bBallAttached = true;
			}
        }

        void OnSwipeEvent(BallShotDirection dir)
        {
            // None leaves the current animation playing.
            switch (dir)
            {
                case BallShotDirection.None:
                    break;
                case BallShotDirection.LowLeft:
                    mAnimator.Play(_animHash(Anims.LowLeft));
                    break;
                case BallShotDirection.HighLeft:
                    mAnimator.Play(_animHash(Anims.HighLeft));
                    break;
                case BallShotDirection.Up:
                    mAnimator.Play(_animHash(Anims.Up));
                    break;
                case BallShotDirection.HighRight:
                    mAnimator.Play(_animHash(Anims.HighRight));
                    break;
                case BallShotDirection.LowRight:
                    mAnimator.Play(_animHash(Anims.LowRight));
                    break;
            }
        }

		void OnCollisionEnter(Collision collision)
		{
			GameObject ball = Ball.GetInstance();

			// Only the ball singleton counts, and only while it is not attached.
			if(collision.collider.gameObject == ball && bBallAttached == false)
			{
				Debug.Log("HitBall");
				AudioController.Play("Crowd_Save");
				AudioController.Play("BodySave");
				
				Collider[] bodyColliders = GetComponentsInChildren<Collider>();
				// Each enabled body collider stops colliding with the ball, so one save cannot
				// produce repeated hits.
				for ( int i = 0; i < bodyColliders.Length; i++ )
				{
					// only adjust colliders that are currently enabled and therefore actually influence the simulation (ie ragdoll).
					if ( bodyColliders[i].enabled == true )
					{
						Physics.IgnoreCollision(collision.collider, bodyColliders[i]);
					}
				}

                // get the current state.
                AnimatorStateInfo currentState = mAnimator.GetCurrentAnimatorStateInfo(0);

				Vector3 forceDir = Vector3.zero;

                // The incoming velocity is discarded before any bias force is added.
                collision.collider.rigidbody.velocity = Vector3.zero;

				// For the goalie, the dive state sets the rebound direction. For example, HighLeft
				// with a random up value of 0.5 gives 0.25 forward plus 0.5 up minus right. Any
				// other state, such as Idle, leaves forceDir at zero, so no force is applied.
				if (IsGoalie)
				{
                    if (currentState.nameHash == _animHash(Anims.Up))
					{
						forceDir = -0.1f * transform.forward + transform.up + UnityEngine.Random.Range(-0.5f, 0.5f) * transform.right;
					} 
					else if (currentState.nameHash == _animHash(Anims.HighLeft))
					{
						forceDir = 0.25f * transform.forward + transform.up * UnityEngine.Random.Range(0.25f, 1f) - transform.right;
					} 
					else if (currentState.nameHash == _animHash(Anims.HighRight))
					{
						forceDir = 0.25f * transform.forward + transform.up * UnityEngine.Random.Range(0.25f, 1f) + transform.right;
					} 
					else if (currentState.nameHash == _animHash(Anims.LowLeft))
					{
						forceDir = 0.25f * transform.forward - transform.right + transform.up * UnityEngine.Random.Range(0.2f, 0.75f);
					} 
					else if (currentState.nameHash == _animHash(Anims.LowRight))
					{
						forceDir = 0.25f * transform.forward + transform.right + transform.up * UnityEngine.Random.Range(0.2f, 0.75f);
					}
				} 
				else 
				{
                    // In the outfield role, the ball is pushed along the character's forward
                    // direction, angled by the state.
                    if (currentState.nameHash == _animHash(Anims.Up))
					{
						forceDir = 2 * transform.forward - transform.up;
						if ( Util.RandBool() )
						{
							forceDir += transform.right;
						}
						else
						{
							forceDir += transform.right;
						}
					} 
					else if (currentState.nameHash == _animHash(Anims.HighLeft))
					{
						forceDir = transform.forward - transform.right;
					} 
					else if (currentState.nameHash == _animHash(Anims.HighRight))
					{
						forceDir = transform.forward + transform.right;
					} 
					else if (currentState.nameHash == _animHash(Anims.LowLeft))
					{
						forceDir = transform.forward - transform.right + 
							transform.up * UnityEngine.Random.Range(0.25f, 0.75f);
					} 
					else if (currentState.nameHash == _animHash(Anims.LowRight))
					{
						forceDir = transform.forward + transform.right + 
							transform.up * UnityEngine.Random.Range(0.25f, 0.75f);
					}

					// start the keeper running
					bBallSaved = true;
				}

				if (NetBlockerPrefab != null)
				{
					// The blocker spawns at the reset position with identity rotation.
					netBlockerInstance = (GameObject)Instantiate(NetBlockerPrefab, v3GoalieResetPos, Quaternion.identity);

					// find a reasonable place for the blocker net and have it come up from the ground
					float scaleZ = 0.5f;
					// With identity rotation, forward is world +Z, so this moves the blocker one
					// unit toward -Z. Its scale is then fixed at 7.3 by 5.8 by 0.5.
					netBlockerInstance.transform.position -= netBlockerInstance.transform.forward;
					netBlockerInstance.transform.localScale = new Vector3(7.3f, 5.8f, scaleZ);
					netBlockerInstance.transform.parent = transform.parent;
				}
				// add a bias force to help the ball ricochet
				if (forceDir != Vector3.zero)
				{
					// The direction is normalized, so the force magnitude equals SaveForce
					// (default 1000). It is applied once.
					collision.collider.rigidbody.AddForce(forceDir.normalized * SaveForce);
                    Debug.DrawLine(collision.collider.transform.position, collision.collider.transform.position + forceDir, Color.red, 3.0f);
				}

				if (TouchBallEvent != null)
				{
					// Listeners receive this saver, the ball and the ball's position at contact.
					TouchBallEvent(gameObject, collision.collider.gameObject, collision.collider.transform.position);
				}
			}
		}

		public void PlaySound(string soundID)
		{
			AudioController.Play(soundID);
		}

	}
}
