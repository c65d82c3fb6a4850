/*
 * Drives a two-layer LCD-style message panel. It crossfades through sprites while the machine is
 * auto-spinning, spinning or in free spins, and settles on an idle sprite when all three stop. One
 * endless coroutine runs the sequence. BigWin and SetFreeIntro interrupt it: they stop it, put a
 * fixed sprite fully opaque on the front renderer and restart it, so it first enters a blinking or
 * scrolling big-win phase or a free-intro wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LcdMsgAni : MonoBehaviour
{
    [SerializeField]
    private int currentNum;

    public float delayTime;
    public float tweenTime;
    public float congoffDelay;
    public float congonDelay;
    public float moveSpeed;

    public Sprite IdleSprite;
    public Sprite[] loopSpriteArray;
    public Sprite CongSprite;
    public Sprite freeSprite;

    /// <summary>
    /// Element 0 is the front layer that fades in and element 1 is the back layer that fades out;
    /// ChangeSprite swaps the two references, so both must be assigned.
    /// </summary>
    public SpriteRenderer[] sprRenderer = new SpriteRenderer[2];

    public JALNEDOR.Slot.SlotMachine slot;

    private bool bIdle;
    public bool bBigwin;
    public bool bMoveWinAni;
    public bool bFreeIntro;

    public void Awake()
    {
        StartCoroutine(TweenCoroutine());
    }

    IEnumerator TweenCoroutine()
    {
        while (true)
        {
            if (bBigwin)
            {
                if (bMoveWinAni)
                {
                    sprRenderer[0].transform.localPosition = new Vector3(10, 0);
                }

                // Stays here while bBigwin is set or the reels are idle; nothing in this class
                // sets bBigwin false, so the phase ends only after it is cleared elsewhere and a
                // spin has started.
                while (bBigwin || !slot.reelController.IsSpin())
                {
                    if (!bMoveWinAni)
                    {
                        sprRenderer[0].gameObject.SetActive(false);
                        yield return new WaitForSeconds(congoffDelay);
                        sprRenderer[0].gameObject.SetActive(true);
                        yield return new WaitForSeconds(congonDelay);
                    }
                    else
                    {
                        // Scrolls the front sprite left by moveSpeed units per second from x=10
                        // and wraps back to 10 once it reaches -10; with moveSpeed 20, one pass
                        // takes about a second.
                        if (sprRenderer[0].transform.localPosition.x > -10)
                        {
                            sprRenderer[0].transform.localPosition = new Vector3(sprRenderer[0].transform.localPosition.x - Time.deltaTime * moveSpeed, 0, 0);
                        }
                        else
                        {
                            sprRenderer[0].transform.localPosition = new Vector3(10, 0, 0);
                        }

                        yield return new WaitForFixedUpdate();
                    }
                }
                sprRenderer[0].transform.localPosition = new Vector3(0, 0);

                // With autospin on, the cycle restarts at loopSpriteArray[0], which ChangeSprite
                // places on the front layer for the fade below.
                if (slot.model.activateAutoSpin.Value)
                {
                    currentNum = 0;
                    ChangeSprite();
                }
            }

            if (bFreeIntro)
            {
                // Waits frame by frame until SetFreeIntro(false) clears the flag.
                while (bFreeIntro)
                {
                    yield return null;
                }

                if (slot.model.activateAutoSpin.Value)
                {
                    currentNum = 0;
                    ChangeSprite();
                }
            }

            // Finishes any pending crossfade, including fading in the idle sprite that the
            // previous pass placed on the front layer.
            while (sprRenderer[0].color.a < 1)
            {
                TweenAlpha(0, true);
                TweenAlpha(1, false);

                yield return null;
            }

            while (slot.model.activateAutoSpin.Value || slot.reelController.IsSpin() || slot.model.isFreeSpin.Value)
            {
                ChangeSprite();
                if (slot.model.activateAutoSpin.Value)
                {
                    while (sprRenderer[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }
                    yield return new WaitForSeconds(delayTime);
                }
                else if (slot.reelController.IsSpin())
                {
                    while (sprRenderer[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }
                    yield return new WaitForSeconds(delayTime);
                }
                else if (slot.model.isFreeSpin.Value)
                {
                    while (sprRenderer[0].color.a < 1)
                    {
                        TweenAlpha(0, true);
                        TweenAlpha(1, false);

                        yield return null;
                    }
                    yield return new WaitForSeconds(delayTime);
                }

                // Once autospin, spinning and free spins are all off, the idle sprite is queued
                // and currentNum is reset, so the loop exits and the next pass fades the idle
                // sprite in.
                if (!slot.model.activateAutoSpin.Value && !slot.reelController.IsSpin() && !slot.model.isFreeSpin.Value)
                {
                    bIdle = true;
                    ChangeSprite();
                    currentNum = 0;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves one layer's alpha by deltaTime / tweenTime per frame, so a full fade takes about
    /// tweenTime seconds; with tweenTime 0.5 at 60 fps each frame adds about 0.033. The alpha is
    /// not clamped, so it can pass 1 or 0 slightly.
    /// </summary>
    private void TweenAlpha(int index, bool bIncrease)
    {
        if (bIncrease)
        {
            sprRenderer[index].color = new Color(sprRenderer[index].color.r, sprRenderer[index].color.g, sprRenderer[index].color.b, sprRenderer[index].color.a + Time.deltaTime / tweenTime);
        }
        else
        {
            sprRenderer[index].color = new Color(sprRenderer[index].color.r, sprRenderer[index].color.g, sprRenderer[index].color.b, sprRenderer[index].color.a - Time.deltaTime / tweenTime);
        }
    }

    /// <summary>
    /// Loads the next sprite onto the back layer, then swaps the references so it becomes the front
    /// layer, which the caller fades in. currentNum wraps, so with three loop sprites it goes 0, 1,
    /// 2, 0, and it advances even when the idle sprite is chosen.
    /// </summary>
    private void ChangeSprite()
    {
        if (bIdle)
        {
            sprRenderer[1].sprite = IdleSprite;
            bIdle = false;
        }
        else
        {
            sprRenderer[1].sprite = loopSpriteArray[currentNum];
        }

        SpriteRenderer temp = sprRenderer[0];
        sprRenderer[0] = sprRenderer[1];
        sprRenderer[1] = temp;

        if (currentNum < loopSpriteArray.Length - 1)
        {
            currentNum++;
        }
        else
        {
            currentNum = 0;
        }
    }

    public void BigWin()
    {
        bBigwin = true;

        // Stopping the coroutine lets the restart below enter the big-win phase from a known
        // state: the congratulation sprite is opaque on the front and the back layer is hidden.
        StopAllCoroutines();

        sprRenderer[0].sprite = CongSprite;
        sprRenderer[0].color = new Color(1, 1, 1, 1);
        sprRenderer[1].color = new Color(1, 1, 1, 0);

        StartCoroutine(TweenCoroutine());
    }

    public void SetFreeIntro(bool bIntro)
    {
        bFreeIntro = bIntro;

        // Only true interrupts the coroutine; false just clears the flag, so a coroutine waiting
        // in the free-intro loop moves on.
        if (bFreeIntro)
        {
            StopAllCoroutines();

            sprRenderer[0].sprite = freeSprite;
            sprRenderer[0].color = new Color(1, 1, 1, 1);
            sprRenderer[1].color = new Color(1, 1, 1, 0);

            StartCoroutine(TweenCoroutine());
        }
    }
}
