/*
 * Runs one Spine gauge whose slots are counted in m_FillCount. Fill fills the slots one at a time,
 * and each step plays that slot's particle, sound and fill animation. Highlight empties the gauge
 * with a highlight animation, and for the Multiplier type it also moves to the next skin in
 * skinNames; once every skin is used, Fill does nothing. StartAnim and IdleAnim both reset the
 * count and the skin, and StartAnim also runs an intro coroutine.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot15
{
    public class Slot15_FreeBonusGauge : MonoBehaviour
    {
        public SFXAudioClipInfo stoneSFX;
        public SFXAudioClipInfo[] gaugeSFX;
        public SFXAudioClipInfo gaugeUpSFX;
        public SFXAudioClipInfo wildChangeSFX;
        /// <summary>
        /// Counts filled slots, where slot n uses index n - 1 in m_GaugeEffects, gaugeSFX and
        /// m_SkelEntry.fillAnim. Those arrays therefore need an entry for every slot that Fill can
        /// reach.
        /// </summary>
        int m_FillCount;        

        [SerializeField]
        SkeletonAnimation m_Skel;
        [SerializeField]
        string m_StartAnim;
        [SerializeField]
        SkelAnimEntry m_SkelEntry;
        [SerializeField]
        string m_EndAnim;
        [SerializeField]
        string[] skinNames;
        [SerializeField]
        FreeBonusType m_FreeBonusType;
        [SerializeField]
        ParticleSystem[] m_GaugeEffects;
        [SerializeField]
        ParticleSystem[] m_SmokeParticles;
        /// <summary>
        /// Index into skinNames. Only Highlight advances it, and for the Multiplier type a value
        /// past the last entry stops further fills.
        /// </summary>
        int m_SkinIndex = 0;

        [System.Serializable]
        public class SkelAnimEntry
        {
            public string idleAnim;
            public string[] fillAnim;
            public string highlightStartAnim;
            public string highlightEndAnim;
        }

        public int FillCount
        {
            get
            {
                return m_FillCount;
            }
            set
            {
                m_FillCount = value;
            }
        }

        #region Anim
        public void StartAnim()
        {
            m_FillCount = 0;

            /// Skel Skin
            m_SkinIndex = 0;
            m_Skel.initialSkinName = skinNames[m_SkinIndex].ToString();
            m_Skel.Initialize(true);
            m_Skel.ClearState();

            StartCoroutine(StartAnimCoroutine());
        }

        /// <summary>
        /// Plays the start animation at 1.15 speed, starts the smoke particles 0.3 seconds apart,
        /// then restores normal speed. With three particles this takes 0.2 + 0.9 + 0.5 = 1.6
        /// seconds.
        /// </summary>
        IEnumerator StartAnimCoroutine()
        {
            m_Skel.state.TimeScale = 1.15f;
            m_Skel.state.SetAnimation(0, m_StartAnim, false);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(stoneSFX.id, stoneSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.2f);

            foreach(ParticleSystem particle in m_SmokeParticles)
            {
                particle.Play();
                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForSeconds(0.5f);

            m_Skel.state.TimeScale = 1f;
        }

        public void IdleAnim()
        {
            m_FillCount = 0;

            /// Skel Skin
            m_SkinIndex = 0;
            m_Skel.initialSkinName = skinNames[m_SkinIndex].ToString();
            m_Skel.Initialize(true);
            m_Skel.ClearState();

            m_Skel.state.SetAnimation(0, m_SkelEntry.idleAnim, false);
        }

        public void EndAnim()
        {
            m_Skel.state.SetAnimation(0, m_EndAnim, false);
        }

        /// <summary>
        /// Fills from the current count up to fillCount at one slot per 0.5 seconds, and does
        /// nothing if fillCount is at or below the count. symbols[i] pairs with the i-th new slot:
        /// starting from count 1, Fill(3, [a, b]) puts a on slot 2 and b on slot 3. Extra symbols
        /// are ignored, and a short list leaves the later slots without a symbol.
        /// </summary>
        public IEnumerator Fill(int fillCount, List<Symbol> symbols = null)
        {
            if(m_FreeBonusType == FreeBonusType.Multiplier && m_SkinIndex >= skinNames.Length)
            {
                yield break;
            }

            int rnd = 0;
            int addValue = fillCount - m_FillCount;
            if(addValue > 0)
            {
                while(rnd < addValue)
                {
                    m_FillCount++;
                    if(symbols != null && rnd < symbols.Count)
                    {
                        // A symbol with ID 4096 or 8192 sends its wild effect to this slot's index
                        // and switches to the EXTRA state. The slot then waits for the effect's
                        // lifetime before it fills.
                        if(symbols[rnd].ID == 4096 || symbols[rnd].ID == 8192)
                        {
                            Slot15_SymbolWildEffectTrigger symbolEffect = symbols[rnd].GetComponent<Slot15_SymbolWildEffectTrigger>();
                            symbolEffect.SetWildEffectGoPos(m_FillCount - 1);
                            symbols[rnd].SetState(SymbolState.EXTRA);
                            GameObjectSingleton<SoundManager>.Instance.PlayFX(wildChangeSFX.id, wildChangeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                            yield return new WaitForSeconds(symbolEffect.GetWildEffectLifetime());
                        }
                    }
                    m_GaugeEffects[m_FillCount - 1].Play();
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(gaugeSFX[m_FillCount - 1].id, gaugeSFX[m_FillCount - 1].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                    m_Skel.state.SetAnimation(0, m_SkelEntry.fillAnim[m_FillCount - 1], false);
                    yield return new WaitForSeconds(0.5f);
                    rnd++;
                }
            }
        }

        /// <summary>
        /// Resets the count first, so the next Fill starts from an empty gauge. After the
        /// one-second wait, a Multiplier gauge changes skin and idles only if a skin remains.
        /// </summary>
        public IEnumerator Highlight()
        {
            m_FillCount = 0;

            m_Skel.state.SetAnimation(0, m_SkelEntry.highlightStartAnim, false);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(gaugeUpSFX.id, gaugeUpSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(1f);

            if(m_FreeBonusType == FreeBonusType.Multiplier)
            {
                m_SkinIndex++;
                if(m_SkinIndex <= skinNames.Length - 1)
                {
                    m_Skel.initialSkinName = skinNames[m_SkinIndex].ToString();
                    m_Skel.Initialize(true);
                    m_Skel.state.SetAnimation(0, m_SkelEntry.idleAnim, false);
                }
            }
            else
            {
                m_Skel.state.SetAnimation(0, m_SkelEntry.idleAnim, false);
            }

            yield break;
        }
        #endregion
    }
}
