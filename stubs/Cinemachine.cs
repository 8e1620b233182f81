// Stand-in for Cinemachine: the virtual camera only hands out the noise settings the host gave it;
// nothing moves.
using UnityEngine;

namespace Cinemachine;

public class CinemachineBasicMultiChannelPerlin
{
    public float m_AmplitudeGain;
}

public class CinemachineVirtualCamera : MonoBehaviour
{
    public CinemachineBasicMultiChannelPerlin noise;

    public T GetCinemachineComponent<T>() where T : class => noise as T;
}
