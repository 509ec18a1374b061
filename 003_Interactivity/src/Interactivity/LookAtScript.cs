/*
 * Turns a character's head toward the ball through the Animator's look-at IK. Update eases a
 * weight toward MaxLookWeight while the ball is inside thresholdDeg of forward and at least
 * MinDistance away, and toward zero otherwise. OnAnimatorIK then applies that weight.
 */
using UnityEngine;

namespace Interactivity {
	public class LookAtScript : MonoBehaviour {
		public GameObject target = null;
		private Animator mAnimator = null;

		public float thresholdDeg = 90;

		public float LookSmoothing = 0.5f;
		public float MinDistance = 3.0f;
		public float MaxLookWeight = 0.5f;

		private float fLookWeight = 0.5f;

		void Awake() {
			Reset();	
		}

		public void Reset() {
			mAnimator = GetComponent<Animator>();
			// Starts at 0.5 whatever MaxLookWeight is set to.
			fLookWeight = 0.5f;
		}
		
		void Update() {
			target = Ball.GetInstance();
			float fElapsedTime = TimeKeeperScript.Get().realDeltaTime;

			// manipulate the look weight for smooth transition into LookAt
			if (target != null) {
				Vector3 ballWorldPos = target.transform.position;
				Vector3 ballLocalPos = ballWorldPos - transform.position;
				float angle = Vector3.Angle(transform.forward, ballLocalPos.normalized);
				if(angle <= thresholdDeg && ballLocalPos.magnitude >= MinDistance) {
					// Eases by a fraction of the gap each frame. From weight 0 toward 0.5 with dt
					// 0.02 and smoothing 0.5, the factor is 0.01, so the weight becomes 0.005.
					fLookWeight = Mathf.Lerp(fLookWeight, MaxLookWeight, fElapsedTime * LookSmoothing);
				} else {
					fLookWeight = Mathf.Lerp(fLookWeight, 0.0f, fElapsedTime * LookSmoothing);
				}
			} else {
				fLookWeight = Mathf.Lerp(fLookWeight, 0.0f, fElapsedTime * LookSmoothing); 
			}

		}

		void OnAnimatorIK (int layerIndex) {
			if (mAnimator != null) {
				target = Ball.GetInstance();
				if (target != null) {
					Vector3 ballWorldPos = target.transform.position;
					Vector3 ballLocalPos = ballWorldPos - transform.position;
					float angle = Vector3.Angle(transform.forward, ballLocalPos.normalized);
					if(angle <= thresholdDeg && ballLocalPos.magnitude >= MinDistance) {
						mAnimator.SetLookAtPosition(target.transform.position);
					}
				}
				// The weight is applied even when the position is not updated, so the head fades
				// out from the last look target.
				mAnimator.SetLookAtWeight(fLookWeight);
			}
		}
	}
}
