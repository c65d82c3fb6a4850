using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot4
{
    /// <summary>
    /// Top LCD: the progressive amount of the jackpot tier shown (5 to 9, the sum of the jackpot
    /// letters) and the win effect when a tier is hit.
    /// </summary>
    public class Slot4_TopLcdInfo : MonoBehaviour
    {
        [SerializeField] private Text aniNumText;
        [SerializeField] private Text earnCoinText;
        [SerializeField] private GameObject WinEffect;
        [SerializeField] private Animator ani;
        private string[] coinArray;
        public int aniNum = 9;
        public bool isWinEffect;

        /// <summary>
        /// Index 0 holds tier 5's amount and index 4 tier 9's.
        /// </summary>
        public void ChangeEarnCoinArray(string[] earnCoinArray)
        {
            coinArray = earnCoinArray;
            ChangeEarnCoin();
        }

        private void ChangeEarnCoin()
        {
            if (coinArray != null && aniNum >= 5 && aniNum <= 9)
                earnCoinText.text = coinArray[aniNum - 5];
        }

        public void ShowWinEffect(int jackPotCount)
        {
            aniNum = jackPotCount;
            aniNumText.text = aniNum.ToString();
            ChangeEarnCoin();
            isWinEffect = true;
            ani.Play("04_InfoLCD_Idle");
            WinEffect.SetActive(true);
        }

        public void DiableWinEffect()
        {
            isWinEffect = false;
            ani.Play("04_InfoLCDMsg");
            WinEffect.SetActive(false);
        }
    }
}
