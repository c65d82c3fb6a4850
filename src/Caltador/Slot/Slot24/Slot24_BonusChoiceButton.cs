/*
 * Caches a pick button for the choice panel. PlayResult gives the symbol animator the result index
 * and then fires the symbol and burst animations.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot24
{
	// xx: BonusChoicePopup - button 캐싱용
	public class Slot24_BonusChoiceButton : MonoBehaviour
	{
		public Button button;

		[SerializeField] Animator resSymbol;
		[SerializeField] Animator burstFX;

		public void PlayResult(int resNum)
		{
			resSymbol.SetInteger("ResNum", resNum);
			resSymbol.SetTrigger("Play");
			burstFX.SetTrigger("Play");
		}
	}
}
