using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot23
{
	/// <summary>
	/// Shows the retrigger count over the scatters' rows for a while, then lets the machine's free
	/// spins go on (clears Slot23.bRetrigger).
	/// </summary>
	public class Slot23_RetriggerPopup : MonoBehaviour
	{
		[SerializeField] private GameObject m_GoBody;
		[SerializeField] private Text m_TxtCount;
		[SerializeField] private GameObject[] m_RowMarks;
		[SerializeField] private float m_ShowTime = 2f;

		public void ShowRetriggerPopup(int rtCount, List<int> rowPositions)
		{
			StartCoroutine(ShowCoroutine(rtCount, rowPositions));
		}

		IEnumerator ShowCoroutine(int rtCount, List<int> rowPositions)
		{
			m_GoBody.SetActive(true);
			m_TxtCount.text = rtCount.ToString();
			for (int i = 0; i < m_RowMarks.Length; i++)
				m_RowMarks[i].SetActive(rowPositions.Contains(i));
			yield return new WaitForSeconds(m_ShowTime);
			m_GoBody.SetActive(false);
			GetComponentInParent<Slot23>().bRetrigger = false;
		}
	}
}
