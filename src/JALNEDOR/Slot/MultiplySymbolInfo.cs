using System;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Multiply 심볼의 배수 정보.
    /// </summary>
    [Serializable]
    public class MultiplySymbolInfo
    {
        /// <summary>심볼 인덱스.</summary>
        public int symbolIndex;

        /// <summary>배수 값.</summary>
        public int multiplyValue;
    }
}
