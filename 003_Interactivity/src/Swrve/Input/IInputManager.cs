/*
 * Declares mouse button up and down checks by button id, and the mouse position.
 */
using UnityEngine;

namespace Swrve.Input
{
    public interface IInputManager
    {
        bool GetMouseButtonUp(int buttonId);

        bool GetMouseButtonDown(int buttonId);

        Vector3 GetMousePosition();
    }
}
