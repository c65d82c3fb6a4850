/*
 * Draws a winning payline as a chain of pooled particle effects across the reels, placed one after
 * another with a short delay. Init builds one object pool per particle prefab. Draw can clear the
 * previous line, then starts a coroutine that places a start cap, one connector between each pair
 * of adjacent columns, and an end cap. Clear stops the running coroutines and returns every placed
 * particle to the pool it came from, and OnDestroy releases the pools.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using JALNEDOR;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot17
{
    public class Slot17_Paylines : MonoBehaviour, IPaylines
    {
        [SerializeField] private int             m_PreloadObjectCount = 5;
        [SerializeField] private float           m_EffectDelay = 0.075f;
        [SerializeField] private ParticleSystem[]m_ParticleObjects;
        /// <summary>
        /// The pool list is parallel to m_ParticleObjects. ParticleItem.index names the pool each
        /// particle came from.
        /// </summary>
        private List<ObjectPool<ParticleSystem>> m_ObjectPools;

        private ReelController                   m_ReelController = null;
        private ReelLayout                       m_ReelLayout;
        private List<List<int>>                  m_PaylineList;
        private List<ParticleItem>               m_ParticleItemList;
        private List<Coroutine>                  m_Coroutines;

        public class ParticleItem
        {
            public int                  index;
            public ParticleSystem       particle;

            public ParticleItem(int index, ParticleSystem particle)
            {
                this.index      = index;
                this.particle   = particle;
            }
        }

        public void Init(ReelController reelController, 
                         List<List<int>> paylineList)
        {
            m_ReelController    = reelController;
            m_ReelLayout        = m_ReelController.GetComponent<ReelLayout>();
            m_PaylineList       = paylineList;
            m_ParticleItemList  = new List<ParticleItem>();
            m_ObjectPools       = new List<ObjectPool<ParticleSystem>>();
            m_Coroutines        = new List<Coroutine>();

            // DrawParticle uses pools 0 to 4, so m_ParticleObjects needs at least five entries.
            for (int i = 0; i < m_ParticleObjects.Length; i++)
            {
                // The loop index is copied so each factory lambda keeps its own prefab index
                // rather than the shared loop variable.
                int objNum              = i;
                m_ObjectPools.Add(new ObjectPool<ParticleSystem>(
                                        m_PreloadObjectCount, 
                                       () => Instantiate(m_ParticleObjects[objNum].GetComponent<ParticleSystem>()),
                                        true));
            }
        }

        /// <summary>
        /// Draw을 실행합니다.
        /// </summary>
        /// <param name="lineIndex">페이라인 인덱스</param>
        /// <param name="clear">draw이전에 기존에 리스트는 지울지</param>
        public void Draw(int lineIndex, int length, bool clear = true)
        {
            if (clear)
            {
                Clear();
            }
             
            if (lineIndex < 0)
            {
                return;
            }

            // Only the coroutine handle is kept here. Particles are recorded as they are placed,
            // so Clear can return the ones already shown.
            m_Coroutines.Add(StartCoroutine(DrawParticle(m_PaylineList[lineIndex])));
        }

        private IEnumerator DrawParticle(List<int> indexList)
        {
            // Each payline entry encodes a cell as row * columnCount + column, so % gives the reel
            // and / gives the row. For example, with 5 columns entry 7 is reel 2, row 1. The
            // payline needs at least columnCount entries.
            int columnCount = m_ReelController.GetCount();
            

            for (int i = 0; i < columnCount - 1; i++)
            {
                var pos1        = m_ReelController.GetReel(indexList[i] % columnCount).GetSymbol(indexList[i] / columnCount).transform.position;
                var pos2        = m_ReelController.GetReel(indexList[i + 1] % columnCount).GetSymbol(indexList[i + 1] / columnCount).transform.position;
                // The connector sits at the midpoint between the two symbols it joins.
                var path        = (pos1 + pos2) / 2f;
                var symbolIndex1= indexList[i] / columnCount;
                var symbolIndex2= indexList[i + 1] / columnCount;
                ParticleItem    particleItem;

                if(i == 0)
                {
                    // Pool 3 is the start cap, placed half a reel pitch (reel width plus spacing)
                    // to the left of the first symbol.
                    particleItem = new ParticleItem(3, m_ObjectPools[3].Get());
                    float backPos = (m_ReelLayout.reelWidth + m_ReelLayout.spaceX) * 0.5f;
                    Vector3 startPath = new Vector3(pos1.x - backPos, pos1.y, pos1.z);

                    particleItem.particle.transform.position = startPath;
                    m_ParticleItemList.Add(particleItem);
                    yield return new WaitForSeconds(m_EffectDelay);
                }

                // The connector is taken from pool 2 when the next row index is higher, pool 0
                // when it is the same, and pool 1 when it is lower.
                if      (symbolIndex2 > symbolIndex1)   particleItem = new ParticleItem(2, m_ObjectPools[2].Get());
                else if (symbolIndex2 == symbolIndex1)  particleItem = new ParticleItem(0, m_ObjectPools[0].Get());
                else                                    particleItem = new ParticleItem(1, m_ObjectPools[1].Get());

                particleItem.particle.transform.position = path;
                m_ParticleItemList.Add(particleItem);
                yield return new WaitForSeconds(m_EffectDelay);
                

                // After the last connector, pool 4 places the end cap half a pitch to the right of
                // the last symbol, with no further wait.
                if(i == columnCount-2)
                {
                    ParticleItem    particleItem2 = new ParticleItem(4, m_ObjectPools[4].Get());
                    float frontPos = (m_ReelLayout.reelWidth + m_ReelLayout.spaceX) * 0.5f;
                    Vector3 endPath = new Vector3(pos2.x + frontPos, pos2.y, pos2.z);

                    particleItem2.particle.transform.position = endPath;
                    m_ParticleItemList.Add(particleItem2);

                }
            }
                   
            yield break;

        }

        public void Clear()
        {
            // Stopping the coroutines first keeps a half-finished draw from adding particles after
            // the list is returned.
            if (m_Coroutines.Count > 0)
            {
                foreach (var coroutine in m_Coroutines)
                {
                    StopCoroutine(coroutine);
                }

                m_Coroutines.Clear();
            }

            if (m_ParticleItemList.Count > 0)
            {
                foreach (var particle in m_ParticleItemList)
                {
                    // Each particle goes back to the pool recorded in its index.
                    m_ObjectPools[particle.index].Return(particle.particle);
                }

                m_ParticleItemList.Clear();
            }
        }

        private void OnDestroy()
        {
            foreach (var objectPool in m_ObjectPools)
            {
                objectPool.Release();
            }

            m_ObjectPools.Clear();
        }
    }
}
