/*
 * Runs the defending round on top of KickInterceptorGameScript. Each attempt places
 * TargetPlaneCentreObject at a random spot and yaw taken from the DefendingGame tuning. It stands
 * PassReceiver a fixed distance behind that object and blends InteractivityCamera from a
 * pre-offset pose to the play pose. When a trajectory is predicted, the receiver moves onto the
 * ball's path at its own depth. The first of two events swings the camera to the post pose: the
 * ball reaching the plane (a failed block) or the interceptor touching it (a defend).
 * bDoingPostCameraMove, cleared in SetupNewAttempt, keeps that move to once per attempt.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Interactivity;

namespace Interactivity
{
		public class DefendingGameScript : KickInterceptorGameScript
		{
				private const int customGOCount = 9;
				public GameObject PassReceiver;
				public GameObject OpponentGoalie;
		
				private CameraBlend m_CameraBlender;
				/// <summary>
				/// False from SetupNewAttempt until the first DoPostCameraMove of the attempt;
				/// while it is true, later calls return at once.
				/// </summary>
				bool bDoingPostCameraMove;

				public DefendingGameScript ()
				{
				}

		protected override void Awake ()
		{
			Debug.Log("Awake - " + this.ToString());
			
			base.Awake();

			// Cached here for DoPostCameraMove; SetupNewAttempt fetches it again each attempt.
			m_CameraBlender = InteractivityCamera.GetComponent<CameraBlend>();
		}

				/// <summary>
				/// Opponent maps to Kicker; every other team type value maps to KickInterceptor.
				/// </summary>
				protected override GameObject GetSelectedCharacterGameObject (int teamType)
				{
						GameObject selectedObject = KickInterceptor;
						if (teamType == (int)ZendaTro.TeamType.Opponent) {
								selectedObject = Kicker;
						}
						return selectedObject;
				}

				protected override void PopulateActorTable ()
				{
						base.PopulateActorTable ();

						// PassReceiver is registered as a one-element list under
						// "ReceiverOpponent" after the base entries are added.
						List<GameObject> receiver = new List<GameObject> ();
						receiver.Add (PassReceiver);
						actorGOTable.Add ("ReceiverOpponent", receiver);
				}

				protected override void Start ()
				{
						base.Start ();
				}

				protected override void SetupNewAttempt ()
				{
						ResetCharacterInstances ();
						EnableAllInteractiveCharacters (false);
			
						PopulateBackgroundCharacters (playerInitData, nonKeeperSlots, teamPlayerInstances, mInputData.SelectedPlayers);
						
						// PassReceiver sits at index 0 of defenderInstances only while the
						// opponent background characters are populated, and is removed right
						// after, so it is not left in that list.
						defenderInstances.Insert (0, PassReceiver);
				
						PopulateBackgroundCharacters (opponentInitData, nonKeeperSlots, defenderInstances, mInputData.SelectedOpponents);
			
						defenderInstances.Remove (PassReceiver);
			
						// Keeper entries are appended after background population: AIGoalie on the
						// player side, OpponentGoalie on the opponent side.
						GameScript.CharacterInitData initGoalieData = new GameScript.CharacterInitData ();
						initGoalieData.teamSlot = ZendaTro.TeamSlotType.K;
						initGoalieData.playerGO = AIGoalie;
						playerInitData.Add (initGoalieData);

						GameScript.CharacterInitData initOpponentGoalieData = new GameScript.CharacterInitData ();
						initOpponentGoalieData.teamSlot = ZendaTro.TeamSlotType.K;
						initOpponentGoalieData.playerGO = OpponentGoalie;
						opponentInitData.Add (initOpponentGoalieData);

						ReplaceCharacterModels (KickInterceptor, Kicker);
			
						Debug.Log("SetupNewAttempt - " + this.ToString() + " - m_CameraBlender");
						m_CameraBlender = InteractivityCamera.GetComponent<CameraBlend>();
			
						Debug.Log("SetupNewAttempt - " + this.ToString() + " - TargetPlaneCentreObject");
			
						// bOffensive is false, so the Z position comes from the defensive range.
						bool bOffensive = false;
				
						float fXPos = Random.Range (Tuning.DefendingGame.DefendXMin, Tuning.DefendingGame.DefendXMax);
				
						float fZPos = Random.Range (Tuning.DefendingGame.DefendZMin_Def, Tuning.DefendingGame.DefendZMax_Def);
						if (bOffensive) {
								fZPos = Random.Range (Tuning.DefendingGame.DefendZMin_Off, Tuning.DefendingGame.DefendZMax_Off);
						}
						TargetPlaneCentreObject.transform.position = new Vector3 (fXPos, 0, fZPos);
						TargetPlaneCentreObject.transform.rotation = Quaternion.identity;
			
						// Yaw of up to 20 degrees either way about world up, applied after the
						// rotation is reset to identity.
						float fRotationAngle = Random.Range (-20.0f, 20.0f);
						TargetPlaneCentreObject.transform.Rotate (Vector3.up, fRotationAngle);
			
						Debug.Log ("SetupNewAttempt - " + this.ToString () + " - PassReceiver");
						// The receiver stands PassReceiverOffset behind the plane centre along its
						// forward and shares its rotation; e.g. centre (2,0,10), forward (0,0,1)
						// and offset 5 give (2,0,5).
						PassReceiver.transform.position = TargetPlaneCentreObject.transform.position - Tuning.DefendingGame.PassReceiverOffset * TargetPlaneCentreObject.transform.forward;
						PassReceiver.transform.rotation = TargetPlaneCentreObject.transform.rotation;
			
						Debug.DrawLine (TargetPlaneCentreObject.transform.position, TargetPlaneCentreObject.transform.position + (TargetPlaneCentreObject.transform.forward * 10.0f), Color.blue, 5.0f);

						AIPassReceiverSimple passReceiverScript = PassReceiver.GetComponent<AIPassReceiverSimple> ();
						passReceiverScript.Reset ();

						Debug.Log ("SetupNewAttempt - " + this.ToString () + " - base.SetupNewAttempt");
						base.SetupNewAttempt ();

						bDoingPostCameraMove = false;

						Debug.Log ("SetupNewAttempt - " + this.ToString () + " - tempCamera");
						// The temporary transform is the play pose: plane centre plus the rotated
						// CameraOffset, looking at KickInterceptor plus the look-at offset. The
						// real camera takes that rotation but starts at the rotated pre-offset,
						// then blends to the play pose over PreCameraBlendTime.
						GameObject tempCamera = new GameObject ("TempCamera");
						tempCamera.transform.parent = tempObjects;
						tempCamera.transform.position = TargetPlaneCentreObject.transform.position;
						tempCamera.transform.rotation = TargetPlaneCentreObject.transform.rotation;

						// Tuning arrays hold x, y, z at indices 0 to 2; rotating them by the
						// plane's rotation puts the offsets in the plane's frame.
						Vector3 preCamOffsetPos = new Vector3 (Tuning.DefendingGame.PreCameraOffset [0], Tuning.DefendingGame.PreCameraOffset [1], Tuning.DefendingGame.PreCameraOffset [2]);
						Vector3 camOffsetPos = new Vector3 (Tuning.DefendingGame.CameraOffset [0], Tuning.DefendingGame.CameraOffset [1], Tuning.DefendingGame.CameraOffset [2]);
						Vector3 vCamTranslation = tempCamera.transform.rotation * camOffsetPos;
						Vector3 vPreCamTranslation = tempCamera.transform.rotation * preCamOffsetPos;

						Vector3 camLookAtPoint = new Vector3 (Tuning.DefendingGame.CameraLookAtOffset [0], Tuning.DefendingGame.CameraLookAtOffset [1], Tuning.DefendingGame.CameraLookAtOffset [2]);
						tempCamera.transform.position += vCamTranslation;
						tempCamera.transform.LookAt (KickInterceptor.transform.position + camLookAtPoint);
			
						InteractivityCamera.transform.rotation = tempCamera.transform.rotation;
						InteractivityCamera.transform.position = TargetPlaneCentreObject.transform.position + vPreCamTranslation;
						m_CameraBlender.StartBlend (tempCamera.transform, null, Tuning.DefendingGame.PreCameraBlendTime);
						Destroy (tempCamera);
				}

				/// <summary>
				/// Success unless the attempt failed; a failure picks its side from the receiver's
				/// x. E.g. with DIST_FOR_NEAR_ANIMATIONS 2, x = 1.5 gives DefendFail_CL and x = -3
				/// gives DefendFail_R; x = 0 is not greater than 0, so it takes the right-side
				/// branch as DefendFail_CR.
				/// </summary>
				protected override NISPlayer.NISType GetNISType ()
				{
						NISPlayer.NISType resultType = NISPlayer.NISType.Success;
			
						if (!InteractiveGameSuccess.DidSucceed ()) {
								Vector3 pos = PassReceiver.transform.position;
								bool isCentre = Mathf.Abs (pos.x) < DIST_FOR_NEAR_ANIMATIONS;
								bool isLeft = pos.x > 0f;
				
								if (isLeft) {
										resultType = isCentre ? NISPlayer.NISType.DefendFail_CL : NISPlayer.NISType.DefendFail_L;
								} else {
										resultType = isCentre ? NISPlayer.NISType.DefendFail_CR : NISPlayer.NISType.DefendFail_R;
								}
						}

						return resultType;
				}

				protected override void PostSetupNewAttempt ()
				{
						base.PostSetupNewAttempt ();

						// At a target of 30 fps or less AIGoalie is turned off; without a
						// TargetFrameRate instance it is left as it is.
						if (TargetFrameRate.instance () != null && TargetFrameRate.instance ().GetTargetFPS () <= 30) {
								AIGoalie.SetActive (false);
						}
				}

				protected override void AttemptOver ()
				{
						ResetCharacterModels (KickInterceptor, Kicker);
						base.AttemptOver ();
				}

				/// <summary>
				/// FindPointAtZ overwrites receiverPos with the crossing at the receiver's own z.
				/// The receiver is set on the ground 0.5 units short of that point, along the line
				/// from where it stood, and faces it. E.g. standing at (0,0,5) with a crossing at
				/// (2,1,5) gives aim (2,0,5) and new position (1.5,0,5). With no crossing the
				/// receiver stays put.
				/// </summary>
				protected override void TrajectoryPredicted (TrajectoryPredictor3D trajPredictorScript)
				{
						Vector3 receiverPos = PassReceiver.transform.position;
						float fDist = 0f;
						bool bHasIntersection = trajPredictorScript.FindPointAtZ (receiverPos.z, out receiverPos, out fDist);
						if (bHasIntersection) {
								Vector3 aimPoint = new Vector3 (receiverPos.x, 0, receiverPos.z);
								Vector3 vDirToGoal = aimPoint - PassReceiver.transform.position;
								PassReceiver.transform.position = aimPoint - vDirToGoal.normalized * 0.5f;
								PassReceiver.transform.LookAt (aimPoint);
								AIPassReceiverSimple passReceiverScript = PassReceiver.GetComponent<AIPassReceiverSimple> ();
								passReceiverScript.ReceiveBall (receiverPos, fDist);
						}
				}

				/// <summary>
				/// The HaveResult check skips this block once any result exists; the failure is
				/// recorded before the base handler runs.
				/// </summary>
				protected override void PlaneHitByBall (Vector3 hitPos)
				{
						if (!InteractiveGameSuccess.HaveResult()) {
								Debug.Log ("PlaneHitByBall hitPos = " + hitPos.ToString ());
				
								InteractiveGameSuccess.SetResult (false);
								base.PlaneHitByBall (hitPos);
								AudioController.Play("BlockFail");
				
								DoPostCameraMove ();
				
								AIShooterScript.EmoteResult (true);
								AIChaserScript.EmoteResult (false);
						}
				}

				/// <summary>
				/// Marks the attempt as a defend and calls ReceiveBall at the receiver's current
				/// position with distance 0 and false, then moves the camera.
				/// </summary>
				protected override void InterceptorTouchedBall (GameObject me, GameObject ball, Vector3 hitPos)
				{
						base.InterceptorTouchedBall (me, ball, hitPos);
			
						SaveAttemptResult = ResultFeedback.DEFEND;
			
						AIPassReceiverSimple passReceiverScript = PassReceiver.GetComponent<AIPassReceiverSimple> ();
						passReceiverScript.ReceiveBall (PassReceiver.transform.position, 0f, false);
			
						AudioController.Play ("BlockSuccess");
			
						DoPostCameraMove ();
				}

				void DoPostCameraMove ()
				{
						if (bDoingPostCameraMove) {
								return;
						}
				
						bDoingPostCameraMove = true;

						GameObject tempCamera = new GameObject ("TempCamera");
						tempCamera.transform.parent = tempObjects;
						tempCamera.transform.position = TargetPlaneCentreObject.transform.position;
						tempCamera.transform.rotation = TargetPlaneCentreObject.transform.rotation;

						// Post pose: plane centre plus the rotated PostCameraOffset, looking at
						// the plane centre (not the interceptor) plus the look-at offset, blended
						// over PostCameraBlendTime.
						Vector3 camOffsetPos = new Vector3 (Tuning.DefendingGame.PostCameraOffset [0], Tuning.DefendingGame.PostCameraOffset [1], Tuning.DefendingGame.PostCameraOffset [2]);
						Vector3 vCamTranslation = tempCamera.transform.rotation * camOffsetPos;

						Vector3 camLookAtPoint = new Vector3 (Tuning.DefendingGame.CameraLookAtOffset [0], Tuning.DefendingGame.CameraLookAtOffset [1], Tuning.DefendingGame.CameraLookAtOffset [2]);
						tempCamera.transform.position += vCamTranslation;
						tempCamera.transform.LookAt (TargetPlaneCentreObject.transform.position + camLookAtPoint);
			
						m_CameraBlender.StartBlend (tempCamera.transform, null, Tuning.DefendingGame.PostCameraBlendTime);
						Destroy (tempCamera);
				}

		public override float GetKickDistance()
		{
			return Tuning.DefendingGame.ShotDistanceValues[GetDifficultyLevel()]; 
		}
		
		protected override void EnableAllInteractiveCharacters(bool enable)
		{
			// PassReceiver and OpponentGoalie are toggled together with the base characters.
			base.EnableAllInteractiveCharacters(enable);
	
			PassReceiver.SetActive(enable);
			OpponentGoalie.SetActive(enable);
		}

		}
}
