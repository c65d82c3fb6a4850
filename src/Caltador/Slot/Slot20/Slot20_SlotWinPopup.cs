/*
 * Shows a win popup whose stages, sounds and timings depend on the win type, with a coin counter
 * that rises to the total. Init stores the amount and type, then restarts ShowAnimationCoroutine.
 * That coroutine starts the scale tween, the UpdateWincoin counter and the sounds, steps through
 * the win-type animators and ends by calling Close. OnClickSkip stops the coroutines and tweens,
 * shows the final type and amount at once, and queues the closing steps on a DOTween sequence that
 * also ends in Close. Both paths read winTypeDpInfo and m_WinTypeAnims at the same index.
 */
using System;
using System.Collections;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    public class Slot20_SlotWinPopup : JALNEDOR.Popup.Popup
    {
        /// <summary>
        /// Per-type timing and sound, in seconds. ShowAnimationCoroutine reads the start and idle
        /// durations of every type up to the current one, but the other values only for the current
        /// one.
        /// </summary>
        [Serializable]
        public class WinTypeDpInfo
        {
            public WinType              winType;
            [Space(5f)]
            public float                startDuration;
            [Space(5f)]
            public float                idleDuration;
            [Space(5f)]
            public float                endDelay;
            public float                endDuration;
            [Space(5f)]
            public SFXAudioClipInfo     winSFX;
            public float                winDuration;
            [Space(5f)]
            public float                coinUpDuration;
        }

        [SerializeField]
        private GameObject          m_Body;
        [SerializeField]
        private Animator[]          m_WinTypeAnims;
        [SerializeField]
        private Text                m_WincoinText;
        [SerializeField]
        private Button              m_SkipButton;

        [Space(10f)]
        public SFXAudioClipInfo     skipSFX;
        public SFXAudioClipInfo     popupSFX;
        public SFXAudioClipInfo     popupCloseSFX;

        [Space(10f)]
        public WinTypeDpInfo[]      winTypeDpInfo;

        private Tweener             m_PopupScaleTween = null;
        private Tweener             m_TweenCoin = null;
        private ulong               m_WinCoin;
		private WinType				m_WinType;
        
        private Action              m_OnCloseCallback = null;


        void Awake()
        {
            m_SkipButton.gameObject.SetActive(false);
            m_WincoinText.gameObject.SetActive(false);
            m_Body.SetActive(false);
        }

        public void Init(ulong totalWinCoin, WinType winType, Action onCloseCallback=null)
        {
            base.Init();
            m_OnCloseCallback = onCloseCallback;
            m_WinCoin = totalWinCoin;
            m_WinType = winType;

            // Stopping earlier coroutines first keeps a repeated Init from running two show
            // sequences on the same objects.
            StopAllCoroutines();
            StartCoroutine(ShowAnimationCoroutine());
        }

        public override void Close()
        {
			// Every win-type animator and the body are hidden before the base close, so the next
			// Init starts from a hidden state.
			SetActiveAllWinType(false);
			m_Body.SetActive(false);
            base.Close();
            if(m_OnCloseCallback != null)
                m_OnCloseCallback();
        }

        private void RefreshUI()
        {
            SetActiveAllWinType(false);
			// A zero-length fade sets the text alpha to 0 at once, so the fade-in that follows
			// starts from transparent.
			m_WincoinText.DOFade(0f, 0f);
            m_Body.transform.localScale = Vector3.one;
        }

        private IEnumerator UpdateWincoin(ulong winCoin, WinTypeDpInfo winTypeDp)
        {
            float duration = winTypeDp.coinUpDuration;

            // The tween drives this local through the getter and setter closures, and OnUpdate
            // formats it; "#,#0" adds group separators, e.g. 12345 shows as "12,345".
            ulong m_TweenWinCoin = 0;
            m_TweenCoin = DOTween.To(()=> m_TweenWinCoin, x=> m_TweenWinCoin = x, m_WinCoin, duration)
                .OnStart(() =>
                {
                    m_WincoinText.text = "0";
                })
                .OnUpdate(() =>
                {
                    m_WincoinText.text = m_TweenWinCoin.ToString("#,#0");    
                });

            // Runs as its own coroutine, so the show sequence does not wait here; skip is hidden
            // only once counting is done.
            yield return new WaitForSeconds(duration);
            m_SkipButton.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.3f);
        }

        private IEnumerator ShowAnimationCoroutine()
        {
            // WinType values are taken to start at 1; a type of value 3 gives index 2, and the
            // loop below then shows animators 0, 1 and 2 in turn.
            int winTypeNum = (int)m_WinType - 1;
            m_Body.transform.localScale = Vector3.one;
            m_Body.SetActive(true);
            m_WincoinText.gameObject.SetActive(true);
            RefreshUI();
			m_WincoinText.DOFade(1f, 1.5f);
            float scaleValue = 1.1f;
            // The body grows to 1.1 over the coin-count time, so the scale and the counter finish
            // together.
            m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, winTypeDpInfo[winTypeNum].coinUpDuration);

            StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[winTypeNum]));

            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(winTypeDpInfo[winTypeNum].winSFX.id, winTypeDpInfo[winTypeNum].winSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            
			// Only one animator is active at a time; each earlier type plays its start and idle
			// time before the next replaces it.
			for(int i = 0; i <= winTypeNum; ++i)
            {
                int currentNum = i;
                SetActiveAllWinType(false);
                m_WinTypeAnims[i].gameObject.SetActive(true);

                // Skip appears with the first stage and is hidden again when the counter finishes
                // or skip is pressed.
                if(i == 0)
                    m_SkipButton.gameObject.SetActive(true);
                
                yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);
                yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);
            }
            
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDelay);

            // The fade and the wait that follow use the same endDuration, so the text is
            // transparent before it is hidden and Close runs.
            m_WinTypeAnims[winTypeNum].SetTrigger("End");
            m_WincoinText.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDuration);

            m_WincoinText.gameObject.SetActive(false);
            Close();
        }

        private void SetActiveAllWinType(bool isOn)
        {
            foreach(Animator anim in m_WinTypeAnims)
            {
                anim.gameObject.SetActive(isOn);
            }
        }

        public void OnClickSkip()
        {
            m_SkipButton.gameObject.SetActive(false);
            // Stops both ShowAnimationCoroutine and UpdateWincoin, so neither can still call Close
            // or change the skip button later.
            StopAllCoroutines();
            m_PopupScaleTween.Kill();
            int winTypeNum = (int)m_WinType - 1;
            // Matches the end value of the scale tween that was just killed.
            m_Body.transform.localScale = new Vector2(1.1f, 1.1f);

            Sequence seq = DOTween.Sequence();
            seq.Append(1.5f, () =>
            {
                SetActiveAllWinType(false);
                // Only the final type's animator is shown, skipping any intermediate stages.
                m_WinTypeAnims[winTypeNum].gameObject.SetActive(true);
                // The counter tween is killed before the full amount is written, so a late
                // OnUpdate cannot overwrite it.
                m_TweenCoin.Kill();
                m_WincoinText.text = m_WinCoin.ToString("#,#0");
                // Stops the win sound started in ShowAnimationCoroutine before the skip sound
                // plays.
                GameObjectSingleton<SoundManager>.Instance.StopFX(winTypeDpInfo[winTypeNum].winSFX.id, false, 0.3f);
                GameObjectSingleton<SoundManager>.Instance.PlayFX(skipSFX.id, skipSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            });
            // The closing fade lasts endDuration, and a further interval of the same length lets
            // it finish before OnComplete calls Close.
            seq.Append(winTypeDpInfo[winTypeNum].endDuration, () =>
            {
                m_WinTypeAnims[winTypeNum].SetTrigger("End");
                m_WincoinText.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);
                GameObjectSingleton<SoundManager>.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            });
            seq.AppendInterval(winTypeDpInfo[winTypeNum].endDuration);
            seq.OnComplete(() =>
            {
                m_WincoinText.gameObject.SetActive(false);
                Close();
            });
        }
    }
}
