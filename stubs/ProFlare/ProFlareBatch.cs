// Stand-in for ProFlare's ProFlareBatch component (lens flares): the engine stand-in draws nothing.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
    public void SwitchCamera(Camera newCamera)
    {
    }
}
