// Stand-in for the Cinemachine package: its components keep their fields; there are no blends.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBlend { }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlend ActiveBlend => null;
    }

    /// <summary>A pipeline stage; it sits on the virtual camera's object.</summary>
    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset;
    }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public float m_PathPosition;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform m_LookAt, m_Follow;
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public struct Orbit
        {
            public float m_Height, m_Radius;
        }

        public Transform m_LookAt, m_Follow;
        public Orbit[] m_Orbits = new Orbit[3];
    }

    public class CinemachineSmoothPath : MonoBehaviour
    {
        public struct Waypoint
        {
            public Vector3 position;
        }

        public Waypoint[] m_Waypoints = new Waypoint[0];
    }

    public class CinemachineDollyCart : MonoBehaviour
    {
        public float m_Position;
    }
}
