using System;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;

namespace Caltador.Platform
{
    /// <summary>
    /// The game's side of Facebook: sign-in, the player's profile, the friends who play the game
    /// and invites.
    /// </summary>
    public class FBMananger : Singleton<FBMananger>
    {
        private static readonly List<string> READ_PERMISSIONS = new List<string> { "public_profile", "email", "user_friends" };

        private FBMananger()
        {
        }

        public bool IsLoggedIn
        {
            get { return FB.IsInitialized && FB.IsLoggedIn; }
        }

        public AccessToken AccessToken
        {
            get { return AccessToken.CurrentAccessToken; }
        }

        /// <summary>
        /// Reports whether the player signed in, and the Facebook user id when so.
        /// </summary>
        public void LogIn(Action<bool, string> onComplete)
        {
            // Scene.Awake starts FB.Init; a login asked for before it is done waits for it.
            if (!FB.IsInitialized)
            {
                FB.Init(() => LogIn(onComplete));
                return;
            }

            FB.LogInWithReadPermissions(READ_PERMISSIONS, (ILoginResult result) =>
            {
                bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
                onComplete(success, success ? result.AccessToken.UserId : string.Empty);
            });
        }

        public void LogOut()
        {
            FB.LogOut();
        }

        /// <summary>
        /// The signed-in player's profile, or null when Facebook could not give it.
        /// </summary>
        public void GetMe(Action<FBUser> onComplete)
        {
            FB.API("/me?fields=id,first_name,last_name,name,email,gender,locale,picture", HttpMethod.GET, (IGraphResult result) =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onComplete(null);
                    return;
                }

                JsonData me = JsonMapper.ToObject(result.RawResult);
                var user = new FBUser();
                user.uid = JsonWrapper.GetString(me, "id");
                user.first_name = JsonWrapper.GetString(me, "first_name");
                user.last_name = JsonWrapper.GetString(me, "last_name");
                user.name = JsonWrapper.GetString(me, "name");
                user.email = JsonWrapper.GetString(me, "email");
                user.sex = JsonWrapper.GetString(me, "gender");
                user.locale = JsonWrapper.GetString(me, "locale");
                user.pic_url = GetPictureUrl(me);
                user.token = AccessToken.TokenString;
                onComplete(user);
            });
        }

        /// <summary>
        /// The player's friends who play the game, or null when Facebook could not give them.
        /// </summary>
        public void GetAppFriends(Action<List<FBAppFriend>> onComplete)
        {
            FB.API("/me/friends?fields=id,name,installed,picture", HttpMethod.GET, (IGraphResult result) =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onComplete(null);
                    return;
                }

                var friends = new List<FBAppFriend>();
                JsonData data = JsonWrapper.GetArray(JsonMapper.ToObject(result.RawResult), "data");
                for (int i = 0; data != null && i < data.Count; i++)
                {
                    var friend = new FBAppFriend();
                    friend.id = JsonWrapper.GetString(data[i], "id");
                    friend.name = JsonWrapper.GetString(data[i], "name");
                    friend.installed = data[i].Keys.Contains("installed") && (bool)data[i]["installed"];
                    friend.pictureUrl = GetPictureUrl(data[i]);
                    friends.Add(friend);
                }
                onComplete(friends);
            });
        }

        /// <summary>
        /// Opens Facebook's request dialog to invite friends to the game.
        /// </summary>
        public void InviteFriends()
        {
            FB.AppRequest("Come and play slots with me!", null, null, null, null, string.Empty, "Invite friends", null);
        }

        /// <summary>
        /// Graph API nests the picture as picture.data.url.
        /// </summary>
        private static string GetPictureUrl(JsonData node)
        {
            JsonData picture = JsonWrapper.GetObject(node, "picture");
            JsonData data = (picture == null) ? null : JsonWrapper.GetObject(picture, "data");
            return (data == null) ? string.Empty : JsonWrapper.GetString(data, "url");
        }
    }
}
