// Stand-in for Cinemachine: the brain moves its camera, each LateUpdate, to the x, y of the first enabled
// virtual camera's Follow target; the confiner is plain.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            foreach (var vcam in FindObjectsOfType<CinemachineVirtualCamera>())
            {
                if (!vcam.enabled) continue;
                if (vcam.Follow == null) return;
                var target = vcam.Follow.position;
                transform.position = new Vector3(target.x, target.y, transform.position.z);
                return;
            }
        }
    }

    public class CinemachineConfiner : MonoBehaviour { }
}
