/*
 * Serializable pair of up and down nudge sprite renderers, editable in the inspector.
 */
using UnityEngine;

namespace Caltador.Slot.Slot8
{
    [System.Serializable]
    public class NudgeEffectItem
    {
        public SpriteRenderer upNudgeEffect;
        public SpriteRenderer downNudgeEffect;
    }
}
