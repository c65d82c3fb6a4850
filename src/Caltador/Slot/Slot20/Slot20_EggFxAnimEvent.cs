/*
 * Tints m_ImgEffect with one of four fixed colors picked at random. Each has a one-in-four chance,
 * because integer Random.Range excludes its upper bound of 4.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    public class Slot20_EggFxAnimEvent : MonoBehaviour
    {
        [SerializeField]
        Image m_ImgEffect;

        public void SetRandomColor()
        {
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    // If a string failed to parse, the image would keep its previous color.
                    if (ColorUtility.TryParseHtmlString("#FF0B0BFF", out Color newCol))
                        m_ImgEffect.color = newCol;
                    break;
                case 1:
                    if (ColorUtility.TryParseHtmlString("#6DBFFFFF", out newCol))
                        m_ImgEffect.color = newCol;
                    break;
                case 2:
                    if (ColorUtility.TryParseHtmlString("#6DFF40FF", out newCol))
                        m_ImgEffect.color = newCol;
                    break;
                case 3:
                    if (ColorUtility.TryParseHtmlString("#FFB931FF", out newCol))
                        m_ImgEffect.color = newCol;
                    break;

            }
        }
    }
}
