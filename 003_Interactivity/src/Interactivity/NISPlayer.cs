using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using dortelor.tech;
using ZendaTro;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Interactivity
{
	public class NISPlayer
	{
		public class NISParameters
		{
			public string nisKey;
			public hhDictionary<string, List<GameObject>> actorGOTable;
			public GameScript ActiveGameScript;
			public GameObject tempObjects;
			public GameObject tempObjectsNIS;
			public NISSceneDefinition sceneDefOverride;
		}

		protected class NISObject
		{
			public string mRole;								// Actor role (Character, Camera, InGameObject)
			public GameObject mOriginalGameObject;				// Original model object
			public GameObject mNISActorObject;					// NIS model object

			public bool mOriginalState;							// If original model object was active or not
			public List<GameObject> mAttachedObjects;			// List of models attached to NIS model (for instance attached props)
			public RuntimeAnimatorController mOriginalAnimatorController;	// Original Animator controller (if any), usually only used for character models

			public string mAnimName;							// Name of animation playing for this actor, used for cleanup
			public TransformData mOriginalRootJntTransformData;	// Transform of original root joint, used for copying position onto NIS skeleton
		}
		
		private const string NISStateName = "NIS"; 
		private const string NISOriginalClipName = "SoccerGoalieIdle_anim"; 
		private const string NISDirectory = "dortelor/NIS/"; 
		private const string NISTempClipName = "TempNISAnimation"; 
		private const string SkeletonRootJntName = "root_JNT";
		public const string CameraRoleName = "Camera";
		public const string BallRoleName = "Ball";
		public const string NIS_SCENES_RESOURCE_NAME = "Dortelor/NIS/Scripts/NISScenes";
		public const string NIS_SCRIPTS_RESOURCE_NAME = "Dortelor/NIS/Scripts/NISScript";
		public const string ROLE_TO_SLOT_TYPES = "Dortelor/NIS/Scripts/RoleToSlotTypes";

		private NISParameters currentNISParams;
		private GameObject masterActor;
		private Camera masterCamera;
		
		public static string[] NISActorNames = new string[] { "NISActor1", "NISActor2", "NISActor3", "NISActor4", 
			"NISActor5", "NISActor6", "NISActor7", "NISActor8", "NISActor9", "NISActor10" };
		
		protected static List<NISObject> NISObjects = new List<NISObject>();
		protected static hhDictionary<string, AnimationClip> NISAnimations = new hhDictionary<string, AnimationClip>();
		protected static int PendingNISLoadCount = 0;
		private static int NISLoadGeneration = 0;

		public Dictionary<string, NISPlaybackData> finalNISScenes = new Dictionary<string, NISPlaybackData>();

		public static Dictionary<string, List<ZendaTro.TeamSlotType>> RoleToSlotTypes = null;
		public static Dictionary<string, NISSceneDefinition> NISSceneData = null;
		public static Dictionary<string, NISScriptDefinition> NISScriptData = null;


		// =============================================================================
		// Script definition classes
		// =============================================================================

		public enum NISActorType
		{
			Character,
			Camera,
			InGameObject
		}

		public enum NISAttachmentType
		{
			world_object_parent,
			decoration_parent,
		}

		public class NISAttachmentDefinition
		{
			public string ChildName;							// name in actorToSlot -- child being attached
			public string AttachJointName;						// name of bone name or world model name
			
			[JsonConverter(typeof(StringEnumConverter))]
			public NISAttachmentType AttachmentType;			// attachment category

			public NISAttachmentDefinition()
			{
				ChildName = AttachJointName = string.Empty;
				AttachmentType = NISAttachmentType.world_object_parent;
			}
		}

		public class NISWeightedAnimation
		{
			public string AnimationName;						// name of animation playing
			public int Weight;									// weight for this animation in the Weight List.  More weights make it more likely the NIS will appear

			public NISWeightedAnimation()
			{
				Weight = 0;
			}
		}

		public class NISActorsScriptDefinition
		{
			public string Role;									// role of actor
			public string Team;									// Player or Opp
			public bool HighEndDeviceOnly;						// True if this actor is only for high end devices
			public List<NISWeightedAnimation> AnimationWeightList;	// List of animations and weights to choose from for this actor when NIS is played
			public List<NISAttachmentDefinition> Attachments;	// list of objects that should be attached to the character jointns

			public NISActorsScriptDefinition()
			{
				AnimationWeightList = null;
				Role = null;
				Team = string.Empty;
				HighEndDeviceOnly = false;
			}
		}

		public enum sceneRules
		{
			origin,
			rotation
		}

		public class NISSceneRules
		{
			public string origin;
			public string rotation;
			
			public NISSceneRules()
			{
				origin = string.Empty;
				rotation = string.Empty;
			}
		}

		public class NISAnimationSetsDefinition
		{
			public List<NISActorsScriptDefinition> Actors;		// holds the list of actors to use in this actorset
			public Dictionary<sceneRules, string> SceneRules;	// scene rules help set up the original position and rotation to give actors relative to this origin
		}

		public class NISPlaybackData
		{
			public NISSceneDefinition sceneDef;					// reference to the scene definition being played
			public Dictionary<string, NISWeightedAnimation> actorAnims = new Dictionary<string, NISWeightedAnimation> (); // key = index_role_team value = name of animation to use
		}

		public class NISSceneDefinition
		{
			public string Info;									// information about this NIS scene for designers.  not used by gameplay code.
			public List<NISAnimationSetsDefinition> AnimationSets; //each scene will pick an animation set and play them all based whichever is less animation heavy
		}

		public class NISSceneItemDefinition
		{
			public string Name;
			public int Weight;

			public NISSceneItemDefinition()
			{
				Name = string.Empty;
				Weight = 10;
			}
		}

		public class NISSetDefinition
		{
			[JsonConverter(typeof(StringEnumConverter))]
			public ItemRank Rank;
			public string SpecialCardID;
			public List<NISSceneItemDefinition> Scenes;

			public NISSetDefinition()
			{
				Rank = ItemRank.None;
				SpecialCardID = string.Empty;
			}

		}

		public class NISScriptDefinition
		{
			public List<NISSetDefinition> NISSets;
		}


		// =============================================================================
		// Main functions
		// =============================================================================

		public enum NISType
		{
			Success,
			Success2,
			Success3,
			Fail,
			Fail2,
			Fail3,
			Fail4,
			Celebration,
			OpponentCelebration,
			Preamble,
			Preamble2,
			GamePlay,
			Miss,
			FailShortLong,
			SaveSuccess,
			SaveFail,
			DefendFail_L,
			DefendFail_CL,
			DefendFail_CR,
			DefendFail_R,
			OpponentGoalie,
			Win,
			Lose,
			Count
		}
		protected bool bPlayingCutscene;

		public bool IsNISPlaying()
		{
			return bPlayingCutscene;
		}

		public bool CanPlayCutscene(NISParameters sceneParams)
		{
			// Any pending asynchronous load blocks every cutscene, not only the one that owns the
			// load.
			if (PendingNISLoadCount != 0)
			{
				return false;
			}

			// see if this is an override NIS
			NISSceneDefinition overrideNISData = null;
			if (sceneParams.sceneDefOverride != null)
			{
				overrideNISData = sceneParams.sceneDefOverride;
			}
			else if ( finalNISScenes.ContainsKey(sceneParams.nisKey))
			{
				overrideNISData = finalNISScenes[sceneParams.nisKey].sceneDef;
			}
			else
			{
				return false;
			}

			// Throws on a null AnimationSets list, not only on an empty one.
			return overrideNISData.AnimationSets.Count != 0;
		}

		//Called to initiate a cutscene play through.  Use IsLoadingAnimations() to see if animations are done loading first
		public void PlayCutscene(NISParameters sceneParams)
		{
			Debug.Log ("Trying to play cutscene for " + sceneParams.nisKey);

			if (PendingNISLoadCount != 0)
			{
				return;
			}
			// if the animation is loaded and this is a for an actual cutscene, take the precached one
			if (finalNISScenes.ContainsKey(sceneParams.nisKey))
			{
				PlayCutsceneAnimationsForActors(finalNISScenes[sceneParams.nisKey], sceneParams);
			}
			currentNISParams = sceneParams;
		}
		
		public void PlayCutsceneAnimationsForActors(NISPlaybackData playbackData, NISParameters sceneParams)
		{
		 	int AnimatorIndex = 0;
			bool bStartedValidAnim = false;
			masterActor = null;
			masterCamera = null;
			//get the NISActorSet that was selected for this interaction
			NISAnimationSetsDefinition actorAnimSet = playbackData.sceneDef.AnimationSets[0];
			// When no rule is found or given, actors are placed at the world origin with no
			// rotation.
			Vector3 overrideOrigin = new Vector3(0, 0, 0);
			Vector3 overrideRotation = new Vector3(0, 0, 0);

			//find scene rules scene for the cutscene.  all positions arelative to these rules origin
			if (actorAnimSet.SceneRules != null)
			{
				if (sceneParams.ActiveGameScript != null)
				{
					if (actorAnimSet.SceneRules.ContainsKey(sceneRules.origin))
					{
						sceneParams.ActiveGameScript.GetNISRuleVariable(actorAnimSet.SceneRules[sceneRules.origin], out overrideOrigin);
					}
					if (actorAnimSet.SceneRules.ContainsKey(sceneRules.rotation))
					{
						sceneParams.ActiveGameScript.GetNISRuleVariable(actorAnimSet.SceneRules[sceneRules.rotation], out overrideRotation);
					}
				}
				else
				{
					//this must be the viewer script, because theres no game script
					NISViewer viewerScene = GameObject.FindObjectOfType<NISViewer>();
					if (viewerScene != null)
					{
						if (actorAnimSet.SceneRules.ContainsKey(sceneRules.origin))
						{
							viewerScene.GetNISRuleVariable(actorAnimSet.SceneRules[sceneRules.origin], out overrideOrigin);
						}
						if (actorAnimSet.SceneRules.ContainsKey(sceneRules.rotation))
						{
							viewerScene.GetNISRuleVariable(actorAnimSet.SceneRules[sceneRules.rotation], out overrideRotation);
						}
					}
				}
			}

			//find the appropriate game objects for each actor role
			for (int i = 0; i < actorAnimSet.Actors.Count; i++) 
			{
				NISActorsScriptDefinition actorScriptInfo = actorAnimSet.Actors[i];
				Transform originalTransform = null;
				List<TeamSlotType> possibleSlotTypes = GetTeamSlotTypesFromRole (actorScriptInfo.Role);
				ZendaTro.TeamSlotType usedSlotType = TeamSlotType.INVALID;

				// Lookup order: the bare role, then role plus team, then free slot-type models for
				// the team. Only the last path records usedSlotType; the first two leave it as
				// ERROR.
				if (sceneParams.actorGOTable.ContainsKey(actorScriptInfo.Role))
				{
					Debug.Assert(sceneParams.actorGOTable[actorScriptInfo.Role].Count == 1, "Must have exactly 1 " + actorScriptInfo.Role + "in the actorGOTable");
					originalTransform = sceneParams.actorGOTable[actorScriptInfo.Role][0].transform;
				}
				else if (sceneParams.actorGOTable.ContainsKey(actorScriptInfo.Role + actorScriptInfo.Team))
				{
					Debug.Assert(sceneParams.actorGOTable[actorScriptInfo.Role + actorScriptInfo.Team].Count == 1, "Must have exactly 1 " + actorScriptInfo.Role + actorScriptInfo.Team + "in the actorGOTable");
					originalTransform = sceneParams.actorGOTable[actorScriptInfo.Role + actorScriptInfo.Team][0].transform;
				}
				else
				{

					//if this role isn't in the actor table, search through possible slot types in the actor table to select an appropriate character model
					foreach (TeamSlotType slotType in possibleSlotTypes)
					{
						//does this actor table have that team slot type?
						if (sceneParams.actorGOTable.ContainsKey(slotType + actorScriptInfo.Team))
						{
							//find the gameobject for this character
							List<GameObject> gameObjectList = sceneParams.actorGOTable[slotType + actorScriptInfo.Team];
							foreach (GameObject go in gameObjectList)
							{
								bool alreadyInUse = false;
								//ensure this character isn't one of the actors in the scene already
								foreach (NISObject s in NISObjects)
								{
									if (s.mOriginalGameObject == go)
									{
										alreadyInUse = true;
									}
								}
								if (!alreadyInUse)
								{
									originalTransform = go.transform;
									usedSlotType = slotType;
									break;
								}
							}
						}
						if (originalTransform != null)
						{
							//if we found a valid actor for this role/slot, break out of searching for that role in slot types
							break;
						}
					}
				}

				if (originalTransform == null)
				{
                    Debug.LogWarning("NIS could not find suitable actor for role types: (" + actorScriptInfo.Role.ToString() + ", " + actorScriptInfo.Team.ToString() + ") Is the role valid? Have you used all actors of that role type? FIX BEFORE RELEASE!");
				}
				else
				{
					Transform nisActor = originalTransform;
					//only set NIS actors for player controlled characters
					if ( (actorScriptInfo.Role != CameraRoleName) 
						&& (actorScriptInfo.Role != BallRoleName)
						&& sceneParams.ActiveGameScript != null)
					{
						//get the transform of the NIS actor that is a child of the shared objects
						nisActor = sceneParams.ActiveGameScript.GetSharedObjects ().FindChildOnlyByName (NISActorNames[AnimatorIndex]);
						AnimatorIndex++;
					}

					if (nisActor != null)
					{
						//get the animation name
						NISWeightedAnimation chosenAnim;
						if (!playbackData.actorAnims.TryGetValue(i + actorScriptInfo.Role + actorScriptInfo.Team, out chosenAnim))
						{
							continue;
						}
						string animName = chosenAnim.AnimationName;

						//keep track of the animations being used for each actor
						NISObject newActor = new NISObject();
						newActor.mNISActorObject = nisActor.gameObject;
						newActor.mAnimName = animName;
						newActor.mRole = actorScriptInfo.Role;

                        if (originalTransform != null)
                        {
                            newActor.mOriginalGameObject = originalTransform.gameObject;
                            newActor.mOriginalState = newActor.mOriginalGameObject.activeSelf;

                            // The original is hidden only when a separate NIS actor stands in for
                            // it; its former active state is kept for the restore.
                            if (!nisActor.Equals (originalTransform))
                            {
                                //hide the original huddle actor
                                originalTransform.gameObject.SetActive (false);
                            }
                        }

						// Registered before the animation starts, so ResetNISObjects restores this
						// actor even if a later step fails.
						NISObjects.Add(newActor);
						nisActor.gameObject.SetActive(true);

						//turn on the appropriate actor and set its position and rotation
						nisActor.position = overrideOrigin;
						Quaternion nisRotation = Quaternion.Euler(overrideRotation);
						nisActor.rotation = nisRotation;
						// The scale is reset because the pooled actor may have been scaled by an
						// earlier cutscene.
						nisActor.localScale = Vector3.one;

						//if this is the camera and we have an animation for it play it through the animation component
						if (actorScriptInfo.Role == CameraRoleName)
						{
							//get the NIS playcamera in the nis prefab
							Camera camera = nisActor.GetComponentInChildrenRecursive<Camera>();
							if (camera != null)
							{
								BloomAndDOF bloomAndDOF = camera.GetComponent<BloomAndDOF>();
								if (bloomAndDOF != null)
								{
									bloomAndDOF.SaveState();
								}

								string animExtraName = animName + "Extra";
								// The extra camera clip is added under the main animation's name,
								// and ResetNISObjects removes it by that same name.
								if (NISAnimations.ContainsKey(animExtraName))
								{
									AnimationClip clipExtra = NISAnimations[animExtraName];
									if (camera.animation != null && clipExtra != null)
									{
										camera.animation.AddClip(clipExtra, animName);
										bool state = camera.animation.Play(animName, PlayMode.StopAll);
										Debug.Assert(state, "Failed to play animation: " + animName);
										Debug.Assert(camera.gameObject.activeInHierarchy, "Camera not active");
									}
								}
								masterCamera = camera;
							}
						}
	
						CutsceneActorScript actor = nisActor.GetComponent<CutsceneActorScript>();
						if (actor != null)
						{
							//listen to the CutsceneOverEvent, so we can know when to set bPlayingCutscene back to false
							actor.CutsceneOverEvent += new CutsceneOverEventHandler(EndCutscene);
							if (sceneParams.ActiveGameScript != null)
							{
								//GameScript should also listen to this event, so we can trigger the next moment
								actor.CutsceneOverEvent += new CutsceneOverEventHandler(sceneParams.ActiveGameScript.EndCutscene);
							}

							//The first valid animation encountered will be called the masterActor
							//it does get subscribed to the CutsceneOverEvent since it has a CutsceneActorScript
							//since there is only one event, we may not need a masterActor (tracking/finalization code should just be in 
							//the gameobject that owns the CutsceneActorScript)

							if(!bStartedValidAnim)
							{
								bStartedValidAnim = true;
								masterActor = nisActor.gameObject;
							}


							//call this to tell the actor script what it's role on this team is for role based NIS (e.g. Huddle changes)
							actor.SetActorRole(actorScriptInfo.Team);

							bool isLocalPlayerTeam = actorScriptInfo.Team == "Player";

							//GameScript will replace the character model with one suitable for this NIS
							if (sceneParams.ActiveGameScript != null)
							{
								sceneParams.ActiveGameScript.ReplaceCharacterModels(originalTransform, nisActor, usedSlotType, isLocalPlayerTeam);
								sceneParams.ActiveGameScript.AttachDecorationsForNIS(actor.gameObject, sceneParams.tempObjectsNIS);

							}
							else
							{
								//we must be in the viewer script, because there is no game script.  so set up the jersey with the viewer script
								NISViewer viewerScene = GameObject.FindObjectOfType<NISViewer>();
								if (viewerScene != null)
								{
									viewerScene.SetupJersey(actor.gameObject, isLocalPlayerTeam);
									viewerScene.AttachDecorationsForNIS(actor.gameObject, sceneParams.tempObjectsNIS);
								}
							}
						}
						Animator anim = nisActor.GetComponent<Animator>();
						if (anim != null)
						{
							//start playing the actors animation
							if (NISAnimations.ContainsKey(animName))
							{
								AnimationClip clip = NISAnimations[animName];

								//save off the current animator for use at the end for restoration
								newActor.mOriginalAnimatorController = anim.runtimeAnimatorController;

								AnimatorOverrideController overrideCtrl = new AnimatorOverrideController();
								overrideCtrl.runtimeAnimatorController = anim.runtimeAnimatorController;
								// The NIS state is expected to use the clip named
								// NISOriginalClipName, so overriding that clip makes the NIS state
								// play the chosen animation.
								overrideCtrl[NISOriginalClipName] = clip;
								anim.runtimeAnimatorController = overrideCtrl;

								anim.Play(NISStateName);
							}
							else
							{
								Debug.LogError("Missing animation asset: " + NISDirectory + animName + " could not be found.");
							}
						}
						else
						{
							//If we didn't find an animator, we are probably a camera animation
							Animation animation = nisActor.GetComponent<Animation>();
							if (animation == null)
							{
								//fancy cameras store the animation clip on a child so they can bring mipmapping in the future (e.g. nis_p_goal_chance.prefab child Anim.animation must be used)
								Transform childTransform = nisActor.FindChild("cameraAnim");
								if (childTransform != null)
								{
									animation = childTransform.GetComponent<Animation>();
								}
							}

							if ((animation != null) && NISAnimations.ContainsKey(animName))
							{
								AnimationClip clip = NISAnimations[animName];
								animation.AddClip(clip, animName);
								animation.Play(animName, PlayMode.StopAll);
							}
						}

						AttachObjectScript attachObjectScript = nisActor.GetComponent<AttachObjectScript> ();
						if (attachObjectScript != null && actorScriptInfo.Attachments != null)
						{
							// Only world-object attachments are listed here; decoration moves are
							// not tracked in mAttachedObjects.
							newActor.mAttachedObjects = new List<GameObject> (actorScriptInfo.Attachments.Count);

							foreach (NISAttachmentDefinition nisAttachment in actorScriptInfo.Attachments)
							{
								if (nisAttachment.AttachmentType == NISAttachmentType.world_object_parent)
								{
									Transform jointTransform = nisActor.FindChildByName (nisAttachment.AttachJointName);
									Transform childTransform = sceneParams.tempObjects.transform.FindChildOnlyByName (nisAttachment.ChildName);
									if (childTransform != null && jointTransform != null)
									{
										attachObjectScript.Attach (childTransform.gameObject, jointTransform, true);
										newActor.mAttachedObjects.Add (childTransform.gameObject);
									}
								} else if (nisAttachment.AttachmentType == NISAttachmentType.decoration_parent) {
									Transform jointTransform = nisActor.FindChildByName (nisAttachment.AttachJointName);
									if (jointTransform != null)
									{
										GameObject decoration = attachObjectScript.DetachDecorationByName (nisAttachment.ChildName);
										if (decoration != null)
										{
											attachObjectScript.AttachDecoration (decoration, jointTransform);
										}

									}
								}
							}

						}

                    }
                    else
                    {
                        Debug.LogError("Could not find valid NIS game object");
                    }
				}
			}

			// bPlayingCutscene is set only when some actor carries a CutsceneActorScript, since
			// only that script reports the end of the cutscene.
			if (bStartedValidAnim)
			{
				bPlayingCutscene = true;
				//disable the current camera
				if (sceneParams.ActiveGameScript != null)
				{
					sceneParams.ActiveGameScript.GetInteractivityCamera ().gameObject.SetActive(false);
				}

				//if we have an NIS camera, focus it on the character model of the master actor
				if ((masterCamera != null)  )
				{
					foreach (Transform child in masterActor.transform.GetChildren())
					{
						//find the character model, get its transform, look for the 'skeleton' node, then track the hip node
						CharacterModel characterModel = child.GetComponent<CharacterModel>();
						if (characterModel != null)
						{
							Transform characterTransform = child.FindChildOnlyByName("skeleton");
							if (characterTransform != null)
							{
								BloomAndDOF bloom = masterCamera.GetComponent<BloomAndDOF>();
								if (bloom != null)
								{
									// Focus goes to the first child of the "skeleton" node. The
									// loop stops at the first CharacterModel child even when it
									// has no skeleton.
									bloom.focus = characterTransform.GetChild(0);
									bloom.AutomaticFocus = false;
								}
							}
							break;
						}
					}
				}
			}
			else
			{
				Debug.LogError("Could not find CutsceneActorScript on any of the actors in NIS, script will not wait for NIS completion.");
			}
		}

		//this is used to detect NIS termination and fall back to default animation behavior
		public float GetCutsceneTimeRemaining()
		{
			float timeLeft = 0.0f;

			if (bPlayingCutscene)
			{
				Animator nisAnimator = masterActor.GetComponent<Animator>();
				if (nisAnimator != null)
				{
					// normalizedTime goes past 1 on looping states, which makes the result
					// negative. Example: length 4 s at normalizedTime 0.25 leaves 3 s.
					float clipLength = nisAnimator.GetCurrentAnimatorStateInfo(0).length;
					float normTime = nisAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
					timeLeft = (1.0f - normTime) * clipLength;
				}
			}
			return timeLeft;
		}
		
		//This is called when an NIS decides to end before its full duration.  can occur from multiple sources.
		public void EndCutscene()
		{
			bPlayingCutscene = false;
		}

		public void ResetNISObjects()
		{
			//reset the animators
			masterActor = null;
			foreach (NISObject nisActor in NISObjects)
			{
				GameObject instance = nisActor.mNISActorObject;

				// Recreate the Animator component, since its controller was replaced for the NIS
				Animator anim = instance.GetComponent<Animator>();
				if (anim != null)
				{
					// Get animation setup
					Avatar avatar = anim.avatar;
					bool applyRootMotion = anim.applyRootMotion;
					AnimatorUpdateMode updateMode = anim.updateMode;
					AnimatorCullingMode cullingMode = anim.cullingMode;
					
					// Remove old animator
					GameObject.DestroyImmediate(anim);
					anim = null;
					
					// Add new one
					anim = instance.AddComponent<Animator>();
					// mOriginalAnimatorController stays null for actors whose clip was not found,
					// so those rebuild with no controller.
					anim.runtimeAnimatorController = nisActor.mOriginalAnimatorController;
					anim.avatar = avatar;
					anim.applyRootMotion = applyRootMotion;
					anim.updateMode = updateMode;
					anim.cullingMode = cullingMode;

					// Restore original pose for root joint
					Transform rootTransform = instance.transform.FindChildByName(SkeletonRootJntName);
					if (rootTransform != null)
					{
						rootTransform.localPosition = Vector3.zero;
						rootTransform.localRotation = Quaternion.identity;
						rootTransform.localScale = Vector3.one;
					}
				}
				else
				{
					// If we didn't find an animator, we are probably a camera animation
					Animation animation = instance.GetComponent<Animation>();
					if ((nisActor.mRole == CameraRoleName) && (animation == null))
					{
						//fancy cameras store the animation clip on a child so they can bring mipmapping in the future (e.g. nis_p_goal_chance.prefab child Anim.animation must be used)
						Transform childTransform = instance.transform.FindChild("cameraAnim");
						if (childTransform != null)
						{
							animation = childTransform.GetComponent<Animation>();
						}
					}

					if (animation != null)
					{
						animation.Stop();
						animation.RemoveClip(nisActor.mAnimName);
					}

					if (nisActor.mRole == CameraRoleName)
					{
						Camera camera = instance.transform.GetComponentInChildrenRecursive<Camera>();
						if (camera != null)
						{
							string animExtraName = nisActor.mAnimName + "Extra";
							if (NISAnimations.ContainsKey(animExtraName) && camera.animation != null)
							{
								camera.animation.Stop();
								camera.animation.RemoveClip(nisActor.mAnimName);
							}

							TimeScaleControl timeScaleControl = camera.GetComponent<TimeScaleControl>();
							if (timeScaleControl != null)
							{
								timeScaleControl.enabled = false;
							}

							BloomAndDOF bloomAndDOF = camera.GetComponent<BloomAndDOF>();
							if (bloomAndDOF != null)
							{
								bloomAndDOF.RestoreState();
							}
						}
					}
				}

				// Deactivate instance and make sure original object is visible
				if (nisActor.mOriginalGameObject == null)
				{
					instance.SetActive(false);
				}
				else if (instance.Equals(nisActor.mOriginalGameObject))
				{
					nisActor.mOriginalGameObject.SetActive(nisActor.mOriginalState);
				}
				else 
				{
					nisActor.mOriginalGameObject.SetActive(nisActor.mOriginalState);
					instance.SetActive(false);
				}

				// Detach any objects attach to instance (for instance helmets)
				AttachObjectScript attachObjectScript = instance.GetComponent<AttachObjectScript>();
				if (attachObjectScript != null)
				{
					List<GameObject> attachedObjects = attachObjectScript.GetAllAttachments();
					attachObjectScript.DetachAll();

					foreach (GameObject go in attachedObjects)
					{
						// Detached objects are moved to x = 400 rather than destroyed, so they
						// stay available for the next cutscene.
						go.transform.position = new Vector3(400f, 0f, 0f);
					}
				}

				//ensure this is turned back off
				skeletonColliders skeleCollider = instance.GetComponent<skeletonColliders>();
				if (skeleCollider != null)
				{
					skeleCollider.Reset();
				}
			}

			// Destroy the temporary objects globally and locally
			if (currentNISParams != null 
				&& currentNISParams.tempObjectsNIS != null)
			{
				List<GameObject> tempObjectsRemovalList = new List<GameObject>();
				for (int i = 0; i < currentNISParams.tempObjectsNIS.transform.childCount; i++)
				{
					Transform child = currentNISParams.tempObjectsNIS.transform.GetChild(i);
					tempObjectsRemovalList.Add(child.gameObject);
				}
				foreach (GameObject go in tempObjectsRemovalList)
				{
					GameObject.DestroyImmediate(go);
				}
			}
			currentNISParams = null;
			// Clearing here lets later plays use these models again, because the in-use check
			// looks at this list.
			NISObjects.Clear();
		}

		public GameObject GetNISActorObject(GameObject originalGO)
		{
			//This function is used by huddle to prevent sleeping on inactive game objects.  
			//Currently unlike the other NIS animations involving character transitions only involving 
			//controller actors, the huddle may also involve using characters who stay inactive.
			foreach (NISObject nisActor in NISObjects) 
			{
				if (nisActor.mOriginalGameObject == originalGO)
                {
					return nisActor.mNISActorObject;
                }
			}
			return null;
		}


		// =============================================================================
		// NISResourceLookup

		//internal function to use NISScripts and Moment to create NIS playback data
		NISPlaybackData GetNISSceneForMoment(string nisKey, GameScript activeGameScript)
		{
			NISScriptDefinition nisScriptData = null;

			//fetch the appropriate NIS Script entry in the Json pile o' data for this cutscene
			if (NISScriptData.ContainsKey(nisKey))
			{
				nisScriptData = NISScriptData[nisKey];
			}
			else
			{
				Debug.Log("Could not find NIS with name " + nisKey + " in NIS Script Data. Check your Dortelor/NIS/Scripts/NISScript to make sure you added this new NIS set.");
				return null;
			}

			//get the rank and template of the selected player
			ItemRank rank = ItemRank.None;
			string templateName = string.Empty;
			activeGameScript.GetSelectedPlayerRankAndTemplate(out rank, out templateName);

			//loop through the sets for a script looking for special cards first, and then toward the bottom grab some default non-rank cards
			NISSetDefinition rankSetData = null;
			foreach (NISSetDefinition setDefinition in nisScriptData.NISSets)
			{
				if (!string.IsNullOrEmpty(setDefinition.SpecialCardID))
				{
					if (templateName == setDefinition.SpecialCardID)
					{
						rankSetData = setDefinition;
						break;//go for it. we got em
					}
				} 
				else if (rank == setDefinition.Rank || (rankSetData == null && setDefinition.Rank == ItemRank.None))
				{
					rankSetData = setDefinition;// etiher this is the first default card we have found so far or a valid ranked card we're .
				} 
			}

			if (rankSetData == null)
			{
				Debug.LogError("Could not find a proper NIS set to use for this player. Make sure there is a set defined for a player of rank " + rank);
				return null;
			}

			//pick a scene:  Weighted picking in spirit with rankSetDefinitionInfo
			string selectedSceneFileName = null;
			List<int> sceneWeightMarkers = new List<int>();
			int overallSceneWeight = 0;
			foreach (NISSceneItemDefinition sceneSetDefinition in rankSetData.Scenes)
			{
				overallSceneWeight += sceneSetDefinition.Weight;
				sceneWeightMarkers.Add(overallSceneWeight);
			}

			// Random.value spans 0 to 1 inclusive, so the roll spans 0 to the total weight and the
			// last marker always matches when weights are positive. If every weight is 0 or the
			// list is empty, no scene is picked and the name stays null.
			float sceneRoll = UnityEngine.Random.value * overallSceneWeight;

			for (int x = 0; x < sceneWeightMarkers.Count; x++)
			{
				// A marker at or above the roll wins. Example: weights 10, 30, 10 give markers 10,
				// 40, 50; a roll of 27.5 over a total of 50 picks the second scene. Random.value
				// can return exactly 0, so a leading zero-weight entry can still be picked on a
				// zero roll.
				if (sceneWeightMarkers[x] >= sceneRoll)
				{
					NISSceneItemDefinition sceneDefinition = rankSetData.Scenes[x];
					selectedSceneFileName = sceneDefinition.Name;
					break;
				}
			}

			//now that we got our marching orders, let's find the scenes

			//fetch the appropriate NIS Scene definition from the data we parsed earlier
			NISSceneDefinition sceneRootData = null;
			// selectedSceneFileName is null when no marker matched, and ContainsKey throws on a
			// null key.
			if (NISSceneData.ContainsKey(selectedSceneFileName))
			{
				sceneRootData = NISSceneData[selectedSceneFileName];
			} 
			else 
			{
				Debug.LogError("Could not find scene for NIS called " + selectedSceneFileName + ". Check that the scene exists in Dortelor/NIS/Scripts/NISScenes");
				return null;
			}

			//create the play back data structure from the NISScene and see if we need to load in animations if they are frugal and use animations lots of nis contenders share.
			NISPlaybackData newPlaybackData = CreatePlaybackDataForScene(sceneRootData, null);

			return newPlaybackData;
		}

		//initial minimal set of data to create play back data.  User can optimize though, before calling required loading functions though
		public NISPlaybackData CreatePlaybackDataForScene(NISSceneDefinition sceneRootData, string overrideCamera)
		{
			NISPlaybackData playbackData = new NISPlaybackData ();
			playbackData.sceneDef = sceneRootData;

			//for each actor, pick animation to use weighted on join type on this device
			List<NISActorsScriptDefinition> actors = playbackData.sceneDef.AnimationSets[0].Actors;
			for (int i = 0; i < actors.Count; i++) {
				NISActorsScriptDefinition actorScriptInfo = actors[i];
				// With a camera override the weighted pick is skipped. If the name is not in the
				// list, no entry is made and later lookups skip this actor.
				if (actorScriptInfo.Role == CameraRoleName && overrideCamera != null)
				{
					//look for animation override
					foreach (NISWeightedAnimation animation in actorScriptInfo.AnimationWeightList)
					{
						if (overrideCamera == animation.AnimationName)
						{
							//key= index_role_team
							playbackData.actorAnims[i + actorScriptInfo.Role + actorScriptInfo.Team] = animation;
							break;
						}
					}
				}
				else if (actorScriptInfo.AnimationWeightList != null)
				{
					List<int> animationWeightMarkers = new List<int> ();
					int overallActorWeight = 0;
					
					//put together weight markers for choosing appopriate animation
					foreach (NISWeightedAnimation actorAnimationDefinition in actorScriptInfo.AnimationWeightList)
					{
						overallActorWeight += actorAnimationDefinition.Weight;
						animationWeightMarkers.Add (overallActorWeight);
					}
					
					float actorRoll = UnityEngine.Random.value * overallActorWeight;
					
					for (int x = 0; x < animationWeightMarkers.Count; x++)
					{
						// Same cumulative pick as the scene pick. Example: weights 1 and 3 give
						// markers 1 and 4; a roll of 2.2 out of 4 picks the second animation.
						if (animationWeightMarkers [x] >= actorRoll)
						{
							NISWeightedAnimation animDefinition = actorScriptInfo.AnimationWeightList [x];
							//key= index_role_team
							playbackData.actorAnims [i + actorScriptInfo.Role + actorScriptInfo.Team] = animDefinition;
							break;
						}
					}
				}
			}
			return playbackData;
		}

		public void PreloadNISAnimationsForScene(NISPlaybackData playbackData, GameScript activeGameScript, ref int numAnimationsToLoad)
		{
			if (playbackData != null)
			{
				List<NISActorsScriptDefinition> actors = playbackData.sceneDef.AnimationSets[0].Actors;
				for (int i = 0; i < actors.Count; i++)
				{
					NISActorsScriptDefinition actorScriptInfo = actors[i];
					NISWeightedAnimation chosenAnim;
					if (!playbackData.actorAnims.TryGetValue(i + actorScriptInfo.Role + actorScriptInfo.Team, out chosenAnim))
					{
						continue;
					}
					// This check happens before the load, so two scenes in one batch that share a
					// clip both start loading it; the later one overwrites the cache entry.
					if (!NISAnimations.ContainsKey(chosenAnim.AnimationName))
					{
						// The coroutine name comes from the actor index, so the same index used
						// again for another scene reuses the name.
						activeGameScript.GameScriptCoroutine("NISAnimationLoad" + i, NISAnimationLoad(chosenAnim.AnimationName, actorScriptInfo.Role));
						numAnimationsToLoad++;
					}
				}
			}
		}

		//loads every animation of the scene that isn't loaded yet right away
		public void SyncronousPreloadNISAnimationsForScene(NISPlaybackData playbackData)
		{
			if (playbackData != null)
			{
				List<NISActorsScriptDefinition> sceneActors = playbackData.sceneDef.AnimationSets[0].Actors;
				for (int actorIndex = 0; actorIndex < sceneActors.Count; actorIndex++)
				{
					NISActorsScriptDefinition actorInfo = sceneActors[actorIndex];
					NISWeightedAnimation chosenAnim;
					if (!playbackData.actorAnims.TryGetValue(actorIndex + actorInfo.Role + actorInfo.Team, out chosenAnim))
					{
						continue;
					}
					string animationName = chosenAnim.AnimationName;
					if (!NISAnimations.ContainsKey(animationName))
					{
						NISSyncronousAnimationLoad(animationName, actorInfo.Role);
					}
				}
			}
		}

        public bool PreloadPreambleNIS(ZendaTro.MatchFlowData.Moment Moment, GameScript activeGameScript, NISType type, bool isFromMatchFlow)
        {
            bool success = true;
			//get the key to the NIS. it should be similar across mulitple MatchFlow data indexes of the same title
			string nisKeyForMoment = activeGameScript.GenerateCutsceneKey (Moment, type);

			//using the key, look up the NISPlaybackData (and the Scene it contains) by comparing with the NISSetDefinition entries in the MatchFlow Data
			NISPlaybackData newPlaybackData = GetNISSceneForMoment (nisKeyForMoment, activeGameScript);
			
			if (newPlaybackData != null)
			{
				//we can load the animations we know we'll want right away, otherwise we'll wait until the NIS is triggered:
				//insert this NISPlaybackData into a dictionary (since we can find it with the same key) so we wont need to do this at runtime if we are actually going to be using this NIS
				finalNISScenes.Add(nisKeyForMoment,newPlaybackData);

				int animationsToLoad = 0;

				if (isFromMatchFlow)
				{
					PreloadNISAnimationsForScene(newPlaybackData, activeGameScript, ref animationsToLoad);

					Debug.Log ("Loading " + animationsToLoad + " Preamble animations!");
				}
				else
				{
					//immediately synchronously load animations until async preloading of NIS animations supports Huddle
					SyncronousPreloadNISAnimationsForScene(newPlaybackData);
				}
			}
			else
			{
				success = false;
			}
            return success;
        }

		//for each type of nis, we could be missing a Json NIS entry so continuously generated generic nis keys until we're done 
		//if any script is requesting anything custom load it here, and override whatever we have filled in
        public void PreloadNISScenes(ZendaTro.MatchFlowData.Moment Moment, GameScript activeGameScript, bool isFromMatchFlow)
        {
			int animationsToLoad = 0;
			// Each NIS type has its own key, and missing script entries are only logged and
			// skipped.
			for (int i = 0; i < (int)NISType.Count; i++)
			{
				//preamble NIS are not preloaded here
				if (i == (int)NISType.Preamble || i == (int)NISType.Preamble2)

				{
					continue;
				}
				string nisKeyForMoment = activeGameScript.GenerateCutsceneKey(Moment, (NISType)i);
				NISPlaybackData newPlaybackData = GetNISSceneForMoment(nisKeyForMoment, activeGameScript);

				if (newPlaybackData != null)
				{
					// Like the preamble path, a key made for two NIS types throws here on the
					// second Add.
					finalNISScenes.Add (nisKeyForMoment, newPlaybackData);

					if (isFromMatchFlow)
					{
						PreloadNISAnimationsForScene(newPlaybackData, activeGameScript, ref animationsToLoad);
					}
					else
					{
						//immediately synchronously load animations until async preloading of NIS animations supports Huddle
						SyncronousPreloadNISAnimationsForScene(newPlaybackData);
					}
				}
            }
			if (isFromMatchFlow) {
				Debug.Log ("Loading " + animationsToLoad + " post moment animations!");
			}
        }

		private IEnumerator NISAnimationLoad(string animationName, string actorRole)
        {
			int loadGeneration = NISLoadGeneration;
			ResourceRequest request = Resources.LoadAsync(NISDirectory + animationName, typeof(AnimationClip));
            // The count is raised only after LoadAsync returns, and the coroutine only runs once
            // started, so right after PreloadNISAnimationsForScene returns, IsLoadingAnimations
            // can still read false.
            PendingNISLoadCount++;
			yield return request;
            AnimationClip clip = request.asset as AnimationClip;
			if (clip != null) 
			{
				NISAnimations [animationName] = clip;

                Debug.Log("loaded: Key = '" + animationName + "' File = 'dortelor/NIS/" + animationName + "'", "animation");

				if (actorRole == CameraRoleName)
				{
					string animationExtraDir = "dortelor/NIS/Camera/" + animationName;
					ResourceRequest request_extra = Resources.LoadAsync(animationExtraDir, typeof(AnimationClip));
					// The camera extra load nests inside the main one, so the count stays above
					// zero until both finish. The inner and outer decrements pair with their own
					// increments.
					if (loadGeneration == NISLoadGeneration)
					{
						PendingNISLoadCount++;
					}
					yield return request_extra;
					AnimationClip clip_extra = request_extra.asset as AnimationClip;
					if (clip_extra != null)
					{
                        NISAnimations[animationName + "Extra"] = clip_extra;
                        Debug.Log("loaded: Key = '" + animationName + "Extra' File = '" + animationExtraDir + "'", "animation");
                    }
					else
					{
                        Debug.LogWarning("Unable to find animation resource: " + animationExtraDir, "animation");
					}
					if (loadGeneration == NISLoadGeneration)
					{
						PendingNISLoadCount--;
					}
				}
			}
			else
			{
				Debug.LogError("Unable to find animation resource: " + NISDirectory + animationName, "animation");
			}
			if (loadGeneration == NISLoadGeneration)
			{
				PendingNISLoadCount--;
			}
		}

		public void NISSyncronousAnimationLoad(string animationName, string actorRole)
		{
			UnityEngine.Object theObj = Resources.Load (NISDirectory + animationName, typeof(AnimationClip));
			AnimationClip clip = theObj as AnimationClip;
			if (clip != null) 
			{
				NISAnimations [animationName] = clip;
				
				if (actorRole == CameraRoleName)
				{
					// Same camera extra path as the asynchronous load; a missing extra clip is
					// skipped quietly.
					UnityEngine.Object theExtraObj = Resources.Load ("dortelor/NIS/Camera/" + animationName, typeof(AnimationClip));
					AnimationClip clipExtra = theExtraObj as AnimationClip;
					if (clipExtra != null)
					{
						NISAnimations[animationName + "Extra"] = clipExtra;
					}
				}
			}
		}

        public bool IsAnimationLoaded(string animationName)
        {
            return NISAnimations.ContainsKey(animationName);
        }

        public static bool IsLoadingAnimations()
        {
            return PendingNISLoadCount > 0;
        }

        public void UnloadNISScenes()
        {
			finalNISScenes.Clear();
			//thing to make sure no wierd leftover state exists
			NISAnimations.Clear ();
			// Forcing the count to 0 lets CanPlayCutscene and PlayCutscene proceed. A coroutine
			// still running afterwards belongs to an older generation and leaves the count alone.
			PendingNISLoadCount = 0;
			NISLoadGeneration++;

			// Runs after the clip cache is cleared so the cached clips are no longer referenced
			// and can be freed.
			Resources.UnloadUnusedAssets();
        }

		// =============================================================================
		// Utility
		
		public static List<TeamSlotType> GetTeamSlotTypesFromRole(string role)
		{
			List<TeamSlotType> acceptableSlots = null;
			// Throws if RoleToSlotTypes was never loaded. Returns null for an unknown role.
			if (NISPlayer.RoleToSlotTypes.ContainsKey(role))
			{
				acceptableSlots = NISPlayer.RoleToSlotTypes[role];
			}

			return acceptableSlots;

		}		
		
		// =============================================================================
		// Parsing code
		//
		// Designer created content is parsed in from text assets produced by the
		// NIS tool.  The text assets are JSON objects that must be deserialized 
		// into the format the player expects.  Definitions of the formats are defined 
		// in this header
		public static void LoadInteractivityNISMetaData()
		{
			// Loads only when all three tables are null. A partial load, for example a missing
			// resource, is never retried while any table is set.
			if (NISPlayer.NISSceneData == null && NISPlayer.NISScriptData == null && NISPlayer.RoleToSlotTypes == null)
			{
				NISPlayer.LoadInteractivityNISMetaData (ref NISPlayer.NISScriptData, ref NISPlayer.NISSceneData, ref NISPlayer.RoleToSlotTypes);
			}
		}

		public static void LoadInteractivityNISMetaData (ref Dictionary<string, NISScriptDefinition> scriptData,
		                                                 ref Dictionary<string, NISSceneDefinition> sceneData,
		                                                 ref Dictionary<string, List<TeamSlotType>> roleToSlotTypes)
		{
			//create the data structures used for all the nis animation scripts required for all the scenes
			TextAsset nisSceneText = Resources.Load (NISPlayer.NIS_SCENES_RESOURCE_NAME) as TextAsset;
			
			// A missing text asset leaves the matching ref table as it was, so it can stay null.
			if (nisSceneText != null) {
				sceneData = JsonConvert.DeserializeObject<Dictionary<string, NISSceneDefinition>> (nisSceneText.text);
			}
			
			TextAsset nisScriptText = Resources.Load (NISPlayer.NIS_SCRIPTS_RESOURCE_NAME) as TextAsset;
			
			if (nisScriptText != null) {
				scriptData = JsonConvert.DeserializeObject<Dictionary<string, NISScriptDefinition>> (nisScriptText.text);
			}

			//read in the data for which actor slot types each role should look for NIS for on load
			TextAsset roleToSlotData = Resources.Load (NISPlayer.ROLE_TO_SLOT_TYPES) as TextAsset;
			
			if (roleToSlotData != null) {
				roleToSlotTypes = JsonConvert.DeserializeObject<Dictionary<string, List<TeamSlotType>>> (roleToSlotData.text);
			}
		}
	}
}
