using UnityEngine;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// 슬롯 17번에서 사용했던 크기 변경 
    /// </summary>
    public abstract class Slot17_SymbolExpand : MonoBehaviour
    {
        /// <summary>
        /// sizeIndex comes from the coordinator and must be in range for every per-size array of
        /// the subclass.
        /// </summary>
        public abstract void Resize(int sizeIndex);
    }
}
