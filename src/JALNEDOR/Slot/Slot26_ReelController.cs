/*
 * Drives a set of reels as a group. Init relays each reel's spin events both as SendMessage calls
 * on this GameObject and as C# events that carry the reel index. Reels are chosen by a bit flag in
 * which bit i means reel i. StartSpin runs a coroutine that starts the flagged reels one after
 * another, each after its startDelay. StopSpin runs one that waits for that start pass to finish,
 * then stops the flagged reels in turn, each after its stopDelay plus a one-shot extra delay, with
 * m_IsStart, m_IsStartAll and m_ForceStop shared between the two coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALNEDOR.Slot
{
	[DisallowMultipleComponent]
	public sealed class Slot26_ReelController : MonoBehaviour
	{
		/// <summary>
		/// additionalStopDelayTime exists only at runtime. It is reset to zero whenever the stop
		/// pass reaches this reel, whether the reel is spinning or not.
		/// </summary>
		[System.Serializable]
		public class ReelInfo
		{
			public float	startDelay;
			public float	stopDelay			=0.2f;
			public Reel		reel;
			[System.NonSerialized]
			public float	additionalStopDelayTime;
		}
		
		public delegate void ReelControllerStateDelegate(int reelIndex, Reel reel);
		public event ReelControllerStateDelegate onIdle;
		public event ReelControllerStateDelegate onReady;
		public event ReelControllerStateDelegate onSpin;
		public event ReelControllerStateDelegate onSlowdownStart;
		public event ReelControllerStateDelegate onSlowdownEnd;
		public event ReelControllerStateDelegate onEnd;
		public event ReelControllerStateDelegate onNudgeStart;
		public event ReelControllerStateDelegate onNudgeEnd;
		
		
		[SerializeField]
		private	ReelInfo[]	m_ReelInfoArray;
		
		private bool		m_IsStartAll;
		private bool		m_ForceStop;
		private bool		m_IsStart;
		private bool		m_AutoStartNudge;

		public	bool		delaySpinStop;
		public	bool		adjustStopDelay	= true;
		
		/// <summary>
		/// Must run once before spinning. Each call adds another listener per event, so repeated
		/// calls would raise every event several times. reelIndex and info are per-iteration
		/// locals, so each lambda reports its own reel.
		/// </summary>
		public void Init()
		{
			for(int i=0; i < m_ReelInfoArray.Length; i++)
			{
				ReelInfo info = m_ReelInfoArray[i];
				
				info.reel.Init(i);
				var reelIndex = i;
				
				
				info.reel.spin.onIdle.AddListener(() =>
				{
					SendMessage("OnIdle", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onIdle != null)
						onIdle(reelIndex, info.reel);
				});
				
				info.reel.spin.onReady.AddListener(() =>
				{
					SendMessage("OnReady", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onReady != null)
						onReady(reelIndex, info.reel);
				});
				
				info.reel.spin.onSpin.AddListener(() =>
				{
					SendMessage("OnSpin", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onSpin != null)
						onSpin(reelIndex, info.reel);
				});
				
				info.reel.spin.onSlowdownEnd.AddListener(() =>
				{
					SendMessage("OnSlowdownEnd", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onSlowdownEnd != null)
						onSlowdownEnd(reelIndex, info.reel);
				});
				
				info.reel.spin.onSlowdownStart.AddListener(() =>
				{
					SendMessage("OnSlowdownStart", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onSlowdownStart != null)
						onSlowdownStart(reelIndex, info.reel);
				});
				
				info.reel.spin.onEnd.AddListener(() =>
				{
					SendMessage("OnEnd", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onEnd != null)
						onEnd(reelIndex, info.reel);
					// Auto nudge waits for the reel with the highest index to end, then nudges
					// every reel, not only the flagged ones.
					if(m_AutoStartNudge && reelIndex == GetCount() -1)
					{
						StartNudge();
					}
				});

				info.reel.spin.onNudgeStart.AddListener(() =>
				{
					SendMessage("OnNudgeStart", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onNudgeStart != null)
						onNudgeStart(reelIndex, info.reel);
				});

				info.reel.spin.onNudgeEnd.AddListener(() =>
				{
					SendMessage("OnNudgeEnd", reelIndex, SendMessageOptions.DontRequireReceiver);
					
					if(onNudgeEnd != null)
						onNudgeEnd(reelIndex, info.reel);
				});
			}

			SendMessage("OnReelControllerInit", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnDestroy()
		{
			for(int i=0; i < m_ReelInfoArray.Length; i++)
			{
				ReelInfo info = m_ReelInfoArray[i];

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
		
		public Reel GetReel(int index)
		{
			return m_ReelInfoArray[index].reel;
		}

		public int GetCount()
		{
			return m_ReelInfoArray.Length;
		}

		// 전체 릴의 인덱스 값을 배열에 넣어 반환
		private int[] GetAllReelsIndexArray()
		{
			int[] retInfo = new int[GetCount()];
			for(int i=0; i<GetCount(); i++)
			{
				retInfo[i] = i;
			}
			return retInfo;
		}


		// 전체 릴의 인덱스에 대한 플래그 반환
		public int GetAllIndexFlag()
		{
			// For 5 reels the loop gives 0b11111 = 31. C# masks int shift counts to five bits, so
			// a reel at index 32 would land on bit 0, and at most 32 reels fit.
			int flag = 0;
			for(int i=0; i < GetCount(); i++)
			{
				flag |= (1 << i);
			}
			return flag;
		}

		// 스핀할/멈출 릴 인덱스들이 각각 들어있는 배열을 받아와 플래그로 바꿔 반환
		public int ConvertIndexFlag(int[] reelIndexArr)
		{
			// Duplicates do no harm because the bits are ORed: {0, 2} and {2, 0, 2} both give 5.
			int flag = 0;
			for(int i=0; i<reelIndexArr.Length; i++)
			{
				flag |= (1 << reelIndexArr[i]);
			}
			return flag;
		}

		// 입력된 릴에 대한 스핀 시작
		public void StartSpin(int reelIndexFlag)
		{
			// A new spin is ignored while IsSpin is true. Otherwise the nudge and force flags left
			// by the previous stop are cleared.
			if(IsSpin()) return;
			m_AutoStartNudge = false;
			m_ForceStop = false;
			StartCoroutine(StartSpinCoroutine(reelIndexFlag));
		}

		public void StartSpin(int[] reelIndexArr)
		{
			// A null array means every reel.
			int indexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
			StartSpin(indexFlag);
			return;
		}

		public void StartSpin()
		{
			StartSpin(GetAllIndexFlag());
		}

		// 입력된 릴에 대한 스핀 정지
		public void StopSpin(int[] reelIndexArr, bool forceStop = false)
		{
			int indexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
			StopSpin(null, false, indexFlag, forceStop);
		}
		public void StopSpin(int reelIndexFlag, bool forceStop = false)
		{
			StopSpin(null, false, reelIndexFlag, forceStop );
		}
		public void StopSpin(int[] nudgeCountArr, bool nudgeImmediately, int[] reelIndexArr, bool forceStop = false )
		{
			int indexFlag = reelIndexArr == null ? GetAllIndexFlag() : ConvertIndexFlag(reelIndexArr);
			StopSpin(nudgeCountArr, nudgeImmediately, indexFlag, forceStop);
		}
		public void StopSpin(int[] nudgeCountArr, bool nudgeImmediately, int reelIndexFlag, bool forceStop = false)
		{
			// Ignored when nothing is spinning or a forced stop is already under way. A forced
			// call made during an unforced stop still passes. The flag it sets cuts short the
			// waits of the running stop coroutine as well as the new one.
			if(!IsSpin() || m_ForceStop) return;
			// The counts always go to each reel's StopSpin. The group nudge is armed for the
			// highest reel's onEnd only when nudgeImmediately is false.
			if(nudgeCountArr != null && !nudgeImmediately)
			{
				m_AutoStartNudge = true;
			}
			m_ForceStop = forceStop;
			StartCoroutine(StopSpinCoroutine(reelIndexFlag, nudgeCountArr, nudgeImmediately));
		}
		public void StopSpin(bool forceStop = false)
		{
			StopSpin(GetAllIndexFlag(), forceStop );
		}

		private void StartNudge()
		{
			for(int i = 0; i < GetCount(); i++)
			{
				ReelInfo info = m_ReelInfoArray[i];
				info.reel.StartNudge();
			}
		}

		// 입력된 목록에 대해 각 릴의 스핀 시작
		private IEnumerator StartSpinCoroutine(int reelIndexFlag)
		{
			// m_IsStart makes IsSpin true from this frame, before the first delay has passed, so a
			// second StartSpin is rejected.
			m_IsStart	  = true;
			m_IsStartAll  = false;
			
			for(var i=0; i < GetCount(); i++)
			{
				if((reelIndexFlag & (1 << i)) != 0)
				{
					var reelIndex = i;
					ReelInfo info = m_ReelInfoArray[reelIndex];
					
					float t = 0.0f;
					// Delays add up because the reels wait in turn. Start delays of 0, 0.1 and 0.1
					// start the reels at 0, 0.1 and 0.2 seconds. A forced stop skips the remaining
					// waits, so the pending reels start at once.
					while(t < info.startDelay && !m_ForceStop)
					{
						t += Time.smoothDeltaTime;
						yield return null;
					}
					
					info.reel.StartSpin();
				}
			}
			
			// Releases any StopSpinCoroutine that is waiting for the start pass.
			m_IsStartAll = true;	
		}

		// 입력된 목록에 대해 각 릴의 스핀 종료(각 릴의 스핀 종료는 Reel의 StopSpin에서 처리)
		private IEnumerator StopSpinCoroutine(int reelIndexFlag, int[] nudgeCountArr, bool nudgeImmediately)
		{
			// Wait Coroutine "StartSpinCoroutine" end.
			while(m_IsStartAll == false)
				yield return null;

			// Clearing m_IsStart here hands IsSpin over to the reels' own isSpin.
			m_IsStart = false;

			// Stops are also sequential. With a stopDelay of 0.2 on five reels, they stop 0.2,
			// 0.4, 0.6, 0.8 and 1.0 seconds after the start pass ends. An extra 0.5 on reel 1
			// moves it to 0.9 and moves every later reel by 0.5 as well.
			for(int i = 0; i < GetCount(); i++)
			{
				int idx = i;
				ReelInfo info = m_ReelInfoArray[idx];
				
				if( (reelIndexFlag & (1 << i)) != 0)
				{
					// 스핀중인 경우
					if(info.reel.isSpin)
					{
						// Waits for this reel's stop delay plus its one-shot extra delay; a forced stop cuts it short.
						float t = 0.0f;
						while(t < info.stopDelay + info.additionalStopDelayTime && m_ForceStop == false)
						{
							t += Time.deltaTime;
							yield return null;
						}
						float stopDurationTime = 0.0f;
						info.additionalStopDelayTime = 0.0f;
						// nudgeCountArr is indexed by reel index, so it needs an entry for every
						// flagged reel up to the highest one.
						info.reel.StopSpin(nudgeCountArr == null ? 0 : nudgeCountArr[i], nudgeImmediately, m_ForceStop, stopDurationTime);
					}
					
					// 스핀 중이 아닌 경우
					else
					{
						info.additionalStopDelayTime = 0.0f;
						// A flagged reel that is already still gets no wait, only the OnSkip
						// message.
						SendMessage("OnSkip", idx, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}

		// 하나라도 스핀 중인지 검사
		public bool IsSpin()
		{
			if(m_IsStart)
			{
				return true;
			}
			
			for(int i=0; i < GetCount(); i++)
			{
				if(GetReel(i).isSpin)
				{
					return true;
				}
			}

			return false;
		}

		public bool IsForceStop()
		{
			return m_ForceStop;
		}

		/// <summary>
		/// Used up by the next stop pass when it reaches this reel. Setting it after that point
		/// affects only the following stop.
		/// </summary>
		public void SetAdditionalDurationTimeOnce(int reelIndex, float time)
		{
			ReelInfo info = m_ReelInfoArray[reelIndex];
			info.additionalStopDelayTime = time;
		}

		public float GetAdditionalDurationTime(int reelIndex)
		{
			return m_ReelInfoArray[reelIndex].additionalStopDelayTime;
		}

		public void SetSymbolsStateOnAllReels(SymbolState state, bool ignoreStickySymbols = false, int index = 0)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this.GetReel(i).SetAllSymbolsState(state, ignoreStickySymbols, index);
			}
		}

		/// <summary>
		/// indexList holds one list per reel, by reel index, and must have at least GetCount()
		/// entries.
		/// </summary>
		public void SetSymbolsStateOnAllReels(List<List<int>> indexList, SymbolState state, bool ignoreStickySymbols = false, int index = 0)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this.GetReel(i).SetAllSymbolsState(indexList[i], state, ignoreStickySymbols, index);
			}
		}

		public void SetSymbolsStateOnAllReels(List<List<int>> indexList, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this.GetReel(i).SetAllSymbolsState(indexList[i], targetState, otherState, ignoreStickySymbols, index, otherIndex);
			}
		}

		public void SetSymbolsStateOnAllReels(int symbolID, SymbolState state, bool ignoreStickySymbols = false, int index = 0)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this.GetReel(i).SetAllSymbolsState(symbolID, state, ignoreStickySymbols, index);
			}
		}

		public void SetSymbolsStateOnAllReels(int symbolID, SymbolState targetState, SymbolState otherState, bool ignoreStickySymbols = false, int index = 0, int otherIndex = 0)
		{
			for (int i = 0; i < GetCount(); i++)
			{
				this.GetReel(i).SetAllSymbolsState(symbolID, targetState, otherState, ignoreStickySymbols, index, otherIndex);
			}
		}
	}
}
