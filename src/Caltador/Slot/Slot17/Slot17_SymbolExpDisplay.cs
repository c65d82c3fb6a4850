using JALNEDOR.Slot;
using System.Text;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// Slot17 Display EXP
    /// </summary>
    public class Slot17_SymbolExpDisplay : MonoBehaviour
    {
        //타입에 따라 명령이 달라짐..
        public const int NONE = 0; //일반심벌이 보임
        /// <summary>
        /// Flags are powers of two so they can be combined, e.g. MASTER | PLUS = 5 and MASTER |
        /// MINUS = 9.
        /// </summary>
        public const int MASTER = 1; //마스터 심벌이 보임. 확장이펙트 관련 처리
        public const int SLAVE = 2; //숨겨져야하는 슬레이브 심벌. 심벌을 blink처리
        public const int PLUS = 4; //오른쪽으로 확장되는 확장 이펙트를 가진 심벌이 보임
        public const int MINUS = 8; //왼쪽으로 확장되는 확장 이펙트를 가진 심벌이 보임

        public int m_Swap_col { get; private set; } = 0;
        public int m_Swap_scale { get; private set; } = 0;
        public int ExpandEffectScale { get; private set; } = 0;

        private Reel m_Reel = null;
        private SpinResult? m_SpinResult = null;
        public bool m_Expanding = false; //심벌 확장이 진행중인지

        //심벌 타입을 저장
        public int[] m_ExpandingType = null; 

        void Start()
        {
            m_Reel = GetComponent<Reel>();
            // One type per visible row of this reel; the array is rebuilt only here.
            m_ExpandingType = new int[m_Reel.activeSymbolCount];
            ResetExpandInfo();
        }

        //확장심벌에 표시되어야 할 정보를 초기화한다.
        public void ResetExpandInfo()
        {
            m_Expanding = false;
            for (int i = 0; i < m_ExpandingType.Length; i++)
            {
                m_ExpandingType[i] = Slot17_SymbolExpDisplay.NONE;
            }
        }

        /// <summary>
        /// 확장 정보를 셋업하고 리셋해주는 함수
        /// </summary>
        /// <param name="swapCol"></param>
        /// <param name="swapScale"></param>
        /// <param name="spinResult"></param>
        public void SetExpandInfo(int swapCol, int swapScale, SpinResult? spinResult)
        {
            //확장정보를 저장
            m_Swap_col = swapCol;
            m_Swap_scale = swapScale;

            // A negative column means no expansion this spin, so the stored result is dropped and
            // every row goes back to NONE.
            if (swapCol < 0)
            {
                m_SpinResult = null;
                ResetExpandInfo();
            }
            else
            {
                m_SpinResult = spinResult;

                //확장릴인 경우 시작 및 마지막 릴인 경우
                if (m_Reel.index >= swapCol && m_Reel.index < swapCol + swapScale)
                {
                    m_Expanding = true;
                    SetExpandEffectScale(swapScale);
                    UpdateExpandingType();
                    PrintReel();
                }
                else
                {
                    ResetExpandInfo();
                }
            }
        }

        public void SetExpandEffectScale(int scale)
        {
            ExpandEffectScale = scale;
        }

        /// <summary>
        /// 심벌 타입 업데이트
        /// </summary>
        private void UpdateExpandingType()
        {
            //심벌 정보가져옴
            var symbols = m_SpinResult.Value.symbols[m_Reel.index];

            // 확장이 일반적인 경우보다는 특수해서...
            if (m_Reel.index != m_Swap_col)
            {
                // Reels after the first expanded reel only hide their symbols, since the first
                // reel's master covers them.
                for (int i = 0; i < m_ExpandingType.Length ; i++)
                {
                    m_ExpandingType[i] = Slot17_SymbolExpDisplay.SLAVE;
                }
            }
            else
            {
                //연속된 같은 심벌끼리 묶은 문자열을 만든다.
                StringBuilder sb = new StringBuilder();
                // Symbols are read from the last index to the first, so the groups, and the row
                // indices filled below, follow that reversed order.
                for (int i = symbols.Count - 1; i >= 0; i--)
                {
                    sb.Append(symbols[i]);

                    //다음 심벌도 존재한다.
                    if (i - 1 >= 0)
                    {
                        //같다면 콤마 다르다면 '|' 저장
                        if (symbols[i] == symbols[i - 1])
                        {
                            sb.Append(",");
                        }
                        else
                        {
                            sb.Append("|");
                        }
                    }
                }
                
                int reelIndex = 0;
                // Example: symbols 3,3,7 read backwards give "7|3,3", so the groups are ["7"] and
                // ["3","3"].
                string[] arr = sb.ToString().Split('|');
                if (arr.Length > 0)
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string[] chkData = arr[i].Split(',');

                        //수평 정보 전체인 경우
                        if(chkData.Length == m_Swap_scale)
                        {
                            for (int j = 0; j < chkData.Length; j++)
                            {
                                // 0번째 인덱스는 MASTER | PLUS, 나머지는 SLAVE
                                m_ExpandingType[reelIndex++] = (j == 0) ? (Slot17_SymbolExpDisplay.MASTER | Slot17_SymbolExpDisplay.PLUS) : Slot17_SymbolExpDisplay.SLAVE;
                            }
                        }
                        // 3 1 2 로 설정된 경우 
                        else if(i == 0)
                        {
                            // A shorter first group is treated as cut off, so its master goes on
                            // its last row and expands to the left.
                            for (int j = 0; j < chkData.Length; j++)
                            {
                                // 마지막 인덱스는 MASTER | MINUS, 나머지는 SLAVE
                                m_ExpandingType[reelIndex++] = (j == chkData.Length-1) ? (Slot17_SymbolExpDisplay.MASTER | Slot17_SymbolExpDisplay.MINUS) : Slot17_SymbolExpDisplay.SLAVE;
                            }
                        }
                        else
                        {
                            // Later short groups put the master on the first row, expanding to the
                            // right.
                            for (int j = 0; j < chkData.Length; j++)
                            {
                                // 0번째 인덱스는 MASTER | PLUS, 나머지는 SLAVE
                                m_ExpandingType[reelIndex++] = (j == 0) ? (Slot17_SymbolExpDisplay.MASTER | Slot17_SymbolExpDisplay.PLUS) : Slot17_SymbolExpDisplay.SLAVE;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 찍힌 배열형태에 대한 문자열 생성.
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="title"></param>
        private void PrintList(int[] datas, string title)
        {
            // The built string is not output anywhere; the method only assembles it.
            var sb = new StringBuilder();
            sb.Append(title);
            sb.Append("index = ");
            sb.Append(m_Reel.index);
            sb.Append(" => DATA = ");

            for (int i = 0; i < datas.Length; i++)
            {
                sb.Append(datas[i]);
                sb.Append(", ");
            }
        }

        /// <summary>
        /// 개별 릴 값에 대한 문자열 생성
        /// </summary>
        private void PrintReel()
        {
            // Like PrintList, the string is built but never output.
            var sb = new StringBuilder();
            sb.Append("Reel index = ");
            sb.Append(m_Reel.index);
            sb.Append(" => DATA = ");

            var symbols = m_SpinResult.Value.symbols[m_Reel.index];

            for (int i = 0; i < symbols.Count; i++)
            {
                sb.Append(symbols[i]);
                sb.Append(", ");
            }
        }
    }
}
