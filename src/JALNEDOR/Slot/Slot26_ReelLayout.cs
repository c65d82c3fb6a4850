/*
 * Places the reels of the ReelController on the same GameObject in local space, and connects the
 * slot's win popup when the slot machine is entered. UpdatePosition runs on enable, in edit mode
 * too, and picks a layout by ReelStateIndex. A value of -1 gives a centred grid filled column by
 * column, and 1 and 2 give layouts that use BigReelWidth. Any other value leaves the positions as
 * they are.
 */
using UnityEngine;
using Caltador.Slot;
using Caltador.Slot.Slot26;
using JALNEDOR.Popup;
using UniRx;
using UniRx.Triggers;
 
namespace JALNEDOR.Slot
{
	[RequireComponent(typeof(ReelController))]
	[ExecuteInEditMode]
	public class Slot26_ReelLayout : MonoBehaviour
	{
		private ReelController m_ReelController;
		
		public int         column      =5;
		public float       reelWidth   = 1.5f;
		public float       reelHeight  = 1.5f;
		public float       spaceX      = 0.1f;
		public float       spaceY      = 0.1f;
		
		public int         ReelStateIndex = -1;
		public float       BigReelWidth   = 4.5f;
		public float       BigReelHeight  = 4.5f;
		
		void Awake()
		{
			m_ReelController = GetComponent<ReelController>();
		}
		void OnEnable()
		{
			UpdatePosition();
		}
		void OnDestroy()
		{
		}

		const string POPUP_WIN = "Slot26_SlotWinPopup";

		// Slot26 has no machine class: the slot's enter broadcast joins its win popup to the machine. A result whose
		// answer carries a win tier ("win_type") shows the popup with the spin's win.
		void OnSlotMachineEnter()
		{
			SlotMachine slot = GetComponentInParent<SlotMachine>();
			// The cast throws if the machine's model is not a CaltadorSlotModel.
			CaltadorSlotModel model = (CaltadorSlotModel)slot.model;
			PopupManager.Instance.AddPopupCache<Slot26_SlotWinPopup>(POPUP_WIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_WIN));
			// The state is polled every frame, and DistinctUntilChanged passes on only changes, so
			// the popup opens once per entry into ResultState. AddTo ends the subscription
			// together with this GameObject. The win amount is read when the popup opens.
			this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged()
				.Where(state => state == SlotState.ResultState && model.winType != WinType.NONE)
				.Subscribe(_ => PopupManager.Instance.OpenCachedPopup<Slot26_SlotWinPopup>(POPUP_WIN, popup => popup.Init(model.spinResult.Value.totalWinCoin, model.winType))).AddTo(gameObject);
		}

