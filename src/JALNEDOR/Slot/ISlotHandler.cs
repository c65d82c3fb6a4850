/*
 * Every server request except leave and give-up hands its reply to a callback as LitJson data
 * instead of returning it, so the caller goes on from inside that callback. JsonWrapper can read
 * such replies without throwing. The common popups work the same way through onCloseCallback. The
 * coin checks and the big-win test leave the decision to the implementer and give the slot side
 * only a bool.
 */
using System;
using LitJson;
using JALNEDOR.Sound;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// What the slot machine asks of the game around it: the server requests, the coins, the
    /// common popups and the state changes.
    /// </summary>
    public interface ISlotHandler
    {
        void RequestSlotEnter(int kind, Action<JsonData> callback);
        void RequestSlotBet(int kind, int lines, ulong bet, int chan, int lob, Action<JsonData> callback);
        /// <summary>
        /// debug and userDefinedArr match the two kinds of cheat key, the preset name and the
        /// symbols laid out by the user.
        /// </summary>
        void RequestSlotSpin(int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback);
        void RequestSlotNext(int kind, int betChansIndex, ulong lineBet, int lines, int respin, int nRespinCnt, int freeSpinCount, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback);
        void RequestSlotChoice(int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback);
        void RequestSlotLeave();
        void RequestSlotGiveUp(int kind, int betChansIndex, ulong lineBet, int lob);

        bool CheckCoin(ulong totalBet);
        bool PayCoin(ulong totalBet);
        void EarnCoin(ulong totalWinCoin);
        void MoreCoin();
        bool IsBigWin(ulong winCoin, ulong totalBet);
        void Share(string value);

        void OnStateChange(SlotState state);
        void OnExit();

        void OpenCommonBigwinPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback);
        void OpenCommonEpicwinPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback);
        void OpenCommonJackpotPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback);
        void OpenCommonFreespinResultPopup(ulong winCoin, Action onCloseCallback);
        /// <summary>
        /// The two clips are SFXAudioClipInfo, the type SFXPlayer hands to SoundManager by id and
        /// clip.
        /// </summary>
        void OpenCommonCoinUpPopup(ulong winCoin, ulong currnetLineBet, bool sound, SFXAudioClipInfo bgmAudio, SFXAudioClipInfo winCountAudio, Action onCloseCallback);
        void RequestBroadFeedback(bool isDummy);
    }
}
