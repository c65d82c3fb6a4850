/*
 * Shows one burst effect chosen by index and, one second later, turns every burst effect in the
 * array off, including any started by other calls in that second.
 */
using UnityEngine;

namespace Caltador.Slot.Slot19
{
    public class Slot19_BuffaloSymbolTrigger : MonoBehaviour
    {
        #region ========= 변수 선언 ========= //
        [SerializeField] private GameObject[] m_BurstFX;
        #endregion

        #region ========= 함수 선언 ========= //
        public void PlayChangeFX(int index)
        {
            m_BurstFX[index].SetActive(true);
            // Invoke looks the method up by its name string, so renaming ChangeFxDisableAll means
            // changing this string too.
            Invoke("ChangeFxDisableAll", 1f);
        }

        private void ChangeFxDisableAll()
        {
            foreach (GameObject item in m_BurstFX)
            {
                item.SetActive(false);
            }
        }
        #endregion
    }
}
