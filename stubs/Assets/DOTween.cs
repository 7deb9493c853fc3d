// Stand-in for the DOTween asset (DG.Tweening): scale tweens run on the engine stand-in's frame
// loop (EngineHost.OnUpdate) with DOTween's default ease (OutQuad).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        private readonly Transform m_Target;
        private readonly Vector3 m_End;
        private readonly float m_Duration;
        private Vector3 m_Start;
        private float m_Elapsed;
        private bool m_Started;
        private bool m_Active = true;

        internal Tween(Transform target, Vector3 end, float duration)
        {
            m_Target = target;
            m_End = end;
            m_Duration = duration;
            EngineHost.OnUpdate += Step;
        }

        // The start value is read at the first update, as DOTween does.
        private void Step()
        {
            if (m_Target == null)
            {
                Kill(false);
                return;
            }
            if (!m_Started)
            {
                m_Start = m_Target.localScale;
                m_Started = true;
            }
            m_Elapsed += Time.deltaTime;
            float t = m_Duration <= 0f ? 1f : Math.Min(1f, m_Elapsed / m_Duration);
            m_Target.localScale = Vector3.Lerp(m_Start, m_End, 1f - (1f - t) * (1f - t));
            if (t >= 1f)
            {
                Kill(false);
            }
        }

        /// <summary>
        /// With complete true this only snaps the scale to the end value; DOTween's Kill(true) also
        /// fires the tween's OnComplete callback, which this stub has no way to register.
        /// </summary>
        internal void Kill(bool complete)
        {
            if (!m_Active)
            {
                return;
            }
            m_Active = false;
            EngineHost.OnUpdate -= Step;
            if (complete && m_Target != null)
            {
                m_Target.localScale = m_End;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(target, endValue, duration);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }
    }
}
