/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
namespace Caltador.Slot
{
    using UnityEngine;
    using UnityEngine.UI;
    using Caltador;
    using Caltador.UI;

    public class SlotBottomUI : MonoBehaviour
    {

    }
}
