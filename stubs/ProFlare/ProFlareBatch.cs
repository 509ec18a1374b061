// Stand-in for ProFlare's ProFlareBatch component (lens flares): keeps the camera its flares follow; the
// engine stand-in draws nothing.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
    Camera gameCamera;

    public void SwitchCamera(Camera newCamera)
    {
        gameCamera = newCamera;
    }
}
