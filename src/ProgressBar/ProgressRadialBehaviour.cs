/*
 * Animates a radial Image fill toward a target fraction, moving the shown amount at ProgressSpeed
 * per second. The setter, increment and decrement take percentages, divide them by 100 and clamp
 * the target, m_Value, to the 0..1 range. Each frame, Update moves TransitoryValue toward the
 * target and writes it to the image and the optional text. It fires the completion event once the
 * shown fill reaches a full target. Start fetches the Image and resets the target, so values set
 * before Start are lost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ProgressBar.Utils;

namespace ProgressBar
{
    [RequireComponent(typeof(Image))]
    public class ProgressRadialBehaviour : MonoBehaviour, IIncrementable, IDecrementable
    {
        private Image m_Fill;
        private float m_Value;

        [SerializeField]
        private Text m_AttachedText = null;
        public float ProgressSpeed;

        public bool TriggerOnComplete;
        [SerializeField]
        private OnCompleteEvent OnCompleteMethods = null;

        public float Value
        {
            get
            {
                // Reports the target, not the shown fill, as a rounded percent: a target of 0.456
                // gives 46.
                return Mathf.Round(m_Value * 100f);
            }

            set
            {
                SetFillerSizeAsPercentage(value);
            }
        }

        public float TransitoryValue
        {
            get; private set;
        }

        public Boolean isDone
        {
            get
            {
                // Exact comparison works because clamping assigns exactly 1.0f whenever a change
                // overshoots.
                return m_Value == 1;
            }
        }

        public Boolean isPaused
        {
            get
            {
                // True once the shown fill has caught up with the target.
                return TransitoryValue == m_Value;
            }
        }

        // Use this for initialization
        void Start()
        {
            m_Fill = GetComponent<Image>();
            m_Value = 0;
            SetFillerSize(0f);
        }

        // Update is called once per frame
        void Update()
        {
            // try update TransitoryValue, if needed.
            if (TransitoryValue != m_Value)
            {
                // The sign of the gap picks the direction; each branch snaps to the target so the
                // step never overshoots it.
                float s = m_Value - TransitoryValue;
                if (s > 0)
                {
                    // With a speed of 0.5 and a frame of 0.1 seconds, the fill moves 0.05; going
                    // from 0.98 toward 1 it reaches 1.03 and is snapped to 1.
                    TransitoryValue += ProgressSpeed * Time.deltaTime;
                    if (TransitoryValue >= m_Value)
                    {
                        TransitoryValue = m_Value;
                    }
                }
                else if (s < 0)
                {
                    TransitoryValue -= ProgressSpeed * Time.deltaTime;

                    if (TransitoryValue <= m_Value)
                    {
                        TransitoryValue = m_Value;
                    }
                }

                // Keeps the value inside the 0..1 range that fillAmount expects.
                if (TransitoryValue >= 1.0f)
                    TransitoryValue = 1.0f;

                if (TransitoryValue < 0.0f)
                    TransitoryValue = 0.0f;

                // update the actual fill bar.
                SetFillerSize(TransitoryValue);

                // check for are we done or trigger OnComplete.
                // Fires only in the frame the shown fill reaches a full target. On later frames
                // the outer check skips, so listeners run once per arrival.
                if (TriggerOnComplete && isPaused && isDone)
                    OnComplete(); // yay we are done.
            }
        }

        public void SetFillerSize(float fill)
        {
            if(m_AttachedText)
            {
                // A fill of 0.456 shows as "46 %".
                m_AttachedText.text = Mathf.RoundToInt(fill * 100.0f) + " %";
            }
            m_Fill.fillAmount = fill;
        }

        public void SetFillerSizeAsPercentage(float Percent)
        {
            // Only stores the target; Update animates toward it. For example, 150 becomes 1.5 and
            // is clamped to 1.
            m_Value = Percent / 100;

            // clamp value
            if (m_Value < 0)
                m_Value = 0f;
            else if (m_Value > 1.0f)
                m_Value = 1.0f;

        }

        public void OnComplete()
        {
            OnCompleteMethods.Invoke();
        }

        public void IncrementValue(float inc)
        {
            // The argument is in percentage points, so 25 adds 0.25 to the target.
            m_Value += inc / 100;

            // clamp value
            if (m_Value > 1.0f)
                m_Value = 1.0f;
        }

        public void DecrementValue(float dec)
        {
            m_Value -= dec / 100;

            // clamp value
            if (m_Value < 0)
                m_Value = 0f;
        }
    }
}
