namespace Caltador.Slot
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using I2.Loc;
    using Caltador;
    using Caltador.UI;

    /// <summary>
    /// Empty component.
    /// </summary>
    public class SlotBottomUI : MonoBehaviour
    {

    }
}
