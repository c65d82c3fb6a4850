/*
 * Moves this object from its current position to a target along an arc over a set duration, with
 * an easing function shaping progress. Play stops any running motion and starts a coroutine. The
 * coroutine clamps the curve bounds, picks a random bend between them, and each frame slerps the
 * start and end offsets around a center shifted down from the midpoint. Stop cancels every
 * coroutine on this behaviour, not only the motion.
 */
using System.Collections;
using UnityEngine;

namespace Caltador.UI
{
    public class UICurveMotion : MonoBehaviour
    {
        private readonly float MIN_CURVE = -1f;
        private readonly float MAX_CURVE = 1f;

        private Vector3 targetPosition;

        public Easings.Functions ease;
        public float duration = 0.5f;

        [Range(-1, 1)]
        public float curveMin = -1f;
        [Range(-1, 1)]
        public float curveMax = 1f;
        public float curveValue = 10f;

        public void Play(Vector3 pos)
        {
            targetPosition = pos;
            Stop();
            StartCoroutine(UpdateCoroutine(pos));
        }

        public void Stop()
        {
            StopAllCoroutines();
        }

        private void CalcCurveValue(ref float value)
        {
            if (value < MIN_CURVE)
            {
                value = MIN_CURVE;
            }
            else if (value > MAX_CURVE)
            {
                value = MAX_CURVE;
            }
        }

        IEnumerator UpdateCoroutine(Vector3 targetPos)
        {
            Vector3 startPos = this.transform.position;
            float currentT = 0f;

            // Clamps the public fields in place, so out-of-range values are overwritten for later
            // runs too.
            CalcCurveValue(ref curveMin);
            CalcCurveValue(ref curveMax);

            float curve = 0f;
            if (curveMax < curveMin)
            {
                // With inverted bounds, the lower bound is used instead of a random pick.
                curve = curveMin;
            }
            else
            {
                curve = UnityEngine.Random.Range(curveMin, curveMax);
            }

            // Picks near zero give the largest bend. For example, 0 gives 1, 0.25 gives 0.75 and
            // -0.25 gives -0.75. Multiplied by curveValue 10, a pick of 0.25 lowers the center by
            // 7.5.
            curve = curve < 0 ? MIN_CURVE - curve : MAX_CURVE - curve;
            curve *= curveValue;

            for (; ; )
            {
                Vector3 center = (startPos + targetPos) * 0.5f;
                center -= new Vector3(0, curve, 0);
                Vector3 riseRelCenter = startPos - center;
                Vector3 setRelCenter = targetPos - center;

                float t = currentT / duration;
                t = Easings.Interpolate(t, ease);
                // Slerp works on offsets from the shifted center, so the path curves around it
                // instead of running straight; adding center back restores world space.
                this.transform.position = Vector3.Slerp(riseRelCenter, setRelCenter, t);
                this.transform.position += center;

                // Tested after positioning, so one frame is placed with currentT past duration
                // before the loop ends.
                if (currentT > duration)
                {
                    break;
                }

                currentT += Time.smoothDeltaTime;
                yield return null;
            }
        }
    }
}
