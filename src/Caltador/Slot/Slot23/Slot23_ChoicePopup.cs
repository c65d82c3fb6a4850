using System;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot23
{
	/// <summary>
	/// The free game's pick of one of three bonuses. The pick is sent as a choice request; its
	/// answer is kept in the machine's tempJson to be played as the first free spin. Choice 2 is
	/// the cloned-reel bonus.
	/// </summary>
	public class Slot23_ChoicePopup : JALNEDOR.Popup.Popup
	{
		[SerializeField] private Button m_BtnChoice1;
		[SerializeField] private Button m_BtnChoice2;
		[SerializeField] private Button m_BtnChoice3;

		private Slot23 m_Slot;
		private Action m_OnDone;
		private bool m_Chosen;

		public void Init(Slot23 slot, Action onDone)
		{
			base.Init();
			m_Slot = slot;
			m_OnDone = onDone;
			m_Chosen = false;
			Button[] buttons = { m_BtnChoice1, m_BtnChoice2, m_BtnChoice3 };
			for (int i = 0; i < buttons.Length; i++)
			{
				int choice = i + 1;
				buttons[i].onClick.RemoveAllListeners();
				buttons[i].onClick.AddListener(() => OnClickChoice(choice));
			}
		}

		public void OnClickChoice(int choice)
		{
			if (m_Chosen) return;
			m_Chosen = true;
			m_Slot.choiceNum = choice;
			if (choice == 2)
			{
				m_Slot.bClone = true;
				m_Slot.ReelCloneSetting();
			}
			m_Slot.RequestSlotChoice(choice, json =>
			{
				m_Slot.tempJson = json;
				Close();
				if (m_OnDone != null) m_OnDone();
			});
		}
	}
}
