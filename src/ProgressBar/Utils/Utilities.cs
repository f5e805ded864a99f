/*
 * Provides helper types. One is a serializable, parameterless UnityEvent that the radial behaviour
 * exposes for completion listeners. Another is a plain pair of minimum and maximum widths. The
 * last holds a value against a fixed maximum and reports it raw, truncated, or as a fraction or
 * percentage of that maximum.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ProgressBar.Utils
{
    [System.Serializable]
    public class OnCompleteEvent : UnityEvent { }

    public class FillerProperty
    {
        public float MaxWidth;
        public float MinWidth;

        public FillerProperty(float Min, float Max)
        {
            MinWidth = Min;
            MaxWidth = Max;
        }
    }

    public class ProgressValue
    {
        private float m_Value;
        private float m_MaxValue;

        public ProgressValue(float value, float MaxValue)
        {
            m_Value = value;
            m_MaxValue = MaxValue;
        }

        public void Set(float newValue)
        {
            m_Value = newValue;
        }

        // for quick assign.
        public float AsFloat
        {
            get
            {
                return m_Value;
            }
        }

        public int AsInt
        {
            get
            {
                // The cast truncates toward zero, so -2.7 gives -2.
                return (int)m_Value;
            }
        }

        public float Normalized
        {
            get
            {
                // A value of 30 with a maximum of 120 gives 0.25; a maximum of 0 makes this float
                // division give infinity or NaN instead of throwing.
                return m_Value / m_MaxValue;
            }
        }

        public float PercentAsFloat
        {
            get
            {
                return Normalized * 100.0f;
            }
        }

        public float PercentAsInt
        {
            get
            {
                // Truncates but returns a float: a fraction of 0.257 gives 25.
                return (int)PercentAsFloat;
            }
        }
    }
}
