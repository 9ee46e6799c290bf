// Stand-in for the Cinemachine package: a FreeLook rig that places the main camera on its three orbits around
// its follow target, and the Damper and ProjectOntoPlane helpers. Written from the scripts' calls; not the package's code.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
        public float m_MinValue, m_MaxValue;
        public bool m_Wrap;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        [Serializable]
        public struct Orbit
        {
            public float m_Height;
            public float m_Radius;
            public Orbit(float h, float r) { m_Height = h; m_Radius = r; }
        }

        public Transform Follow;
        public Transform LookAt;
        /// <summary>Turn around the target in degrees.</summary>
        public AxisState m_XAxis = new AxisState { m_MinValue = -180, m_MaxValue = 180, m_Wrap = true };
        /// <summary>0 the bottom orbit, 0.5 the middle, 1 the top.</summary>
        public AxisState m_YAxis = new AxisState { Value = 0.5f, m_MinValue = 0, m_MaxValue = 1 };
        public Orbit[] m_Orbits = { new Orbit(4.5f, 1.75f), new Orbit(2.5f, 3f), new Orbit(0.4f, 1.3f) };

        void LateUpdate()
        {
            m_YAxis.Value = Mathf.Clamp(m_YAxis.Value, m_YAxis.m_MinValue, m_YAxis.m_MaxValue);
            var cam = Camera.main;
            if (Follow == null || cam == null) return;
            float y = m_YAxis.Value;
            Orbit a = y >= 0.5f ? m_Orbits[1] : m_Orbits[2], b = y >= 0.5f ? m_Orbits[0] : m_Orbits[1];
            float t = y >= 0.5f ? (y - 0.5f) * 2 : y * 2;
            float h = a.m_Height + (b.m_Height - a.m_Height) * t, r = a.m_Radius + (b.m_Radius - a.m_Radius) * t;
            var offset = Quaternion.Euler(0, m_XAxis.Value, 0) * new Vector3(0, h, -r);
            cam.transform.position = Follow.position + offset;
            cam.transform.LookAt((LookAt ?? Follow).position);
        }
    }
}

namespace Cinemachine.Utility
{
    public static class Damper
    {
        /// <summary>The part of initial to apply this frame, so that about 99% is applied over dampTime.</summary>
        public static float Damp(float initial, float dampTime, float deltaTime)
        {
            if (dampTime < 1e-4f || Math.Abs(initial) < 1e-4f) return initial;
            return initial * (1 - (float)Math.Exp(-4.605f * deltaTime / dampTime));
        }
    }

    public static class UnityVectorExtensions
    {
        /// <summary>The vector less its part along the plane's normal.</summary>
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal) => Vector3.ProjectOnPlane(vector, planeNormal);
    }
}
