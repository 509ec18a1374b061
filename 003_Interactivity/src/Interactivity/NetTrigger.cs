/*
 * Runs a ring target in the net for kicking. Awake gathers the ring transforms, the two crossbar
 * objects and an optional BoomFX. TargetSetup sizes and tints the ring for a difficulty and shifts
 * it clear of the crossbars. Update moves the target back and forth between two points when motion
 * is set up, and counts down a delayed vanish. PlayHit and Vanish play animations on the active
 * rings, and GetInstance finds the target placed under a temp parent.
 */
using UnityEngine;
using System.Collections;
using ZendaTro;
using dalnevex.soccer;

namespace Interactivity
{
	public class NetTrigger : MonoBehaviour
	{
		public const string kShaderColorName = "_TintColor";


		/// <summary>
		/// Holds one ring; Awake fills each slot from Target/Ring plus the index, so the array
		/// length sets how many rings are looked up.
		/// </summary>
		private Transform[] _Rings = new Transform[1];
		private bool bTriggered = false;
		public float MovingTime = 1.0f;
		public float MovingDistance = 1.0f;
		public string crossBarLeftName;
		public string crossBarRightName;
		public float AnchorThreshold;

		private GameObject crossBarLeft;
		private GameObject crossBarRight;
		private bool bMoving;
		private bool bMovingBack;
		private float fMoveTime;
		private Vector3 v3MovingPosA;
		private Vector3 v3MovingPosB;
		private bool bShouldVanish = false;
		/// <summary>
		/// Seconds left before Vanish runs; it only counts down while bShouldVanish is true.
		/// </summary>
		private float fWhenToVanish = -1.0f;
		private BoomFX boomfx;

		public Transform[] Rings { get { return _Rings; } }
		public Transform RingTarget { get { return Rings != null ? Rings[0] : null; } }
		static GameObject sTarget;

		/// <summary>
		/// Returns the last NetTarget-tagged object whose parent is named temp, or null when there
		/// is none.
		/// </summary>
		public static GameObject GetInstance()
		{
			GameObject target = null;
			// find globals
			GameObject[] arr = GameObject.FindGameObjectsWithTag("NetTarget");
			
			for (int i = 0; i < arr.Length; ++i)
			{
				if (arr[i].transform.parent.name == "temp")
				{
					target = arr[i];
				}
			}
			
			return target;
		}

		void Awake()
		{
			Transform target = transform.Find("Target");
			for (int i = 0; i < Rings.Length; ++i)
			{
				Rings[i] = target.transform.Find("Ring" + i);
			}

			if (crossBarLeftName.Length > 0)
			{
				crossBarLeft = GameObject.Find(crossBarLeftName);
			}

			// The right crossbar is searched only among the left one's siblings, so it stays null
			// when the left name is empty or not found, and then AdjustTargetPosition does
			// nothing.
			if (crossBarRightName.Length > 0 && crossBarLeft != null)
			{
				Transform crossBar = crossBarLeft.transform.parent.FindChildOnlyByName(crossBarRightName);
				if (crossBar != null)
				{
					crossBarRight = crossBar.gameObject;
				}
			}

			Transform fx = transform.Find("Target/BoomFX");
			if (fx != null)
			{
				boomfx = fx.GetComponent<BoomFX>();
			}
		}

		// Use this for initialization
		void Start()
		{
		}

		/// <summary>
		/// Stops the back-and-forth motion and clears both end points; the hit and vanish state are
		/// kept.
		/// </summary>
		void Reset()
		{
			bMoving = false;
			bMovingBack = false;
			fMoveTime = 0.0f;
			v3MovingPosA = Vector3.zero;
			v3MovingPosB = Vector3.zero;
		}

