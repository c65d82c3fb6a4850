namespace Caltador.Lobby
{
    /// <summary>
    /// The player's membership from the "membership" answer's "myinfo": class (from 1), points and
    /// the point range of the class.
    /// </summary>
    public class MembershipMyInfo
    {
        public int myClass;
        public int myPoint;
        public int prev6Point;
        public int thisPoint;
        public int totalPoint;
        public int startPoint;
        public int nextPoint;
        public int nextClass;
    }
}
