/*
 * Subscribes to the model's progs list and writes each entry to the counter of the same index,
 * passing false to SetNumber for the first non-null list and true afterwards.
 */
using System.Collections.Generic;
using JALNEDOR.UI;
using UniRx;
using UnityEngine;

namespace Caltador.Slot.Slot27
{
	/// <summary>Shows the progressive jackpots (grand, major, minor, mini) from the model's progs.</summary>
	public class Slot27_JackpotHUD : SlotUIModule
	{
		[SerializeField] private AnimatedNumberCount[] m_JackpotAncArray;

		public override void OnInitSlotUI(Caltador.UI.SlotUI slotUI)
		{
			base.OnInitSlotUI(slotUI);
			bool isFirst = true;
			slotUI.slot.model.progs.Subscribe(delegate(List<ulong> val)
			{
				if (val == null) return;
				// Stops at the shorter of the counters and the list.
				for (int i = 0; i < m_JackpotAncArray.Length && i < val.Count; i++)
					m_JackpotAncArray[i].SetNumber((long)val[i], !isFirst);
				isFirst = false;
			}).AddTo(gameObject);
		}
	}
}
