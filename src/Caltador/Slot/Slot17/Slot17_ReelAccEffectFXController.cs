/*
 * Declares an empty Slot17 MonoBehaviour with no fields or methods.
 */
using JALNEDOR.Slot;
using JALNEDOR.UI;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace Caltador.Slot.Slot17
{
    public class Slot17_ReelAccEffectFXController : MonoBehaviour
    {
    }
}
