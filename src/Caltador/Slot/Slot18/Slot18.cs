/*
 * While m_IsMinigame is set, the machine's state coroutines run a respin minigame instead of the
 * base flow. RespinCoroutine, or entering the slot with a pending respin trigger, calls
 * StartMinigame. From then on IdleState spins by itself, and Spin requests the next result while
 * the minigame reels turn. SpinState waits for those reels to stop, and ResultState either
 * continues the round or ends it. The round ends once a result no longer carries the respin
 * trigger: the bonus effects play, the minigame is hidden, any big win is shown, and the win is
 * paid or passed to free spins. With the flag clear, each override runs the base behaviour.
 */
using System.Collections;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using LitJson;
using UnityEngine;

namespace Caltador.Slot.Slot18
{
    /// <summary>
    /// A 5x3 machine whose bonus symbols (2048 and up) start a respin round on the minigame's
    /// fifteen one-row reels (strip set 2): bonus symbols stick there while the respins last, and
    /// at the end every award is counted and a grand jackpot (payline -2) opens its popup.
    /// </summary>
    public class Slot18 : CALTADORSlotMachine
    {
        const string POPUP_SLOTWIN = "Slot18_SlotWinPopup";

        /// <summary>
        /// Bet multiples shown on bonus symbols whose value the result does not give.
        /// </summary>
        public readonly int[] BONUS_MULTIPLY_VALUES = { 1, 2, 3, 4, 5, 6, 8, 10, 15, 20 };

        [SerializeField] Slot18_Minigame m_Minigame;
        [SerializeField] Slot18_JackpotHUD m_JackpotHUD;
        [SerializeField] Slot18_SpinSFXPlayer m_SpinSFXPlayer;
        public SFXAudioClipInfo minigameStopSFX;
        public SFXAudioClipInfo minigameStickySFX;

        /// <summary>
        /// Set by StartMinigame and cleared near the end of ResultState; every state override and
        /// Spin check it to choose between the minigame and the base flow.
        /// </summary>
        bool m_IsMinigame;
        /// <summary>
        /// Respin count after the previous minigame result, compared with the new count to tell
        /// when a new sticky symbol refilled it.
        /// </summary>
        int m_PrevRespin;

        /// <summary>
        /// Read straight from the model, so it needs no state of its own.
        /// </summary>
        public bool isFreeSpin { get { return model.isFreeSpin.Value; } }

        protected override void OnSlotMachineEnter()
        {
            PopupManager.Instance.AddPopupCache<Slot18_SlotWinPopup>(POPUP_SLOTWIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_SLOTWIN), true);
            m_JackpotHUD.Init(model);
            // Kept hidden until a respin round starts.
            m_Minigame.gameObject.SetActive(false);

            base.OnSlotMachineEnter();

            // Re-entry into a respin round: the minigame is rebuilt from the entry extras.
            if (model.isRespinTrigger)
            {
                StartMinigame();
            }
        }

        protected override void OnSlotMachineExit()
        {
            PopupManager.Instance.RemovePopupCache(POPUP_SLOTWIN);
            base.OnSlotMachineExit();
        }

        void StartMinigame()
        {
            m_IsMinigame = true;
            // Baseline for the refill check in ResultState.
            m_PrevRespin = model.respin;
            m_Minigame.gameObject.SetActive(true);
            m_Minigame.Play();
            m_JackpotHUD.SetRespinText(model.respin, false);
        }

        protected override IEnumerator IdleState()
        {
            if (!m_IsMinigame)
            {
                yield return StartCoroutine(base.IdleState());
                yield break;
            }

            // Respins play by themselves, one after another.
            yield return null;
            // Starts the next respin and sets SpinState directly, so the round moves on without a
            // click.
            Spin();
            m_State = SlotState.SpinState;
        }

        public override void Spin(bool enableAutoPay, JsonData jsonData, int reelIndexFlag, System.Action<bool> onCompleteCallback = null)
        {
            if (!m_IsMinigame)
            {
                base.Spin(enableAutoPay, jsonData, reelIndexFlag, onCompleteCallback);
                return;
            }

            // A second spin while the minigame reels still turn is refused: the callback gets
            // false and no request is sent.
            if (m_Minigame.IsSpin())
            {
                if (onCompleteCallback != null)
                    onCompleteCallback(false);
                return;
            }

            model.spinResult = null;
            m_Minigame.Spin();
            RequestSlotNext((json) =>
            {
                // A null reply leaves the result cleared and the callback uncalled.
                if (json == null)
                    return;
                bool isSuccess = model.ParseSpinData(json);
                if (onCompleteCallback != null)
                    onCompleteCallback(isSuccess);
            });
        }

