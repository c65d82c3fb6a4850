namespace Caltador.Popup
{
    /// <summary>
    /// The popup cached while a slot loads, for choosing the bet to start with. It opens and
    /// closes as any popup.
    /// </summary>
    public class InitialBetPopup : JALNEDOR.Popup.Popup
    {
    }
}
