using UnityEngine;
using System;

namespace Interactivity
{
    public class DefenderScript : MonoBehaviour
    {
        /// ///// member variables begin ///// ///
        public float HighLowThreshold = 1.0f;

        private int numIdles = 4;
        private float[] idleVariationValues;

        private bool bBallKicked = false;
        /// ///// member variables end ///// ///

        //
        // Events
        //
        public Action<GameObject, GameObject, Vector3> TouchBallEvent = null;

        //
        // MonoBehaviour
        //
        void OnEnable()
        {
            Debug.Log("Defender enabled", "defender");
            ResetProperties();
        }

        void Awake()
        {
            idleVariationValues = new float[numIdles];
            for (int i = 0; i < numIdles; ++i)
            {
                // The idle variations are spread evenly from 0 to 1; with 4 idles the values are
                // 0, 1/3, 2/3 and 1.
                float fraction = 1.0f / (numIdles - 1);
                idleVariationValues[i] = (i) * fraction;
            }

            ResetProperties();
        }

        void Start()
        {
            // A defender only reacts after a kick if an object named SoccerKicker exists when
            // Start runs.
            GameObject kicker = GameObject.Find("SoccerKicker");
            if (kicker)
            {
                BallKicker2 kickerscript = kicker.GetComponent<BallKicker2>();
                kickerscript.BallKickedEvent += BallKicked;
            }

            GameScript gamescript = GetComponentInParent<GameScript>();
            if (gamescript != null)
            {
                gamescript.OnReset += ResetProperties;
            }
        }

        //
        // Methods
        //
        public void ResetProperties()
        {
            Animator anim = GetComponent<Animator>();
            anim.Play("Start");

            // The upper bound of numIdles - 1 keeps the index inside idleVariationValues, as long
            // as RangedInt includes both ends.
            int variationVariationIndex = Util.RangedInt(0, numIdles - 1);
            anim.SetFloat("Variation", idleVariationValues[variationVariationIndex]);

            anim.ResetTrigger("HitLow");
            anim.ResetTrigger("HitHigh");
            anim.ResetTrigger("BallPassed");
            anim.ResetTrigger("Happy");
            anim.ResetTrigger("Sad");

            bBallKicked = false;
        }

        //  Resets the position of the defender - also resets the gameobject
        public void Reset(Vector3 resetPos, Vector3 lookAtPos)
        {
            // This asserts that the defender is inactive, so moving it does not cause visible
            // snapping or collisions.
            Debug.Assert(gameObject.activeInHierarchy == false, 
                "Reseting an active gameobject this will cause poping, glitches and possibly unexpected collisions");
            ResetProperties();

            transform.position = resetPos;

            // The look target is flattened to height 0, so the defender tilts toward ground level
            // rather than toward the target's true height.
            lookAtPos.y = 0;
            transform.LookAt(lookAtPos);
        }

        // Prevents a defender who can block from having random animation
        public void SetIsShotBlocker(bool isShotBlocker)
        {
            Animator anim = GetComponent<Animator>();
            anim.Play("Start");
            anim.SetFloat("Variation", 0);
        }

        //
        // Events
        //
        private void BallKicked(Vector3 forceDirection, float force)
        {
            bBallKicked = true;
        }

        public void EmoteResult(bool bSuccess)
        {
            Animator anim = GetComponent<Animator>();
            if (bSuccess)
            {
                anim.SetTrigger("Happy");
            }
            else
            {
                anim.SetTrigger("Sad");
            }
        }
        //
        // Unity Events
        //

        void Update()
        {
            if (bBallKicked)
            {
                // check in any react animations(hit, react) we dont want to override these
                Animator anim = GetComponent<Animator>();
                AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo(0);
                // No new pass reaction starts while the hit reaction is playing.
                if (!animState.IsName("HitReact"))
                {
                    GameObject ball = Ball.GetInstance();
                    GameObject netTrigger = NetTrigger.GetInstance();

                    if (ball != null && netTrigger != null)
                    {
                        Vector3 netToBall = netTrigger.transform.position - ball.transform.position;
                        Vector3 netToCharacter = netTrigger.transform.position - transform.position;

                        // is character blocking the ball?
                        if (netToBall.magnitude < netToCharacter.magnitude - 1)
                        {
                            bool bBallOnLeft = true;

                            // get cross to see if ball is entering from the left or the right
                            Vector3 cross = Vector3.Cross(netToBall, netToCharacter);
                            // The sign of the cross product's y tells which side of the defender
                            // the ball passes on.
                            if (cross.y < 0)
                            {
                                bBallOnLeft = false;
                            }

                            // get angle to the ball so we can reorient them.
                            Vector3 predictedBallPos = ball.transform.position + ball.rigidbody.velocity * 1.0f;
                            Vector3 vecToBall = predictedBallPos - transform.position;
                            float angleToBall = Vector3.Angle(vecToBall, transform.forward);

                            anim = GetComponent<Animator>();
                            anim.SetBool("BallOnLeft", bBallOnLeft);
                            anim.SetFloat("AngleToBall", angleToBall);
                            anim.SetTrigger("BallPassed");
                        }
                    }
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.collider.CompareTag("Ball"))
            {
                GameObject objectHit = collision.collider.gameObject;
                //  determine point of contact.  have to look at normal as well

                Debug.Log("Hit Defender!");
                string animationTrigger = "HitLow";
                if (collision.contacts[0].point.y >= HighLowThreshold)
                {
                    animationTrigger = "HitHigh";
                    AudioController.Play("BallHitsFace");
                }
                else
                {
                    AudioController.Play("BallHitsBody");
                }

                Animator anim = GetComponent<Animator>();
                anim.SetTrigger(animationTrigger);
                anim.SetFloat("Variation", UnityEngine.Random.value);

                // Give the ball a random bounce back
                float magnitude = objectHit.rigidbody.velocity.magnitude;
                // The bounce keeps half the incoming speed, mostly along the defender's forward,
                // with random up and sideways parts.
                objectHit.rigidbody.velocity = (magnitude / 2.0f) * (transform.forward + UnityEngine.Random.Range(-0.5f, 0.75f) * transform.up + UnityEngine.Random.Range(-0.75f, 0.75f) * transform.right);

                //Ignore collision between skeleton & the ball - character models (and ragdolls) will be instantiated so we need to do this a runtime
                Collider[] colliders = GetComponentsInChildren<Collider>();
                // After the first contact the ball ignores every collider on the defender, so each
                // defender registers one hit per ball.
                for (int i = 0; i < colliders.Length; ++i)
                {
                    Physics.IgnoreCollision(collision.collider, colliders[i]);
                }

                if (TouchBallEvent != null)
                {
                    TouchBallEvent(this.gameObject, collision.collider.gameObject, collision.collider.transform.position);
                }
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                //  players pushing the defenders out of the way when they walk up -
                //	this causes the capsule that represents the player to bump into the defender
                //  this is going to play a little more interestingly than the sphere-way.
                Vector3 directionToMove = (transform.position - collider.transform.position).normalized;
                // The defender is nudged 0.05 units per trigger entry, along the ground only, away
                // from the player.
                transform.position = transform.position + new Vector3(directionToMove.x, 0, directionToMove.z) * 0.05f;
            }
        }

        // For Animation Keyframes
        public void PlaySound(string soundID)
        {
            AudioController.Play(soundID);
        }
    }
}
