/*
 * Scales the listed objects on the flagged axes by the ratio of a 1920x1080 aspect to the screen's
 * aspect, once in Start or whenever Resolution is called again.
 */
using UnityEngine;
using DG.Tweening;

namespace Caltador.Slot
{
    public class GameObjectScaler : MonoBehaviour
    {
        public GameObject[] targetObj;
        public bool posX, posY, posZ;
        private const float FIXED_WIDTH = 1920;
        private const float FIXED_HEIGHT = 1080;
        private float m_CurrentWidth, m_CurrentHeight;
        void Start()
        {
            Resolution();
        }

        public void Resolution()
        {
            m_CurrentWidth = Screen.width;
            m_CurrentHeight = Screen.height;
            // On a 2560x1080 screen this is 1.778 / 2.370, about 0.75, so flagged axes shrink; on
            // a 1440x1080 screen it is about 1.33, so they grow.
            float posValue = (FIXED_WIDTH / FIXED_HEIGHT) / (m_CurrentWidth / m_CurrentHeight);
            
            foreach (var item in targetObj)
            {
                if (item != null)
                {
                    item.transform.localScale = new Vector3(posX ? posValue : 1, posY ? posValue : 1, posZ ? posValue : 1);
                }
            }
        }
    }
}
