/*
 * Coordinates a set of reels. Init relays each reel's spin events both as SendMessage calls and as
 * the C# events below, tagged with the reel's array index. Reels are chosen by a bit flag where
 * bit i means reel i, and every StartSpin and StopSpin overload reduces to that flag. Starting and
 * stopping run as coroutines that walk the selected reels in index order and wait out per-reel
 * delays one after another. The stop coroutine first waits until the start coroutine has started
 * every selected reel, and a forced stop cuts both sets of waits short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;

namespace JALNEDOR.Slot {

    /// <summary>
    /// 릴들의 전체적인 상태를 관리함
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class Slot27_ReelController: MonoBehaviour {
         
        /// <summary>
        /// Array order is the reel index passed to each reel's Init, to the events, and to bit i of
        /// every index flag.
        /// </summary>
        [SerializeField, Header("릴들의 정보")]
        private ReelInfo[] m_ReelInfoArray;
         
        #region Instance Variables
        /// <summary>
        /// Becomes true once StartSpinCoroutine has started all selected reels; StopSpinCoroutine
        /// stalls until then, so a stop requested mid-start waits for the start to finish.
        /// </summary>
        private bool                            m_IsStartAll        = false;
        /// <summary>
        /// Set from the forceStop argument of a stop; while true, start and stop delay waits exit
        /// at once and further StopSpin calls are ignored until the next StartSpin clears it.
        /// </summary>
        private bool                            m_ForceStop         = false;
        /// <summary>
        /// True from the start of StartSpinCoroutine until StopSpinCoroutine begins stopping, so
        /// IsSpin reports spinning even while reels still wait out their start delay.
        /// </summary>
        private bool                            m_IsStart           = false;
        /// <summary>
        /// Set when a stop supplies nudge counts without nudging immediately; the last reel's end
        /// event then starts the nudge on all reels.
        /// </summary>
        private bool                            m_AutoStartNudge    = false;
        
        [System.NonSerialized]
        public bool                             delaySpinStop       = false;
             
        public bool                             adjustStopDelay     = true;
        #endregion


        /// <summary>
        /// 릴 초기화...
        /// </summary>
        public void Init() {
            for( int i=0; i<m_ReelInfoArray.Length; ++i ) {
                ReelInfo    info        = m_ReelInfoArray[i];
                Reel        reel        = info.reel;
                
                reel.Init( i );
                
                // A per-iteration copy, so each listener closure keeps its own index instead of
                // sharing the loop variable's final value.
                int         reelIndex   = i;
                
                // Each relay first calls SendMessage, so components on this GameObject with a
                // matching method hear the event before subscribers to the C# event; no receiver
                // is required.
                reel.spin.onIdle.AddListener( () => {
                    SendMessage( "OnIdle", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onIdle != null) onIdle(reelIndex, info.reel);
                });

                reel.spin.onReady.AddListener( () => {
                    SendMessage( "OnReady", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onReady != null) onReady(reelIndex, info.reel);
                });

                reel.spin.onSpin.AddListener( () => {
                    SendMessage( "OnSpin", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onSpin != null) onSpin(reelIndex, info.reel);
                });

                reel.spin.onSlowdownEnd.AddListener( () => {
                    SendMessage( "OnSlowdownEnd", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onSlowdownEnd != null) onSlowdownEnd(reelIndex, info.reel);
                });

                reel.spin.onSlowdownStart.AddListener( () => {
                    SendMessage( "OnSlowdownStart", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onSlowdownStart != null) onSlowdownStart(reelIndex, info.reel);
                });

                reel.spin.onEnd.AddListener( () => {
                    SendMessage( "OnEnd", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onEnd != null) onEnd(reelIndex, info.reel);

                    // Only the end of the reel with the highest index triggers the nudge, and only
                    // when the stop asked for delayed nudging; StartNudge then nudges every reel.
                    if( m_AutoStartNudge == true && reelIndex == GetCount() - 1 ) {
                        StartNudge();
                    }
                });

                reel.spin.onNudgeStart.AddListener( () => {
                    SendMessage( "OnNudgeStart", reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onNudgeStart != null) onNudgeStart(reelIndex, info.reel);
                });

                reel.spin.onNudgeEnd.AddListener( () => {
                    SendMessage( "OnNudgeEnd" , reelIndex, SendMessageOptions.DontRequireReceiver );
                    if (onNudgeEnd != null) onNudgeEnd(reelIndex, info.reel);
                });
            }
            
            // Sent once, after every reel's relays are attached.
            SendMessage( "OnReelControllerInit", SendMessageOptions.DontRequireReceiver );
        }

        /// <summary>
        /// Removes the idle, ready, spin, slowdown and end listeners added by Init, skipping reels
        /// whose spin is null.
        /// </summary>
        void OnDestroy() {
            // clear!
            for( int i=0; i<m_ReelInfoArray.Length; ++i ) {
                ReelInfo    info        = m_ReelInfoArray[i];
                if(info.reel.spin != null)
                {
                    info.reel.spin.onIdle.RemoveAllListeners();        
                    info.reel.spin.onReady.RemoveAllListeners();        
                    info.reel.spin.onSpin.RemoveAllListeners();        
                    info.reel.spin.onSlowdownEnd.RemoveAllListeners();        
                    info.reel.spin.onSlowdownStart.RemoveAllListeners();        
                    info.reel.spin.onEnd.RemoveAllListeners();        
                }
            }
        }

        /// <summary>
        /// 지정된 index의 릴 정보를 읽어들인다.
        /// </summary>
        public Reel GetReel( int index ) {
            // An index outside 0 to GetCount() - 1 throws from the array access.
            return m_ReelInfoArray[index].reel;
        }
        
        /// <summary>
        /// 전체 갯수를 반환한다.
        /// </summary>
        public int GetCount() {  
            return m_ReelInfoArray.Length;
        }

        /// <summary>
        /// 모든 릴의 index가 들어있는 배열
        /// </summary>
        private int[] GetAllReelsIndexArray() {
            int count = GetCount();

            int[] armIndexArray = new int[count];

            for( int i=0; i<count; ++i ) {
                armIndexArray[i] = i;
            }
                        
            return    armIndexArray ;
        }


        /// <summary>
        /// 모든 릴의 index가 들어있는 플래그
        /// </summary>
        public int GetAllIndexFlag() {

            int    flag  = 0   ;
            
            int count = GetCount();

            for( int i=0; i<count; ++i ) {
                // Sets the low GetCount() bits; with 5 reels the flag is 0b11111, which is 31.
                flag |= 1 << i ;
            }

            return flag;
        }

        /// <summary>
        /// 릴의 인덱스가 들어있는 배열을 플래그로 변환
        /// </summary>
        public int ConvertIndexFlag( int[] reelIndexArr ) {

            int flag = 0;

            for( int i=0; i<reelIndexArr.Length; ++i ) {
                // A duplicate index sets the same bit again and leaves the flag unchanged; {0, 2}
                // gives 0b101, which is 5.
                flag |= ( 1 << reelIndexArr[i] );
            }

            return flag;
        }

        /// <summary>
        /// 지정된 릴들을 회전시킨다.
        /// </summary>
        public void StartSpin( int reelIndexFlag ) {

            // A start request made while any reel spins, or while a previous start is still
            // running, is dropped rather than queued.
            if( IsSpin() == true )
                return;

            // Clears the previous stop's nudge and force flags, so the new spin's delays run in
            // full.
            m_AutoStartNudge    = false;
            m_ForceStop         = false;

            
            StartCoroutine( StartSpinCoroutine(reelIndexFlag) );
        }

        /// <summary>
        /// 지정된 릴들을 회전시킨다.
        /// </summary>
        public void StartSpin( int[] reelIndexArr) 
        {
            // A null array selects every reel.
            int flag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag( reelIndexArr );
        
            StartSpin( flag );
        }

        /// <summary>
        /// 모든 릴들을 회전시킨다.
        /// </summary>
        public void StartSpin() 
        {
            StartSpin( GetAllIndexFlag() );
        }

        /// <summary>
        /// 릴을 배열의 인덱스 만큼 멈춘다.
        /// </summary>
        public void StopSpin( int[] reelIndexArr, bool forceStop = false ) 
        {
            int flag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag( reelIndexArr );


            // No nudge counts are passed, so each reel is stopped with a count of 0.
            StopSpin( null, false, flag, forceStop );
        }

        /// <summary>
        /// 릴을 플래그로 멈춘다.
        /// </summary>
        public void StopSpin( int reelIndexFlag, bool forceStop = false ) {
            
            StopSpin( null, false, reelIndexFlag, forceStop );
        }

        public void StopSpin( int[] nudgeCountArr, bool nudgeImmediately, int[] reelIndexArr, bool forceStop = false ) {

            int flag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag( reelIndexArr );

            StopSpin( nudgeCountArr, nudgeImmediately, flag, forceStop );
        }
        
        public void StopSpin( int[] nudgeCountArr, bool nudgeImmediately, int reelIndexFlag, bool forceStop = false ) {

            // Ignored when nothing spins or a forced stop is already under way, so a later normal
            // stop cannot clear m_ForceStop.
            if( IsSpin() == false || m_ForceStop == true )
                return;

            // With delayed nudging, the counts go to each reel's StopSpin, and the nudges begin
            // only when the last reel ends, through Init's onEnd relay.
            if( nudgeCountArr != null && nudgeImmediately == false ) {
                m_AutoStartNudge = true;
            }

            // Setting this before the coroutine starts also shortens any start delays
            // StartSpinCoroutine is still waiting on.
            m_ForceStop = forceStop;
             
            StartCoroutine( StopSpinCoroutine(reelIndexFlag, nudgeCountArr, nudgeImmediately) );
        }

        /// <summary>
        /// 모든 릴들을 멈춘다.
        /// </summary>
        public void StopSpin( bool forceStop = false ) {
            StopSpin( GetAllIndexFlag(), forceStop );
        }

        /// <summary>
        /// 모든 릴은 조그어 시작을 한다. 따라서 각각의 릴의 스핀 상태에 상관 없이 StartNudge 함수를 호출 해야 한다. 갯수가 여러번 지정되었을 대... 상태에 상관 없이, 지정한 갯수 만큼의 조그를 실행 해야 하기 때문이다.
        /// </summary>
        private void StartNudge() {

            for( int i=0; i<GetCount(); ++i ) {
                ReelInfo    info        = m_ReelInfoArray[i];

                info.reel.StartNudge();
            }
        }
        
        
        private IEnumerator StartSpinCoroutine( int reelIndexFlag ){
                        
            // Marks the controller as spinning before the first delay elapses, and clears the
            // all-started mark so a stop issued now waits.
            m_IsStart       = true;
            m_IsStartAll    = false;
            
            for(int i=0; i<GetCount(); ++i ) {
                if( ( reelIndexFlag & ( 1 << i ) ) != 0 ) {
                    
                    int         reelIndex   = i;
                    ReelInfo    reelInfo    = m_ReelInfoArray[reelIndex];
                    
                    // Each selected reel waits its own startDelay after the previous one started,
                    // so with 0.1 s each, reel 0 starts after 0.1 s and reel 2 after 0.3 s; a zero
                    // delay starts the reel in the same frame.
                    float t = 0;
                    while( t < reelInfo.startDelay && m_ForceStop == false ) {
                        t += Time.smoothDeltaTime;
                        yield return null;
                    }                  

                    reelInfo.reel.StartSpin();
                }
            }

            // Also reached when the flag selects no reels, which lets a pending stop proceed.
            m_IsStartAll = true;
        }

        private IEnumerator StopSpinCoroutine( int reelIndexFlag, int[] nudgeCountArr, bool nudgeImmediately ) {

            while( m_IsStartAll == false )
                yield return null;

            // From here on, IsSpin depends only on each reel's own isSpin.
            m_IsStart = false;
            
            for(int i=0; i<GetCount(); ++i ) {
                int         reelIndex   = i;
                ReelInfo    reelInfo    = m_ReelInfoArray[reelIndex];
                
                if( ( reelIndexFlag & ( 1 << i ) ) != 0 ) {

                    if( reelInfo.reel.isSpin ) {

                        // Waits for this reel's stop delay plus its one-shot extra delay; a forced stop cuts it short.
                        float t = 0f;
                        while( t < reelInfo.stopDelay + reelInfo.additionalStopDelayTime && m_ForceStop == false ) {
                            t += Time.deltaTime;
                            yield return null;
                        }

                        // Always 0 here, because the extra delay has already been waited above
                        // instead of being handed to the reel.
                        float additionalTime = 0f;  

                        // Consumes the one-shot extra delay, so the next stop uses only stopDelay
                        // unless SetAdditionalDurationTimeOnce is called again.
                        reelInfo.additionalStopDelayTime = 0f;

                        // nudgeCountArr is indexed by reel index, not by position among the
                        // selected reels, so it needs an entry for every reel up to the highest
                        // selected one.
                        reelInfo.reel.StopSpin( nudgeCountArr  == null ? 0 : nudgeCountArr[i], nudgeImmediately, m_ForceStop, additionalTime );
                    } else {
                        // 지정은 했는데 스핀 상태가 아닌 경우 만들어 준다. 따라서 스탑이 진행되어 있는 상태...

                        reelInfo.additionalStopDelayTime = 0f;

                        // A selected reel that has already stopped gets no delay; receivers of
                        // OnSkip learn which index was passed over.
                        SendMessage( "OnSkip", reelIndex , SendMessageOptions.DontRequireReceiver );
                    }
                } 
            }
        }


        /// <summary>
        /// 릴이 하나라도 스핀으로 회전 중인지 반환한다.
        /// </summary>
        public bool IsSpin() {
            // Covers the window in which StartSpinCoroutine is still waiting out start delays and
            // no reel reports isSpin yet.
            if( m_IsStart == true ) {
                return true;
            }
            
            int count = GetCount();
            
            for( int i=0; i<count; ++i ) {
                
                if( GetReel( i ).isSpin == true ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 강제 스탑 중인지 반환한다.
        /// </summary>
        public bool IsForceStop() {            
            return m_ForceStop;
        }


        /// <summary>
        /// 추가 스탑 타임을 한 번 만 세팅
        /// </summary>
        public void SetAdditionalDurationTimeOnce( int reelIndex, float time ) {

            // ReelInfo is a class, so changing info changes the stored entry; the next stop that
            // selects this reel resets the value, whether that reel was spinning or not.
            ReelInfo info = m_ReelInfoArray[reelIndex];

            info.additionalStopDelayTime = time;
        }
        /// <summary>
        /// 추가 스탑 타임 반환
        /// </summary>
        public float GetAdditionalDurationTime( int reelIndex ) {

            return m_ReelInfoArray[reelIndex].additionalStopDelayTime;
        }


        /// <summary>
        /// 릴 컨트롤러의 모든 릴의 전체 심볼 상태를 설정한다.
        /// </summary>
        public void SetSymbolsStateOnAllReels( SymbolState state, bool ignoreStickySymbols = false, int index = 0 ) {
            for( int i = 0; i < GetCount(); ++i ) {
                GetReel( i ).SetAllSymbolsState( state, ignoreStickySymbols, index );
            }
        }


        /// <summary>
        /// 릴 컨트롤러의 모든 릴의 특정 심볼 상태를 설정한다.
        /// </summary>
        public void SetSymbolsStateOnAllReels( List<List<int>> indexList, SymbolState state, bool ignoreStickySymbols = false, int index = 0 ) {
            // indexList needs one inner list per reel, in the same order as the reels.
            for( int i = 0; i < GetCount(); ++i ) {
                GetReel( i ).SetAllSymbolsState( indexList[i], state, ignoreStickySymbols ,index );
            }
        }

        /// <summary>
        /// 릴 컨트롤러의 모든 릴의 특정 심볼 상태를 설정한다. (지정한 심볼이 아니면 otherState 로 셋팅한다.)
        /// </summary>
        public void SetSymbolsStateOnAllReels( List<List<int>> indexList, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0 ) {
            for( int i = 0; i < GetCount(); ++i ) {
                GetReel( i ).SetAllSymbolsState( indexList[i], targetState, otherState, ignoreStickySymbols, index, otherIndex );
            }
        }

        /// <summary>
        /// 릴 컨트롤러의 모든 릴의 특정 심볼 상태를 설정한다.
        /// </summary>
        public void SetSymbolsStateOnAllReels( int symbolID, SymbolState state, bool ignoreStickySymbols = false, int index = 0 ) {
            for( int i = 0; i < GetCount(); ++i ) {
                GetReel( i ).SetAllSymbolsState( symbolID, state, ignoreStickySymbols, index );
            }
        }

        /// <summary>
        /// 릴 컨트롤러의 모든 릴의 특정 심볼 상태를 설정한다.
        /// </summary>
        public void SetSymbolsStateOnAllReels( int symbolID, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0 ) {
            for( int i = 0; i < GetCount(); ++i ) {
                GetReel( i ).SetAllSymbolsState( symbolID, targetState, otherState, ignoreStickySymbols, index, otherIndex );
            }
        }

        /// <summary>
        /// 슬롯 머신의 전체적인 상태를 표현하기 위해 외부에서 이벤트를 받아야 할 경우 처리를 입력한다.
        /// </summary>
        public delegate void ReelControllerStateDelegate(int reelIndex, Reel reel);

        /// <summary>
        /// 릴들의 시작 관련 정보를 담고 있다.
        /// </summary>
        [System.Serializable]
        public class ReelInfo {

            /// <summary>
            /// Seconds waited before this reel starts, counted from when the previous selected reel
            /// started.
            /// </summary>
            public    float startDelay    = 0f;
            /// <summary>
            /// Seconds waited before this reel stops, counted from when the previous selected reel
            /// was told to stop; the default is 0.2.
            /// </summary>
            public    float stopDelay     = 0.2f;

            public    Reel  reel          = null;

            /// <summary>
            /// Not saved with the component; set through SetAdditionalDurationTimeOnce and cleared
            /// after one stop.
            /// </summary>
            [System.NonSerialized]
            public    float additionalStopDelayTime = 0f;
        }
        
                
         
        /// <summary>
        /// 릴들이 바뀐 상태를 전체적로 표시해야 하는 경우
        /// ReelController에서 직접 처리하면 몇몇 프로퍼티에서 이벤트 입력해서 사용해야 하는 경우 Init을 따로 만들어야 하기 때문에 PropertyRsp에서 처리
        /// </summary>
        public event ReelControllerStateDelegate    onIdle;
        public event ReelControllerStateDelegate    onReady;
        public event ReelControllerStateDelegate    onSpin;   
        public event ReelControllerStateDelegate    onSlowdownStart;    
        public event ReelControllerStateDelegate    onSlowdownEnd;      
        /// <summary>
        /// Raised for every reel's end; for the reel with the highest index, the delayed nudge
        /// starts after subscribers run.
        /// </summary>
        public event ReelControllerStateDelegate    onEnd;    
        public event ReelControllerStateDelegate    onNudgeStart;
        public event ReelControllerStateDelegate    onNudgeEnd;    
    }
}
