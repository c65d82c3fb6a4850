using System.Collections.Generic;
using Caltador.Model;
using Caltador.Platform;
using UniRx;

namespace Caltador
{
    /// <summary>
    /// The signed-in player's state as the server last gave it; the UI follows the reactive values. A guest has no
    /// Facebook user, and a player not yet signed in has the user id "0".
    /// </summary>
    public class User : Singleton<User>
    {
        public ReactiveProperty<string> sessID = new ReactiveProperty<string>();
        public ReactiveProperty<string> userID = new ReactiveProperty<string>("0");
        public ReactiveProperty<string> fcmToken = new ReactiveProperty<string>();
        public ReactiveProperty<string> email = new ReactiveProperty<string>();
        public ReactiveProperty<FBUser> fbUser = new ReactiveProperty<FBUser>();
        public List<FBAppFriend> fbAppFriends = new List<FBAppFriend>();

        public ReactiveProperty<ulong> coin = new ReactiveProperty<ulong>();
        public ReactiveProperty<ulong> gem = new ReactiveProperty<ulong>();
        public ReactiveProperty<int> level = new ReactiveProperty<int>();
        public ReactiveProperty<ulong> xp = new ReactiveProperty<ulong>();
        public ReactiveProperty<ulong> needXP = new ReactiveProperty<ulong>();
        public ReactiveProperty<ulong> nextXP = new ReactiveProperty<ulong>();
        public ReactiveProperty<ulong> reward = new ReactiveProperty<ulong>();
        public ReactiveProperty<ulong> nextReward = new ReactiveProperty<ulong>();
        public ReactiveProperty<int> levelupBonus = new ReactiveProperty<int>();
        public ReactiveProperty<int> surpriseBonus = new ReactiveProperty<int>();

        public ReactiveProperty<int> badgeCount = new ReactiveProperty<int>();
        public ReactiveProperty<int> membershipGrade = new ReactiveProperty<int>();
        public ReactiveProperty<int> membershipPoint = new ReactiveProperty<int>();
        public ReactiveProperty<PiggyBankInfo> piggyBankInfo = new ReactiveProperty<PiggyBankInfo>();
        public ReactiveProperty<DealStateInfo> dealStateInfo = new ReactiveProperty<DealStateInfo>();
        public ReactiveProperty<TimeBonusInfo> timebonusInfo = new ReactiveProperty<TimeBonusInfo>();
        public Queue<QuestCompleteInfo> questCompleteList = new Queue<QuestCompleteInfo>();
        public List<LobbyPopupInfo> lobbyPopupInfos = new List<LobbyPopupInfo>();
        public bool isNewUser;

        private User()
        {
        }

        public bool isGuest
        {
            get { return fbUser.Value == null; }
        }

        /// <summary>
        /// Where the install came from; the app is published on the Android store only.
        /// </summary>
        public string UtmSource
        {
            get { return Constants.ANDROID_UTM_SOURCE; }
        }
    }
}
