/*
 * Flies a projectile from a symbol to the bonus panel when the symbol hits. On HIT, the burst and
 * spread particles play and projectile emission turns on. After 1.3 seconds the projectile appears
 * and moves to the panel over 1 second. About 0.2 seconds after it arrives, emission stops and the
 * key-count particle plays just above the panel, and 1.5 seconds later the projectile is hidden
 * and reset. Other states do nothing.
 */
using UnityEngine;
using DG.Tweening;
using Caltador.Slot;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot15 {
	[RequireComponent(typeof(Symbol))]
	public class Slot15_SymbolProjectileTrigger : SymbolTrigger {
		private Slot15 m_SlotMachine;

		[SerializeField]
		private ParticleSystem m_Projectile;
		[SerializeField]
		private ParticleSystem m_ProjectileSub;
		[SerializeField]
		private ParticleSystem m_BurstParticle;
		[SerializeField]
		private ParticleSystem m_SpreadParticle;
		[SerializeField]
		private ParticleSystem m_KeyCount;
		private bool projectileParticleStatus = true;

		protected override void Awake() {
			base.Awake();

			m_SlotMachine = Caltador.Scene.Scene.runningScene.GetComponentInChildren<Slot15>();

			// Kept hidden until the move's OnStart shows it.
			m_Projectile.gameObject.SetActive(false);
		}

		protected override void OnChangeSymbolState(SymbolParam param) {
			// Effect

			if (param.state == SymbolState.HIT) {
				// Invoke calls methods by name, so renaming ProjectileEffect or DisableProjectile
				// breaks these calls without a compile error.
				m_Projectile.transform.DOMove(m_SlotMachine.bonusPanel.transform.position, 1f).SetDelay(1.3f).OnStart(() => m_Projectile.gameObject.SetActive(true)).OnComplete(() => Invoke("ProjectileEffect", 0.2f));
				SwitchProjectileParticleStatus(true);
				m_BurstParticle.Play();
				m_SpreadParticle.Play();
			}
		}

		private void ProjectileEffect()
		{
			SwitchProjectileParticleStatus(false);
			Vector3 addOffset = new Vector3(0f, 0.1f, 0f);
			m_KeyCount.transform.position = m_SlotMachine.bonusPanel.transform.position + addOffset;
			m_KeyCount.Play();
			Invoke("DisableProjectile", 1.5f);
		}
		
		private void DisableProjectile()
		{
			m_Projectile.gameObject.SetActive(false);
			// Resetting the local position makes the next hit start the flight from the symbol
			// again.
			m_Projectile.transform.localPosition = Vector3.zero;
		}
		
		private void SwitchProjectileParticleStatus(bool status)
		{
			var emission = m_Projectile.emission;
			emission.enabled = status;
			var emission2 = m_ProjectileSub.emission;
			emission2.enabled = status;
		}
	}
}
