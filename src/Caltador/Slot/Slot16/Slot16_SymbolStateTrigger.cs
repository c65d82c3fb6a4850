/*
 * Drives one extra Spine overlay on a symbol from that symbol's state changes, with a branch
 * chosen by the configured trigger type. In Sticky mode, the lock skeleton is shown only in the
 * STICKY state, and param.index picks the start, idle, spin or end animation. In Shine mode, the
 * shine skeleton is hidden in NOT_APPEAR and ETC_3, and SPIN and ETC_2 set its alpha before firing
 * a fade trigger on the animator. Awake also looks up the running scene's Slot16.
 */
namespace Caltador.Slot.Slot16
{
    using UnityEngine;
    using JALNEDOR;
    using JALNEDOR.Slot;
	using Spine.Unity;

    [RequireComponent(typeof(Symbol))]
    public class Slot16_SymbolStateTrigger : SymbolTrigger
    {
        /// <summary>
        /// Selects which branch of OnChangeSymbolState runs. The fields below are each tagged with
        /// the type they serve.
        /// </summary>
        public enum SymbolTriggerType
        {
            Sticky = 0,
            Shine,
        }

        Slot16 m_Slot;

        [SerializeField] private SymbolTriggerType m_SymbolTriggerType;

        [ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Sticky)]
        [SerializeField] SkeletonAnimation m_StickySkel;

        [ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Shine)]
        [SerializeField] SkeletonAnimation m_ShineSkel;

        [ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Shine)]
        [SerializeField] Animator          m_ShineAnim;

        protected override void Awake()
        {
            base.Awake();

            // Searches the running scene for the slot instead of this object's parents.
            m_Slot = Caltador.Scene.Scene.runningScene.GetComponentInChildren<Slot16>();
        }
        protected override void OnChangeSymbolState(SymbolParam param)
        {
            if (m_SymbolTriggerType == SymbolTriggerType.Sticky)
            {
                if (param.state == SymbolState.STICKY)
                {
                    m_StickySkel.gameObject.SetActive(true);

                    // Index 0 plays start once, 1 loops idle, 2 loops spin, and 3 plays end once.
                    // Other indices show the object without changing its animation.
                    if (param.index == 0)
                    {
                        m_StickySkel.state.SetAnimation(0, "1_HC_Lock_Start", false);
                    }
                    else if (param.index == 1)
                    {
                        m_StickySkel.state.SetAnimation(0, "2_HC_Lock_Idle", true);
                    }
                    else if (param.index == 2)
                    {
                        m_StickySkel.state.SetAnimation(0, "3_HC_Lock_Spin", true);
                    }
                    else if (param.index == 3)
                    {
                        m_StickySkel.state.SetAnimation(0, "5_HC_Lock_End", false);
                    }
                }
                else
                {
                    // Any state other than STICKY hides the lock overlay.
                    m_StickySkel.gameObject.SetActive(false);
                }
            }
            
            if (m_SymbolTriggerType == SymbolTriggerType.Shine)
            {
                // The overlay is visible in every other state, including SPIN and ETC_2.
                if (param.state == SymbolState.NOT_APPEAR || param.state == SymbolState.ETC_3)
                {
                    m_ShineSkel.gameObject.SetActive(false);
                }
                else
                {
                    m_ShineSkel.gameObject.SetActive(true);
                }

                if (param.state == SymbolState.SPIN)
                {
                    // SPIN starts from opaque white before FadeOut; ETC_2 below starts from zero
                    // alpha before FadeIn.
                    m_ShineSkel.skeleton.SetColor(Color.white);

                    m_ShineAnim.SetTrigger("FadeOut");
                }

                if (param.state == SymbolState.ETC_2)
                {
                    m_ShineSkel.skeleton.SetColor(new Color(1, 1, 1, 0));

                    m_ShineAnim.SetTrigger("FadeIn");
                }
            }
        }
    }
}
