namespace Caltador.Lobby
{
    /// <summary>
    /// Membership grades from 1 (User.membershipGrade); 0 is no grade yet. The emblem of a grade
    /// is emblem index grade - 1.
    /// </summary>
    public enum MembershipTier
    {
        Bronze = 1,
        Silver,
        Gold,
        Platinum,
        Diamond
    }
}
