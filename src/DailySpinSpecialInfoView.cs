/*
 * Shows a special spin offer: the top amount counter reset to 0 and then given its value, plus the
 * price and class point texts.
 */
using UnityEngine;
using Caltador.Model;
using JALNEDOR.UI;
using UnityEngine.UI;

public class DailySpinSpecialInfoView : DailySpinInfoView
{
    [SerializeField] AnimatedNumberCount txtTopAmount;
    [SerializeField] Text txtPrice;
    [SerializeField] Text txtClassPoint;

    public override void UpdateContents(DailySpinInfo dailySpinInfo)
    {
        txtTopAmount.SetNumber(0, false);
        txtTopAmount.SetNumber((long)dailySpinInfo.specialSpinInfo.topAmount, true);
        txtPrice.text = string.Format("{0}", dailySpinInfo.specialSpinInfo.productPrice);
        // The point value is followed by a fixed suffix, for example 50 gives "50 CLASS POINTS".
        txtClassPoint.text = string.Format("{0} CLASS POINTS", dailySpinInfo.specialSpinInfo.AddMembershipPoint);
    }
}
