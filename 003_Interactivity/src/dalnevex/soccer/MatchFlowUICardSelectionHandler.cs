using UnityEngine;
using UnityEngine.UI;

using ZendaTro;

namespace dalnevex.soccer
{
  /**
   * Contains hook-up points for the animation callbacks of card selection animations. Needed
   * because Unity's UIAnimation system calls public void functions with no parameters on the
   * animation controller object, that's all.
   */
  public class MatchFlowUICardSelectionHandler : MonoBehaviour
  {
    [SerializeField] MatchFlowUIBehaviour matchFlowUI;

    /* ------------------------------------------------------------------------------------------ */
    #region UI callbacks
    /* ------------------------------------------------------------------------------------------ */
    public void OnCardSelectionAnimationComplete() {
      // This ends the wait loop in OnCardSelectBegin.
      matchFlowUI.OnCardSelectionAnimationComplete();
    }

    public void OnMomentCardSelectionAnimationComplete() {
      // This ends the wait loop in BeginMomentCardSelectedAnimation, which turns global input back
      // on.
      matchFlowUI.OnMomentCardSelectionAnimationComplete();
    }

    public void OnCardIntroToBattleSceneComplete() {
      matchFlowUI.OnCardIntroToBattleSceneComplete();
    }
    #endregion
    /* ------------------------------------------------------------------------------------------ */
  }
}
