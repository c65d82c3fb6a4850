/*
 * Shows a round number as a sprite and plays a scale animation when the number changes.
 */
using UnityEngine;

public class Slot21_ImageText : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer roundImg;
    [SerializeField]
    private Sprite[] numSprite;
    [SerializeField]
    private Animation textAni;

    int currentNum;

    public void ActiveText()
    {
        roundImg.gameObject.SetActive(true);
        roundImg.transform.localPosition = new Vector3(-0.05f, 0f);
    }

    public void DisableText()
    {
        roundImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only stores the number and restarts the RoundTextScale clip; the sprite changes when
    /// ChangeText runs, which indexes numSprite with the stored number, so that number must lie
    /// within the array.
    /// </summary>
    public void ChangeAni(int num)
    {
        currentNum = num;
        textAni.Stop();
        textAni.Play("RoundTextScale");
    }

    public void ChangeText()
    {
        roundImg.gameObject.SetActive(true);
        roundImg.sprite = numSprite[currentNum];
    }
}
