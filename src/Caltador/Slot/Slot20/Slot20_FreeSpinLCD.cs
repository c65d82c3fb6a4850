/*
 * Shows the free-spin count in a panel attached to the game scene's bottom UI. Init must run first
 * to attach and hide the panel. Show toggles the body and fades the count text in or out.
 * SetFreeSpinCount updates the number at once or counts toward it one step at a time. ChangeCharge
 * and ChangeRemain pick which of the two RightText objects is visible. m_FreeSpinCount holds the
 * shown value so the animated count knows where to start.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
	public class Slot20_FreeSpinLCD : MonoBehaviour
	{
		public bool IsShow { get; protected set; }

		[SerializeField] private GameObject m_GoBody;
		[SerializeField] private Text m_TxtFreeSpinCount;

		private int m_FreeSpinCount;
		public SFXAudioClipInfo freeBarSFX;
		public SFXAudioClipInfo freeCountSFX;
		public GameObject[] RightText;

		public void Init()
		{
			// The running scene must be a GameScene; otherwise the as-cast yields null and the
			// next line throws.
			var scene = Scene.Scene.runningScene as Scene.GameScene;

			// 부모 설정
			transform.SetParent(scene.slotUI.bottomUI.transform, false);
			// Last sibling draws the panel above the rest of the bottom UI.
			transform.SetAsLastSibling();
			transform.localPosition = new Vector3(0, 137.5f, 0);

			// The text starts fully transparent so Show can fade it in.
			m_TxtFreeSpinCount.color = new Color(1f, 1f, 1f, 0);
			m_GoBody.SetActive(false);
		}

		public void Show(bool bShow, bool bAnim = false)
		{
			IsShow = bShow;

			m_GoBody.SetActive(bShow);
			if (IsShow)
			{
				m_TxtFreeSpinCount.gameObject.SetActive(true);
				// The fade-in starts 1 s after the body appears and lasts 0.5 s.
				m_TxtFreeSpinCount.DOFade(1f, 0.5f).SetDelay(1f);
			}
			else
			{
				// The body hides at once, but the text object turns off only after its 0.5 s
				// fade-out.
				m_TxtFreeSpinCount.DOFade(0f, 0.5f).OnComplete(() => { m_TxtFreeSpinCount.gameObject.SetActive(false); });
			}
		}
		public void ChangeCharge()
		{
			RightText[0].gameObject.SetActive(true);
			RightText[1].gameObject.SetActive(false);
		}
		public void ChangeRemain()
		{
			RightText[0].gameObject.SetActive(false);
			RightText[1].gameObject.SetActive(true);
		}
		/// <summary>
		/// The instant path also switches to RightText[1], as ChangeRemain does; the animated path
		/// leaves the labels as they are.
		/// </summary>
		public IEnumerator SetFreeSpinCount(int freeCount, bool bAnim = false)
		{
			if (bAnim)
			{
				yield return StartCoroutine(FreeCountCoroutine(freeCount));
			}
			else
			{
				RightText[0].gameObject.SetActive(false);
				RightText[1].gameObject.SetActive(true);
				SetValue(freeCount);
				yield return null;
			}
		}

		private void SetValue(int freeCount)
		{
			m_FreeSpinCount = freeCount;
			// Pads one-digit counts to two digits: 7 shows as 07, 12 as 12.
			m_TxtFreeSpinCount.text = (m_FreeSpinCount < 10 ? "0" : string.Empty) + m_FreeSpinCount.ToString();
		}

		/// <summary>
		/// Moves the shown value by one toward freeCount every 0.1 s, playing freeCountSFX at each
		/// step. Going from 5 to 8 shows 06, 07 and 08 over 0.3 s. An equal value does nothing.
		/// </summary>
		private IEnumerator FreeCountCoroutine(int freeCount)
		{
			int rnd = 0;

			int addValue = freeCount - m_FreeSpinCount;
			int addCount = Mathf.Abs(addValue);

			while (rnd < addCount)
			{
				if (addValue < 0)
				{
					m_FreeSpinCount--;
				}
				else
				{
					m_FreeSpinCount++;
				}

				m_TxtFreeSpinCount.text = (m_FreeSpinCount < 10 ? "0" : string.Empty) + m_FreeSpinCount.ToString();
				GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip);

				yield return new WaitForSeconds(0.1f);

				rnd++;
			}
		}
	}
}
