/*
 * Plays a compass symbol's flight when its symbol state turns HIT. A restarted coroutine resets
 * the projectile and sends it 0.45 world units up and left. After 0.6 s it curves to targetPos
 * while shrinking to 0.45 scale, and it is hidden 0.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Slot.Slot24
{
	// xx: 콤파스 심볼이 표시창으로 날아가는 용도
	public class Slot24_BonusSymbolProjectile : SymbolTrigger
	{
		[SerializeField] Caltador.UI.UICurveMotion m_Projectile = null;

		public Vector2 targetPos;
		public AnimationCurve scaleUpCurve;
		public AnimationCurve scaleDownCurve;

		protected override void OnChangeSymbolState(JALNEDOR.Slot.SymbolParam param)
		{
			if (param.state == JALNEDOR.Slot.SymbolState.HIT)
			{
				Play();
			}
		}

		void Play()
		{
			// A new hit cancels any flight in progress, so the projectile restarts from the
			// symbol.
			StopAllCoroutines();
			StartCoroutine(PlayCoroutine());
		}

		IEnumerator PlayCoroutine()
		{
			m_Projectile.transform.localPosition = Vector2.zero;
			m_Projectile.transform.localScale = Vector2.one;
			m_Projectile.gameObject.SetActive(true);

			m_Projectile.Play(new Vector3(m_Projectile.transform.position.x-0.45f, m_Projectile.transform.position.y+0.45f, m_Projectile.transform.position.z));
			yield return new WaitForSeconds(0.6f);

			m_Projectile.Play(targetPos);
			m_Projectile.transform.DOScale(0.45f, 0.5f).SetEase(scaleDownCurve);
			yield return new WaitForSeconds(0.5f);

			m_Projectile.gameObject.SetActive(false);
		}
	}
}
