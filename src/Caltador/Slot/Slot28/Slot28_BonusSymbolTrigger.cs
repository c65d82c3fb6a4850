/*
 * Passes this symbol's transform to the running Slot28 machine's OnBonusSymbol each time the
 * attached Symbol reports the APPEAR state; Start subscribes to the Symbol's state-change event
 * and OnDestroy unsubscribes.
 */
using System;
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot28
{
	[RequireComponent(typeof (Symbol))]
	public class Slot28_BonusSymbolTrigger : MonoBehaviour
	{
		private Slot28 m_SlotMachine;

		private Symbol m_Symbol;

		private void Start()
		{
			m_SlotMachine = Scene.Scene.runningScene.GetComponentInChildren<Slot28>();
			m_Symbol = GetComponent<Symbol>();
			m_Symbol.OnChageState += OnChangeSymbolState;
		}

		private void OnDestroy()
		{
			// Swallowing the exception covers destruction before Start ran, when m_Symbol is still
			// null and the unsubscribe throws.
			try
			{
				m_Symbol.OnChageState -= OnChangeSymbolState;
			}
			catch (Exception)
			{
			}
		}

		private void OnChangeSymbolState(SymbolParam param)
		{
			if (param.state == SymbolState.APPEAR && m_SlotMachine != null)
			{
				m_SlotMachine.OnBonusSymbol(m_Symbol.transform);
			}
		}
	}
}
