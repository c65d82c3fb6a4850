/*
 * Runs the free-spin collect board of four poster items. Entering free-spin mode resets the
 * counters and slides the posters in. Each free-spin result gathers the marked symbols, flies them
 * into the first unfilled posters that the running total unlocks, and raises a collect count
 * capped at 16. A poster filling up runs FullEvent, which moves the character and gold badge to
 * the next poster and sets a flag that makes FillGauge wait for a collect popup. Leaving the mode
 * hides the posters.
 */
using Spine;
using System;
using UnityEngine;
using System.Collections;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using Caltador.Scene;
using Animation = Spine.Animation;
using Caltador.Slot.Slot19;
using JALNEDOR.Popup;
using UniRx;
using UniRx.Triggers;

namespace Caltador.Slot.Slot19
{
    public class Slot19_FreespinHUD : MonoBehaviour
    {
        #region Constants

        private const string POPUP_COLLECT = "Slot19_CollectPopup";
        private const float COLLECT_POPUP_AUTOCLOSE_TIME = 2.5f;
        #endregion

        #region ========= Value ========= //
        [Header("- UI")]
        [SerializeField] private GameObject m_Body;
        [SerializeField] private Slot19_WantedItem[] m_WantedItems;
        [SerializeField] private Image m_FlagImage;
        [SerializeField] private Text m_TxtCollectCount;

        [Header("- Sounds")]
        public SFXAudioClipInfo h1gFireSFX;
        public AudioSource fillSFX;

        [Header("- Values")]
        public Vector3[] hideUnitsPos;
        public Vector3[] showUnitsPos;
        public AnimationCurve showAnimCurve;

        /// <summary>
        /// Number shown in the collect text, capped at 16 by AddCollectText.
        /// </summary>
        private int m_CurFillCount = 0;
        /// <summary>
        /// Running total of symbols collected in this session; it is passed to every Fill call and
        /// drives GetRound.
        /// </summary>
        private int m_FillCount = 0;
        /// <summary>
        /// Number of posters completed. It is also the index of the poster that gets the character
        /// and gold badge, and one more than the collect popup index.
        /// </summary>
        private int m_FullCount = 0;
        /// <summary>
        /// Awake adds FullEvent to this delegate, which is handed to each poster's Fill, so any
        /// other handler added here runs alongside it.
        /// </summary>
        public Action m_FullCallback;

        /// <summary>
        /// Set by FullEvent and consumed at the end of FillGauge to open one collect popup.
        /// </summary>
        private bool m_IsStageUp = false;

        /// <summary>
        /// Set after a re-entry refill so the next FillGauge drops any stage-up that refill raised
        /// instead of opening a popup for it.
        /// </summary>
        private bool m_reentry = false;

        #endregion

        /// <summary>
        /// FullEvent is added once here, so repeated Init calls do not stack it on the callback.
        /// </summary>
        private void Awake()
        {
            HideWantedUnits();

            m_FullCallback += FullEvent;
        }

        /// <summary>
        /// 숨기기
        /// </summary>
        public void Close()
        {
            m_Body.SetActive(false);
            HideWantedUnits();
        }

        /// <summary>
        /// 초기화
        /// </summary>
        public IEnumerator Init()
        {
            m_reentry = false;

            Sequence seq = DOTween.Sequence();

            // Release zeroes the counters and every poster before they slide in, so a new session
            // starts from an empty board.
            Release();

            m_Body.SetActive(true);

            SetCollectText(0);

            yield return StartCoroutine(ShowWantedUnits());

            // With m_FullCount at 0 after Release, these calls put the character and gold badge on
            // the first poster.
            ChangeCharacter();
            RefreshGoldBadge();
        }

        private IEnumerator ShowWantedUnits()
        {
            m_FlagImage.gameObject.SetActive(true);

            m_TxtCollectCount.DOFade(1, 1);
            yield return new WaitForSeconds(0.5f);

            // Indexes 0 to 3, so m_WantedItems and showUnitsPos need at least four entries. Each
            // poster's progress appears 0.2 s after its slide starts.
            for (int i = 0; i < 4; i++)
            {
                m_WantedItems[i].transform.DOLocalMove(showUnitsPos[i], 0.15f).SetEase(showAnimCurve);
                fillSFX.volume = GameObjectSingleton<SoundManager>.Instance.FxVolume;
                fillSFX.Play();
                yield return new WaitForSeconds(0.2f);
                m_WantedItems[i].SetActiveProgress(true);
            }
        }

