/*
 * Switches a symbol's extra effect objects by its state, and m_SymbolTriggerType picks one of four
 * behaviours. Effect shows a particle in the NORMAL, SPIN_STOP and HIT states, HitEffect shows
 * only on HIT, and Extra shows only on EXTRA. Wild also reads the Slot15 machine's IsWildOn and
 * IsWildHitOn flags and may override the symbol's own state. Only the object for the chosen type
 * is accessed.
 */
using UnityEngine;

using JALNEDOR.Slot;

namespace Caltador.Slot.Slot15 {
	[RequireComponent(typeof(Symbol))]
	public class Slot15_SymbolObjectTrigger : SymbolTrigger {
		private Slot15 m_SlotMachine;

		[SerializeField]
		private SymbolTriggerType m_SymbolTriggerType;
		
		[ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Effect)]
		[SerializeField] private GameObject m_Particle;
		[ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Wild)]
		[SerializeField] private GameObject m_WildEffect;
		[ConditionalField("m_SymbolTriggerType", SymbolTriggerType.HitEffect)]
		[SerializeField] private GameObject m_HitEffect;
		[ConditionalField("m_SymbolTriggerType", SymbolTriggerType.Extra)]
		[SerializeField] private GameObject m_ExtraEffect;

		protected override void Awake() {
			base.Awake();

			// The machine is looked up in the running scene, since the symbol may not sit under
			// it.
			m_SlotMachine = Caltador.Scene.Scene.runningScene.GetComponentInChildren<Slot15>();
		}
		
		protected override void OnChangeSymbolState(SymbolParam param) {
			if (m_SymbolTriggerType == SymbolTriggerType.Effect) {
				if (param.state == SymbolState.NORMAL || param.state == SymbolState.SPIN_STOP || param.state == SymbolState.HIT) {
					m_Particle.SetActive(true);
				} else {
					m_Particle.SetActive(false);
				}
			} else if (m_SymbolTriggerType == SymbolTriggerType.Wild) {
				// While wild is off, a wild that lands in NORMAL or SPIN_STOP is switched to
				// NOT_APPEAR.
				if (!m_SlotMachine.IsWildOn) {
					if (param.state == SymbolState.NORMAL || param.state == SymbolState.SPIN_STOP) {
						m_Symbol.SetState(SymbolState.NOT_APPEAR);
					}
				}
				if (m_SlotMachine.IsWildHitOn) {
					// Only index 0 is handled, and the state is reissued with index 1, so a state
					// set here does not match these checks again.
					if (param.state == SymbolState.HIT && param.index == 0) {
						m_Symbol.SetState(SymbolState.HIT, 1);
					}
					if (param.state == SymbolState.NO_HIT && param.index == 0) {
						m_Symbol.SetState(SymbolState.NO_HIT, 1);
					}
				}

				// The wild effect is shown only for STICKY with index 0; any other state,
				// including reissued ones, hides it.
				if (param.state == SymbolState.STICKY && param.index == 0) {
					m_WildEffect.SetActive(true);
				} else {
					m_WildEffect.SetActive(false);
				}
			} else if (m_SymbolTriggerType == SymbolTriggerType.HitEffect) {
				if (param.state == SymbolState.HIT) {
					m_HitEffect.SetActive(true);
				} else {
					m_HitEffect.SetActive(false);
				}
			} else if (m_SymbolTriggerType == SymbolTriggerType.Extra) {
				if (param.state == SymbolState.EXTRA) {
					m_ExtraEffect.SetActive(true);
				} else {
					m_ExtraEffect.SetActive(false);
				}
			}
		}

		public enum SymbolTriggerType { Effect, Wild, HitEffect, Extra }
	}
}
