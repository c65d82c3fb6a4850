/*
 * Shows the breakdown of a claimed daily spin reward with animated counters, then enables the
 * collect button. UpdateContents does nothing without claim info. Otherwise it resets every
 * counter to 0 and then passes each one its claimed value with the flag set to true.
 */
using UnityEngine;

using Caltador.Model;
using JALNEDOR.UI;
using UnityEngine.UI;

public class DailySpinResultInfoView : DailySpinInfoView
{
    [SerializeField] AnimatedNumberCount txtOuterWheelBonus;
    [SerializeField] AnimatedNumberCount txtInnerWheelBonus;
    [SerializeField] AnimatedNumberCount txtLevelBonus;
    [SerializeField] AnimatedNumberCount txtFriendCount;
    [SerializeField] AnimatedNumberCount txtFriendBonus;
    [SerializeField] AnimatedNumberCount txtTotalMid;
    [SerializeField] AnimatedNumberCount txtClassBonus;
    [SerializeField] AnimatedNumberCount txtTotalBonus;
    [SerializeField] private Button m_btnCollect;

    public override void UpdateContents(DailySpinInfo dailySpinInfo)
    {
        if (dailySpinInfo.dailySpinClaimInfo != null)
        {
            // Every counter is set back to 0 before it receives its new value.
            txtOuterWheelBonus.SetNumber(0, false);
            txtInnerWheelBonus.SetNumber(0, false);
            txtLevelBonus.SetNumber(0, false);
            txtFriendCount.SetNumber(0, false);
            txtFriendBonus.SetNumber(0, false);
            txtTotalMid.SetNumber(0, false);
            txtClassBonus.SetNumber(0, false);
            txtTotalBonus.SetNumber(0, false);
            
            txtOuterWheelBonus.SetNumber(dailySpinInfo.dailySpinClaimInfo.outWheelValue, true);
            txtInnerWheelBonus.SetNumber(dailySpinInfo.dailySpinClaimInfo.intWheelValue, true);
            // The level and membership rates are fractions shown as whole percentages: 0.15
            // becomes 15, and Mathf.Round sends an exact .5 to the even neighbour.
            txtLevelBonus.SetNumber((long)Mathf.Round(dailySpinInfo.levelBonusRate*100f), true);
            txtFriendCount.SetNumber(dailySpinInfo.dailySpinClaimInfo.friendCount, true);
            txtFriendBonus.SetNumber(dailySpinInfo.dailySpinClaimInfo.friendBonus, true);
            txtTotalMid.SetNumber(dailySpinInfo.dailySpinClaimInfo.totalMid, true);
            txtClassBonus.SetNumber((long)Mathf.Round(dailySpinInfo.membershipBonusRate*100f), true);
            txtTotalBonus.SetNumber(dailySpinInfo.dailySpinClaimInfo.payCoin, true);
            
            // Enabled only when claim info exists; callers can toggle it through
            // SetInteractableCollectButton.
            m_btnCollect.interactable = true;
        }
    }

    public void SetInteractableCollectButton(bool isOn)
    {
        m_btnCollect.interactable = isOn;
    }
}
