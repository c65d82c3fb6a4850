/*
 * Shakes the reel sideways while it spins. The spin's onSpin starts a coroutine that keeps picking
 * a random x within strength/2 of the rest position and moves there over a random time between
 * minInterval and maxInterval. onSlowdownEnd stops every coroutine on this component and puts the
 * reel back at rest. The rest position is read in Start, so the reel has to be at its resting
 * place by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(BaseReelSpin))]
    public class ReelVibration : MonoBehaviour
    {
        BaseReelSpin m_Spin;
        Vector3 m_OriginReelLocalPos;
        Transform m_Tr;

        public float strength = 0.2f;
        public float minInterval = 0.01f;
        public float maxInterval = 0.05f;
        /// <summary>
        /// Computed only in Awake, so changing strength afterwards has no effect on this instance.
        /// </summary>
        float m_StrengthHalf;

        void Awake()
        {
            m_Tr = transform;
            CalcStrength();
            m_Spin = GetComponent<BaseReelSpin>();
            m_Spin.onSpin.AddListener(OnSpinHandler);
            m_Spin.onSlowdownEnd.AddListener(OnSlowDownStartHandler);

            // Raises maxInterval to minInterval so the range for the random duration is never
            // inverted.
            if (maxInterval < minInterval)
                maxInterval = minInterval;
        }

        void CalcStrength()
        {
            m_StrengthHalf = strength * 0.5f;
        }

        void Start()
        {
            m_OriginReelLocalPos = m_Tr.localPosition;
        }

        void OnDestroy()
        {
            m_Spin.onSpin.RemoveListener(OnSpinHandler);
            m_Spin.onSlowdownEnd.RemoveListener(OnSlowDownStartHandler);
        }

        void OnSpinHandler()
        {
            StartCoroutine("VibrationCoroutine");
        }

        void OnSlowDownStartHandler()
        {
            StopAllCoroutines();
            m_Tr.localPosition = m_OriginReelLocalPos;
        }

        IEnumerator VibrationCoroutine()
        {
            while (true)
            {
                Vector3 targetPos = m_OriginReelLocalPos;
                // Only x moves: strength 0.2 gives a target within 0.1 of rest on either side,
                // while y and z stay at rest.
                targetPos.x = Random.Range(m_OriginReelLocalPos.x - m_StrengthHalf, m_OriginReelLocalPos.x + m_StrengthHalf);

                Vector3 currentPos = m_Tr.localPosition;
                float duration = Random.Range(minInterval, maxInterval);
                float currentT = 0.0f;
                while (currentT < duration)
                {
                    float t = currentT / duration;
                    m_Tr.localPosition = Vector3.Slerp(currentPos, targetPos, t);
                    currentT += Time.smoothDeltaTime;

                    yield return null;
                }
            }
        }
    }
}
