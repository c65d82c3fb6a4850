/*
 * Base for views that show a DailySpinInfo through one UpdateContents override.
 */
using UnityEngine;
using Caltador.Model;
using JALNEDOR.UI;
using UnityEngine.UI;

public abstract class DailySpinInfoView : MonoBehaviour
{
    public abstract void UpdateContents(DailySpinInfo dailySpinInfo);
}