		// Update is called once per frame
		void Update()
		{

			if (bMoving)
			{
				fMoveTime += Time.deltaTime;
				// Each leg takes MovingTime seconds; with MovingTime 2, after 1 s the percentage
				// is 0.5, halfway. At 1 or more the time restarts and the direction flips, so the
				// target swings between A and B.
				float percentage = fMoveTime / MovingTime;

				if (percentage >= 1.0f)
				{
					percentage = 0.0f;
					fMoveTime = 0.0f;
					bMovingBack = !bMovingBack;
				}

				Vector3 v3Cur = gameObject.transform.position;

				if (!bMovingBack)
				{
					Vector3 dir = v3MovingPosB - v3MovingPosA;
					Vector3 pos = v3MovingPosA + dir * percentage;
					gameObject.transform.position = pos;
				}
				else
				{
					Vector3 dir = v3MovingPosA - v3MovingPosB;
					Vector3 pos = v3MovingPosB + dir * percentage;
					gameObject.transform.position = pos;
				}

				// Logs when a single frame moves the target more than half of MovingDistance.
				if ((v3Cur - gameObject.transform.position).magnitude > (MovingDistance / 2))
				{
					Debug.Log("WHAT HAPPEN?!");
				}
			}

			// Counts down with the time keeper's realDeltaTime; once the value drops below zero
			// the check fails on later frames, so Vanish starts only once. A delay of 0 fires on
			// the next Update; a negative delay never fires.
			if (bShouldVanish && fWhenToVanish >= 0)
			{
				fWhenToVanish -= TimeKeeperScript.Get().realDeltaTime;
				if (fWhenToVanish < 0)
				{
					StartCoroutine(Vanish());
				}
			}
		} 

		public void VanishWithDelay(float delay)
		{
			bShouldVanish = true;
			fWhenToVanish = delay;
		}

		/// <summary>
		/// Plays vanish on the Animation of the first child of each active ring, and ends in a
		/// single step.
		/// </summary>
		public IEnumerator Vanish()
		{
			for (int i = 0; i < Rings.Length; ++i)
			{
				if (Rings[i].gameObject.activeSelf)
				{
					Animation anim = Rings[i].GetChild(0).gameObject.GetComponent<Animation>();
					anim.Play("vanish");
				}
			}
			yield break;
		}

		void OnTriggerEnter(Collider collider)
		{
		}

		public void PlayHit()
		{
			// bTriggered is set here and cleared nowhere in this class, so only the first call
			// plays the hit animations and BoomFX.
			if (!bTriggered)
			{
				for (int i = 0; i < Rings.Length; ++i)
				{
					if (Rings[i].gameObject.activeSelf)
					{
						Animation anim = Rings[i].GetChild(0).gameObject.GetComponent<Animation>();
						anim.Play("hit");
					}
				}

				if (boomfx != null)
				{
					boomfx.PlayHit();
				}

				bTriggered = true;
			}
		}
		/// <summary>
		/// Scale comes from the TargetScales tuning entry at the index for the difficulty; the
		/// percentage has no effect on it.
		/// </summary>
		public static float GetTargetScale(DifficultyLevel diff, float percentIntoDifficulty)
		{
			int i = Util.TranslateDifficultyLevelToArrayIndex(diff);
			float targetScale = Util.Tuning.KickingGames.TargetScales[i];
			
			return targetScale;
		}

		public static Color GetTargetColorTint(DifficultyLevel difficulty, float percentToNextDifficulty)
		{
			return MatchFlowUtil.DIFFICULTY_TO_COLOR[difficulty];
		}

		/// <summary>
		/// Turns all rings off and only the first one on, scales the whole target evenly, sets the
		/// difficulty colour on the Ring0 child through _TintColor, and adjusts the position with
		/// motion off, which also stops any back-and-forth.
		/// </summary>
		public void TargetSetup(DifficultyLevel diff, float percentIntoDifficulty, bool restrictTargetToNet)
		{
			// Turn them all off and turn on the right one and move onto position
			for (int i = 0; i < Rings.Length; ++i)
			{
				Rings[i].gameObject.SetActive(false);
			}

			// turn on the first one
			Rings[0].gameObject.SetActive(true);

			// scale
			float targetScale = GetTargetScale(diff, percentIntoDifficulty);
			gameObject.transform.localScale = new Vector3(targetScale, targetScale, targetScale);

			// tint ...
			Color tint = GetTargetColorTint(diff, percentIntoDifficulty);
			Transform ring = Rings[0].FindChildOnlyByName("Ring0");
			ring.renderer.material.SetColor(kShaderColorName, tint);
			
			// we need to adjust the target based on the scale 
			Transform biggestActive = Rings[0];

			bool moving = false;
			AdjustTargetPosition(biggestActive, moving, restrictTargetToNet);
		}

