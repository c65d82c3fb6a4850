/*
 * Cycles LCD message sprites by cross-fading two Image components. ChangeSprite loads the next
 * sprite into the hidden image and swaps the array slots, so the freshly loaded one is faded in.
 * TweenCoroutine loops forever: while auto spin, a reel spin or free spin is active, it advances a
 * sprite every delayTime, and when all of them stop it swaps in IdleSprite once. NormalMode,
 * FreeMode and BigWin reset the pair to fixed sprites, and FreeMode and BigWin also restart the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Caltador.Slot.Slot18;

public class LcdMsg_Image : MonoBehaviour
{
    /// <summary>
    /// The two slots swap roles: slot 0 is faded toward full alpha, and slot 1 is faded out and
    /// then loaded with the next sprite.
    /// </summary>
    public Image[] msgImage = new Image[2];
    [SerializeField]
    int currentNum;

    public float delayTime;    // 메세지 바뀌기 전까지 보여지는 시간
    public float tweenTime;  // 메세지 BG Alpha Tween 시간
    public float congoffDelay;  // 축하메세지 0
    public float congonDelay;  // 축하메세지 1 
    public Sprite IdleSprite;
    public Sprite[] loopSpriteArray;
    public Sprite[] freeloopSpriteArray;
    public Sprite CongSprite;

    public Caltador.Slot.Slot18.Slot18 slot;
    /// <summary>
    /// Set when activity stops, so the next ChangeSprite loads IdleSprite instead of the next loop
    /// sprite.
    /// </summary>
    bool bIdle;
    public bool bBigwin;
    /// <summary>
    /// Set from outside; it selects freeloopSpriteArray and keeps cycling going without a reel
    /// spin.
    /// </summary>
    public bool bIsFreeSpin;

    /// <summary>
    /// Stopping first means only one TweenCoroutine runs at a time.
    /// </summary>
    public void StartTweenCoroutine()
    {
        StopAllCoroutines();
        StartCoroutine(TweenCoroutine());
    }
    IEnumerator TweenCoroutine()
    {
        while (true)
        {
            // Each frame adds deltaTime/tweenTime of alpha, so a fade takes about tweenTime; once
            // slot 0 is opaque this loop is skipped and the outer loop just polls each frame.
            while (msgImage[0].color.a < 1)
            {
                TweenAlpha(0, true);
                TweenAlpha(1, false);

                yield return null;
            }

            // While anything is active, each pass loads the next sprite into the hidden slot,
            // swaps, fades it in and holds it for delayTime; the three branches do the same.
            while (slot.model.activateAutoSpin.Value || slot.reelController.IsSpin() || bIsFreeSpin)
            {
                ChangeSprite();

                if (slot.model.activateAutoSpin.Value)
                {
                    while (msgImage[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }

                    yield return new WaitForSeconds(delayTime);
                }
                else if (slot.reelController.IsSpin())
                {
                    while (msgImage[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }

                    yield return new WaitForSeconds(delayTime);
                }
                else if (bIsFreeSpin)
                {
                    while (msgImage[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }

                    yield return new WaitForSeconds(delayTime);
                }

                // When all activity has stopped, IdleSprite is swapped to the front and the
                // counter restarts; the outer loop fades it in on its next pass.
                if (!slot.model.activateAutoSpin.Value && !slot.reelController.IsSpin() && !bIsFreeSpin)
                {
                    bIdle = true;
                    ChangeSprite();
                    currentNum = 0;
                }
            }

            yield return null;
        }
    }


    void TweenAlpha(int index, bool bIncrease)
    {
        if (bIncrease)
        {
            msgImage[index].color = new Color(msgImage[index].color.r, msgImage[index].color.g, msgImage[index].color.b, msgImage[index].color.a + Time.deltaTime / tweenTime);
        }
        else
        {
            msgImage[index].color = new Color(msgImage[index].color.r, msgImage[index].color.g, msgImage[index].color.b, msgImage[index].color.a - Time.deltaTime / tweenTime);
        }
    }

    private void ChangeSprite()
    {
        // Both modes share one counter, which restarts when it is past the array in use.
        Sprite[] sprites = bIsFreeSpin ? freeloopSpriteArray : loopSpriteArray;
        if (bIdle)
        {
            msgImage[1].sprite = IdleSprite;

            bIdle = false;
        }
        else
        {
            if (currentNum >= sprites.Length)
                currentNum = 0;
            // With three loop sprites, the counter runs 0, 1, 2, 0.
            msgImage[1].sprite = sprites[currentNum];
            
        }


        // After the swap the newly loaded sprite is in slot 0, the slot that fade-in targets.
        Image temp = msgImage[0];
        msgImage[0] = msgImage[1];
        msgImage[1] = temp;

        // The counter wraps at the length of the sprite array used in the current mode.
        if (currentNum < sprites.Length - 1)
            currentNum += 1;
        else
            currentNum = 0;

        // Sprites can differ in size, so both images take their sprite's native size.
        msgImage[0].SetNativeSize();
        msgImage[1].SetNativeSize();
    }

    public void StopTween()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts loop sprite 2 in front and sprite 0 behind, at full and zero alpha, without touching
    /// the running coroutine; loopSpriteArray needs at least three entries.
    /// </summary>
    public void NormalMode()
    {
        Image temp = msgImage[0];
        msgImage[0] = msgImage[1];
        msgImage[1] = temp;

        msgImage[0].sprite = loopSpriteArray[2];
        msgImage[1].sprite = loopSpriteArray[0];

        msgImage[0].SetNativeSize();
        msgImage[1].SetNativeSize();

        currentNum = 0;
        msgImage[0].color = new Color(1, 1, 1, 1);
        msgImage[1].color = new Color(1, 1, 1, 0);
    }
    /// <summary>
    /// Restarts cycling with free sprites 0 and 1 in place; currentNum is not reset, so the next
    /// sprite comes from its current value, wrapped to the free array.
    /// </summary>
    public void FreeMode()
    {
        StopAllCoroutines();
        Image temp = msgImage[0];
        msgImage[0] = msgImage[1];
        msgImage[1] = temp;
        msgImage[0].color = new Color(1, 1, 1, 1);
        msgImage[1].color = new Color(1, 1, 1, 0);
        msgImage[0].sprite = freeloopSpriteArray[0];
        msgImage[1].sprite = freeloopSpriteArray[1];
        msgImage[0].SetNativeSize();
        msgImage[1].SetNativeSize();

        StartCoroutine(TweenCoroutine());
    }

    /// <summary>
    /// The congratulation sprite goes in front at full alpha, so the restarted coroutine skips its
    /// first fade and keeps showing that sprite while nothing is active.
    /// </summary>
    public void BigWin()
    {
        bBigwin = true;
        StopAllCoroutines();

        msgImage[0].sprite = CongSprite;
        msgImage[0].color = new Color(1, 1, 1, 1);
        msgImage[1].color = new Color(1, 1, 1, 0);
        StartCoroutine(TweenCoroutine());
    }
}
