/*
 * A Unity component that turns multi-touch input off when it wakes, and exposes a static property
 * that reads and writes Input.multiTouchEnabled directly.
 */
using UnityEngine;

namespace dalnevex.soccer
{
  public class InputBehaviour : MonoBehaviour
  {
    #region Inspector settings

    /// <summary>
    /// Controls the value of <see cref="Input.multiTouchEnabled"/>.
    /// </summary>
    [SerializeField]
    private bool multiTouchEnabled;

    #endregion Inspector settings

    #region Properties

    public static bool MultiTouch
    {
      get { return Input.multiTouchEnabled; }
      set { Input.multiTouchEnabled = value; }
    }

    #endregion Properties

    #region MonoBehaviour

    void Awake()
    {
      MultiTouch = false;
    }

    #endregion MonoBehaviour
  }
}
