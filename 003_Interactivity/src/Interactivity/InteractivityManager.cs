/*
 * Runs the interactive mini-games, one child GameObject per match moment, as a scene-wide
 * singleton. Awake stores the instance and, in standalone mode, calls Initialize. Initialize looks
 * up each moment's child by name, builds the tutorial list, and hides the games, or auto-starts
 * one on the dev server. StartNewGame activates the chosen moment's object and hands the input to
 * its GameScript. CycleToNextGame force-ends the active game, waits two frames, then starts the
 * next moment with the same skills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZendaTro;

namespace Interactivity {

	[RequireComponent(typeof(TimeKeeperScript))]
	public class InteractivityManager : MonoBehaviour {

		[SerializeField]
		public GameObject GenericPlayerDbg;

		[SerializeField]
		private MatchFlowData.Moment ActiveGame = MatchFlowData.Moment.Invalid;

		[SerializeField]
		public bool ForceTutorials;

		[SerializeField]
		public bool SkipNisScenes;

        protected bool m_bIsInteractivityPaused = false;

		private static InteractivityManager instance;

        public static bool bCyclingGame = false;

		public static List<MatchFlowData.Moment> tutorialMoments = null; 

		public static InteractivityManager Get() {
			return instance;
		}

		public GameScript GetActiveGameScript() {
			GameScript activeGameScript = null;
			// Returns null while ActiveGame is Invalid or before Initialize has filled the
			// dictionary.
			if (ActiveGame != MatchFlowData.Moment.Invalid && mGameScriptObjects != null && mGameScriptObjects[ActiveGame] != null) {
				activeGameScript = mGameScriptObjects[ActiveGame].GetComponent<GameScript>();
			}
			return activeGameScript;
		}

		void Awake() {
			Debug.Assert(instance == null, "multiple copies of InteractiviyManager, this is unexpected behavior");
			// Get() returns this; the assert only flags a second copy, which would still replace
			// the stored instance.
			instance = this;

			// Standalone scenes set themselves up here; otherwise Initialize is left to other
			// code.
			if (IsStandAloneInteractivity()) {
				Initialize();
			} else {
				EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
			}
		}

		void OnDestroy() {
			EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
		}

		void OnScreenLoadComplete(ScreenLoadComplete evt, object target) {
		}

		public void Initialize() {
			Util.RefreshTuning();

			//Build tutorial information (tutorialMoments is either null or a non-zero length list of Moments)
			tutorialMoments = null;
			
			// The list is built only when the Interactivity tutorial is unfinished and match flow
			// drives the games. The Invalid and Count sentinels are skipped.
			if (!TutorialManagerBehaviour.IsTutorialComplete("Interactivity") && !IsStandAloneInteractivity()) {
				tutorialMoments = new List<MatchFlowData.Moment>();
				foreach(MatchFlowData.Moment m in Util.WelcomeTuning.interactiveTutorialsMomentOrder) {
					if(m != MatchFlowData.Moment.Invalid && m != MatchFlowData.Moment.Count) {
						tutorialMoments.Add(m);
					}
				}
			}

			mGameScriptObjects = new Dictionary<MatchFlowData.Moment, GameObject>();
			foreach (KeyValuePair<MatchFlowData.Moment, string> pair in MatchFlowData.MomentNames) {
				// Each name in MomentNames is looked up among this object's children and stored
				// under its moment.
				Transform tTransform = transform.FindChildOnlyByName(pair.Value);
				mGameScriptObjects[pair.Key] = tTransform.gameObject;
			}

			// make sure everything is active so the Awake() functions get called
			foreach (KeyValuePair<MatchFlowData.Moment, GameObject> pair in mGameScriptObjects) {
				pair.Value.SetActive(true);
			}


			// Find Sunshine World
			if (IsStandAloneInteractivity()) {
				Transform tSunshine = transform.FindChildOnlyByName("SunshineInteractivity");
				if (tSunshine != null) {
					// directly set the sunshine reference in the quality manager
					QualityManager[] tArray = transform.GetComponentsInChildren<QualityManager>(true);
					foreach (QualityManager t in tArray) {
						t.Sunshine = tSunshine.gameObject;
					}
				}
			}

			//autostart the game in standalone mode - This should only be enabled on DEVO
			if (IsStandAloneInteractivity() && SkyConfig.isDevServer) {
				Application.LoadLevelAdditiveAsync("Audio_Global");
				Application.LoadLevelAdditiveAsync("Audio_Interactivity");
				
				if(NISPlayer.NISSceneData == null || NISPlayer.NISScriptData == null)
				{
					NISPlayer.LoadInteractivityNISMetaData();
				}
				//make sure the stadium is loaded so we can see what we're doing.
				Application.LoadLevelAdditive("Stadium_Day");

				// When a root_NISViewer object exists, the games are hidden instead of
				// auto-started.
				if(GameObject.Find("root_NISViewer") == null) 
					StartCoroutine("WaitForAudioControllerThenStartGame");
				else 
					HideElements();
			}  else {
				// if we're not autostarting the game, make sure everything is hidden
				HideElements();
			}
		}

		void DebugStartNewGame() {
			dalnevex.soccer.InteractivityInputData inputData = new dalnevex.soccer.InteractivityInputData();
			// Invalid and Count are not playable, so they fall back to Shoot.
			inputData.Moment =  ((ActiveGame == MatchFlowData.Moment.Invalid) ||(ActiveGame == MatchFlowData.Moment.Count)) ? MatchFlowData.Moment.Shoot : ActiveGame;
			inputData.IsFromMatchFlow = false;
			this.StartNewGame(inputData);
		}

		IEnumerator WaitForAudioControllerThenStartGame() {
			// clear the active game until we have our audio controller set up
			foreach (KeyValuePair<MatchFlowData.Moment, GameObject> pair in mGameScriptObjects) {
				// Every game is hidden here, and StartNewGame later activates only the chosen one.
				pair.Value.SetActive(false);
			}

			while(!SingletonMonoBehaviour<AudioController>.DoesInstanceExist()) {
				yield return null;
			}

			DebugStartNewGame();
		}

		void HideElements() {
			// make sure everything is hidden
			foreach (KeyValuePair<MatchFlowData.Moment, GameObject> pair in mGameScriptObjects) {
				pair.Value.SetActive(false);
			}
		}

		public void StartNewGame(dalnevex.soccer.InteractivityInputData inputData) {
			if (inputData.IsFromMatchFlow) {
			}
			
			ActiveGame = inputData.Moment;
			// Because && binds tighter than ||, the tutorial shows if the moment is in
			// tutorialMoments, or if ForceTutorials is set in standalone mode.
			if ((tutorialMoments != null && tutorialMoments.Contains(inputData.Moment))
				|| ForceTutorials && IsStandAloneInteractivity()) {
				Transform t = mGameScriptObjects[ActiveGame].transform.FindChildOnlyByName("Tutorial");
				if (t != null) {
					t.gameObject.SetActive(true);
				}
			}
			Debug.Log("Start Game " + ActiveGame.ToString());
			
			mGameScriptObjects[ActiveGame].SetActive(true);
			GameScript tGameScript = mGameScriptObjects[ActiveGame].GetComponent<GameScript>();
			tGameScript.StartGame(inputData);
		}

		protected void ForceEndActiveGame() {
			GameScript tGameScript = mGameScriptObjects[ActiveGame].GetComponent<GameScript>();
			tGameScript.ForceEndGame();
		}

		public virtual void CycleToNextGame() {
			ForceEndActiveGame();
            // This flag is static and stays true from the force-end until the next game is about
            // to start.
            bCyclingGame = true;
			StartCoroutine("WaitFrameToStartCycleGame");
		}

		IEnumerator WaitFrameToStartCycleGame() {
			yield return null;	//wait a frame
			yield return null;	//wait a frame

			int activeGameIndex = (int)ActiveGame;
			//value should be updated for new moments
			int momentCount = 7;

			// The cycle wraps around; for example, index 6 gives (6+1) % 7 = 0.
			int nextGame = (activeGameIndex+1) % momentCount;

			GameScript currentGameScript = mGameScriptObjects[ActiveGame].GetComponent<GameScript>();
			
			dalnevex.soccer.InteractivityInputData inputData = new dalnevex.soccer.InteractivityInputData();
			inputData.Moment = (MatchFlowData.Moment)nextGame;
			// Skills are read from the game that was just ended and carried into the next one.
			inputData.PlayerSkill = currentGameScript.GetPlayerSkill();
			inputData.OpponentSkill = currentGameScript.GetOpponentSkill();
			inputData.IsFromMatchFlow = false;

            bCyclingGame = false;
			StartNewGame (inputData);
		}
		
		public Dictionary<MatchFlowData.Moment, GameObject> mGameScriptObjects;

        public virtual bool IsInteractivityPaused() {
            return m_bIsInteractivityPaused;
        }

		public static bool IsStandAloneInteractivity() {
			// if the match flow has authority over the interactivity, we are definitely not standalone
			return(!dalnevex.soccer.MatchFlowBehaviour.MatchFlowControlledInteractivity);
		}
	}
}
