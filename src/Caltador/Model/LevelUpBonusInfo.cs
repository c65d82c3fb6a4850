namespace Caltador.Model
{
	/// <summary>
	/// 레벨업 (팝업, 로비 UI) 데이터 
	/// </summary>
	public class LevelUpBonusInfo
	{
		public int level;               // 현재 레벨
		public ulong wasCoin;           // 미구매에 따른 미사용 코인 잔액
		public int membershipGrade;     // 멤버쉽 등급
		public int membershipRatio;     // 멤버쉽 보너스 비율
		public ulong totalCoins;        // 레벨업 + 멤버쉽 + 구매 보너스 합계
		public ulong balance;           // 코인 잔액
		public long maxTotalBet;        // 최대 베팅 한도 금액
	}
}
