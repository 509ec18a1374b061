/*
 * Drives a tutorial overlay in two phases: instructions when a match moment starts, then
 * congratulation screens after results. Awake caches the camera, mask and animation under
 * TutorialRoot and hides everything. Tutorial_Begin plays the intro clip and fills the instruction
 * texts, while CongratulationsSetup advances mTutorialState and may show a congratulation overlay.
 * Update, driven by mState, fades the subclass's meshes with the playing clip's progress and waits
 * for input before playing the outro. The public callbacks TutorialIntroFinished and
 * TutorialOutroFinished move the state on, and TutorialFinished hides the root and unregisters
 * once EndTutorial is set.
 */
using ZendaTro;
using System;
using UnityEngine;

namespace Interactivity
{
    public abstract class TutorialBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Stage of the overlay animation that Update is driving; SwipeComplete has no case in
        /// Update and would reach the assert.
        /// </summary>
        protected enum OverlayState
        {
            None,
            IntroOverlay,
            WaitForInteraction,
            InteractionUpdating,
            OutroOverlay,
            SwipeComplete,
        }

        /// <summary>
        /// Progress of the tutorial across results, changed only by Awake and CongratulationsSetup
        /// and sent with the analytics event.
        /// </summary>
        protected enum TutorialState
        {
            Instructions,
            FirstMatchCongratulations,
            RepeatMatches,
            FinalCongratulations
        }

        /// <summary>
        /// The upper-cased moment name and a term number are appended, so a moment whose ToString
        /// is "Shoot" gives "Interactivity/INTERACTIVITY_TUT_SHOOT1".
        /// </summary>
        protected const string sTutorialTextPrefix = "Interactivity/INTERACTIVITY_TUT_";
        protected const string sArrowColorName = "_TintColor";
        protected const string sMaskColorName = "_TintColor";
        [SerializeField]
        protected GameObject TutorialRoot; // Root object of the tutorial, all tutorial assets should be under it
        protected Camera TutorialCamera;
        protected GameObject TutorialMask;
        protected Animation mTutorialAnim;
        /// <summary>
        /// Assigned by CongratulationsSetup in the same call that enters a congratulation state, so
        /// UpdateWaitForInteraction only invokes it after it has been set.
        /// </summary>
        protected Action ReturnControlFromCongratulations = null;
        protected Action ReturnControl = null;
        protected OverlayState mState = OverlayState.None;
        protected TutorialState mTutorialState = TutorialState.Instructions;
        /// <summary>
        /// Passed to SetMeshObjectAlpha during fades; it becomes true once a congratulation overlay
        /// has been shown.
        /// </summary>
        protected bool OverlayOnly = false;
        /// <summary>
        /// Set when the final congratulation is shown; TutorialOutroFinished and OnAttemptOver
        /// finish the tutorial only when it is true.
        /// </summary>
        protected bool EndTutorial = false;
        /// <summary>
        /// Awake replaces the intro and main clip names with names built from the moment.
        /// </summary>
        protected string sTutorialIntro = "shoottutorial_intro";
        protected string sTutorialMain = "shoottutorial";
        protected string sTutorialOutro = "tutorial_outro";
        protected string sTutorialIntroCongratulation = "tutorial_congratulations_intro";
        protected string sTutorialOutroCongratulation = "tutorial_outro";

        protected abstract MatchFlowData.Moment GetMoment();
        protected abstract void TutorialRegister();
        protected abstract void TutorialUnregister();
        protected abstract void SetMeshObjectAlpha(float alpha, bool onlyOverlay);

        protected TutorialBehaviour() { }

