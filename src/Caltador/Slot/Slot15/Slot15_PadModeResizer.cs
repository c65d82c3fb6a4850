/*
 * When Constants.IS_PAD is true, Start sets resizeScale as the local scale of every non-null
 * object in targetObj.
 */
using UnityEngine;

namespace Caltador.Slot.Slot15 {
	public class Slot15_PadModeResizer : MonoBehaviour {
		public Vector3 resizeScale;

		public GameObject[] targetObj;

		// =================================
		void Start() {
			Resize();
		}

		public void Resize() {
			if ( Constants.IS_PAD ) {
				foreach ( GameObject go in targetObj ) {
					if ( go != null ) {
						go.transform.localScale = resizeScale;
					}
				}
			}
		}
	}
}
