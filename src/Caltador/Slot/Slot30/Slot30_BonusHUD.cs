/*
 * Drives a slot bonus heads-up display that stays hidden until Init binds it to a slot model.
 * After that it mirrors the model's jackpot values onto the number counters and switches the info
 * LCD between a respin tab and an info tab by the model's mode string. OnSlotMachineEnter calls
 * Init with the parent machine's model, then reads the respin count every frame and writes it to
 * the text only when it changes. AddTo ties every subscription to this GameObject, so they end
 * when it is destroyed.
 */
using JALNEDOR;
using JALNEDOR.UI;
using JALNEDOR.Slot;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot30
{
    public class Slot30_BonusHUD : MonoBehaviour
    {
        [SerializeField] private GameObject m_Body;

        // Jackpot LCD
        [Header("Jackpot LCD")]
        [SerializeField] private AnimatedNumberCount[] m_Texts;

        // Info LCD
        [Header("Info LCD")]
        [SerializeField] private GameObject m_RespinTab;
        [SerializeField] private GameObject m_InfoTab;
        [SerializeField] private Text m_TxtRespinCnt;

        private BaseSlotModel m_SlotModel;
        /// <summary>
        /// Init resets this to true so that the first jackpot update after binding passes false to
        /// SetNumber; after that update it stays false.
        /// </summary>
        private bool m_IsFirst;

        private void Awake()
        {
            m_Body.SetActive(false);
        }

        public void Init(BaseSlotModel model)
        {
            m_Body.SetActive(true);
            m_SlotModel = model;
            m_IsFirst = true;

            m_SlotModel.progs.AsObservable()
                .DistinctUntilChanged()
                .Subscribe(val =>
                {
                    // Counters are matched to values by position, so val must not have more
                    // entries than m_Texts or the index runs out of range.
                    for (int i = 0; i < val.Count; i++)
                    {
                        // Reelset Start时，第一次刷新数字不播放runstop SFX
                        m_Texts[i].SetNumber((long)val[i], !m_IsFirst);
                    }

                    if (m_IsFirst)
                    {
                        m_IsFirst = false;
                    }
                })
                .AddTo(gameObject);


            m_SlotModel.mode.AsObservable()
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    // Any mode other than exactly "bonus", null included, shows the info tab.
                    SetInfoLCD(x == "bonus" ? 1 : 0);
                })
                .AddTo(gameObject);
        }

        private void SetInfoLCD(int index)
        {
            m_RespinTab.SetActive(index == 1);
            m_InfoTab.SetActive(index == 0);
        }

        // The slot's enter broadcast starts the HUD on the machine's model (the folder has no machine class to call Init);
        // the respin tab counts the respins left that each answer carries ("respin").
        private void OnSlotMachineEnter()
        {
            Init(GetComponentInParent<BaseSlotMachine>().model);
            // respin is read as a plain value, so it is polled once per frame;
            // DistinctUntilChanged keeps text writes to the first frame and to real changes.
            this.UpdateAsObservable().Select(_ => m_SlotModel.respin).DistinctUntilChanged().Subscribe(SetRespinText).AddTo(gameObject);
        }

        public void SetRespinText(int respinCount)
        {
            m_TxtRespinCnt.text = respinCount.ToString();
        }
    }
}
