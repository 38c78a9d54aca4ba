// Stand-in for the Cinemachine package: a virtual camera is a behaviour whose enabled flag says whether
// it is live; there is no camera brain or blending here.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }
}
