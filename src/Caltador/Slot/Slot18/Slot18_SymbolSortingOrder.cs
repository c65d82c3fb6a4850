/*
 * Sets the sorting order of a symbol's sprites, and of its canvas when useCanvas is on, from a
 * per-reel lookup table. Slot18_VerticalSpin calls ResetSortingOrder through SendMessage each time
 * it creates a symbol, which puts every renderer back to order 0. SetSortingOrder then raises the
 * order for the reel the symbol is on.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Caltador.Slot.Slot18
{
    [RequireComponent(typeof(JALNEDOR.Slot.Symbol))]
    public class Slot18_SymbolSortingOrder : MonoBehaviour
    {
        public bool useCanvas;
        [ConditionalField("useCanvas", true)]
        [SerializeField]
        Canvas canvas = default;
        public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
        [System.Serializable]
        public class OrderInfo
        {
            public int reelIndex;
            public int sortingOrder;
        }

        public List<OrderInfo> OrderInfoList = new List<OrderInfo>();

        /// <summary>
        /// Only the first table entry whose reelIndex matches is applied; if no entry matches, the
        /// current orders stay as they are.
        /// </summary>
        public void SetSortingOrder(int reelIndex)
        {
            for(int i=0;i< OrderInfoList.Count;i++)
            {
                OrderInfo orderInfo = OrderInfoList[i];
                if(reelIndex == orderInfo.reelIndex)
                {
                    for(int n=0;n< spriteRenderers.Count;n++)
                    {
                        spriteRenderers[n].sortingOrder = orderInfo.sortingOrder;
                    }
                    if (useCanvas)
                        canvas.sortingOrder = orderInfo.sortingOrder;
                    break;
                }
            }
        }

        public void ResetSortingOrder()
        {
            for (int n = 0; n < spriteRenderers.Count; n++)
            {
                spriteRenderers[n].sortingOrder = 0;
            }

            if (useCanvas)
                canvas.sortingOrder = 0;
        }
    }
}
