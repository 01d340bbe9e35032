// Stand-in for Cinemachine (namespace Cinemachine): a virtual camera with Follow/LookAt and a
// framing-transposer body that keeps the camera m_CameraDistance behind its Follow target.
using UnityEngine;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public abstract CinemachineCore.Stage Stage { get; }
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_CameraDistance = 10f;
        public float m_ScreenX = 0.5f;
        public float m_ScreenY = 0.5f;

        public override CinemachineCore.Stage Stage
        {
            get { return CinemachineCore.Stage.Body; }
        }
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform m_Follow;
        public Transform m_LookAt;

        public Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        public Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        // Finds the pipeline component of that stage on this object; a missing Body gets the
        // stand-in's default, a framing transposer.
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c.Stage == stage)
                {
                    return c;
                }
            }
            if (stage == CinemachineCore.Stage.Body)
            {
                return gameObject.AddComponent<CinemachineFramingTransposer>();
            }
            return null;
        }

        void LateUpdate()
        {
            if (m_Follow == null)
            {
                return;
            }
            var body = GetCinemachineComponent(CinemachineCore.Stage.Body) as CinemachineFramingTransposer;
            if (body != null)
            {
                transform.position = m_Follow.position - transform.forward * body.m_CameraDistance;
            }
        }
    }
}
