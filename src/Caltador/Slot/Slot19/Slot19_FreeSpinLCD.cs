/*
 * Drives the free-spin counter bar. It moves itself under the bottom UI and plays a Spine start
 * animation with a delayed text fade when the machine enters free-spin mode. When the machine
 * leaves that mode, it plays an end animation and fades the text out. The two-digit count follows
 * the model's free-spin totals, and SetFreeSpinCount can also step it one unit per tenth of a
 * second. The same class opens the free-spin popup at each result that starts spins or adds more.
 */
using JALNEDOR;
using JALNEDOR.Slot;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Sound;
using Caltador.Scene;
using Spine;
using JALNEDOR.Popup;
using UniRx;
using UniRx.Triggers;

namespace Caltador.Slot.Slot19
{
    public class Slot19_FreeSpinLCD : MonoBehaviour
    {
        [SerializeField] private GameObject m_GoBody;
        [SerializeField] private SkeletonGraphic m_Skel;
        [SerializeField] private Text m_TxtFreeSpinCount;

        /// <summary>
        /// Holds the last state passed to Show; the mode subscription compares against it to skip
        /// calls that would repeat the current state.
        /// </summary>
        public bool IsShow { get; protected set; }

        public SFXAudioClipInfo freeBarSFX;
        public SFXAudioClipInfo freeCountSFX;

        private int m_FreeSpinCount;

        private const string POPUP_FREESPIN = "Slot19_FreespinPopup";
        private const float FREESPIN_POPUP_AUTOCLOSE_TIME = 3.5f;

        // The slot's enter broadcast joins the LCD and the free-spin popup to the machine. The LCD shows the spins left in
        // the free-spin mode; a result that starts free spins or adds more opens the popup as intro or retrigger (the
        // machine's own result popup ends them).
        private void OnSlotMachineEnter()
        {
            SlotMachine slot = GetComponentInParent<SlotMachine>();
            BaseSlotModel model = slot.model;
            // Registers the popup prefab from the machine's asset bundle under POPUP_FREESPIN, so
            // the result handler below can open it by that key.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot19_FreespinPopup>(POPUP_FREESPIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_FREESPIN));
            // Init runs before the subscriptions, so the bar is already parented and hidden before
            // any mode value reaches Show.
            Init();
            // Maps each mode to whether it is the free-spin mode; the Where drops a value equal to
            // IsShow, so a bar that is already hidden is not hidden again.
            model.mode.Select(mode => mode == slot.freespinMode).DistinctUntilChanged().Where(free => free != IsShow).Subscribe(free => Show(free)).AddTo(gameObject);
            // Both counters feed the same remainFreeSpins value, so a change to either one
            // refreshes the text.
            model.freeSpins.Subscribe(_ => SetValue(model.remainFreeSpins)).AddTo(gameObject);
            model.freeSpinCount.Subscribe(_ => SetValue(model.remainFreeSpins)).AddTo(gameObject);
            // Baseline for the retrigger amount: captured here and reset at each popup, so the
            // closure always holds the total seen at the last popup.
            int freeSpins = model.freeSpins.Value;
            // Polls the machine state every frame but passes only a change into ResultState, so
            // one result opens the popup once.
            this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged()
                .Where(state => state == SlotState.ResultState && (model.isFreeSpinStart.Value || model.isExtraFreeSpinStart.Value))
                .Subscribe(_ =>
                {
                    Slot19_FreePopupType type = model.isFreeSpinStart.Value ? Slot19_FreePopupType.INTRO : Slot19_FreePopupType.RETRIGGER;
                    // Intro shows the whole total; retrigger shows only the added spins. For
                    // example, a total of 15 after a baseline of 10 shows 5.
                    ulong value = (ulong)(model.freeSpins.Value - (type == Slot19_FreePopupType.RETRIGGER ? freeSpins : 0));
                    freeSpins = model.freeSpins.Value;
                    GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot19_FreespinPopup>(POPUP_FREESPIN, popup => popup.Init(value, type, FREESPIN_POPUP_AUTOCLOSE_TIME));
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 초기화
        /// </summary>
        public void Init()
        {
            var gameScene = Scene.Scene.runningScene as GameScene;
            transform.SetParent(gameScene.slotUI.bottomUI.transform, false);
            transform.SetAsLastSibling();
            transform.localPosition = new Vector3(0, 137.5f, 0);
            m_Skel.Initialize(false);
            // The text starts fully transparent, and Show fades it in after its own delay.
            m_TxtFreeSpinCount.color = new Color(1, 1, 1, 0);
            m_GoBody.SetActive(false);
        }

        /// <summary>
        /// 보여주거나 숨기기
        /// </summary>
        public void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;

            m_GoBody.SetActive(bShow);

            if (IsShow)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(freeBarSFX.id, freeBarSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                m_Skel.AnimationState.ClearTracks();
                m_Skel.AnimationState.SetAnimation(0, "1_Start", false);
                m_TxtFreeSpinCount.gameObject.SetActive(true);
                // The one-second delay lets the start animation play before the number appears.
                m_TxtFreeSpinCount.DOFade(1, .5f).SetDelay(1f);

            }
            else
            {
                m_Skel.AnimationState.SetAnimation(0, "2_End", false);
                // The text is hidden and the skeleton reset only after the half-second fade
                // completes.
                m_TxtFreeSpinCount.DOFade(0, 0.5f).OnComplete(() =>
                {
                    m_TxtFreeSpinCount.gameObject.SetActive(false);
                    m_Skel.Initialize(false);
                });
            }
        }

        /// <summary>
        /// Freespin 횟수 표시 갱신
        /// </summary>
        public IEnumerator SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            if (bAnim)
            {
                yield return StartCoroutine(FreeCountCoroutine(freeCount));
            }
            else
            {
                SetValue(freeCount);
                yield return null;
            }
        }

        private void SetValue(int freeCount)
        {
            m_FreeSpinCount = freeCount;
            // Pads single digits with a leading zero, so 7 shows as 07 and 12 shows as 12.
            m_TxtFreeSpinCount.text = (m_FreeSpinCount < 10 ? "0" : string.Empty) + m_FreeSpinCount.ToString();
        }

        private IEnumerator FreeCountCoroutine(int freeCount)
        {
            int rnd = 0;
            // Steps from the shown count toward the target one unit every 0.1 s with a tick sound.
            // For example, going from 8 to 11 takes three steps and shows 09, 10, 11.
            var addValue = freeCount - m_FreeSpinCount;
            var addCount = Mathf.Abs(addValue);
            while (rnd < addCount)
            {
                if (addValue < 0)
                {
                    m_FreeSpinCount--;
                }
                else
                {
                    m_FreeSpinCount++;
                }
                m_TxtFreeSpinCount.text = (m_FreeSpinCount < 10 ? "0" : string.Empty) + m_FreeSpinCount.ToString();
                GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                yield return new WaitForSeconds(.1f);
                rnd++;
            }
        }
    }
}
