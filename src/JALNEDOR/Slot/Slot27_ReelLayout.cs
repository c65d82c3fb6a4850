using UnityEngine;

namespace JALNEDOR.Slot {
    /// <summary>
    /// 릴들의 갯수를 받아서 행렬을 만들어 릴의 위치를 결정시켜주는 스크립트
    /// </summary>
    [RequireComponent( typeof( ReelController ) )]
    [ExecuteInEditMode]
    public class Slot27_ReelLayout : MonoBehaviour {

        /// <summary>
        /// 연관된 ReelController
        /// </summary>
        private ReelController m_ReelController = null;

        /// <summary>
        /// 열의 갯수
        /// </summary>
        public int  column      = 5 ;

        /// <summary>
        /// 릴의 가로 길이
        /// </summary>
        public  float  reelWidth  = 1.5f;

        /// <summary>
        /// 릴의 세로 길이
        /// </summary>
        public  float  reelHeight = 1.5f;

        /// <summary>
        /// 릴들의 X축 간격
        /// </summary>
        public float spaceX     = 0.1f;

        /// <summary>
        /// 릴들의 Y축 간격
        /// </summary>
        public float spaceY     = 0.1f;

        /// <summary>
        /// 기타 릴 상태 (-1 : 기본상태, 그 외 : 와일드 릴 배치 상태)
        /// </summary>
        public int   ReelStateIndex = -1;

        /// <summary>
        /// 큰 리일 가로 길이
        /// </summary>
        public float  BigReelWidth = 4.5f;

        /// <summary>
        /// 큰 리일 세로 길이
        /// </summary>
        public float  BigReelHeight = 4.5f;

        /// <summary>
        /// RequireComponent keeps a ReelController on this GameObject for GetComponent to find.
        /// </summary>
        private void Awake() {
            m_ReelController = GetComponent<ReelController>();
        }

        void OnEnable() {
            UpdatePosition();
        }

        void OnDestroy() {

        }

