/*
 * Reads the membership state from before a grade change (the "old_" keys) plus the membership-up
 * bonus coin. Missing keys give 0. The key "old_membership_startPoint" mixes naming styles and
 * must match the server's spelling exactly.
 */
using LitJson;

namespace Caltador.Model
{
	public class LevelUpMembershipInfo
	{
		// secret bonus membership information i.e. VIP level up
		public int oldMembershipGrade;
		public int oldMaxPoint;
		public int oldMembershipStartPoint;
		public int oldCurPoint;
		public ulong membershipUpBonusCoin;


		public static LevelUpMembershipInfo ParseData(JsonData data)
		{
			return new LevelUpMembershipInfo()
			{
				oldMembershipGrade = JsonWrapper.GetInt(data, "old_membership_grade", 0),
				oldMaxPoint = JsonWrapper.GetInt(data, "old_max_point", 0),
				oldMembershipStartPoint = JsonWrapper.GetInt(data, "old_membership_startPoint", 0),
				oldCurPoint = JsonWrapper.GetInt(data, "old_cur_point", 0),
				membershipUpBonusCoin = JsonWrapper.GetULong(data, "membership_up_bonus_coin", 0)
			};
		}
	}
}
