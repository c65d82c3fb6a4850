/*
 * Decides when Slot15's reels get an acceleration effect and extra spin time. OnReelControllerInit
 * builds one effect object and one count list for each entry of the model's reelAccEffectInfoList,
 * and resets them whenever the reels start spinning. OnSpin runs a start-time check, from an
 * enabled column in ALWAYS mode or from sticky symbols in GENERAL mode. OnSlowdownEnd tallies the
 * stopped reel with CalcCount and may lengthen the next spinning reel. ShowEffect and HideEffect
 * raise events for every reel but move and toggle the effect object only for reel 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using UniRx;
using UniRx.Triggers;

using JALNEDOR.Slot;
using Caltador.Slot;
using DG.Tweening;

namespace Caltador.Slot.Slot15 {
	[RequireComponent(typeof(ReelController))]
	[DisallowMultipleComponent]
	public class Slot15_ReelAccEffect : MonoBehaviour {

		private BaseSlotModel m_SlotModel;

		private ReelController m_ReelController;

		/// <summary>
		/// Holds one entry per model info, at the same index as reelAccEffectInfoList; totalCount
		/// is the tally compared with accStartCount.
		/// </summary>
		private List<ReelAccEffectInfo> m_EffectInfoList = null;
		/// <summary>
		/// Holds, per info, one AccInfo per tracked payline, or a single entry with paylineIndex -1
		/// when paylines are ignored.
		/// </summary>
		private List<List<AccInfo>> m_AccInfoList = null;
		private GameObject m_LatestEffectObject;
		/// <summary>
		/// Set once the start-time check has run for this spin, so OnSpin checks only once; it is
		/// cleared when a new spin begins.
		/// </summary>
		private bool m_IsStart;

		/// <summary>
		/// Info indices listed here are skipped in GENERAL mode.
		/// </summary>
		private List<int> m_BlockInfoIndexList;

		public ReelAccType accType;

		public bool includeStickySymbols = false;

		[Space]
		public ReelAccEffectDelegate onStartReelAcc;
		public ReelAccEffectDelegate onEndReelAcc;


		/// <summary>
		/// Marks a broken sequence. Later additions stay far below accStartCount, and the maximum
		/// in OnSlowdownEnd, which starts at 0, ignores it.
		/// </summary>
		private readonly int MIN_COUNT = -99999999;

		void OnReelControllerInit() {
			BaseSlotMachine slotMachine = GetComponentInParent<BaseSlotMachine>();
			if (slotMachine != null) {
				m_ReelController = GetComponent<ReelController>() ;
				m_SlotModel = slotMachine.model;

				m_BlockInfoIndexList = new List<int>();

				m_AccInfoList = new List<List<AccInfo>>();
				m_EffectInfoList = new List<ReelAccEffectInfo>();
				// Effect objects are instantiated as inactive children; infos without an
				// effectObject keep a null one.
				for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++) {
					GameObject effectObject = null;
					if ( m_SlotModel.reelAccEffectInfoList[i].effectObject != null ) {
						effectObject = Instantiate( m_SlotModel.reelAccEffectInfoList[i].effectObject );
						effectObject.transform.SetParent( transform, false );
						effectObject.SetActive( false );
					}

					ReelAccEffectInfo info = new ReelAccEffectInfo();
					info.reelEffectObject = effectObject;
					info.totalCount = 0;
					m_EffectInfoList.Add(info);
					m_AccInfoList.Add(new List<AccInfo>());
				}

				// Emits only on the frame IsSpin turns from false to true, so the reset happens
				// once per spin start rather than every frame.
				this.UpdateAsObservable()
					.Select(_ => m_ReelController.IsSpin())
					.DistinctUntilChanged()
					.Where(a=>a)
					.Subscribe(_ => {
						m_IsStart = false;
						for (int i = 0; i < m_EffectInfoList.Count; i++) {
							ReelAccEffectInfo info = m_EffectInfoList[i];
							info.totalCount = 0;
							m_AccInfoList[i].Clear();
						}
					})
					.AddTo(gameObject);
			}
		}
		
		/// <summary>
		/// Adds the matching symbols of column targetColumn into accInfoList; columns not enabled
		/// in info are left unchanged.
		/// </summary>
		private void CalcCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info, List<AccInfo> accInfoList, int targetColumn) {
			// 릴 컬럼 체크
			if (!info.enabledColumns[targetColumn]) {
				return;
			}

			// 첫번째 컬럼 사용 여부
			int index = 0;
			// index becomes the first enabled column, and stays 0 if none is enabled.
			for (int i = 0; i < info.enabledColumns.Count; i++) {
				if (info.enabledColumns[i]) {
					index = i;
					break;
				}
			}

			Reel reel = m_ReelController.GetReel(targetColumn);

			if (info.ignorePaylines) {
				// accInfoList 비어 있으면 index -1, 갯수만 0으로 설정
				if (accInfoList.Count == 0) {
					AccInfo addInfo = new AccInfo();
					addInfo.paylineIndex = -1;
					accInfoList.Add( addInfo );
				}

				// 사용 가능한 심볼이 있는지
				bool isExist = false;
				// ignorePaylines인 경우 paylines와 무관하게 동일 심볼이 연속되는 수 만큼 체크
				for (int i = 0; i < reel.activeSymbolCount; i++) {
					if (info.enabledRows[i]) {
						Symbol symbol = reel.GetSymbol(i, includeStickySymbols);

						// With includeWild, a wild matches the first item and adds wildCount
						// instead of that item's count.
						bool wildExist = symbol.wild && info.includeWild;

						for (int j = 0; j < info.itemList.Count; j++) {
							SlotDataReelAccSymbolItem item = info.itemList[j];
							if (symbol.ID == item.id || wildExist) {
								int count = wildExist ? info.wildCount : item.count;
								// AccInfo is a struct, so the entry is copied, changed and written
								// back; changing the copy alone would leave the list unchanged.
								AccInfo create = accInfoList[0];
								create.count += count;
								accInfoList[0] = create;
								isExist = true;
								break;
							}
						}
						// isExist is not reset per row, so with ignoreMultipleSymbols the column
						// stops after its first matching row.
						if (isExist && info.ignoreMultipleSymbols) {
							break;
						}
					}
				}
				//첫릴이 특정 심볼이 아니고,
				//연속한 심볼로 이펙트 발동이 불가능한 경우
				//이펙트 발동 불가능
				if (!isExist && !info.ignoreSequence) {
					if (accInfoList.Count != 0) {
						AccInfo create = accInfoList[0];
						create.count = MIN_COUNT;
						accInfoList[0] = create;
					}
				}
			} else {
				// On the first enabled column, an entry is created for each payline whose cell
				// here holds a matching symbol; later columns only extend those entries.
				if (targetColumn == index) {
					// paylins 사용 체크, 사용되는 만큼 accInf 배열 체크
					for (int i = 0; i < model.paylines.Count; i++) {
						List<int> lines = model.paylines[i];
						int symbolIndex = lines[targetColumn];

						// Cells are numbered row by row: with reelColumn 5, symbolIndex 7 is
						// column 2, row 1.
						int column = symbolIndex % model.reelColumn;
						if (column == targetColumn) {
							int row = (int)Mathf.Floor(symbolIndex / model.reelColumn) ;

							Symbol symbol = reel.GetSymbol(row, includeStickySymbols);

							bool wildExist = symbol.wild && info.includeWild;

							for (int j = 0; j < info.itemList.Count; j++) {
								SlotDataReelAccSymbolItem item = info.itemList[j];
								if (symbol.ID == item.id || wildExist) {
									AccInfo create = new AccInfo();
									create.paylineIndex = i;
									create.count = wildExist ? info.wildCount : item.count;
									accInfoList.Add(create);
									break;
								}
							}
						}
					}
				} else {
					// ignorePaylines가 아닌경우 accInfoList 체크하며 심볼 갯수 체크
					for (int i = 0; i < accInfoList.Count; i++) {
						AccInfo accInfo = accInfoList[i];

						List<int> lines = model.paylines[accInfo.paylineIndex];
						int symbolIndex = lines[targetColumn];

						int column = symbolIndex % model.reelColumn;
						if (column == targetColumn) {
							int row = (int)Mathf.Floor(symbolIndex / model.reelColumn) ;

							Symbol symbol = reel.GetSymbol(row, includeStickySymbols);

							bool wildExist = symbol.wild && info.includeWild;

							bool isExist = false;
							for (int j = 0; j < info.itemList.Count; j++) {
								SlotDataReelAccSymbolItem item = info.itemList[j];
								if (symbol.ID == item.id || wildExist) {
									accInfo.count += wildExist ? info.wildCount : item.count;
									accInfoList[i] = accInfo;
									isExist = true;
									break;
								}
							}

							//첫릴이 특정 심볼이 아니고,
							//연속한 심볼로 이펙트 발동이 불가능한 경우
							//이펙트 발동 불가능
							if (!isExist && !info.ignoreSequence) {
								// Unless ignoreSequence allows gaps, a payline whose symbol breaks
								// the run gets MIN_COUNT.
								accInfo.count = MIN_COUNT;
								accInfoList[i] = accInfo;
							}
						}
					}
				}
			}
		}

		private void OnSpin(int reelIndex) {
			// After the first check, further OnSpin calls only hide the effect on a force-stopped
			// reel.
			if (m_IsStart) {
				Reel reel = m_ReelController.GetReel(reelIndex);
				if (reel.spin.isForceStop) {
					HideEffect(reelIndex);
				}
				return;
			}

			// ALWAYS mode starts the effect on this reel with the first info that enables its
			// column.
			if (accType == ReelAccType.ALWAYS) {
				for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++) {
					SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
					bool isUsed = info.enabledColumns[reelIndex];
					if (isUsed) {
						m_IsStart = true;
						m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, info.delayTime);
						ShowEffect(reelIndex, i);
						break;
					}
				}
			} else if (accType == ReelAccType.GENERAL) {
				if (!m_IsStart) {
					m_IsStart = true;

					// Sticky symbols already on enabled rows and columns are counted into
					// totalCount once for each matching item with a positive count.
					if (includeStickySymbols) {
						for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++) {
							if (m_BlockInfoIndexList.Contains(i)) {
								continue;
							}

							SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];

							for (int j = 0; j < m_ReelController.GetCount(); j++) {
								Reel reel = m_ReelController.GetReel(j);

								bool isUsed = info.enabledColumns[j];
								if (isUsed) {
									for (int k = 0; k < reel.activeSymbolCount; k++) {
										if (info.enabledRows[k] && reel.IsStickySymbol(k)) {
											Symbol symbol = reel.GetSymbol(k, true);
											for (int l = 0; l < info.itemList.Count; l++) {
												SlotDataReelAccSymbolItem item = info.itemList[l];
												if (item.id == symbol.ID) {
													int count = item.count;
													if (count > 0) {
														ReelAccEffectInfo effectInfo = m_EffectInfoList[i];
														effectInfo.totalCount += count;
													}
												}
											}
										}
									}
								}
							}
						}
					}

					//스티키 심볼이 3개 초과인 상황을 위해 새로운 루프
					for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++) {
						if (m_BlockInfoIndexList.Contains(i)) {
							continue;
						}

						SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
						ReelAccEffectInfo effectInfo = m_EffectInfoList[i];

						// The +1 counts the reel still spinning: with accStartCount 3 and
						// totalCount 2, the effect starts. Only the first unblocked info that
						// qualifies is used.
						if (effectInfo.totalCount + 1 >= info.accStartCount) {
							m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, info.delayTime);
							ShowEffect(reelIndex, i);
							break;
						}
					}
				}
			}
		}

		private void OnSlowdownEnd(int reelIndex) {
			HideEffect(reelIndex);

			Reel reel = m_ReelController.GetReel(reelIndex);
			// A force-stopped reel ends the chain without lengthening any later reel.
			if (reel.spin.isForceStop) {
				return;
			}

			// Finds the next reel to the right that is still spinning, and returns if there is
			// none.
			int spinIndex = reelIndex + 1;
			while (spinIndex < m_ReelController.GetCount() && !m_ReelController.GetReel(spinIndex).isSpin) {
				spinIndex++;
			}
			if (spinIndex >= m_ReelController.GetCount()) {
				return;
			}

			if (accType == ReelAccType.ALWAYS) {
				// ALWAYS mode uses the first info's delay and effect for every following reel.
				m_ReelController.SetAdditionalDurationTimeOnce(spinIndex, m_SlotModel.reelAccEffectInfoList[0].delayTime);
				ShowEffect(spinIndex);
			} else if (accType == ReelAccType.GENERAL) {
				for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++) {
					if (m_BlockInfoIndexList.Contains(i)) {
						continue;
					}

					SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
					ReelAccEffectInfo effectInfo = m_EffectInfoList[i];

					CalcCount(m_SlotModel, info, m_AccInfoList[i], reelIndex);

					// The best payline tally replaces totalCount and never drops below 0. Example:
					// counts {2, MIN_COUNT} give 2, and an empty list gives 0.
					int maxCount = 0;
					List<AccInfo> accInfoList = m_AccInfoList[i];
					for (int j = 0; j < accInfoList.Count; j++) {
						int count = accInfoList[j].count;
						if (count > maxCount) {
							maxCount = count;
						}
					}

					if (effectInfo.totalCount != maxCount) {
						effectInfo.totalCount = maxCount;
					}

					// The next reel is lengthened only if its column is enabled for this info.
					bool isUsed = info.enabledColumns[spinIndex];
					if (isUsed) {
						if (effectInfo.totalCount + 1 >= info.accStartCount) {
							m_ReelController.SetAdditionalDurationTimeOnce(spinIndex, info.delayTime);
							ShowEffect(spinIndex, i);
							break;
						}
					}

				}
			}
		}

		private void ShowEffect(int reelIndex, int infoIndex = 0) {
			if (onStartReelAcc != null) {
				onStartReelAcc.Invoke(reelIndex);
			}

			// Only reel 3 moves its effect object, keeping the object's z. Turning the object off
			// and on restarts it.
			if ( reelIndex == 3 ) {
				GameObject effectObject = m_EffectInfoList[infoIndex].reelEffectObject;
				if ( effectObject != null ) {
					Vector3 reelPosition = m_ReelController.GetReel(reelIndex).transform.position;
					effectObject.transform.position = new Vector3(reelPosition.x, reelPosition.y, effectObject.transform.position.z);
					effectObject.SetActive(false);
					effectObject.SetActive(true);
				}
				// Remembered so HideEffect can turn off whichever info's object was shown last.
				m_LatestEffectObject = effectObject;
			}
		}

		private void HideEffect(int reelIndex) {
			if (onEndReelAcc != null) {
				onEndReelAcc.Invoke(reelIndex);
			}

			if ( reelIndex == 3 ) {
				Sequence seq = DOTween.Sequence();
				seq.Append( 0.2f ).OnComplete( () => {
					if ( m_LatestEffectObject != null ) {
						m_LatestEffectObject.SetActive( false );
					}
				} );
			}
		}
		
		/// <summary>
		/// Adding an index already present does nothing, and removing an absent index does nothing.
		/// </summary>
		public void AddBlockInfoIndex(int index) {
			if (m_BlockInfoIndexList.Contains(index)) {
				return;
			}

			m_BlockInfoIndexList.Add(index);
		}

		public void RemoveBlockInfoIndex(int index) {
			if (m_BlockInfoIndexList.Contains(index)) {
				m_BlockInfoIndexList.Remove(index);
			}
		}

		/// <summary>
		/// Returns true if any enabled row among the reel's active symbols holds symbolID.
		/// </summary>
		private bool ContainsSymbol(Reel reel, int symbolID, List<bool> enabledRows, bool includeSticky = false) {
			for (int i = 0; i < reel.activeSymbolCount; i++) {
				if (enabledRows[i]) {
					Symbol symbol = reel.GetSymbol(i, includeSticky);
					if (symbol.ID == symbolID) {
						return true;
					}
				}
			}
			return false;
		}

		// =================================
		private class ReelAccEffectInfo {
			public GameObject reelEffectObject;
			/// <summary>
			/// ReelAccEffectInfo is a class, so changing totalCount through a local variable
			/// updates the list entry.
			/// </summary>
			public int totalCount;
		}

		[System.Serializable] public class ReelAccEffectDelegate : UnityEvent<int> {}
		
		public struct AccInfo {
			public int paylineIndex;
			public int count;
		}

		public enum ReelAccType {
			GENERAL,
			ALWAYS,
			NONE
		}
	}
}
