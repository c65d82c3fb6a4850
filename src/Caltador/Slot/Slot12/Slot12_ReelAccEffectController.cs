/*
 * Routes per-reel show and hide calls to an array of effect animators indexed by reel.
 */
using System.Collections;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    public class Slot12_ReelAccEffectController : MonoBehaviour
    {
        [SerializeField]
        private Slot12_ReelAccEffectAnimator[] m_AccAnimators;

        void Start()
        {
            
        }

        public void ShowAccAnimator(int reelIndex, string trigger)
        {
            // Reel indices at or past the array length are ignored; for example, reel 5 with five
            // animators does nothing.
            if(reelIndex<m_AccAnimators.Length)
                m_AccAnimators[reelIndex].ShowAccAnimator(trigger);
        }

        public void HideAccAnimator(int reelIndex)
        {
            m_AccAnimators[reelIndex].HideAccAnimator();
        }

        public void HideAllAccAnimator()
        {
            // Disables each animator's GameObject directly, which has the same result as calling
            // HideAccAnimator on every one.
            for(int i=0; i < m_AccAnimators.Length; ++i)
            {
                m_AccAnimators[i].gameObject.SetActive(false);
            }
        }

        private void Test()
        {
            for (int i = 0; i < m_AccAnimators.Length; ++i)
            {
                m_AccAnimators[i].ShowAccAnimator(Slot12_ReelAccEffectAnimator.TRIGGER_BLINK);
            }
        }

        IEnumerator LateTest()
        {
            yield return new WaitForSeconds(4f);
            Test();
        }
    }
}
