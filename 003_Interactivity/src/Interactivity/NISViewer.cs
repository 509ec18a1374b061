/*
 * Plays non-interactive cutscenes again and again using debug player models, for viewing. Awake
 * loads the Interactivity scene additively. Start finds that scene's roots, camera rig and time
 * keeper, and swaps debug models into the shared actor containers. Update first checks the chosen
 * scene name and camera animation against NISPlayer.NISSceneData, and on later frames starts the
 * CutsceneFlow coroutine whenever none is running. CutsceneFlow builds or reuses playback data,
 * maps each scripted role to an actor container, plays the scene and then resets, after which
 * Update starts it again. OnGUI changes the time scale and cycles NISScene and CameraAnim, and
 * those choices are used from the next playback.
 */
namespace Interactivity
{
	using dalnevex.soccer;
	using dortelor.tech;
	using ZendaTro;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Object = UnityEngine.Object;
	using Debug = global::Debug;

	public class NISViewer : MonoBehaviour
	{
        public const string NISViewerObjectName = "root_NISViewer";
        /// <summary>
        /// GameObject.Find with a slash path looks for a temp child under the root_NISViewer
        /// object; Start stores the result as nisTemp and CutsceneFlow passes it on as
        /// tempObjectsNIS.
        /// </summary>
        public const string NIS_TEMP_PATH = NISViewerObjectName + "/" + "temp";

        private InteractivityInputData mInputData = new InteractivityInputData();

		GameObject cutsceneCamera;
		/// <summary>
		/// True from the frame CutsceneFlow starts until it finishes; while it is set, Update
		/// starts no new playback.
		/// </summary>
		bool runningCutscene;
		NISPlayer cutscenePlayer = new NISPlayer();
        /// <summary>
        /// Maps a key (Camera, or a role or slot name followed by the team, e.g. KPlayer) to the
        /// GameObjects playing that part; it is rebuilt for each playback and cleared after it.
        /// </summary>
        hhDictionary<string, List<GameObject>> actorGOTable = new hhDictionary<string, List<GameObject>>();

        [SerializeField]
		GameObject GenericPlayerDbg;
		[SerializeField]
		GameObject BallPrefab;

		[HideInInspector]
		public string NISScene = string.Empty;
		[HideInInspector]
		public string CameraAnim = string.Empty;

		GameObject interactivityRoot;
		GameObject sharedRoot;
		GameObject tempRoot;

		TimeKeeperScript timeKeeper;
		[HideInInspector]
		public GameObject nisTemp;

		float curTimeScale = 1.0f;

		List<string> NISSceneNames = new List<string>();

		public MatchFlowData.Moment MomentPlayback = MatchFlowData.Moment.Invalid;

        void Awake()
        {
            // Load the interactivity scene
            Application.LoadLevelAdditive("Interactivity");
        }

