/*
 * Defines a Slot29 MonoBehaviour component that has no behaviour of its own.
 */
using UnityEngine;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot29{
	class Slot29_PayLineSymbolSound : MonoBehaviour {

		void update() {
		}
	}
}