        /// <summary>
        /// 주어진 정보를 통해서 행렬에 맞는 릴들의 위치를 재정렬 합니다.
        /// </summary>
        private void UpdatePosition() {

            // 릴이 기본 상태이다.
            if (ReelStateIndex == -1) {
                // 릴의 갯수 
                int     reelCount = m_ReelController.GetCount();

                // 만들어져야 될 행의 갯수를 결정
                int row = Mathf.CeilToInt( (float)reelCount / (float)column );            
        
                // 시작 X 위치 찾아서
                int     usedColumns = Mathf.CeilToInt( (float)reelCount / (float)row );
                float   startX  = (  ( reelWidth * usedColumns + ( usedColumns - 1 ) * spaceX ) * -0.5f  ) + reelWidth * 0.5f;        // 전체 크기를 구해서 중앙에서 반을 빼줘서 처음 시작 X 위치를 구한다.      
                // Centres the grid vertically with the top row first. Example: row 3, reelHeight
                // 1.5, spaceY 0.1 gives (4.5+0.2)*0.5-0.75 = 1.6.
                float   startY  = ( ( reelHeight * row + ( row - 1 )* spaceY ) * 0.5f ) - reelHeight * 0.5f;                 // 전체 높이 구해서 윗 단에 위치 시켜준다. ( 일단 위 -> 아래 방식으로 만듬 )

                float   ox      = startX;
                float   oy      = startY;
                

                for( int i=0; i<reelCount; ++i ) {
                    Reel        reel    = m_ReelController.GetReel( i );
                    
                    // Fills column by column, top to bottom: with row 3, reel 4 goes to column 1,
                    // row 1.
                    int         c       = i / row;                  
                    int         r       = i % row;

                    ox = startX + ( c * reelWidth ) + ( c * spaceX ); 
                    oy = startY - ( r * reelHeight ) - (r * spaceY );

                    reel.transform.localPosition = new Vector3( ox, oy, reel.transform.localPosition.z ); 
                }
            }
            else {
                // Only the values 1 and 2 have layouts; any other value other than -1 leaves the
                // reels where they are.
                switch (ReelStateIndex)
                {
                    case 1:
                        {
                            int     reelCount = m_ReelController.GetCount();

                            // 만들어져야 될 행의 갯수를 결정
                            int row = Mathf.CeilToInt((float)reelCount / (float)column);

                            // Total width when one column is replaced by the big reel. Example: 5
                            // columns, 1.5 and 4.5 give 6+4.5 = 10.5.
                            float reelInterval = reelWidth * (column - 1) + BigReelWidth;
                            // 시작 X 위치 찾아서
                            float startX = ((reelInterval + (column - 1) * spaceX) * -0.5f) + BigReelWidth * 0.5f;        // 전체 크기를 구해서 중앙에서 반을 빼줘서 처음 시작 X 위치를 구한다.      
                            float startY = ((reelHeight * row + (row - 1) * spaceY) * 0.5f) - reelHeight * 0.5f;                 // 전체 높이 구해서 윗 단에 위치 시켜준다. ( 일단 위 -> 아래 방식으로 만듬 )

                            // Half the extra width of the big reel; reels after it move right and
                            // reels before it move left by this much. Example: (4.5-1.5)*0.5 =
                            // 1.5.
                            float wildReelPad = (BigReelWidth - reelWidth) * 0.5f;

                            for (int i = 0; i < reelCount; ++i)
                            {
                                Reel reel = m_ReelController.GetReel(i);

                                // This layout fills row by row, unlike the default layout, which
                                // fills column by column.
                                int c = i % column;
                                int r = i / column;

                                float ox = 0.0f;
                                float oy = 0.0f;

                                // Reels whose column equals ReelStateIndex get the unshifted
                                // position; the others move away from it by wildReelPad.
                                if (ReelStateIndex == c)
                                {
                                    ox = startX + (c * reelWidth) + (c * spaceX);
                                    oy = startY - (r * reelHeight) - (r * spaceY);

                                }
                                else
                                {
                                    if (c > ReelStateIndex)
                                    {
                                        ox = startX + (c * reelWidth) + (c * spaceX) + wildReelPad;
                                        oy = startY - (r * reelHeight) - (r * spaceY);
                                    }
                                    else
                                    {
                                        ox = startX + (c * reelWidth) + (c * spaceX) - wildReelPad;
                                        oy = startY - (r * reelHeight) - (r * spaceY);
                                    }
                                }

                                reel.transform.localPosition = new Vector3(ox, oy, reel.transform.localPosition.z);
                            }
                            break;
                        }
                    case 2:
                        {
                            int     reelCount = m_ReelController.GetCount();

                            // 만들어져야 될 행의 갯수를 결정
                            int row = Mathf.CeilToInt((float)reelCount / (float)column);

                            float reelInterval = reelWidth * (column - 1) + BigReelWidth;

                            // 시작 X 위치 찾아서
                            float startX = ((reelInterval + (column - 1) * spaceX) * -0.5f) + BigReelWidth * 0.5f;        // 전체 크기를 구해서 중앙에서 반을 빼줘서 처음 시작 X 위치를 구한다.      
                            float startY = ((reelHeight * row + (row - 1) * spaceY) * 0.5f) - reelHeight * 0.5f;                 // 전체 높이 구해서 윗 단에 위치 시켜준다. ( 일단 위 -> 아래 방식으로 만듬 )

                            float wildReelPadX = (BigReelWidth - reelWidth) * 0.5f;

                            for (int i = 0; i < reelCount; ++i)
                            {
                                Reel reel = m_ReelController.GetReel(i);

                                int c = i % column;
                                int r = i / column;
                                float ox = 0.0f;
                                float oy = 0.0f;

                                // Reel 3 is placed one reelHeight below its normal position; reels
                                // below 3 move left and reels above 3 move right.
                                if (i == 3)
                                {
                                    ox = startX + (r * reelWidth) + (r * spaceX);
                                    oy = startY - (c * reelHeight) - (c * spaceY) - reelHeight;
                                }
                                else if (i > 3)
                                {
                                    // Reels after reel 3 take their column from (r+2)/column and
                                    // their row from (c+2)%column, so they are placed past the big
                                    // reel.
                                    r = (r + 2) / column;
                                    ox = startX + (r * reelWidth) + (r * spaceX) + wildReelPadX + reelWidth + spaceX;
                                    c = (c + 2) % column;
                                    oy = startY - (c * reelHeight) - (c * spaceY);
                                }
                                else if (i < 3)
                                {
                                    ox = startX + (r * reelWidth) + (r * spaceX) - wildReelPadX;
                                    oy = startY - (c * reelHeight) - (c * spaceY);
                                }

                                reel.transform.localPosition = new Vector3(ox, oy, reel.transform.localPosition.z);
                            }
                            break;
                        }

                }
            }
        }
    }
}

public class Slot27_SlotWinPopup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