		// We know each actual ring transform is offset from our transform, but we increase it's scale,
		// we want it to pop out in the correct direction.  aka  think of the target blowing up like a balloon
		// around our transform, just bigger in x, y, z space.
		private void AdjustTargetPosition(Transform biggestActiveRing, bool moving, bool restrictTargetToNet)
		{
			// Without both crossbars the target keeps its position, and the early return skips the
			// bMoving assignment below.
			if (crossBarRight == null || crossBarLeft == null)
			{
				return;
			}

			bool bAchorLeft = false;
			bool bAchorDown = false;
			bool bAchorRight = false;
			bool bAchorUp = false;

			GameObject b = Ball.GetInstance();

			// Move them to be on the outside corners of the net
			float eff = b.transform.lossyScale.x / 2.0f; // effect
			if (restrictTargetToNet)
			{
				Transform leftBar = null; Transform rightBar = null;
				// Orders the bars by x, so leftBar is the one with the smaller x whatever their
				// names are.
				if (crossBarLeft.transform.position.x < crossBarRight.transform.position.x)
				{
					leftBar = crossBarLeft.transform; rightBar = crossBarRight.transform;
				}
				else 
				{
					leftBar = crossBarRight.transform; rightBar = crossBarLeft.transform;
				}
				Vector3 distL = leftBar.transform.position - transform.position;
				Vector3 distR = rightBar.transform.position - transform.position;
				// Vertically, a target near the crossbar height drops below it by the ring's world
				// y scale plus eff; otherwise a target near y 0 rises to the ring's x scale plus
				// eff, e.g. ring scale 0.5 and ball scale 0.2 give upY 0.6.
				if (Mathf.Abs(distL.y) <= AnchorThreshold) // anchorDown
				{
					bAchorDown = true;
					float downY = (leftBar.transform.position.y - biggestActiveRing.lossyScale.y - eff);
					Vector3 pos = new Vector3(transform.position.x, downY, transform.position.z);
					gameObject.transform.position = pos;
				}
				else if (Mathf.Abs(transform.position.y) <= AnchorThreshold) // anchorUp
				{
					bAchorUp = true;
					float upY = (biggestActiveRing.lossyScale.x + eff);
					Vector3 pos = new Vector3(transform.position.x, upY, transform.position.z);
					gameObject.transform.position = pos;
				}

				// Horizontally, a target near the left bar moves right to that bar's x plus ring x
				// scale plus eff, and one near the right bar moves left by the same amount; e.g.
				// bar x -3 with 0.6 clearance gives -2.4.
				if (Mathf.Abs(distL.x) <= AnchorThreshold) // to right part of net
				{
					bAchorRight = true;
					float rightX = (leftBar.transform.position.x + (biggestActiveRing.lossyScale.x + eff));
					Vector3 pos = new Vector3(rightX, transform.position.y, transform.position.z);
					gameObject.transform.position = pos;
				}
				else if (Mathf.Abs(distR.x) <= AnchorThreshold) // to left part of net
				{
					bAchorLeft = true;
					float leftX = (rightBar.transform.position.x - (biggestActiveRing.lossyScale.x + eff));
					Vector3 pos = new Vector3(leftX, transform.position.y, transform.position.z);
					gameObject.transform.position = pos;
				}
			}
			else
			{
				// A target not restricted to the net only gets the lift off the ground.
				if (Mathf.Abs(transform.position.y) <= AnchorThreshold) // anchorUp
				{
					bAchorUp = true;
					float upY = (biggestActiveRing.lossyScale.x + eff);
					Vector3 pos = new Vector3(transform.position.x, upY, transform.position.z);
					gameObject.transform.position = pos;
				}
			}


			bMoving = moving;
			if (moving)
			{
				fMoveTime = 0.0f;
				bMovingBack = false;
				v3MovingPosA = gameObject.transform.position;

				// Picks the direction of motion: below the bar and not at a side, sideways away
				// from x 0; below the bar at a side, downward; otherwise upward. Point B is A plus
				// that direction times MovingDistance.
				float x = 0.0f, y = 0.0f;
				if (bAchorDown)
				{
					if (!bAchorLeft && !bAchorRight)
					{
						x = 1.0f;
						if (gameObject.transform.position.x < 0.0f)
						{
							x = -1.0f;
						}
						y = 0.0f;
					}
					else
					{
						x = 0.0f;
						y = -1.0f;
					}
				}
				if (bAchorUp)
				{
					x = 0.0f;
					y = 1.0f;
				}

				if (!bAchorUp && !bAchorDown)
				{
					x = 0.0f;
					y = 1.0f;
				}

				v3MovingPosB = gameObject.transform.position + new Vector3(x * MovingDistance, y * MovingDistance, 0);
			}
		} 
	}
}
