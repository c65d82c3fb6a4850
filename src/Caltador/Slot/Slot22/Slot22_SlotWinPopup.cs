/*
 * Plays a tiered win popup: it counts the win up from zero, scales the body up and steps through
 * tier animations from the lowest up to the one for the given win type, then fades out and closes.
 * Init stores the amount, tier and close callback and starts the show coroutine, which runs the
 * count-up as a second coroutine in parallel. Tier data and tier animators are both indexed by the
 * win type's numeric value minus one. OnClickSkip stops both coroutines and replaces the rest of
 * the show with a timed sequence that jumps to the final tier and closes.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot22
{
    public class Slot22_SlotWinPopup : JALNEDOR.Popup.Popup
    {
        /// <summary>
        /// Timings and sound for one tier, read at the same index as m_WinTypeAnims.
        /// </summary>
        [Serializable]
        public class WinTypeDpInfo
        {
            public WinType winType;
            [Space]
            public float startDuration;
            [Space]
            public float idleDuration;
            [Space]
            public float endDelay;
            public float endDuration;
            [Space]
            public SFXAudioClipInfo winSFX;
            public float winDuration;
            [Space]
            public float coinUpDuration;
        }

        public WinTypeDpInfo[] winTypeDpInfo;

        [SerializeField]
        private GameObject m_Body;

        [SerializeField]
        private Animator[] m_WinTypeAnims;

        [Space]
        [SerializeField] private Text m_NormalWincoinText;
        /// <summary>
        /// The text that is actually driven; Init points it at m_NormalWincoinText.
        /// </summary>
        private Text m_WincoinText;

        [Space]
        [SerializeField] private ParticleSystem m_coinPopping;

        [Space]
        [SerializeField] private Button m_SkipButton;

        public SFXAudioClipInfo skipSFX;

        private DG.Tweening.Tweener m_PopupScaleTween;
        private DG.Tweening.Tweener m_TweenCoin;
        private ulong m_WinCoin;
        private int m_multiplier;
        private WinType m_WinType;
        private System.Action m_OnCloseCallback;

        private void Awake()
        {
            m_SkipButton.gameObject.SetActive(false);
            m_NormalWincoinText.gameObject.SetActive(false);
            m_Body.SetActive(false);
        }

        public void Init(ulong totalWinCoin, WinType winType, int multiplier, Action onCloseCallback = null)
        {
            base.Init();

            m_OnCloseCallback = onCloseCallback;

            m_WinCoin = totalWinCoin;
            m_WinType = winType;
            m_multiplier = multiplier;

            m_WincoinText = m_NormalWincoinText;

            // Stopping coroutines first means a second Init restarts the show rather than running
            // two at once.
            StopAllCoroutines();
            StartCoroutine(ShowAnimationCoroutine());
        }

        /// <summary>
        /// The callback runs each time Close runs, so both the normal end of the show and the skip
        /// path reach it.
        /// </summary>
        public override void Close()
        {
            SetActiveAllWinType(false);
            m_Body.SetActive(false);
            base.Close();

            if (m_OnCloseCallback != null)
            {
                m_OnCloseCallback();
            }
        }

        /// <summary>
        /// UI 초기화
        /// </summary>
        private void RefreshUI()
        {
            SetActiveAllWinType(false);
            m_WincoinText.DOFade(0, 0);
            m_Body.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Tweens a local counter from 0 to m_WinCoin over coinUpDuration and writes it with
        /// thousands separators, so 1234567 shows as 1,234,567. The skip button is hidden once the
        /// count-up time has passed.
        /// </summary>
        private IEnumerator UpdateWincoin(ulong winCoin, WinTypeDpInfo winTypeDp)
        {
            var duration = winTypeDp.coinUpDuration;
            var m_TweenWinCoin = (ulong)0;

            m_WincoinText.gameObject.SetActive(true);

            m_TweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, m_WinCoin, duration)
                            .OnStart(() => { m_WincoinText.text = 0.ToString(); })
                            .OnUpdate(() => { m_WincoinText.text = $"{m_TweenWinCoin.ToString("#,#0")}"; });

            yield return new WaitForSeconds(duration);

            m_SkipButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }

        private IEnumerator ShowAnimationCoroutine()
        {
            // Win type value 1 maps to index 0; the value decides how many tiers are played and
            // which one ends the show.
            var winTypeNum = ((int)m_WinType) - 1;

            m_Body.transform.localScale = Vector3.one;
            m_Body.SetActive(true);

            RefreshUI();
            m_WincoinText.DOFade(1, 1.5f);

            var scaleValue = 1.1f;
            // The scale-up lasts as long as the count-up, so both finish together.
            m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, winTypeDpInfo[winTypeNum].coinUpDuration);

            StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[winTypeNum]));

            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(winTypeDpInfo[winTypeNum].winSFX.id, winTypeDpInfo[winTypeNum].winSFX.audioClip);


            // Each tier up to and including the target is shown in turn, one animator at a time,
            // after its startDuration, and held for its idleDuration.
            for (int i = 0; i <= winTypeNum; i++)
            {
                yield return new WaitForSeconds(winTypeDpInfo[i].startDuration);

                SetActiveAllWinType(false);
                m_WinTypeAnims[i].gameObject.SetActive(true);

                var psEmission = m_coinPopping.emission;
                // Coin emission doubles per tier: 20 at index 0, 40 at 1, 80 at 2.
                psEmission.rateOverTime = ((int)Mathf.Pow(2, ((i + 1)))) * 10;
                // The skip button appears only once the first tier shows.
                if (i == 0)
                {
                    m_SkipButton.gameObject.SetActive(true);
                }
                yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);
            }

            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDelay);
            m_WinTypeAnims[winTypeNum].SetTrigger("End");
            m_WincoinText.DOFade(0, winTypeDpInfo[winTypeNum].endDuration); //CurrencyText fade out

            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDuration);
            m_WincoinText.gameObject.SetActive(false);

            Close();
        }


        private void SetActiveAllWinType(bool isOn)
        {
            foreach (Animator anim in m_WinTypeAnims)
            {
                anim.gameObject.SetActive(isOn);
            }
        }

        public void OnClickSkip()
        {
            m_SkipButton.gameObject.SetActive(false);
            StopAllCoroutines();

            // Killing the scale tween and setting the scale to 1.1 at once puts the body where the
            // normal show would have ended.
            m_PopupScaleTween.Kill();

            var winTypeNum = ((int)m_WinType) - 1;

            var scaleValue = 1.1f;
            this.m_Body.transform.localScale = new Vector2(scaleValue, scaleValue);

            // The skip sequence first shows only the target tier, stops the counter and prints the
            // full amount, sets that tier's coin rate and swaps the win sound for the skip sound.
            // It then triggers End and fades the text, and finally waits endDuration, hides the
            // text and closes.
            Sequence seq = DOTween.Sequence();
            seq.Append(1.5f, () =>
            {
                SetActiveAllWinType(false);

                m_WinTypeAnims[winTypeNum].gameObject.SetActive(true);

                m_TweenCoin.Kill();
                m_WincoinText.text = $"{m_WinCoin.ToString("#,#0")}";

                var psEmission = m_coinPopping.emission;
                psEmission.rateOverTime = ((int)Mathf.Pow(2, ((winTypeNum + 1)))) * 10;
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.StopFX(winTypeDpInfo[winTypeNum].winSFX.id);
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(skipSFX.id, skipSFX.audioClip);
            }).Append(winTypeDpInfo[winTypeNum].endDuration, () =>
            {
                m_WinTypeAnims[winTypeNum].SetTrigger("End");
                m_WincoinText.DOFade(0, winTypeDpInfo[winTypeNum].endDuration);
            }).AppendInterval(winTypeDpInfo[winTypeNum].endDuration).OnComplete(() =>
            {
                m_WincoinText.gameObject.SetActive(false);
                Close();
            });
        }
    }
}