		void UpdatePosition ()
		{
			if (ReelStateIndex == -1 )
			{
				int reelNumber = m_ReelController.GetCount();
				// Rows come from how many columns would be needed, then usedColumns recomputes the
				// columns from the rows. For example, 7 reels with column 5 give 2 rows and 4
				// columns.
				int row     = Mathf.CeilToInt((float)reelNumber / (float)column);
				
				int usedColumns = Mathf.CeilToInt((float)reelNumber / (float)row);
				// With 15 reels and the default sizes: 3 rows, 5 columns, px = -3.95 + 0.75 = -3.2
				// and py = 2.35 - 0.75 = 1.6. Reel 4 sits at column 1, row 1, so x = -1.6 and y =
				// 0.
				float px    = (reelWidth  * usedColumns + (usedColumns - 1) *  spaceX) * -0.5f + reelWidth * 0.5f;
				float py    = (reelHeight *    row + (    row - 1) *  spaceY) * 0.5f	- reelHeight * 0.5f;
				for(int i=0; i < reelNumber; i++)
				{
					Reel reel = m_ReelController.GetReel(i);
					int columnNumber = i / row;
					int rowNumber    = i % row;
					float x = px + columnNumber * reelWidth  + columnNumber *  spaceX;
					float y = py - rowNumber  * reelHeight - rowNumber * spaceY;
					reel.transform.localPosition = new Vector3(x, y, reel.transform.localPosition.z);
				}
			}
			else
			{
				switch(ReelStateIndex)
				{
				case 1:
				{
					int reelNumber = m_ReelController.GetCount();
					int row     = Mathf.CeilToInt((float)reelNumber / (float)column);
						
					// Here the reels fill row by row, and fColumn is the total width with one
					// column widened to BigReelWidth. With the defaults, margen = (4.5 - 1.5) / 2
					// = 1.5 and px = -3.2. So column 0 sits at -4.7, column 1 at -1.6 and column 2
					// at 1.5.
					float fColumn = reelWidth*(column-1)+BigReelWidth;
					float px = (fColumn + (column - 1) * spaceX)  * -0.5f + BigReelWidth * 0.5f;
					float py = (reelHeight* row + (row - 1) *  spaceY) * 0.5f	- reelHeight * 0.5f;
					float margen = (BigReelWidth - reelWidth) /2f;
						
					for(int i=0; i < reelNumber; i++)
					{
						Reel reel = m_ReelController.GetReel(i);
						int columnNumber = i % column;
						int rowNumber    = i / column;
						float x = 0f;
						float y = 0f;
						// Reels in the column equal to the case value keep their plain slot. Later
						// columns shift right by margen and earlier ones shift left.
						if( ReelStateIndex == columnNumber )
						{	
							x = px + columnNumber * reelWidth  + columnNumber *  spaceX;
							y = py - rowNumber  * reelHeight - rowNumber * spaceY;
						}
						else
						{
							if( columnNumber > ReelStateIndex )
							{
								x = px + columnNumber*reelWidth + columnNumber * spaceX + margen;
							}
							else
							{
								x = px + columnNumber*reelWidth + columnNumber * spaceX - margen;
							}
							y = py - rowNumber * reelHeight - rowNumber * spaceY;
						}
						reel.transform.localPosition = new Vector3(x, y, reel.transform.localPosition.z);
					}
				}
				break;
				case 2:
				{
					int reelNumber = m_ReelController.GetCount();
					int row     = Mathf.CeilToInt((float)reelNumber / (float)column);
						
					float fColumn = reelWidth*(column-1)+BigReelWidth;
					float px = (fColumn + (column - 1) * spaceX)  * -0.5f + BigReelWidth * 0.5f;
					float py = (reelHeight* row + (row - 1) *  spaceY) * 0.5f	- reelHeight * 0.5f;
					float margen = (BigReelWidth - reelWidth) /2f;
					float margenY = (BigReelHeight - reelHeight) /2f;
						
					for(int i=0; i < reelNumber; i++)
					{
						Reel reel = m_ReelController.GetReel(i);
						int columnNumber = i % column;
						int rowNumber    = i / column;
						float x = 0f;
						float y = 0f;
						// This layout swaps the roles, so rowNumber drives x and columnNumber
						// drives y. With column 5, reels 0 to 2 stack downward at px - margen, and
						// reel 3 sits at px, one extra reelHeight below the fourth slot. Reel 4
						// maps to row (0 + 2) / 5 = 0 and column (4 + 2) % 5 = 1.
						if( i == 3 )
						{	
							x = px + rowNumber*reelWidth + rowNumber*spaceX;
							y = py - columnNumber * reelHeight - columnNumber * spaceY - reelHeight;
						}
						else if( i > 3 )
						{
							rowNumber = (rowNumber + 2) / column;
							x = px + rowNumber * reelWidth + rowNumber * spaceX + margen+reelWidth+spaceX;
							columnNumber = (columnNumber + 2) % column;
							y = py - columnNumber * reelHeight - columnNumber * spaceY;
						}
						else if( i < 3)
						{
							x = px + rowNumber*reelWidth + rowNumber*spaceX - margen;
							y = py - columnNumber * reelHeight - columnNumber * spaceY;
						}
						reel.transform.localPosition = new Vector3(x, y, reel.transform.localPosition.z);
					}
				}
				break;					
				}
			}
		}
	}
}
