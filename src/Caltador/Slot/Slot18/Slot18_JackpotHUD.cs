/*
 * Drives the top display for the respin and bonus rounds. It swaps between a respin counter panel
 * and a bonus coin panel, tweens their numbers with DOTween, plays particle and sound effects, and
 * keeps the jackpot counters in step with the slot model. Callers show or hide panels with
 * DisplayRespinInfo and DisplayBonusInfo, then add coins through AddBonusCoin or the
 * AddGrandBonusCoin coroutine; both add into one running total and tween the text up from the
 * previous total. ChangeTopBgSize stores the size step it played so that ChangeTopBgIdleSize can
 * play the matching shrink and reset it.
 */
using JALNEDOR.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot18
{
    public class Slot18_JackpotHUD : MonoBehaviour
    {
        [Header("Top LCD")]
        [SerializeField]
        GameObject m_RespinInfo;
        [SerializeField]
        GameObject m_BonusInfo;
        [SerializeField]
        Animator topBgAni;
        [SerializeField]
        Image imgFreespin;
        [SerializeField]
        Sprite[] freespinSprite;
        [SerializeField]
        Font[] freespinFont;
        [SerializeField]
        Text m_RespinText;
        /// <summary>
        /// Last count applied by SetRespinText, which also serves as the start value for the next
        /// animated change.
        /// </summary>
        int m_RespinCount = 0;
        [SerializeField]
        Text m_BonusCoinText;
        /// <summary>
        /// Running bonus total, set back to 0 whenever the bonus panel is shown or hidden; each
        /// addition tweens the text up from this value.
        /// </summary>
        long m_BonusCoin = 0;

        [Header("Jackpot LCD")]
        [SerializeField]
        AnimatedNumberCount[]
            m_Texts;
        JALNEDOR.Slot.BaseSlotModel m_SlotModel;

        /// <summary>
        /// True until the first progs emission, so the jackpot counters take their starting values
        /// without animating.
        /// </summary>
        bool m_IsFirst;
        /// <summary>
        /// Kept from DisplayRespinInfo so that SetRespinText can choose between the free-spin and
        /// normal count effects.
        /// </summary>
        bool b_FreeSpin = false;

        [Header("Effects")]
        [SerializeField]
        ParticleSystem m_FreeBonusCountFX;
        [SerializeField]
        ParticleSystem m_BonusCountFX;
        [SerializeField]
        ParticleSystem m_BonusCoinFX;
        [SerializeField]
        FreeSpinLcd_IdleEffect freeSpinIdleEffect;

        [Header("Sound")]
        [SerializeField]
        JALNEDOR.SFXAudioClipInfo m_BonusCountSound;

        public GameObject lcdMsg;

        public void DisplayRespinInfo(bool isOn, bool freespin)
        {
            // Stored even when hiding, so the most recent call decides which count effect plays
            // later.
            b_FreeSpin = freespin;
            if (isOn)
            {
                // Index 0 of freespinSprite and freespinFont is used for free spins and index 1
                // otherwise, so both arrays need at least two entries.
                if (freespin)
                {
                    imgFreespin.sprite = freespinSprite[0];
                    m_RespinText.font = freespinFont[0];
                }
                else if (!freespin)
                {
                    imgFreespin.sprite = freespinSprite[1];
                    m_RespinText.font = freespinFont[1];
                }
                freeSpinIdleEffect.ShowEffect(freespin);
                m_RespinInfo.SetActive(isOn);
            }
            else {
                m_RespinInfo.SetActive(isOn);
            }
        }

        public void DisplayBonusInfo(bool isOn)
        {
            if (isOn)
            {
                m_BonusCoin = 0;
                m_BonusCoinText.text = "0";
                m_BonusInfo.SetActive(true);
            }
            else
            {
                m_BonusCoin = 0;
                m_BonusCoinText.text = "0";
                // Hiding the bonus panel also hides the idle effect that DisplayRespinInfo turned
                // on.
                freeSpinIdleEffect.HideEffect();
                m_BonusInfo.SetActive(false);
            }
        }

        public void ShowLight()
        {
            // The effect is moved to a fixed world position before every play.
            m_BonusCoinFX.gameObject.transform.position = new Vector3(0f, 2.85f, 0f);
            m_BonusCoinFX.Play();
        }

        public void AddBonusCoin(long bonusCoin)
        {
            // The local copy is the tween's start value. With a total of 1,000 and bonusCoin of
            // 500, the text counts from 1,000 to 1,500 over half a second. The field is updated at
            // once, so the next call adds on top of 1,500.
            long m_TweenWinCoin = m_BonusCoin;
            m_BonusCoin += bonusCoin;

            DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, m_BonusCoin, 0.5f)
                .OnUpdate(() => {
                    // "#,#0" puts in group separators, so 1500 shows as "1,500" and 0 still shows
                    // as "0".
                    m_BonusCoinText.text = m_TweenWinCoin.ToString("#,#0");
                });
        }

        public IEnumerator AddGrandBonusCoin(long bonusCoin, float delaytime, float duration)
        {
            // The total and the tween only change after the delay, so a caller can start this
            // alongside other work.
            yield return new WaitForSeconds(delaytime);

            long m_TweenWinCoin = m_BonusCoin;
            m_BonusCoin += bonusCoin;

            Tweener m_TweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, m_BonusCoin, duration)
                .OnUpdate(() => {
                    m_BonusCoinText.text = m_TweenWinCoin.ToString("#,#0");
                });
        }

        /// <summary>
        /// Size step from the last ChangeTopBgSize call; 0 means nothing is enlarged.
        /// </summary>
        int tempSizeNum = 0;
        public void ChangeTopBgIdleSize()
        {
            // Values outside 1 to 3, including 0, play no clip.
            switch (tempSizeNum)
            {
                case 1:
                    topBgAni.Play("TopLcd_Normal_SizeDown_0");
                    break;
                case 2:
                    topBgAni.Play("TopLcd_Normal_SizeDown_1");
                    break;
                case 3:
                    topBgAni.Play("TopLcd_Normal_SizeDown_2");
                    break;
            }
            // Reset so that a repeated call without a new ChangeTopBgSize plays nothing.
            tempSizeNum = 0;
        }

        public void ChangeTopBgSize(int sizeNum)
        {
            // Stored even when sizeNum is outside 1 to 3; in that case neither this method nor
            // ChangeTopBgIdleSize plays a clip.
            tempSizeNum = sizeNum;
            switch (sizeNum)
            {
                case 1:
                    topBgAni.Play("TopLcd_Normal_SizeUp_0");
                    break;
                case 2:
                    topBgAni.Play("TopLcd_Normal_SizeUp_1");
                    break;
                case 3:
                    topBgAni.Play("TopLcd_Normal_SizeUp_2");
                    break;
            }
        }

        public void SetRespinText(int respinCount, bool effectOn, bool anim = false)
        {
            if (anim)
            {
                // The tween runs from the current count to the target, and each step writes back
                // to m_RespinCount so the text follows it. OnComplete then sets the exact target;
                // for example, going from 1 to 3 shows 1, 2 and then 3.
                int tweenCount = m_RespinCount;
                DOTween.To(() => tweenCount, x => tweenCount = x, respinCount, 0.5f)
                    .OnUpdate(() =>
                    {
                        m_RespinCount = tweenCount;
                        // Counts above 3 are shown as 3, so a count of 5 displays "3".
                        m_RespinText.text = (m_RespinCount > 3) ? 3.ToString() : m_RespinCount.ToString();
                    })
                    .OnComplete(() => m_RespinCount = respinCount);
            }
            else
            {
                m_RespinCount = respinCount;
                m_RespinText.text = (m_RespinCount > 3) ? 3.ToString() : m_RespinCount.ToString();
            }

            if (effectOn)
            {
                if (b_FreeSpin)
                {
                    m_FreeBonusCountFX.Play();
                }
                else
                {
                    m_BonusCountFX.Play();
                }
                // The count sound plays whenever effectOn is set, in both free-spin and normal
                // mode.
                JALNEDOR.Sound.SoundManager.Instance.PlayFX(m_BonusCountSound.id, m_BonusCountSound.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            }
        }

        public void Init(JALNEDOR.Slot.BaseSlotModel model)
        {
            m_SlotModel = model;
            m_IsFirst = true;

            // List<ulong> does not override Equals, so DistinctUntilChanged only drops a
            // re-emission of the same list instance; a new list with equal values still updates
            // the counters. The subscription is disposed along with this game object.
            m_SlotModel.progs
                .AsObservable()
                .DistinctUntilChanged()
                .Subscribe((List<ulong> val) =>
                {
                    // m_Texts needs at least as many entries as the emitted list.
                    for (int i = 0; i < val.Count; i++)
                    {
                        m_Texts[i].SetNumber((long)val[i], !m_IsFirst);
                    }

                    if (m_IsFirst)
                    {
                        m_IsFirst = false;
                    }
                })
                .AddTo(gameObject);
        }
    }
}
