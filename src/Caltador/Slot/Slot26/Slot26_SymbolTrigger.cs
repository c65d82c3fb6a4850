/*
 * Sets the hit text's render queue from the symbol state: 3005 for normal and hit, 3000 for
 * no-hit.
 */
using UnityEngine;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot26
{
	public class Slot26_SymbolTrigger : SymbolTrigger
	{
		[SerializeField]
		private MeshRenderer hitText;
		
		/// <summary>
		/// Any other state leaves the queue unchanged.
		/// </summary>
		protected override void OnChangeSymbolState(SymbolParam param)
		{
			if(param.state == SymbolState.NORMAL)
			{
				hitText.material.renderQueue = 3005;
			}
			else if(param.state == SymbolState.HIT)
			{
				hitText.material.renderQueue = 3005;
			}
			else if(param.state == SymbolState.NO_HIT)
			{
				hitText.material.renderQueue = 3000;
			}
		}
	}
}
