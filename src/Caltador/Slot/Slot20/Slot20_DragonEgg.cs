/*
 * Shows an egg in one of two image states and flashes a tinted effect over it. Seal and Hatch each
 * activate the egg if needed, set isHatched and swap which of m_ImageOn and m_ImageOff is visible.
 * BlinkEffect tints effectImg and fires the blink animator's trigger.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    public class Slot20_DragonEgg : MonoBehaviour
    {
        public bool isHatched = false;
        [SerializeField]
        Image m_ImageOn;
        [SerializeField]
        Image m_ImageOff;
        [SerializeField]
        Image effectImg;
        [SerializeField]
        Animator m_BlinkFx;

        public void Seal()
        {
            isHatched = false;
            // activeInHierarchy is also false under an inactive parent; SetActive changes only
            // this object's own flag, so the egg stays hidden in that case.
            if (!this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(true);
            }
            m_ImageOn.gameObject.SetActive(true);
            m_ImageOff.gameObject.SetActive(false);
        }
        public void Hatch()
        {
            isHatched = true;
            if (!this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(true);
            }
            m_ImageOn.gameObject.SetActive(false);
            m_ImageOff.gameObject.SetActive(true);
        }

        public void BlinkEffect(Color effectColor)
        {
            effectImg.color = effectColor;
            // m_BlinkFx is optional; without it only the tint changes.
            if (m_BlinkFx != null)
            {
                m_BlinkFx.SetTrigger("EffectOn");
            }

        }
    }
}
