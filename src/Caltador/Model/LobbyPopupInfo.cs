using LitJson;

namespace Caltador.Model
{
	/// <summary>
	/// Lobby popup entry. Popups are ordered by viewOrder, ascending, through CompareTo.
	/// </summary>
	public class LobbyPopupInfo
	{
		public long index;				// uncode 식별번호
		public int type;				// uncode 팝업 유형번호, 예약미사용항목
		public int viewOrder;			// uncode 뷰 순서
		public string bgURL;			// uncode 팝업뷰 URL
		public int clickDestType;		// uncode ClickDestType {FRONTDOOR = 0 (등록된 FRONTDOOR URL 사용), URL = 1}
		public string clickURL;			// uncode 이벤트배너 터치시 URL
		public bool isShow;
		public string aux;				// uncode 보조텍스트
		public string options;			// uncode 조건식
		public string remark;			// uncode 기타
		public string fromTime;			// uncode 보여지는 시간
		public string toTime;			// uncode 종료되는 시간


		/// <summary>
		/// Gives a negative, zero or positive result by viewOrder. For example, 3 against 5 gives
		/// -2. The argument must be a LobbyPopupInfo.
		/// </summary>
		public int CompareTo(object obj)
		{
			return viewOrder - (obj as LobbyPopupInfo).viewOrder;
		}
	}
}
