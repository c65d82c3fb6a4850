/*
 * Coordinates a set of reels. Init gives each reel its index and relays every event of its spin
 * component twice: as a SendMessage call on this GameObject and as a C# event carrying the reel
 * index. StartSpin and StopSpin take a bit mask in which bit i selects reel i. Each runs a
 * coroutine that walks the selected reels in index order and waits each reel's own delay before
 * starting or stopping it. The stop coroutine first waits until the start pass has finished, and a
 * force stop skips the remaining waits. Init has to run before spinning so the events are wired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace JALNEDOR.Slot
{
    [DisallowMultipleComponent]
    public sealed class ReelController : MonoBehaviour
    {
        /// <summary>
        /// Timing for one reel. startDelay is waited before this reel starts, and stopDelay plus
        /// the one-shot additionalStopDelayTime is waited before it is told to stop.
        /// additionalStopDelayTime is NonSerialized, so it is not saved with the component and
        /// starts at 0.
        /// </summary>
        [Serializable]
        public class ReelInfo
        {
            public float startDelay;
            public float stopDelay = 0.2f;
            public Reel reel;
            [NonSerialized]
            public float additionalStopDelayTime;
        }

        [SerializeField]
        ReelInfo[] m_ReelInfoArray;
        /// <summary>
        /// Becomes false when a start pass begins and true once that pass has started every
        /// selected reel; StopSpinCoroutine polls it, so no reel is stopped before the start pass
        /// is over.
        /// </summary>
        bool m_IsStartAll;
        /// <summary>
        /// Set from StopSpin's forceStop argument and cleared only by StartSpin. While it is true,
        /// both coroutines skip their remaining delay waits and further StopSpin calls return at
        /// once.
        /// </summary>
        bool m_ForceStop;
        /// <summary>
        /// True from the beginning of a start pass until a stop coroutine gets past its wait, so
        /// IsSpin reports spinning even while reels are still waiting out their start delays.
        /// </summary>
        bool m_IsStart;
        /// <summary>
        /// Set when StopSpin receives nudge counts without nudgeImmediately; the last reel's onEnd
        /// then calls StartNudge. StartSpin clears it.
        /// </summary>
        bool m_AutoStartNudge;

        public delegate void ReelControllerStateDelegate(int reelIndex, Reel reel);

        public event ReelControllerStateDelegate onIdle;
        public event ReelControllerStateDelegate onReady;
        public event ReelControllerStateDelegate onSpin;
        public event ReelControllerStateDelegate onSlowdownStart;
        public event ReelControllerStateDelegate onSlowdownEnd;
        public event ReelControllerStateDelegate onEnd;
        public event ReelControllerStateDelegate onNudgeStart;
        public event ReelControllerStateDelegate onNudgeEnd;

        public void Init()
        {
            // Reel i receives Init(i), so a reel's position in m_ReelInfoArray is its index in
            // every mask, event and array this controller uses.
            for (int i = 0; i < m_ReelInfoArray.Length; ++i)
            {
                var reelInfo = m_ReelInfoArray[i];
                reelInfo.reel.Init(i);

                // A for loop shares one variable i across all iterations, so capturing i directly
                // would give every listener the final loop value; this copy is per iteration.
                var index = i;
                reelInfo.reel.spin.onIdle.AddListener(() =>
                {
                    // DontRequireReceiver lets the message go out even when no component here
                    // defines the method; ReelSound, which requires this controller, listens this
                    // way for OnReady and OnEnd.
                    SendMessage("OnIdle", index, SendMessageOptions.DontRequireReceiver);
                    if (onIdle != null)
                        onIdle(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onReady.AddListener(() =>
                {
                    SendMessage("OnReady", index, SendMessageOptions.DontRequireReceiver);
                    if (onReady != null)
                        onReady(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onSpin.AddListener(() =>
                {
                    SendMessage("OnSpin", index, SendMessageOptions.DontRequireReceiver);
                    if (onSpin != null)
                        onSpin(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onSlowdownEnd.AddListener(() =>
                {
                    SendMessage("OnSlowdownEnd", index, SendMessageOptions.DontRequireReceiver);
                    if (onSlowdownEnd != null)
                        onSlowdownEnd(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onSlowdownStart.AddListener(() =>
                {
                    SendMessage("OnSlowdownStart", index, SendMessageOptions.DontRequireReceiver);
                    if (onSlowdownStart != null)
                        onSlowdownStart(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onEnd.AddListener(() =>
                {
                    SendMessage("OnEnd", index, SendMessageOptions.DontRequireReceiver);
                    if (onEnd != null)
                        onEnd(index, reelInfo.reel);

                    // With nudges deferred, only the last reel's end triggers them (index 4 when
                    // there are five reels), and then every reel starts its nudge together.
                    if (m_AutoStartNudge)
                    {
                        if (index == GetCount() - 1)
                        {
                            StartNudge();
                        }
                    }
                });
                reelInfo.reel.spin.onNudgeStart.AddListener(() =>
                {
                    SendMessage("OnNudgeStart", index, SendMessageOptions.DontRequireReceiver);
                    if (onNudgeStart != null)
                        onNudgeStart(index, reelInfo.reel);
                });
                reelInfo.reel.spin.onNudgeEnd.AddListener(() =>
                {
                    SendMessage("OnNudgeEnd", index, SendMessageOptions.DontRequireReceiver);
                    if (onNudgeEnd != null)
                        onNudgeEnd(index, reelInfo.reel);
                });
            }

            // Sent once, with no argument, after every reel has been wired.
            SendMessage("OnReelControllerInit", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Clears six of the spin events on each reel, skipping any reel whose spin reference is
        /// null.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < m_ReelInfoArray.Length; ++i)
            {
                var reelInfo = m_ReelInfoArray[i];
                if (reelInfo.reel.spin != null)
                {
                    reelInfo.reel.spin.onIdle.RemoveAllListeners();
                    reelInfo.reel.spin.onReady.RemoveAllListeners();
                    reelInfo.reel.spin.onSpin.RemoveAllListeners();
                    reelInfo.reel.spin.onSlowdownEnd.RemoveAllListeners();
                    reelInfo.reel.spin.onSlowdownStart.RemoveAllListeners();
                    reelInfo.reel.spin.onEnd.RemoveAllListeners();
                }
            }
        }

        public Reel GetReel(int index)
        {
            return m_ReelInfoArray[index].reel;
        }

        public int GetCount()
        {
            return m_ReelInfoArray.Length;
        }

        /// <summary>
        /// Returns 0..Count-1 in order, e.g. [0,1,2,3,4] for five reels.
        /// </summary>
        int[] GetAllReelsIndexArray()
        {
            var indexArr = new int[GetCount()];
            for (int i = 0; i < GetCount(); ++i)
            {
                indexArr[i] = i;
            }
            return indexArr;
        }

        /// <summary>
        /// Sets one bit per reel; five reels give 1|2|4|8|16 = 31. The shift binds tighter than the
        /// OR, so each step adds bit i.
        /// </summary>
        public int GetAllIndexFlag()
        {
            int flag = 0;
            for (int i = 0; i < GetCount(); ++i)
            {
                flag = flag | 1 << i;
            }
            return flag;
        }

        /// <summary>
        /// Builds the same kind of mask from explicit indices, so [0, 2] gives 1|4 = 5. A repeated
        /// index sets the same bit again and has no extra effect.
        /// </summary>
        public int ConvertIndexFlag(int[] reelIndexArr)
        {
            int flag = 0;
            for (int i = 0; i < reelIndexArr.Length; ++i)
            {
                flag = flag | 1 << reelIndexArr[i];
            }
            return flag;
        }

        public ReelInfo GetReelInfo(int index)
        {
            return m_ReelInfoArray[index];
        }

        /// <summary>
        /// Ignored while any reel spins or a start is pending. Before the coroutine starts, it
        /// resets the force-stop and deferred-nudge flags left over from the previous stop.
        /// </summary>
        public void StartSpin(int reelIndexFlag)
        {
            if (IsSpin()) return;

            m_AutoStartNudge = false;
            m_ForceStop = false;
            StartCoroutine(StartSpinCoroutine(reelIndexFlag));
        }

        public void StartSpin(int[] reelIndexArr)
        {
            // A null array selects every reel.
            var reelIndexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
            StartSpin(reelIndexFlag);
        }

        public void StartSpin()
        {
            StartSpin(GetAllIndexFlag());
        }

        public void StopSpin(int[] reelIndexArr, bool forceStop = false)
        {
            var reelIndexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
            StopSpin(null, false, reelIndexFlag, forceStop);
        }

        public void StopSpin(int reelIndexFlag, bool forceStop = false)
        {
            StopSpin(null, false, reelIndexFlag, forceStop);
        }

        public void StopSpin(int[] nudgeCountArr, bool nudgeImmediately, int[] reelIndexArr, bool forceStop = false)
        {
            var reelIndexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
            StopSpin(nudgeCountArr, nudgeImmediately, reelIndexFlag, forceStop);
        }

        /// <summary>
        /// Returns at once if nothing is spinning or a force stop is already under way. Each reel
        /// reads its nudge count as nudgeCountArr[i], so the array needs an entry for every
        /// selected index. With nudgeImmediately the counts go straight into each reel's StopSpin;
        /// otherwise they also set the deferred-nudge flag.
        /// </summary>
        public void StopSpin(int[] nudgeCountArr, bool nudgeImmediately, int reelIndexFlag, bool forceStop = false)
        {
            if (!IsSpin() || m_ForceStop)
                return;

            if (nudgeCountArr != null && nudgeImmediately == false)
            {
                m_AutoStartNudge = true;
            }

            m_ForceStop = forceStop;
            StartCoroutine(StopSpinCoroutine(reelIndexFlag, nudgeCountArr, nudgeImmediately));
        }

        public void StopSpin(bool forceStop = false)
        {
            StopSpin(GetAllIndexFlag(), forceStop);
        }

        /// <summary>
        /// Nudges every reel, including any that the last stop did not select.
        /// </summary>
        void StartNudge()
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                var reelInfo = m_ReelInfoArray[i];
                reelInfo.reel.StartNudge();
            }
        }

        /// <summary>
        /// Each selected reel waits its own startDelay after the previous one started, so the
        /// delays add up: delays 0, 0.1 and 0.1 start the reels at about 0, 0.1 and 0.2 seconds.
        /// Unselected reels add no wait.
        /// </summary>
        IEnumerator StartSpinCoroutine(int reelIndexFlag)
        {
            m_IsStart = true;
            m_IsStartAll = false;

            for (int i = 0; i < GetCount(); ++i)
            {
                if ((reelIndexFlag & (1 << i)) != 0)
                {
                    var reelIndex = i;

                    var reelInfo = m_ReelInfoArray[reelIndex];
                    var time = 0.0f;
                    // A force stop cuts the remaining waits, so every reel not yet started starts
                    // within this pass without further delay.
                    while (time < reelInfo.startDelay && !m_ForceStop)
                    {
                        time += Time.smoothDeltaTime;

                        yield return null;
                    }

                    reelInfo.reel.StartSpin();
                }
            }

            m_IsStartAll = true;

        }

        /// <summary>
        /// While set, the stop coroutine holds each reel after its delay has passed and before
        /// telling it to stop; nothing in this class changes the value.
        /// </summary>
        public bool delaySpinStop;

        /// <summary>
        /// Stops the selected reels in index order, each after its own delay. Reels that are
        /// already idle are skipped, but they still lose their pending extra delay.
        /// </summary>
        IEnumerator StopSpinCoroutine(int reelIndexFlag, int[] nudgeCountArr, bool nudgeImmediately)
        {
            while (!m_IsStartAll)
            {
                yield return null;
            }

            m_IsStart = false;

            for (int i = 0; i < GetCount(); ++i)
            {
                if ((reelIndexFlag & (1 << i)) != 0)
                {
                    var reelIndex = i;

                    var reelInfo = m_ReelInfoArray[reelIndex];
                    if (reelInfo.reel.isSpin)
                    {
                        var time = 0.0f;
                        // Waits stopDelay plus the one-shot extra; a total of 0 or less means no
                        // wait at all.
                        while (time < reelInfo.additionalStopDelayTime + reelInfo.stopDelay && !m_ForceStop)
                        {
                            time += Time.deltaTime;

                            yield return null;
                        }

                        while (delaySpinStop)
                        {
                            yield return null;
                        }

                        // overTime is how far the last frame overshot the delay; a 0.2 s delay
                        // reached at 0.216 s gives 0.016. It stays 0 on a force stop, and time
                        // spent held by delaySpinStop is not counted in it.
                        var overTime = 0.0f;

                        if (!m_ForceStop)
                        {
                            overTime = time - (reelInfo.additionalStopDelayTime + reelInfo.stopDelay);
                        }

                        // The extra delay applies to one stop only, so it is cleared as soon as it
                        // has been used.
                        reelInfo.additionalStopDelayTime = 0.0f;
                        reelInfo.reel.StopSpin(nudgeCountArr == null ? 0 : nudgeCountArr[i], nudgeImmediately, m_ForceStop, overTime);

                        // Wait for this reel to stop unless both it and the next reel have a negative stop delay
                        if (reelInfo.stopDelay >= 0 || (reelInfo.stopDelay < 0 && (i >= GetCount() - 1 || m_ReelInfoArray[reelIndex + 1].stopDelay >= 0)))
                        {
                            // Example with stopDelays 0.2, -0.1 and -0.1 on three reels: reel 1 is
                            // not waited for because reel 2 is also negative, so reel 2 is stopped
                            // right after it, while reel 2, being last, is waited for. The wait
                            // ends when the reel stops spinning, when its spin reaches EndState,
                            // or when a force stop is set.
                            while (reelInfo.reel.isSpin && reelInfo.reel.spin.currentState != SpinState.EndState && !m_ForceStop)
                            {
                                yield return null;
                            }
                        }

                        // One frame passes between reels, except during a force stop, when the
                        // remaining reels stop without any frame in between.
                        if (!m_ForceStop)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        reelInfo.additionalStopDelayTime = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// True while a start is pending or while any reel reports that it is spinning.
        /// </summary>
        public bool IsSpin()
        {
            if (m_IsStart)
                return true;

            for (int i = 0; i < GetCount(); ++i)
            {
                if (GetReel(i).isSpin)
                    return true;
            }

            return false;
        }

        public bool IsForceStop()
        {
            return m_ForceStop;
        }

        /// <summary>
        /// Overwrites rather than adds. The value is used only for this reel's next stop and is
        /// then reset to 0.
        /// </summary>
        public void SetAdditionalDurationTimeOnce(int reelIndex, float time)
        {
            var info = m_ReelInfoArray[reelIndex];
            info.additionalStopDelayTime = time;
        }

        public float GetAdditionalDurationTime(int reelIndex)
        {
            return m_ReelInfoArray[reelIndex].additionalStopDelayTime;
        }


        // Interface
        // ----------------------------------------------------------------

        public void SetSymbolsStateOnAllReels(SymbolState state, bool ignoreStickySymbols = false, int index = 0)
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                GetReel(i).SetAllSymbolsState(state, ignoreStickySymbols, index);
            }
        }

        /// <summary>
        /// Reel i gets indexList[i], so the outer list needs at least one entry per reel; the int
        /// overloads below apply to every reel the same symbol id.
        /// </summary>
        public void SetSymbolsStateOnAllReels(List<List<int>> indexList, SymbolState state, bool ignoreStickySymbols = false, int index = 0)
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                GetReel(i).SetAllSymbolsState(indexList[i], state, ignoreStickySymbols, index);
            }
        }

        public void SetSymbolsStateOnAllReels(List<List<int>> indexList, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                GetReel(i).SetAllSymbolsState(indexList[i], targetState, otherState, ignoreStickySymbols, index, otherIndex);
            }
        }

        public void SetSymbolsStateOnAllReels(int symbolID, SymbolState state, bool ignoreStickySymbols = false, int index = 0)
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                GetReel(i).SetAllSymbolsState(symbolID, state, ignoreStickySymbols, index);
            }
        }

        public void SetSymbolsStateOnAllReels(int symbolID, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
        {
            for (int i = 0; i < GetCount(); ++i)
            {
                GetReel(i).SetAllSymbolsState(symbolID, targetState, otherState, ignoreStickySymbols, index, otherIndex);
            }
        }

    }
}
