/*
 * During free spins, re-issues NORMAL, HIT, NO_HIT and SPIN_STOP changes that arrive with index 0
 * as the same state with index 1; outside free spins, and for other states or indexes, it does
 * nothing.
 */
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    [RequireComponent(typeof(Symbol))]
    public class Slot17_SymbolStateTrigger : SymbolTrigger
    {
        Slot17 m_Slot;

        protected override void Awake()
        {
            base.Awake();
            // The Slot17 is looked up once, in the running scene's children, and read on each
            // state change.
            m_Slot = Caltador.Scene.Scene.runningScene.GetComponentInChildren<Slot17>();
        }

        protected override void OnChangeSymbolState(SymbolParam param)
        {
            if(m_Slot.isFreeSpin)
            {
                // Only index 0 is redirected, so a state set again with index 1 passes through
                // here unchanged.
                if (param.state == SymbolState.NORMAL && param.index == 0)
                {
                    m_Symbol.SetState(SymbolState.NORMAL, 1);
                }

                if (param.state == SymbolState.HIT && param.index == 0)
                {
                    m_Symbol.SetState(SymbolState.HIT, 1);
                }

                if (param.state == SymbolState.NO_HIT && param.index == 0)
                {
                    m_Symbol.SetState(SymbolState.NO_HIT, 1);
                }

                if (param.state == SymbolState.SPIN_STOP && param.index == 0)
                {
                    m_Symbol.SetState(SymbolState.SPIN_STOP, 1);
                }
            }
        }
    }
}
