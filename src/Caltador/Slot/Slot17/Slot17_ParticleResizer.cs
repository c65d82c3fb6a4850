/*
 * Sets a particle system's start size from an inspector array of sizes chosen by index. An index
 * outside the array throws.
 */
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    public class Slot17_ParticleResizer : MonoBehaviour
    {
        [SerializeField] private float[] dynamicParticleSize;
        [SerializeField] private ParticleSystem m_Particle;


        public void Resize(int sizeIndex)
        {
            var main = m_Particle.main;
            main.startSize = dynamicParticleSize[sizeIndex];
        }
        
    }
}
