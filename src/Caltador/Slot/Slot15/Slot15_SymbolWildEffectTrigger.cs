using UnityEngine;

namespace Caltador.Slot.Slot15
{
    /// <summary>
    /// The effect a gauge wild sends to the gauge slot it fills.
    /// </summary>
    public class Slot15_SymbolWildEffectTrigger : MonoBehaviour
    {
        [SerializeField] private Slot15_FX_WildEffect m_WildEffect;

        public void SetWildEffectGoPos(int gaugeIndex)
        {
            m_WildEffect.SetCurrentCount(gaugeIndex);
        }

        public float GetWildEffectLifetime()
        {
            return m_WildEffect.GetParticleLifetime();
        }
    }
}
