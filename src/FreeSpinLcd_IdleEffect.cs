/*
 * Tints two effect images with one of two colors, chosen by a free flag, then shows or hides this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeSpinLcd_IdleEffect : MonoBehaviour
{
    public Image[] m_Effect;
    public Color[] m_Color = new Color[2];

    /// <summary>
    /// Only the first two images are tinted; both arrays need at least two entries.
    /// </summary>
    void ChangeColor(bool isFree)
    {
        if (!isFree)
        {
            m_Effect[0].color = m_Color[0];
            m_Effect[1].color = m_Color[0];
        }
        else
        {
            m_Effect[0].color = m_Color[1];
            m_Effect[1].color = m_Color[1];
        }
    }

    public void ShowEffect(bool isFree)
    {
        ChangeColor(isFree);
        gameObject.SetActive(true);
    }

    public void HideEffect()
    {
        gameObject.SetActive(false);
    }
}
