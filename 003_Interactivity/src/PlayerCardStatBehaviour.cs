/*
 * Drives one stat's upgrade display. Setup caches the Animator, the delta and the new value.
 * PlayStatUpgradeAnimation fires the Upgrade trigger and keeps the scene Animation.
 * ShowDeltaChangeObject shows "+delta", and HideDeltaChangeObject swaps in the new value with a
 * cyan gradient. Setup must precede PlayStatUpgradeAnimation because _animator is fetched only
 * there.
 */
using UnityEngine;
using TMPro;

public class PlayerCardStatBehaviour : MonoBehaviour
{
  [SerializeField]
  TextMeshProUGUI NumberCardLabel;
  [SerializeField]
  TextMeshProUGUI NumberDeltaLabel;

  int _deltaVal;
  int _cardVal;

  private Animator _animator;
  private Animation _sceneAnimation;

  /// <summary>
  /// The same cyan on all four corners gives a flat color through the gradient API.
  /// </summary>
  private readonly VertexGradient STAT_UPGRADE_GRADIENT = new VertexGradient(Color.cyan, Color.cyan, Color.cyan, Color.cyan);

  //---------------------------------------------------------------------------
  public void Setup(int deltaVal, int cardVal)
  {
    _animator = GetComponent<Animator>();
    _deltaVal = deltaVal;
    _cardVal = cardVal;
  }

  //---------------------------------------------------------------------------
  public void ShowDeltaChangeObject()
  {
    NumberDeltaLabel.text = "+" + _deltaVal.ToString();
    NumberDeltaLabel.transform.parent.gameObject.SetActive(true);
  }

  //---------------------------------------------------------------------------
  public void HideDeltaChangeObject()
  {
    // The bounce plays only if PlayStatUpgradeAnimation supplied an Animation.
    if (_sceneAnimation != null)
    {
      _sceneAnimation.Play("UI_PlayerResults_StatUpgradeCardBounce");
    }
    NumberCardLabel.text = _cardVal.ToString();
    NumberCardLabel.ColorGradient = STAT_UPGRADE_GRADIENT;
    NumberDeltaLabel.transform.parent.gameObject.SetActive(false);
    // Both values are zeroed, so a later Show without a new Setup displays "+0".
    Reset();
  }

  //---------------------------------------------------------------------------
  public void PlayStatUpgradeAnimation(Animation sceneAnimation)
  {
    _sceneAnimation = sceneAnimation;
    _animator.SetTrigger("Upgrade");
  }

  //---------------------------------------------------------------------------
  private void Reset()
  {
    _deltaVal = 0;
    _cardVal = 0;
  }
}