        /// <summary>
        /// Polls each frame until the popup's close callback sets isDone. That callback fires after
        /// the auto-close delay, before the popup's own close animation ends.
        /// </summary>
        private IEnumerator OpenCollectPopup(int popupIndex)
        {
            var isDone = false;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot19_CollectPopup>(POPUP_COLLECT,
            x => x.Init(popupIndex, COLLECT_POPUP_AUTOCLOSE_TIME, () => isDone = true));

            while (!isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 몇번째 round인지
        /// </summary>
        /// <param name="fillCount">채워줄 H1 개수 ex)1~13</param>
        /// <returns>1~4</returns>
        private int GetRound(int fillCount)
        {
            // Each group of four collected symbols unlocks one more poster: 1–4 gives 1, 5–8 gives
            // 2, 9–12 gives 3, and 13 or more gives 4. Zero or a negative count also gives 1.
            if (fillCount <= 4)
            {
                return 1;
            }

            if (fillCount > 4 && fillCount <= 8)
            {
                return 2;
            }

            if (fillCount > 8 && fillCount <= 12)
            {
                return 3;
            }

            return 4;
        }

        private void AddCollectText(int fillCount)
        {
            m_CurFillCount += fillCount;

            // Capped at 16, the most that four posters taking four symbols each can hold.
            if(m_CurFillCount >= 16)
            {
                m_CurFillCount = 16;
            }

            SetCollectText(m_CurFillCount);
        }

        #region Callback Event

        private void FullEvent()
        {
            // The count rises first, so ChangeCharacter and RefreshGoldBadge target the next
            // poster. After the fourth poster is full, the bound check skips the character and no
            // poster keeps a gold badge.
            m_FullCount++;
            ChangeCharacter();
            RefreshGoldBadge();

            m_IsStageUp = true;
        }

        #endregion

        private void ChangeCharacter()
        {
            if (m_FullCount < m_WantedItems.Length)
            {
                m_WantedItems[m_FullCount].SetActiveChar(true);
            }
        }

        private void RefreshGoldBadge()
        {
            for (int i = 0; i < m_WantedItems.Length; i++)
            {
                if (i == m_FullCount)
                {
                    m_WantedItems[i].SetActiveGoldBadge(true);
                }
                else
                {
                    m_WantedItems[i].SetActiveGoldBadge(false);
                }
            }
        }

        private void SetCollectText(int fillCount)
        {
            m_TxtCollectCount.text = fillCount.ToString();
        }

        /// <summary>
        /// 심볼받아서 게이지 채우기
        /// </summary>
        /// <param name="h1gSymbols">심볼 담긴 배열</param>
        public IEnumerator FillGauge(Queue<Symbol> h1gSymbols)
        {
            // Counts every queued symbol, including any that no unlocked poster has room for.
            int fillValue = h1gSymbols.Count;

            m_FillCount += fillValue;

            // For example, a total of 6 gives round 2, so only posters 0 and 1 may take symbols
            // even if more are queued.
            int round = GetRound(m_FillCount);

            // After a re-entry refill, any stage-up that refill raised is dropped here, so only
            // posters filled by this call open a popup.
            if(m_reentry == true)
            {
                m_reentry = false;
                m_IsStageUp = false;
            }

            bool isFill = false;

            for (int i = 0; i < round; i++)
            {
                if (m_WantedItems[i].isFull == false)
                {
                    // Puts a one-second pause before each poster after the first one filled in
                    // this call.
                    if(isFill)
                    {
                        yield return new WaitForSeconds(1f);
                    }

                    // Room left in this poster; for example, a curCount of 1 lets it take three
                    // symbols.
                    int symbolCount = 4 - m_WantedItems[i].curCount;
                    int curGaugeCount = 0;
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(h1gFireSFX.id, h1gFireSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                    for (int j = 0; j < symbolCount; j++)
                    {
                        if (h1gSymbols.Count > 0)
                        {
                            var item = h1gSymbols.Dequeue();
                            // SendMessage calls a SetTarget method on the symbol's components if
                            // one exists; DontRequireReceiver avoids an error when none does.
                            item.SendMessage("SetTarget", m_WantedItems[i].transform.position, SendMessageOptions.DontRequireReceiver);
                            item.SetState(SymbolState.ETC_1);
                            curGaugeCount++;
                        }
                    }

                    // Fill receives the running total, not this call's count, together with the
                    // callback that can run FullEvent.
                    m_WantedItems[i].Fill(m_FillCount, m_FullCallback);

                    AddCollectText(curGaugeCount);

                    isFill = true;
                }
            }

            // Symbols beyond the room in the unlocked posters are disabled instead of flown.
            if (h1gSymbols.Count > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(h1gFireSFX.id, h1gFireSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

                foreach (Symbol symbol in h1gSymbols)
                {
                    symbol.SendMessage("SetDisable", SendMessageOptions.DontRequireReceiver);
                    symbol.SetState(SymbolState.ETC_1);
                }
            }

            // Only one popup opens per call even if several posters filled, and it uses the last
            // completed poster's index.
            if (m_IsStageUp == true)
            {
                yield return new WaitForSeconds(1f);

                yield return StartCoroutine(OpenCollectPopup(m_FullCount - 1));

                m_IsStageUp = false;
            }
        }

        /// <summary>
        /// 재진입시
        /// </summary>
        public IEnumerator ReentryFillGauge(int h1gCount)
        {
            // Refills the board from a stored count without flying any symbols, with a 0.15 s gap
            // between posters.
            m_FillCount += h1gCount;

            int round = GetRound(m_FillCount);

            for (int i = 0; i < round; i++)
            {
                if (m_WantedItems[i].isFull == false)
                {
                    m_WantedItems[i].Fill(m_FillCount, m_FullCallback);
                    yield return new WaitForSeconds(.15f);
                }
            }

            // m_CurFillCount is 0 right after Init, so this shows the whole total, capped at 16.
            AddCollectText(m_FillCount);

            m_reentry = true;
        }

        // The folder has no machine class: the slot's enter broadcast joins the posters to the machine. The free-spin mode
        // shows them (a re-entry refills the count the enter answer's extras carry); each free-spin result sends the H1G
        // symbols its extras mark, cell by cell, to the posters.
        private void OnSlotMachineEnter()
        {
            SlotMachine slot = GetComponentInParent<SlotMachine>();
            BaseSlotModel model = slot.model;
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot19_CollectPopup>(POPUP_COLLECT, PopupOptions.New(model.assetBundleName, fileName: POPUP_COLLECT));
            // Only a session resumed during free spins takes a count from enterExtras[0];
            // otherwise 0 gives a fresh board.
            int reentryCount = model.isFreeSpin.Value && model.enterExtras != null && model.enterExtras.Count > 0 ? (int)model.enterExtras[0] : 0;
            model.mode.DistinctUntilChanged().Subscribe(mode =>
            {
                if (mode == slot.freespinMode) StartCoroutine(Open(reentryCount));
                else if (m_Body.activeSelf) Close();
                // Cleared after the first mode value, so later entries into free-spin mode start
                // empty.
                reentryCount = 0;
            }).AddTo(gameObject);
            // Passes once per change into ResultState, and only for a free-spin result that
            // carries extras.
            this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged()
                .Where(state => state == SlotState.ResultState && model.spinResult.Value.freeIndex > 0 && model.spinResult.Value.extras != null)
                .Subscribe(_ =>
                {
                    List<long> extras = model.spinResult.Value.extras;
                    Queue<Symbol> h1gSymbols = new Queue<Symbol>();
                    for (int i = 0; i < extras.Count; i++)
                    {
                        // extras is the reel grid read row by row, and a nonzero entry marks that
                        // cell's symbol. For example, with 5 columns, index 7 is reel 2, row 1.
                        if (extras[i] != 0) h1gSymbols.Enqueue(slot.reelController.GetReel(i % model.reelColumn).GetSymbol(i / model.reelColumn));
                    }
                    if (h1gSymbols.Count > 0) StartCoroutine(FillGauge(h1gSymbols));
                }).AddTo(gameObject);
        }

        /// <summary>
        /// The board reset and slide-in finish before any re-entry refill starts.
        /// </summary>
        private IEnumerator Open(int h1gCount)
        {
            yield return StartCoroutine(Init());
            if (h1gCount > 0) yield return StartCoroutine(ReentryFillGauge(h1gCount));
        }

        private void Release()
        {
            m_CurFillCount = 0;
            m_FillCount = 0;
            m_FullCount = 0;
            m_IsStageUp = false;

            // Like HideWantedUnits, this indexes four posters, so the arrays need at least four
            // entries.
            for (int i = 0; i < 4; i++)
            {
                m_WantedItems[i].Release();
            }
        }

        private void HideWantedUnits()
        {
            m_FlagImage.gameObject.SetActive(false);
            m_TxtCollectCount.color = new Color(1, 1, 1, 0);

            for (int i = 0; i < 4; i++)
            {
                m_WantedItems[i].transform.localPosition = hideUnitsPos[i];
                m_WantedItems[i].SetActiveProgress(false);
            }
        }
    }
}