        protected override IEnumerator SpinState()
        {
            if (!m_IsMinigame)
            {
                yield return StartCoroutine(base.SpinState());
                yield break;
            }

            // Waits for the minigame reels to stop, then hands over to EndSpinState.
            yield return StartCoroutine(m_Minigame.StopSpin());
            m_State = SlotState.EndSpinState;
        }

        protected override IEnumerator ResultState()
        {
            if (!m_IsMinigame)
            {
                yield return StartCoroutine(base.ResultState());
                yield break;
            }

            // The minigame result becomes the current spin result for the rest of this state.
            m_CurrentSpinResult = model.spinResult;
            SpinResult spinData = model.spinResult.Value;

            if (model.isRespinTrigger)
            {
                // A new sticky symbol refills the count; the light shows only then.
                m_JackpotHUD.SetRespinText(model.respin, model.respin > m_PrevRespin, true);
                m_PrevRespin = model.respin;
                // Back to idle, where IdleState starts the next respin at once.
                m_State = SlotState.IdleState;
                yield break;
            }

            // The respins are over, so the count is cleared and the bonus effects play before the
            // minigame is released and hidden.
            m_JackpotHUD.SetRespinText(0, false);
            yield return StartCoroutine(m_Minigame.BonusSymbolsEffectCoroutine());
            m_Minigame.Release();
            m_Minigame.gameObject.SetActive(false);
            m_JackpotHUD.DisplayBonusInfo(false);
            // Clearing the flag here returns the next IdleState to the base flow.
            m_IsMinigame = false;

            if (IsBigWin(spinData.totalWinCoin))
            {
                yield return StartCoroutine(OpenBigwinPopup(spinData.totalWinCoin));
            }

            // In free spins the win goes through the free-spin handling; otherwise totalEarnCoin
            // is earned directly.
            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            else
            {
                EarnCoin(spinData.totalEarnCoin);
            }

            // Goes back to free-spin mode only while free spins remain and have not ended;
            // otherwise to normal mode, replacing the respin mode set by RespinCoroutine.
            SetMode(model.isFreeSpin.Value && !model.isFreeSpinEnd.Value ? freespinMode : normalMode);
            m_State = SlotState.IdleState;
        }

        protected override IEnumerator RespinCoroutine(SpinResult spinData)
        {
            // Picks the respin mode that matches the current game, resets the reel symbols, starts
            // the minigame and then waits one second.
            SetMode(model.isFreeSpin.Value ? freespinRespinMode : normalRespinMode);
            ResetSymbols(true);
            PlayRespinSFX();
            StartMinigame();
            yield return new WaitForSeconds(1f);
        }

        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            bool isDone = false;
            // The coroutine holds until the popup's close callback sets isDone.
            PopupManager.Instance.OpenCachedPopup<Slot18_SlotWinPopup>(POPUP_SLOTWIN, a => a.Init(coins, GetWinType(coins), () => isDone = true));
            while (!isDone)
            {
                yield return null;
            }
        }

        WinType GetWinType(ulong winCoins)
        {
            // Win as a multiple of the total bet, checked against the CaltadorBigWinType
            // thresholds from the highest down; anything below Mega falls to BIGWIN, so
            // WinType.NONE is never returned.
            float ratio = (float)winCoins / model.totalBet.Value;
            if (ratio >= (float)CaltadorBigWinType.Caltador)
                return WinType.EPIKWIN;
            if (ratio >= (float)CaltadorBigWinType.Mega)
                return WinType.MEGAWIN;
            return WinType.BIGWIN;
        }

        /// <summary>
        /// The grand jackpot's pay is the result's payline -2.
        /// </summary>
        public IEnumerator OpenGrandJackPotPopup()
        {
            ulong winCoin = 0;
            // Sums every hit on payline -2; for example, hits paying 500 and 300 on that line give
            // 800, and no such hit gives 0.
            foreach (PaylineHitInfo info in model.spinResult.Value.paylineHitDataList)
            {
                if (info.line == -2)
                    winCoin += (ulong)info.pay;
            }

            bool isDone = false;
            // Waits until the common jackpot popup's callback reports that it closed.
            OpenCommonJackPotPopup(winCoin, () => isDone = true);
            while (!isDone)
            {
                yield return null;
            }
        }

        public void PlayMinigameStopSFX(bool hasSticky)
        {
            // A stop that added a sticky symbol plays the sticky sound instead of the plain stop
            // sound.
            SFXAudioClipInfo sfx = hasSticky ? minigameStickySFX : minigameStopSFX;
            SoundManager.Instance.PlayFX(sfx.id, sfx.audioClip);
        }

        protected override void PlaySpinSFX()
        {
            m_SpinSFXPlayer.PlaySpinSFX();
        }

        protected override void StopSpinSFX()
        {
            // Stopping the spin sound pauses the machine's own player.
            m_SpinSFXPlayer.PauseSpinSFX();
        }
    }
}
