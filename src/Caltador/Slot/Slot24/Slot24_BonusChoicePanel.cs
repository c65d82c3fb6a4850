/*
 * Runs the pick game. The player taps buttons, each tap reveals one of four multiplier results,
 * and that result's gauge gains a pip until the result passed to Init has three. Init turns that
 * result into an index, fades the body in, resets counts and UI, then PopupCoroutine shows each
 * gauge's prize and unlocks input. Each pick locks input, draws a result with ShuffleResult and
 * plays the reveal. PickResultCoroutine then either unlocks input or closes. Close calls the
 * caller's callback as the fade-out starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot24
{
	// xx: BonusChoicePopup - 2차 보너스
	public class Slot24_BonusChoicePanel : MonoBehaviour
	{
		[SerializeField] CanvasGroup m_Body = null;
		[SerializeField] Slot24_BonusChoiceGauge[] m_BonusGauges = null;
		[SerializeField] Slot24_BonusChoiceButton[] m_BtnPicks = null;
		public JALNEDOR.SFXAudioClipInfo bonusIntroCountSFX;
		public JALNEDOR.SFXAudioClipInfo bonusPickSFX;
		public JALNEDOR.SFXAudioClipInfo bonusGaugeUpSFX;

		[SerializeField] CanvasGroup m_BtnGroup = null;

		// Bonus Info
		System.Action m_OnCloseCallback;

		int m_ClickCnt;
		int m_Result;
		int m_CurrentResult;
		List<int> m_ResultCntList = new List<int>();

		void Awake()
		{
			m_Body.alpha = 0f;
			m_Body.gameObject.SetActive(false);

			for (int i = 0; i < m_BtnPicks.Length; i++)
			{
				int btnIdx = i;
				// The loop variable is copied into btnIdx so each listener keeps its own button
				// index.
				m_BtnPicks[btnIdx].button.onClick.AddListener(() => OnClickPick(btnIdx));
			}
		}

		void OnDestroy()
		{
			foreach (Slot24_BonusChoiceButton btn in m_BtnPicks)
			{
				btn.button.onClick.RemoveAllListeners();
			}
		}

		void ResetData()
		{
			m_ClickCnt = 0;
			m_CurrentResult = 0;
			m_ResultCntList.Clear();

			// Holds one count per result index, 0 to 3, one for each gauge and multiplier.
			for (int i = 0; i < 4; i++)
			{
				m_ResultCntList.Add(0);
			}
		}

		void ResetUI()
		{
			foreach (Slot24_BonusChoiceButton btn in m_BtnPicks)
			{
				btn.button.interactable = true;
			}

			foreach (Slot24_BonusChoiceGauge gauge in m_BonusGauges)
			{
				gauge.Refresh();
			}

			// Input stays blocked until PopupCoroutine's intro ends.
			m_BtnGroup.blocksRaycasts = false;
		}

		public void Init(int result, long seedCoin, Action onCloseCallback)
		{
			// The result arrives as 1 to 4. For example, 3 becomes index 2, which is the x5 gauge.
			m_Result = result-1;
			m_Body.gameObject.SetActive(true);
			m_Body.DOFade(1f, 0.5f);
			ResetData();
			ResetUI();

			m_OnCloseCallback = onCloseCallback;

			StartCoroutine(PopupCoroutine(seedCoin));
		}

		IEnumerator PopupCoroutine(long seedCoin)
		{
			// With a seed of 1000, the gauges show 2000, 3000, 5000 and 10000.
			m_BonusGauges[0].SetWinCoin(seedCoin*2);
			m_BonusGauges[1].SetWinCoin(seedCoin*3);
			m_BonusGauges[2].SetWinCoin(seedCoin*5);
			m_BonusGauges[3].SetWinCoin(seedCoin*10);

			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusIntroCountSFX.id, bonusIntroCountSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			yield return new WaitForSeconds(1f);

			m_BtnGroup.blocksRaycasts = true;
		}

		public void Close()
		{
			m_Body.DOFade(0f, 0.5f)
				.OnStart
				(
					() => {
						if (m_OnCloseCallback != null)
						{
							m_OnCloseCallback();
						}
					}
				)
				.OnComplete
				(
					() => {
						m_Body.gameObject.SetActive(false);
					}
				);
		}

		void ShuffleResult()
		{
			// The integer Range excludes 4, so rand is 0 to 3. A result other than the target that
			// already has two hits is replaced by the target. So those results never pass two,
			// only the target reaches three, and the game ends within nine picks. For example,
			// with target 1 and counts {2,0,0,0}, a rand of 0 becomes 1.
			int rand = UnityEngine.Random.Range(0, 4);
			if (rand != m_Result && m_ResultCntList[rand] >= 2)
			{
				rand = m_Result;
			}

			m_CurrentResult = rand;
			m_ResultCntList[rand]++;
		}

		void OnClickPick(int btnIdx)
		{
			// All buttons are blocked until the reveal finishes, so picks are handled one at a
			// time. The tapped button also stays non-interactable for the rest of the game.
			m_BtnGroup.blocksRaycasts = false;
			m_BtnPicks[btnIdx].button.interactable = false;
			m_ClickCnt++;
			ShuffleResult();

			int frontResult = m_CurrentResult;
			m_BtnPicks[btnIdx].PlayResult(frontResult);

			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusPickSFX.id, bonusPickSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			StartCoroutine(PickResultCoroutine(frontResult));
		}

		IEnumerator PickResultCoroutine(int curResult)
		{
			yield return new WaitForSeconds(1f);

			// The gauge shows the running count for this result, so it grows by one pip per hit.
			m_BonusGauges[curResult].SetGauge(m_ResultCntList[curResult]);
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusGaugeUpSFX.id, bonusGaugeUpSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			yield return new WaitForSeconds(0.5f);

			// Only the target result can reach three, so this ends the game. The extra 2.5 s
			// leaves the last reveal on screen before Close.
			if (m_ResultCntList[m_Result] >= 3)
			{
				yield return new WaitForSeconds(2.5f);
				Close();
			}
			else
			{
				m_BtnGroup.blocksRaycasts = true;
			}
		}
	}
}
