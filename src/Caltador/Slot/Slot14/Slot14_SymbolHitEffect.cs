/*
 * Drives a symbol's hit animation from its state changes. Awake subscribes to the Symbol's
 * OnChageState event. Each change sets an effect number: the slot's hitEffectNum on HIT, 0 on
 * NORMAL or ETC_1, and unchanged for any other state. That number and the win flag are then pushed
 * to the animator. SetIsWin and Release only change the stored values.
 */
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot14
{
    public class Slot14_SymbolHitEffect : MonoBehaviour
    {
        private Slot14 m_Slot = null;
        private Symbol m_Symbol = null;

        [SerializeField]
        private Animator m_HitEffect = null;
        private int m_EffectNum = 0;

        /// <summary>
        /// Read only on the next state change; SetIsWin does not update the animator by itself.
        /// </summary>
        private bool m_IsWin = false;

        private void Awake()
        {
            m_Slot = Scene.Scene.runningScene.GetComponentInChildren<Slot14>();
            m_Symbol = GetComponent<Symbol>();
            m_Symbol.OnChageState += OnChangeSymbolState;
        }

        private void OnDestroy()
        {
            try
            {
                // Any exception during unsubscribing is ignored so teardown continues.
                m_Symbol.OnChageState -= OnChangeSymbolState;
            }
            catch (System.Exception) { }
        }

        private void OnDisable()
        {

        }

        private void OnChangeSymbolState(SymbolParam param)
        {
            if (param.state == SymbolState.HIT)
            {
                m_EffectNum = m_Slot.hitEffectNum;
            }
            else if (param.state == SymbolState.NORMAL)
            {
                m_EffectNum = 0;
            }
            else if (param.state == SymbolState.ETC_1)
            {		
                m_EffectNum = 0;
            }

            // While inactive, the stored number still changes but reaches the animator only at a
            // later state change while active.
            if(gameObject.activeInHierarchy == true)
            {
                m_HitEffect.SetInteger("Effect", m_EffectNum);
                m_HitEffect.SetBool("isWin", m_IsWin);
            }
        }

        public void SetIsWin()
        {
            m_IsWin = true;
        }

        public void Release()
        {
            // Like SetIsWin, this leaves the animator alone until the next state change.
            m_EffectNum = 0;
            m_IsWin = false;
        }
    }
}
