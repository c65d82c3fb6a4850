/*
 * Drives a top display that steps a number from 9 down to 5 and shows the coin amount tied to it,
 * plus a win mode. Each ChangeText call steps the number and refreshes the amount, and
 * ChangeEarnCoinArray swaps in new amounts. ShowWinEffect pins the number to a given count and
 * turns the effect on until DiableWinEffect turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slot3_TopLcdInfo : MonoBehaviour
{
    [SerializeField] private Text aniNumText;
    [SerializeField] private Text earnCoinText;
    [SerializeField] private GameObject WinEffect;
    [SerializeField] private Animator ani;
    private string[] coinArray;
    private int totalBet;
    public int aniNum = 9;
    public bool isWinEffect;

    #region Method
    public void ChangeText()
    {
        // Counts 9, 8, 7, 6, 5, then wraps back to 9.
        if (aniNum == 5)
            aniNum = 9;
        else
            aniNum--;
        aniNumText.text = aniNum.ToString();
        ChangeEarnCoin();
    }
    public void ChangeEarnCoinArray(string[] earnCoinArray)
    {
        coinArray = earnCoinArray;
        ChangeEarnCoin();
    }
     
    /// <summary>
    /// Maps the numbers 5 to 9 onto indexes 0 to 4; any other number leaves the text as it was. It
    /// expects ChangeEarnCoinArray to have supplied at least five entries.
    /// </summary>
    private void ChangeEarnCoin()
    {
        switch(aniNum)
        {
            case 5:
                earnCoinText.text = coinArray[0].ToString();
                break;
            case 6:
                earnCoinText.text = coinArray[1].ToString();
                break;
            case 7:
                earnCoinText.text = coinArray[2].ToString();
                break;
            case 8:
                earnCoinText.text = coinArray[3].ToString();
                break;
            case 9:
                earnCoinText.text = coinArray[4].ToString();
                break;
        }
    }
    public void ShowWinEffect(int jackPotCount)
    {
        // The number is set straight from the argument, so a value outside 5 to 9 shows but keeps
        // the old amount.
        aniNum = jackPotCount;
        aniNumText.text = aniNum.ToString();
        ChangeEarnCoin();
        isWinEffect = true;
        ani.StopPlayback();
        ani.Play("03_InfoLCD_Idle");
        WinEffect.SetActive(true);
    }

    public void DiableWinEffect()
    {
        isWinEffect = false;
        ani.StopPlayback();
        ani.Play("03_InfoLCDMsg");
        WinEffect.SetActive(false);
    }
    #endregion
}
