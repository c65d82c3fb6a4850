/*
 * Shows one reel's acceleration effect by enabling its GameObject and firing an Animator trigger
 * such as Blink, Idle or Lock; hiding only disables the object.
 */
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    public class Slot12_ReelAccEffectAnimator : MonoBehaviour
    {
        [SerializeField]
        private Animator m_AccAnimator;

        public const string TRIGGER_BLINK = "Blink";
        public const string TRIGGER_IDLE = "Idle";
        public const string TRIGGER_LOCK = "Lock";

        public void ShowAccAnimator(string trigger)
        {
            this.gameObject.SetActive(true);
            m_AccAnimator.SetTrigger(trigger);
        }

        public void HideAccAnimator()
        {
            this.gameObject.SetActive(false);
        }
    }
}
