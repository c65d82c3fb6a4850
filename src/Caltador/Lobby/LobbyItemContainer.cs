/*
 * Fixed-size group of frames inside a lobby list entry. Items are parented into the frames one by
 * one in order until every frame is used. The size value is set in the inspector and is separate
 * from the frame count that decides fullness.
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbyItemContainer : LobbyBaseItem
	{
		[SerializeField]
		GameObject[] m_FrameList;

		LobbyBaseItem[] m_ItemList;
		int m_CurrentCount = 0;
		[SerializeField]
		int m_Size = 1;

		public int size
		{
			get
			{
				return m_Size;
			}
		}

		public override void Init(LobbyBaseView view)
		{
			base.Init(view);
			// The item array matches the frame count. Init must run before AddItem, or the array
			// does not exist yet.
			m_ItemList = new LobbyBaseItem[m_FrameList.Length];
		}

		public void AddItem(LobbyBaseItem item)
		{
			// Once full, further items are neither parented nor stored.
			if (IsFull())
				return;

			GameObject frame = m_FrameList[m_CurrentCount];
			item.transform.SetParent(frame.transform, false);
			m_ItemList[m_CurrentCount] = item;
			m_CurrentCount++;
		}

		public bool IsFull()
		{
			return m_CurrentCount >= m_FrameList.Length;
		}

		public int Count
		{
			get
			{
				return m_CurrentCount;
			}
		}

		public LobbyBaseItem[] GetItems()
		{
			return m_ItemList;
		}

		public LobbyBaseItem GetItem(int index)
		{
			return m_ItemList[index];
		}
	}
}