		// Use this for initialization
		void Start()
		{
			// Start relies on the Root_Interactivity hierarchy from the scene loaded in Awake, and
			// uses the SharedObjects, temp and CutsceneCameraRig children directly, so they must
			// exist.
			interactivityRoot = GameObject.Find("Root_" + "Interactivity");
			sharedRoot = interactivityRoot.transform.FindChildOnlyByName("SharedObjects").gameObject;
			tempRoot = interactivityRoot.transform.FindChildOnlyByName("temp").gameObject;
			cutsceneCamera = sharedRoot.transform.FindChildOnlyByName("CutsceneCameraRig").gameObject;
			cutsceneCamera.SetActive(true);
			cutsceneCamera.transform.position = new Vector3(0, 1, 0);

			timeKeeper = interactivityRoot.GetComponent<TimeKeeperScript>();

            mInputData.Moment = MatchFlowData.Moment.Invalid;
            mInputData.IsFromMatchFlow = false;

			nisTemp = GameObject.Find(NIS_TEMP_PATH);

			//set up tuning
			Util.RefreshTuning();

			// Models are swapped in before the ball is spawned; the ball is then put under the
			// interactivity temp root, the same root CutsceneFlow later passes as tempObjects.
			SetupPlayerModels();
			Instantiate(BallPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			GameObject ball = Ball.GetInstance();
			ball.transform.parent = tempRoot.transform;
		}

		/// <summary>
		/// Actor containers in NISPlayer.NISActorNames order; CutsceneFlow hands them out in this
		/// order, so there must be at least as many as there are non-camera actors across all
		/// animation sets of a scene. The list is static and replaced on each SetupPlayerModels
		/// call.
		/// </summary>
		static List<GameObject> NISActors = null;
		void SetupPlayerModels()
		{
			NISActors = new List<GameObject>();

			foreach (string actorName in NISPlayer.NISActorNames)
			{
				GameObject mainActor = sharedRoot.transform.FindChildOnlyByName(actorName).gameObject;
				mainActor.transform.position = new Vector3(0, 0, 0);
				mainActor.transform.rotation = Quaternion.identity;

				// Each actor gets its own debug player instance; its CharacterModel is filled from
				// that instance's Animator, its first skinned mesh (inactive children included)
				// and its skeleton child before being passed to ExternReplaceCharacterModel.
				GameObject playerDbg = Instantiate(GenericPlayerDbg) as GameObject;
				CharacterModel playerModel = playerDbg.AddMissingComponent<CharacterModel>();
				playerModel.animator = playerDbg.GetComponent<Animator>();
				playerModel.skinnedMesh = playerDbg.GetComponentsInChildren<SkinnedMeshRenderer>(true)[0];
				playerModel.skeleton = playerDbg.transform.FindChildOnlyByName("skeleton");

				GameScript.ExternReplaceCharacterModel(mainActor, playerModel, false);

				NISActors.Add(mainActor);
			}
		}

		/// <summary>
		/// Nothing happens until both NISScene and CameraAnim are non-empty. The first such frame
		/// only initializes; playback starts on the next frame, and again on the frame after each
		/// playback ends, so the scene loops.
		/// </summary>
		void Update()
		{
            if (!runningCutscene && NISScene != string.Empty && CameraAnim != string.Empty)
            {
                // Collects every scene name in dictionary order and counts the keys before the
                // match, so nisSceneIndex ends at NISScene's position; for example, with keys A,
                // B, C and NISScene B the index is 1.
                if (nisSceneIndex == -1) // Initialize
                {
                    NISSceneNames = new List<string>();
                    nisSceneIndex = 0;
                    bool found = false;
                    foreach(KeyValuePair<string, NISPlayer.NISSceneDefinition> a in NISPlayer.NISSceneData)
                    {
                        NISSceneNames.Add(a.Key);
                        if (a.Key == NISScene)
                        {
                            found = true;
                            // Only the Camera actor of the first animation set is checked; a
                            // CameraAnim not in its list falls back to that actor's first weighted
                            // animation.
                            NISPlayer.NISAnimationSetsDefinition actorAnimDef = a.Value.AnimationSets[0];
                            foreach (NISPlayer.NISActorsScriptDefinition actorDef in actorAnimDef.Actors)
                            {
                                if (actorDef.Role == "Camera")
                                {
                                    if (actorDef.AnimationWeightList != null)
                                    {
                                        bool exists = false;
                                        foreach(NISPlayer.NISWeightedAnimation mp in actorDef.AnimationWeightList)
                                        {
                                            if (mp.AnimationName == CameraAnim)
                                            {
                                                exists = true;
                                                break;
                                            }
                                        }
                                        if (!exists)
                                        {
                                            CameraAnim = actorDef.AnimationWeightList[0].AnimationName;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        else if (!found)
                        {
                            nisSceneIndex++;
                        }
                    }

                    // An unknown scene name falls back to the first scene and its first camera
                    // animation; the index was counted up to the key count, so it is set back to
                    // 0.
                    if (!NISSceneNames.Contains(NISScene))
                    {
                        NISScene = NISSceneNames[0];
                        nisSceneIndex = 0;
                        UpdateCameraAnimOnSceneChange();
                    }
                }
                else
                {
                    runningCutscene = true;
                    StartCoroutine("CutsceneFlow");
                }
			}
		}

		protected IEnumerator CutsceneFlow()
		{
			// Open the defined NIS Scene
			if (NISPlayer.NISSceneData == null)
			{
				Debug.LogError("NIS Scene data missing trying to play NIS!");
				yield break;
			}
			NISPlayer.NISSceneDefinition sceneDef = NISPlayer.NISSceneData[NISScene];

            // Only create playback data if this combination has not been configured
            if (!cutscenePlayer.finalNISScenes.ContainsKey(NISScene))
            {
                // A scene not yet cached first unloads the loaded NIS scenes and deactivates every
                // actor container, then builds and synchronously preloads data for this scene,
                // which later playbacks reuse.
                cutscenePlayer.UnloadNISScenes();

                foreach (GameObject nis in NISActors)
                {
                    nis.SetActive(false);
                }

                NISPlayer.NISPlaybackData pbdata = cutscenePlayer.CreatePlaybackDataForScene(sceneDef, CameraAnim);
                if (pbdata == null)
                {
                    Debug.LogError("Bad playback data for NIS scene!");
                    yield break;
                }
                cutscenePlayer.finalNISScenes.Add(NISScene, pbdata);
                cutscenePlayer.SyncronousPreloadNISAnimationsForScene(pbdata);
            }

            // Set the playback camera anim according to the current chosen anim
            NISPlayer.NISPlaybackData playbackData = cutscenePlayer.finalNISScenes[NISScene];

            // Replaces the cached camera animation with CameraAnim, loading it synchronously if
            // needed, so a camera picked with Cycle Camera also applies to a cached scene; it
            // stops after the first actor key containing Camera whose animation differs.
            foreach (KeyValuePair<string, NISPlayer.NISWeightedAnimation> actorAnim in playbackData.actorAnims)
            {
                if (actorAnim.Key.Contains("Camera") && actorAnim.Value.AnimationName != CameraAnim)
                {
                    if (!cutscenePlayer.IsAnimationLoaded(CameraAnim))
                    {
                        cutscenePlayer.NISSyncronousAnimationLoad(CameraAnim, "Camera");
                    }

                    NISPlayer.NISWeightedAnimation weightedAnim = new NISPlayer.NISWeightedAnimation();
                    weightedAnim.AnimationName = CameraAnim;

                    playbackData.actorAnims[actorAnim.Key] = weightedAnim;
                    break;
                }
            }

            // Build the actorGoTable to use the dbg models
            actorGOTable.Clear();
            // Creates every key an actor can map to, for both teams: Camera; each role whose first
            // slot type is INVALID (other than Camera) plus the team; and each slot from K through
            // F plus the team, e.g. KOpponent.
            string[] teams = { "Player", "Opponent" };
			actorGOTable["Camera"] = new List<GameObject>();
            for (int t = 0; t < 2; ++t)
            {
                foreach (KeyValuePair<string, List<TeamSlotType>> pair in NISPlayer.RoleToSlotTypes)
                {
                    if (pair.Value[0] == TeamSlotType.INVALID && pair.Key != "Camera")
                    {
                        actorGOTable[pair.Key + teams[t]] = new List<GameObject>();
                    }
                }
                for (TeamSlotType slotType = TeamSlotType.K; slotType <= TeamSlotType.F; ++slotType)
                {
                    actorGOTable[slotType + teams[t]] = new List<GameObject>();
                }
            }

            // i walks through NISActors across all animation sets, so no container is used twice
            // in one playback; the Camera role always maps to the single cutscene camera rig.
            int i = 0;
			foreach (NISPlayer.NISAnimationSetsDefinition animSet in sceneDef.AnimationSets)
			{
				foreach (NISPlayer.NISActorsScriptDefinition actorDef in animSet.Actors)
				{
					if (actorDef.Role == "Camera")
					{
						actorGOTable["Camera"].Add(cutsceneCamera);
					}
					else
					{
						GameObject nisActorContainer = NISActors[i++];

						nisActorContainer.transform.position = Vector3.zero;
						nisActorContainer.transform.rotation = Quaternion.identity;

						// The key uses only the role's first slot type: its name when valid,
						// otherwise the role name, followed by the actor's Team; e.g. a role whose
						// first slot is K with Team Opponent gives KOpponent. The assert reports a
						// key that was not created above.
						TeamSlotType actorSlot = NISPlayer.GetTeamSlotTypesFromRole(actorDef.Role)[0];
						string key = string.Empty;
						if (actorSlot == TeamSlotType.INVALID)
						{
							key = actorDef.Role;
						}
						else
						{
							key = actorSlot.ToString();
						}

						key += actorDef.Team;

						Debug.Assert(actorGOTable.ContainsKey(key), "Unknown key for actorGoTable - key = " + key);
						actorGOTable[key].Add(nisActorContainer);
					}
				}
			}

            // Play the built scene
            NISPlayer.NISParameters sceneParams = new NISPlayer.NISParameters();
            sceneParams.nisKey = NISScene;
            sceneParams.actorGOTable = actorGOTable;
			sceneParams.ActiveGameScript = null;
            sceneParams.sceneDefOverride = sceneDef;
            sceneParams.tempObjects = tempRoot;
            sceneParams.tempObjectsNIS = nisTemp;

            cutscenePlayer.PlayCutscene(sceneParams);

            // Polls once per frame until the player reports that playback has finished.
            while (cutscenePlayer.IsNISPlaying())
            {
                yield return null;
            }

			//reset ALL stuffs
            cutscenePlayer.ResetNISObjects();
            
			// Containers are moved to x 500 rather than deactivated, and clearing runningCutscene
			// lets Update start the next playback on the following frame.
			foreach (GameObject nis in NISActors)
            {
				nis.transform.position = new Vector3(500, 0, 0);
            }

			actorGOTable.Clear();
            runningCutscene = false;
		}

		public void AttachDecorationsForNIS(GameObject go, GameObject holder)
		{
        }

		/// <summary>
		/// The player team gets the local team texture with palette_01 and the other team a
		/// temporary texture with palette_02; without tuning data both use the debug skin. The
		/// texture is set on the CharacterModel's mesh and on every active SkinnedMeshRenderer
		/// under the model's object.
		/// </summary>
		public void SetupJersey(GameObject go, bool isPlayerTeam)
		{
			Texture2D texture = null;
			
			if (Util.TextureDBDataTuning != null)
			{
				texture = isPlayerTeam ? TeamTextureWrangler.getLocalTeamTexture("texture_01", "palette_01", Util.TextureDBDataTuning) : TeamTextureWrangler.getTemporaryTeamTexture("texture_01", "palette_02", Util.TextureDBDataTuning);
			}
			else
			{
				texture = Resources.Load<Texture2D>("DebugTextures/debug_player_skin");
			}
			
			CharacterModel player = go.GetComponentInChildren<CharacterModel>();
			player.skinnedMesh.material.mainTexture = texture;
			
			SkinnedMeshRenderer[] arr = player.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skin in arr)
			{
				skin.material.mainTexture = texture;
			}
		}

		public void GetNISRuleVariable(string varName, out Vector3 outfl)
		{
			outfl = Vector3.zero;
		}

        int nisSceneIndex = -1;
        /// <summary>
        /// Sets CameraAnim to the first weighted animation of the first Camera actor in the scene's
        /// first animation set; if there is no Camera actor, CameraAnim stays as it was.
        /// </summary>
        void UpdateCameraAnimOnSceneChange()
        {
            foreach (NISPlayer.NISActorsScriptDefinition actorDef in NISPlayer.NISSceneData[NISScene].AnimationSets[0].Actors)
            {
                if (actorDef.Role == "Camera")
                {
                    CameraAnim = actorDef.AnimationWeightList[0].AnimationName;
                    break;
                }
            }
        }

        /// <summary>
        /// The left buttons set the time scale; the right column, with rows 8% of screen height and
        /// 30% of its width, shows and cycles the scene and camera. These only change NISScene and
        /// CameraAnim, so a running playback continues and the new choice is used on the next loop.
        /// </summary>
        protected virtual void OnGUI()
        {
            float height = 0.0f;

            float h = Screen.height * 0.05f;
            float w = Screen.width * 0.2f;

            GUI.Box(new Rect(0.0f, height, w, h), "Time Scale: " + curTimeScale.ToString());
            if (GUI.Button(new Rect(w, height, w, h), "+0.1"))
            {
				// Clamped to 0 to 1 and rounded to one decimal; for example 1.0 plus 0.1 stays
				// 1.0, and 0.1 minus 0.1 gives 0.0.
				curTimeScale = Util.Round(Mathf.Clamp(curTimeScale + 0.1f, 0.0f, 1.0f), 1);
                timeKeeper.SetTimeScale(curTimeScale, 0.0f);
            }

            if (GUI.Button(new Rect(w + w, height, w, h), "-0.1"))
            {
				curTimeScale = Util.Round(Mathf.Clamp(curTimeScale - 0.1f, 0.0f, 1.0f), 1);
                timeKeeper.SetTimeScale(curTimeScale, 0.0f);
            }

            w = Screen.width * 0.3f;
            h = Screen.height * 0.08f;

            GUI.Box(new Rect(Screen.width - w, height, w, h), "NIS: \n" + NISScene);

            height += h;

            if (GUI.Button(new Rect(Screen.width - w, height, w, h), "Cycle NIS"))
            {
                // Wraps to the first name after the last one; for example, with three scenes index
                // 2 goes to 0.
                nisSceneIndex++;
                if (nisSceneIndex >= NISSceneNames.Count)
                {
                    nisSceneIndex = 0;
                }
                NISScene = NISSceneNames[nisSceneIndex];
                UpdateCameraAnimOnSceneChange();
            }

            height += h;

			GUI.Box(new Rect(Screen.width - w, height, w, h), "Camera: \n" + CameraAnim);

            height += h;

            if (GUI.Button(new Rect(Screen.width - w, height, w, h), "Cycle Camera"))
            {
				// Moves CameraAnim to the next animation in each Camera actor's list of the first
				// set, wrapping from the last to the first; if CameraAnim is not in the list,
				// nothing changes.
				foreach (NISPlayer.NISActorsScriptDefinition actorDef in NISPlayer.NISSceneData[NISScene].AnimationSets[0].Actors)
				{
					if (actorDef.Role == "Camera")
					{
						for (int i = 0; i < actorDef.AnimationWeightList.Count; i++)
						{
                            NISPlayer.NISWeightedAnimation mp = actorDef.AnimationWeightList[i];
                            if (mp.AnimationName == CameraAnim)
                            {
                                NISPlayer.NISWeightedAnimation newPair = null;
                                if (i + 1 != actorDef.AnimationWeightList.Count)
                                {
                                    newPair = actorDef.AnimationWeightList[i + 1];
                                }
                                else
                                {
                                    newPair = actorDef.AnimationWeightList[0];
                                }
                                CameraAnim = newPair.AnimationName;
                                break;
                            }
                        }
					}
				}
			}
		}
    }

}
