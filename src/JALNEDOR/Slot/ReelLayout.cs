/*
 * Places the controller's reels on a grid centered on this object, filling each row left to right
 * and the rows from top to bottom. It runs in edit mode as well as play mode, but only when the
 * component is enabled.
 */
using UnityEngine;

namespace JALNEDOR.Slot
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(ReelController))]
    public class ReelLayout : MonoBehaviour
    {
        public int column = 5;
        public float reelWidth = 1.5f;
        public float reelHeight = 1.5f;
        public float spaceX = 0.1f;
        public float spaceY = 0.1f;

        ReelController m_ReelController = null;

        void Awake()
        {
            m_ReelController = GetComponent<ReelController>();
        }

        void OnEnable()
        {
            UpdatePosition();
        }

        void OnDestroy()
        {
        }

        void UpdatePosition()
        {
            int reelCount = m_ReelController.GetCount();
            int row = Mathf.CeilToInt((float)reelCount / column);
            // Example: seven reels with column 5, width 1.5 and space 0.1 give two rows, left -3.2
            // and top 0.8; reel 6 is at column 1, row 1, so x = -1.6 and y = -0.8, and z is kept.
            var left = ((reelWidth * column) + ((column - 1) * spaceX)) * -0.5f + (reelWidth * 0.5f);
            var top = (((reelHeight * row) + ((row - 1) * spaceY)) * 0.5f) - (reelHeight * 0.5f);

            for (int i = 0; i < reelCount; ++i)
            {
                var reel = m_ReelController.GetReel(i);
                int j = i % column;
                int k = i / column;
                float x = left + (j * reelWidth) + j * spaceX;
                float y = top - (k * reelHeight) - k * spaceY;
                reel.transform.localPosition = new Vector3(x, y, reel.transform.localPosition.z);
            }
        }
    }
}
