/// <summary>
/// Easing curves: Interpolate maps progress 0..1 to eased progress 0..1.
/// </summary>
public static class Easings
{
    public enum Functions
    {
        Linear,
        QuadraticEaseIn,
        QuadraticEaseOut,
        QuadraticEaseInOut
    }

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.QuadraticEaseIn:
                return p * p;
            case Functions.QuadraticEaseOut:
                // Equals 2p - p², so it rises fast and flattens towards 1: p = 0.5 gives 0.75.
                return -(p * (p - 2));
            case Functions.QuadraticEaseInOut:
                // Both halves give 0.5 at p = 0.5, so the curve is continuous; p = 0.75 gives
                // -1.125 + 3 - 1 = 0.875.
                return p < 0.5f ? 2 * p * p : (-2 * p * p) + (4 * p) - 1;
            // Linear lands here; p is never clamped.
            default:
                return p;
        }
    }
}
