/*
 * Adds nothing to UIScreen; overlay screens such as those below derive from it.
 */
using UnityEngine;

public class UIOverlay : UIScreen
{

}
