using DG.Tweening;

public static class Extension
{
    /// <summary>
    /// Appends a wait of the given seconds; callback runs when it ends, startCallback when it begins.
    /// </summary>
    public static Sequence Append(this Sequence sequence, float interval, TweenCallback callback = null, TweenCallback startCallback = null)
    {
        if (startCallback != null)
        {
            sequence.AppendCallback(startCallback);
        }
        sequence.AppendInterval(interval);
        if (callback != null)
        {
            sequence.AppendCallback(callback);
        }
        return sequence;
    }
}
