using Caltador.Util;

namespace Caltador.UI
{
    /// <summary>
    /// A number counter that shows large numbers shortened, such as "12K".
    /// </summary>
    public class AnimatedNumberCountEx : JALNEDOR.UI.AnimatedNumberCount
    {
        protected override string Format(long number)
        {
            return Utils.GetShortenNumberEx((ulong)number);
        }
    }
}
