/*
 * Every symbol state other than NO_HIT moves this renderer's material from render queue 3000 to
 * 3001, so hit symbols draw after non-hit ones; reading .material gives the renderer its own
 * material instance.
 */
using UnityEngine;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot30
{
    public class Slot30_SymbolTrigger : SymbolTrigger
    {
        [SerializeField] MeshRenderer m_MeshRenderer;

        protected override void OnChangeSymbolState(SymbolParam param)
        {
            if (param.state == SymbolState.NO_HIT)
            {
                m_MeshRenderer.material.renderQueue = 3000;
            }
            else
            {
                m_MeshRenderer.material.renderQueue = 3001;
            }
        }
    }
}
