/*
 * Drives a slot symbol's visual and sound effects from its state changes. OnChangeSymbolState maps
 * spin stop to shake and dust, hit to hit and blink effects, and ETC_2 to an explosion that hides
 * the body after a short delay. The reel index set by SetReelIndex sets the stereo pan of the
 * explosion sound. The water, wood and light effects are turned on one at a time and turned off
 * together by DisableEffect, which also runs when the object is disabled.
 */
using JALNEDOR;
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot20
{
    public class Slot20_SymbolTrigger : SymbolTrigger
    {
        [SerializeField]
        private Animator        m_Body;
        
        [SerializeField]
        private Animator        m_StopFX;
        [SerializeField]
        private GameObject      m_HitFX;
        [SerializeField]
        private GameObject      m_BlinkFX;
        [SerializeField]
        private GameObject      m_ExplosionFX;
        
        [SerializeField]
        private GameObject      m_waterFx;
        [SerializeField]
        private GameObject      m_woodFx;
        [SerializeField]
        private GameObject      m_lightFx;

        public SFXAudioClipInfo symbolLightningSFX;

        /// <summary>
        /// Used only to set the stereo pan in DisableBody.
        /// </summary>
        private int m_ReelIndex;


        protected override void Awake()
        {
            base.Awake();
            if(m_HitFX != null)
                m_HitFX.gameObject.SetActive(false);

            if(m_BlinkFX != null)
                m_BlinkFX.gameObject.SetActive(false);

            if(m_ExplosionFX != null)
                m_ExplosionFX.gameObject.SetActive(false);
                 
        }

        void OnDisable()
        {
            DisableEffect();
        }

        public void RotateDir(bool isRight)
        {
            m_Body.SetTrigger(isRight ? "Right" : "Left");
        }

        private void ShakeEffect()
        {
            m_Body.SetTrigger("Stop");
        }

        public void DustEffect()
        {
			// The dust object is activated first so its Animator is active and can act on the Stop
			// trigger.
			if (!m_StopFX.gameObject.activeInHierarchy)
			{
				m_StopFX.gameObject.SetActive(true);
			}
            m_StopFX.SetTrigger("Stop");
        }


        private void ExplosionEffect(bool isOn)
        {
            if(m_ExplosionFX != null)
			{
				m_ExplosionFX.gameObject.SetActive(isOn);
			}
                
            // The body is hidden 0.2 seconds after the lightning sound. Invoke calls DisableBody
            // by its name, so renaming that method stops it being called.
            if(isOn)
            {
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(symbolLightningSFX.id, symbolLightningSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                Invoke("DisableBody", 0.2f);
            } else
            {
                // Any state other than ETC_2 shows the body again after an explosion.
                m_Body.gameObject.SetActive(true);
            }
        }

        public void SetReelIndex(int reelIndex)
        {
            m_ReelIndex = reelIndex;
        }

        private void DisableBody()
        {
            int sfxIndex = Random.Range(0, 4);
            // The index is 0 to 3, so symbolExplosionSFX needs four sources; the pan is -0.2 on
            // reel 0, 0 on reel 2 and 0.2 on reel 4.
            Slot20_StereoSoundFXPlayer.Instance.PlaySymbolExplosionSFX(sfxIndex, -0.2f + m_ReelIndex * 0.1f);
            m_Body.gameObject.SetActive(false);
        }

        private void BlinkEffect(bool isOn)
        {
            if(m_BlinkFX == null) return;

            if(isOn)
            {
                // Turning an active blink off before turning it on again makes its effect start
                // again from the beginning.
                if(m_BlinkFX.activeInHierarchy) m_BlinkFX.SetActive(false);
                m_BlinkFX.SetActive(true);
            } else
            {
                m_BlinkFX.SetActive(false);
            }
        }

        /// <summary>
        /// Each state change sets the hit, blink and explosion effects on or off, so a later state
        /// clears the effects of an earlier one.
        /// </summary>
        protected override void OnChangeSymbolState(SymbolParam param)
        {
            if(param.state == JALNEDOR.Slot.SymbolState.SPIN_STOP)
            {
                ShakeEffect();
                DustEffect();
            }

            if(m_HitFX != null) m_HitFX.gameObject.SetActive(param.state == JALNEDOR.Slot.SymbolState.HIT ? true : false);
            BlinkEffect(param.state == JALNEDOR.Slot.SymbolState.HIT ? true : false);

            ExplosionEffect(param.state == JALNEDOR.Slot.SymbolState.ETC_2 ? true : false);
        }

        public void ShowFireEffect()
        {
        }

        public void ShowWaterEffect()
        {
            if(m_waterFx != null)
                m_waterFx.SetActive(true);
        }

        public void ShowWoodEffect()
        {
            if(m_woodFx != null)
                m_woodFx.SetActive(true);
        }

        public void ShowLightEffect()
        {
            if(m_lightFx != null)
                m_lightFx.SetActive(true);
        }

        public void DisableEffect()
        {
            if(m_waterFx != null)
            {
                m_waterFx.SetActive(false);
                m_woodFx.SetActive(false);
                m_lightFx.SetActive(false);
            }
        }


    }
}
