/*
 * Serializable data that pairs a reference width and height with decoration objects and the local
 * positions Slot1 gives them when the screen matches that size.
 */
using System;
using JALNEDOR;
using JALNEDOR.Slot;

using Caltador.Popup;

namespace Caltador.Slot.Slot1
{
    [Serializable]
    public class Resolution_BgDeco
    {
        /// <summary>
        /// Reference size. Slot1 treats an entry as a match when the screen height equals the
        /// truncated width ratio times this height.
        /// </summary>
        public float width;
        public float height;
        /// <summary>
        /// Index-paired with pos: obj[k] is moved to pos[k], so pos needs at least as many entries
        /// as obj.
        /// </summary>
        public UnityEngine.GameObject[] obj;
        public UnityEngine.Vector2[] pos;
    }
}
