namespace Caltador.Lobby
{
    /// <summary>
    /// One membership class from the "membership" answer's "classinfo": its benefits in percent
    /// and the points that start it and the next class.
    /// </summary>
    public class MembershipItemInfo
    {
        public int id;
        public string title;
        public ulong bonus;
        public int shopCoins;
        public int freeCoin;
        public int levelUp;
        public int giftReceiving;
        public int startPoint;
        public int nextPoint;
    }
}
