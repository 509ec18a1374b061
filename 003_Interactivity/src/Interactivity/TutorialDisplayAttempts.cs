/*
 * Shows a row of attempt indicators for a GameScript and plays a success animation on the next
 * indicator for each successful result. Awake hooks the script's display and reset events and
 * starts from the reset state. Only while the indicators are shown does the component listen to
 * OnResult, so results that arrive while it is hidden are not counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactivity
{
    public class TutorialDisplayAttempts : MonoBehaviour
    {

        private const string sTutorialAttemptSuccessTrigger = "Success";
        private const string sTutorialReset = "Reset";
        [SerializeField]
        private GameScript ActiveGameScript;
        [SerializeField]
        private GameObject AttemptIndicators;
        [SerializeField]
        private List<GameObject> AttemptIndicatorList;
        /// <summary>
        /// Successes counted since the last Reset, which is also the index of the next indicator to
        /// light; it can grow past the list's count.
        /// </summary>
        private int CurrentIndicatorIndex = 0;

        public int GetCurrentIndecatorIndex()
        {
            return CurrentIndicatorIndex;
        }

        public bool IsAttemptIndicatorsActive()
        {
            return AttemptIndicators.activeInHierarchy;
        }

        private void Awake()
        {
            ActiveGameScript.DisplayAttemptIndicators += DisplayAttemptIndicators;
            ActiveGameScript.ResetAttemptIndicators += Reset;
            Reset();
        }

        /// <summary>
        /// Rewinds every indicator animator and hides the row, which also unhooks OnResult if the
        /// row was shown.
        /// </summary>
        private void Reset()
        {
            CurrentIndicatorIndex = 0;
            foreach(GameObject indicator in AttemptIndicatorList)
            {
                Animator animation = indicator.GetComponent<Animator>();
                animation.ResetTrigger(sTutorialAttemptSuccessTrigger);
                animation.Play(sTutorialReset);
                // Evaluates the animator once so the Reset pose applies straight away, not on the
                // next frame.
                animation.Update(Time.deltaTime);
            }
            DisplayAttemptIndicators(false);
        }

        private void DisplayAttemptIndicators(bool enable)
        {
            // Acts only when the visibility actually changes, so subscribing and unsubscribing to
            // OnResult stay paired with showing and hiding.
            if(AttemptIndicators.activeInHierarchy != enable) {
                AttemptIndicators.SetActive(enable);
                if(enable) {
                    ActiveGameScript.OnResult += UpdateAttemptIndicators;
                }
                else {
                    ActiveGameScript.OnResult -= UpdateAttemptIndicators;
                }
            }         
        }

        /// <summary>
        /// Failures are ignored. With three indicators, a fourth success logs the out-of-range
        /// error for index 3, and the index still rises to 4 until Reset.
        /// </summary>
        private void UpdateAttemptIndicators(bool success)
        {
            if (success)
            {
                if(CurrentIndicatorIndex < AttemptIndicatorList.Count)
                {
                    var indicator = AttemptIndicatorList[CurrentIndicatorIndex];
                    var indicatorAnim = indicator.GetComponent<Animator>();
                    if(indicatorAnim != null)
                    {
                        indicatorAnim.SetTrigger(sTutorialAttemptSuccessTrigger);
                    }
                    else
                    {
                        Debug.LogError("No animator found on the attempt indicator, CurrentIndicatorIndex = " + CurrentIndicatorIndex);
                    }
                }                
                else
                {
                    Debug.LogError("AttemptIndicator: Out of range, CurrentIndicatorIndex = " + CurrentIndicatorIndex);
                }
                CurrentIndicatorIndex++;
            }
        }
    }
}
