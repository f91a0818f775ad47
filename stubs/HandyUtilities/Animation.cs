// Stand-in for HandyUtilities (an outside utility package, not in this repo): Timer, a game-time
// interval timer, and CurvedAnimation, an AnimationCurve played over a duration.
using UnityEngine;

namespace HandyUtilities
{
    public class Timer
    {
        float m_rate;
        float m_time;
        bool m_readyAtStart;

        public Timer(float rate) : this(rate, false) { }

        /// <summary>readyAtStart: the first Wait() answers true at once instead of after rate seconds.</summary>
        public Timer(float rate, bool readyAtStart)
        {
            m_rate = rate;
            m_readyAtStart = readyAtStart;
            Reset();
        }

        /// <summary>Starts counting again from zero.</summary>
        public void Reset()
        {
            m_time = m_readyAtStart ? m_rate : 0f;
        }

        public void SetRate(float rate)
        {
            m_rate = rate;
        }

        /// <summary>Counts Time.deltaTime; true once each time rate seconds have passed.</summary>
        public bool Wait()
        {
            m_time += Time.deltaTime;
            if (m_time >= m_rate)
            {
                m_time -= m_rate;
                return true;
            }
            return false;
        }
    }

    [System.Serializable]
    public class CurvedAnimation
    {
        /// <summary>The curve over normalized time 0..1.</summary>
        public AnimationCurve curve = new AnimationCurve();
        public float duration = 1f;

        float m_time;

        /// <summary>Plays again from the beginning.</summary>
        public void Start()
        {
            m_time = 0f;
        }

        /// <summary>
        /// Advances by delta seconds and returns the curve's value at time / duration; the
        /// animation loops, starting over after each duration.
        /// </summary>
        public float Evaluate(float delta)
        {
            m_time += delta;
            if (duration > 0f)
                m_time %= duration;
            return curve.Evaluate(duration > 0f ? m_time / duration : 1f);
        }
    }
}
