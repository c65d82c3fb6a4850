/*
 * Drives the jackpot display on the slot HUD. OnInitSlotUI subscribes to the model's progressive
 * values and pushes each changed list into the number counters. It also starts a cycle in which
 * one blink group at a time fades in every m_BlinkDelay seconds. SetJackpot ends that cycle and
 * snaps to a single group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.UI;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Caltador.Slot.Slot28
{
	public class Slot28_JackpotHUD : SlotUIModule
	{
		[SerializeField]
		private float m_BlinkDelay = 5f;

		[SerializeField]
		private float m_BlinkDuration = 0.5f;

		[SerializeField]
		private AnimatedNumberCount[] m_JackpotAncArray;

		[SerializeField]
		private CanvasGroup[] m_BlinkGroup;

		private bool m_IsFirst;

		private int m_BlinkIndex;

		public bool blink { get; set; }

		public override void OnInitSlotUI(Caltador.UI.SlotUI slotUI)
		{
			base.OnInitSlotUI(slotUI);
			JALNEDOR.Slot.BaseSlotModel baseSlotModel = slotUI.slot.model;
			m_IsFirst = true;
			(from a in baseSlotModel.progs.AsObservable()
			where a != null
			select a).DistinctUntilChanged().Subscribe(delegate(List<ulong> val)
			{
				for (int i = 0; i < m_JackpotAncArray.Length; i++)
				{
					// val needs at least as many entries as m_JackpotAncArray, or the index
					// throws; the first list passes false and every later list passes true.
					m_JackpotAncArray[i].SetNumber((long)val[i], !m_IsFirst);
				}
				if (m_IsFirst)
				{
					m_IsFirst = false;
				}
			}).AddTo(base.gameObject);
			blink = true;
			m_BlinkIndex = 0;
			Blink();
			StartCoroutine(BlinkSeq());
		}

		private IEnumerator BlinkSeq()
		{
			while (true)
			{
				yield return new WaitForSeconds(m_BlinkDelay);
				if (blink)
				{
					Blink();
					// Blink runs before the increment, so the first tick shows group 0 again: with
					// the 5 s default, group 0 stays lit for 10 s and each later group for 5 s.
					m_BlinkIndex++;
				}
			}
		}

		private void Blink(bool bFade = true)
		{
			// Wrapping here lets BlinkSeq increment without bound; with 4 groups, index 4 becomes
			// 0.
			if (m_BlinkGroup.Length <= m_BlinkIndex)
			{
				m_BlinkIndex = 0;
			}
			for (int i = 0; i < m_BlinkGroup.Length; i++)
			{
				if (bFade)
				{
					m_BlinkGroup[i].DOFade(((m_BlinkIndex == i) ? 1 : 0), m_BlinkDuration).SetEase(Ease.Linear);
					continue;
				}
				m_BlinkGroup[i].DOKill();
				m_BlinkGroup[i].alpha = ((m_BlinkIndex == i) ? 1 : 0);
			}
		}

		public void SetJackpot(int groupIndex)
		{
			// BlinkSeq keeps looping but skips its step while blink is false.
			blink = false;
			m_BlinkIndex = groupIndex;
			Blink(false);
		}
	}
}