        /// <summary>
        /// Every child lookup here goes by name under TutorialRoot. The mesh alpha and the canvas
        /// alpha both start at 0, so nothing is visible until a clip plays.
        /// </summary>
        protected virtual void Awake()
        {
            mTutorialState = TutorialState.Instructions;
            TutorialRegister();
            // A moment whose ToString is "Shoot" gives the clip names "shoottutorial_intro" and
            // "shoottutorial".
            var moment = GetMoment().ToString().ToLower();
            sTutorialIntro = moment + "tutorial_intro";
            sTutorialMain = moment + "tutorial";
            TutorialCamera = TutorialRoot.transform.FindChildOnlyByName("TutorialCamera").gameObject.GetComponent<Camera>();
            TutorialMask = TutorialRoot.transform.FindChildOnlyByName("Overlay").gameObject;
            mTutorialAnim = TutorialRoot.GetComponent<Animation>();
            SetMeshObjectAlpha(0f, false);
            var canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Starts the overlay in IntroOverlay, so Update fades the meshes in with the intro clip.
        /// It also hides the congratulation texts left from an earlier round.
        /// </summary>
        protected virtual void Tutorial_Begin(Action onComplete)
        {
            ReturnControl = onComplete;
            mState = OverlayState.IntroOverlay;
            mTutorialAnim.Play(sTutorialIntro);
            SetMeshObjectAlpha(0f, false);
            SendTutorialAnalytics();
            TutorialRoot.transform.FindChildOnlyByName("CongratText1").gameObject.SetActive(false);
            TutorialRoot.transform.FindChildOnlyByName("CongratText2").gameObject.SetActive(false);
            TutorialRoot.transform.FindChildOnlyByName("CongratText3").gameObject.SetActive(false);
            string stringPrefix = sTutorialTextPrefix + GetMoment().ToString().ToUpper();

            var tutorialText2 = TutorialRoot.transform.FindChildOnlyByName("TutorialText2").GetComponent<TMPro.TextMeshProUGUI>();
            // Terms 1 to 3 go to TutorialText2, TutorialText3 and TutorialText, in that order; the
            // congratulation texts use terms 4 and above.
            tutorialText2.text = I2.Loc.LocalizationManager.GetTermTranslation(stringPrefix + 1);
            tutorialText2.gameObject.SetActive(true);
            var tutorialText3 = TutorialRoot.transform.FindChildOnlyByName("TutorialText3").GetComponent<TMPro.TextMeshProUGUI>();
            tutorialText3.text = I2.Loc.LocalizationManager.GetTermTranslation(stringPrefix + 2);
            tutorialText3.gameObject.SetActive(true);
            var tutorialText = TutorialRoot.transform.FindChildOnlyByName("TutorialText").GetComponent<TMPro.TextMeshProUGUI>();
            tutorialText.text = I2.Loc.LocalizationManager.GetTermTranslation(stringPrefix + 3);
            tutorialText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Moves on only from IntroOverlay, so a call in any other state leaves mState unchanged.
        /// </summary>
        public virtual void TutorialIntroFinished()
        {
            if (mState == OverlayState.IntroOverlay)
            {
                mState = OverlayState.WaitForInteraction;
            }
        }

        /// <summary>
        /// The arguments are ignored; the method only switches Update over to calling
        /// UpdateInteraction.
        /// </summary>
        public void Tutorial_InteractionBegin(Vector3 targetPos, Camera camera)
        {
            mState = OverlayState.InteractionUpdating;
        }

        /// <summary>
        /// In Instructions or RepeatMatches this does nothing and the overlay keeps waiting. On
        /// input in a congratulation state, control goes back to the caller before the outro clip
        /// starts.
        /// </summary>
        protected virtual void UpdateWaitForInteraction()
        {
            if (mTutorialState == TutorialState.FirstMatchCongratulations ||
                mTutorialState == TutorialState.FinalCongratulations)
            {
                if (SoccerUtil.IsInputAvailable())
                {
                    mState = OverlayState.OutroOverlay;
                    ReturnControlFromCongratulations();
                    mTutorialAnim.Play(sTutorialOutroCongratulation);
                }
            }
        }

        protected virtual void UpdateInteraction()
        {

        }

        /// <summary>
        /// Each call advances the state: the first call with lastTutorial false moves Instructions
        /// to FirstMatchCongratulations and shows an overlay. A second call moves it to
        /// RepeatMatches and continues at once.
        /// </summary>
        public virtual void CongratulationsSetup(Action continueCallBack, bool lastTutorial, bool success)
        {
            if (mTutorialState == TutorialState.Instructions)
            {
                TutorialUnregister();
                mTutorialState = TutorialState.FirstMatchCongratulations;
                TutorialRegister();
            }
            else if (mTutorialState == TutorialState.FirstMatchCongratulations)
            {
                mTutorialState = TutorialState.RepeatMatches;
            }

            // A successful last attempt jumps to FinalCongratulations from any state; from
            // Instructions this skips the first congratulation.
            if (lastTutorial && success)
            {
                mTutorialState = TutorialState.FinalCongratulations;
            }

            // Only these two states show an overlay. Once the state is Final, later calls keep it
            // Final and show the overlay again.
            if (mTutorialState == TutorialState.FirstMatchCongratulations ||
                mTutorialState == TutorialState.FinalCongratulations)
            {
                ReturnControlFromCongratulations = continueCallBack;
                mState = OverlayState.IntroOverlay;
                mTutorialAnim.Play(sTutorialIntroCongratulation);
                SendTutorialAnalytics();
                // The first congratulation uses terms 4 and 5, and the final one uses terms 6 and
                // 7.
                var congratsTextNumber = 4;
                if (mTutorialState == TutorialState.FinalCongratulations)
                {
                    congratsTextNumber = 6;
                    EndTutorial = true;
                }
                TutorialRoot.transform.FindChildOnlyByName("TutorialText2").gameObject.SetActive(false);
                TutorialRoot.transform.FindChildOnlyByName("TutorialText3").gameObject.SetActive(false);
                TutorialRoot.transform.FindChildOnlyByName("TutorialText").gameObject.SetActive(false);
                string stringPrefix = sTutorialTextPrefix + GetMoment().ToString().ToUpper();

                var congratText1 = TutorialRoot.transform.FindChildOnlyByName("CongratText1").GetComponent<TMPro.TextMeshProUGUI>();
                congratText1.text = I2.Loc.LocalizationManager.GetTermTranslation(stringPrefix + congratsTextNumber);
                congratText1.gameObject.SetActive(true);
                var congratText2 = TutorialRoot.transform.FindChildOnlyByName("CongratText2").GetComponent<TMPro.TextMeshProUGUI>();
                congratText2.text = I2.Loc.LocalizationManager.GetTermTranslation(stringPrefix + (congratsTextNumber + 1));
                congratText2.gameObject.SetActive(true);
                var congratText3 = TutorialRoot.transform.FindChildOnlyByName("CongratText3").GetComponent<TMPro.TextMeshProUGUI>();
                // Fixed term that does not depend on the moment.
                congratText3.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_TAPTOCONTINUE");
                congratText3.gameObject.SetActive(true);
                OverlayOnly = true;

            }
            else
            {
                // The callback runs before mState becomes None, which stops Update from driving
                // any overlay.
                continueCallBack();
                mState = OverlayState.None;
            }
        }

        protected virtual void Update()
        {
            switch (mState)
            {
                case OverlayState.IntroOverlay:
                    if (mTutorialAnim.IsPlaying(sTutorialIntro))
                    {
                        // normalizedTime runs from 0 to 1 over the clip and maps straight to
                        // alpha, so a quarter of the way through gives 0.25.
                        var time = mTutorialAnim[sTutorialIntro].normalizedTime;
                        SetMeshObjectAlpha(time, OverlayOnly);
                    }
                    break;
                case OverlayState.WaitForInteraction:
                    UpdateWaitForInteraction();
                    break;
                case OverlayState.InteractionUpdating:
                    UpdateInteraction();
                    break;
                case OverlayState.OutroOverlay:
                    // UpdateInteraction keeps running while the outro plays.
                    UpdateInteraction();
                    if (mTutorialAnim.IsPlaying(sTutorialOutro))
                    {
                        // Inverted to fade out: a quarter of the way through gives 0.75.
                        var time = 1f - mTutorialAnim[sTutorialOutro].normalizedTime;
                        SetMeshObjectAlpha(time, OverlayOnly);
                    }
                    break;
                case OverlayState.None:
                    break;
                default:
                    Debug.Assert(false, "Unhandled tutorial state: " + mState.ToString());
                    break;
            }
        }

        /// <summary>
        /// Skipped in standalone interactivity; otherwise it sends the moment and the current
        /// tutorial state as strings.
        /// </summary>
        private void SendTutorialAnalytics()
        {
            if (!InteractivityManager.IsStandAloneInteractivity())
            {
                Analytics.AddEventDataString("Moment", GetMoment().ToString());
                Analytics.AddEventDataString("TutorialState", mTutorialState.ToString());
                Analytics.SendEventWithDefaults("game.InteractivityTutorialData", 0);
            }
        }

        /// <summary>
        /// Color is a struct, so the changed copy has to be written back. Unity's material property
        /// gives this renderer its own material instance, so the change does not reach other
        /// objects that share the material. The object needs a MeshRenderer.
        /// </summary>
        protected void SetMaterialAlpha(GameObject obj, string colorName, float alpha)
        {
            var color = obj.GetComponent<MeshRenderer>().material.GetColor(colorName);
            color.a = alpha;
            obj.GetComponent<MeshRenderer>().material.SetColor(colorName, color);
        }

        /// <summary>
        /// Resets the meshes and the canvas to invisible after any outro, and ends the tutorial
        /// only after the final congratulation.
        /// </summary>
        public virtual void TutorialOutroFinished()
        {
            SetMeshObjectAlpha(0f, false);
            var canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
            if (EndTutorial)
            {
                TutorialFinished();
            }
        }

        /// <summary>
        /// Ends the tutorial at the end of an attempt under the same condition as
        /// TutorialOutroFinished.
        /// </summary>
        protected void OnAttemptOver()
        {
            if (EndTutorial)
            {
                TutorialFinished();
            }
        }

        /// <summary>
        /// Hides all tutorial assets, undoes registration and leaves Update idle.
        /// </summary>
        protected virtual void TutorialFinished()
        {
            TutorialRoot.gameObject.SetActive(false);
            TutorialUnregister();
            mState = OverlayState.None;
        }
    }
}
