/*
 * Plain data holders for a Facebook user and for one app friend. LoginManager uses the FBUser uid
 * as the session id and stores the friend list on User.
 */
using UnityEngine;
using System.Text;

namespace Caltador.Platform
{
	public class FBUser
	{
		public string uid;
		public string first_name;
		public string last_name;
		public string name;
		public string pic_url;
		public string email;
		public string sex;
		public string locale;
		public string country;
		public string token;

	}

    public class FBAppFriend
    {
        public string id;
        public string name;
        public bool installed;
        public string pictureUrl;
        /// <summary>
        /// New friends start as giftable and selected until something clears these flags.
        /// </summary>
        public bool giftable = true;
        public bool selected = true;

        public string DebugInfo()
        {
            // Builds one line of name=value pairs, which ends with a trailing ", ".
            StringBuilder sb = new StringBuilder();

            sb.Append("id = " + id + ", ");
            sb.Append("name = " + name + ", ");
            sb.Append("installed = " + installed + ", ");
            sb.Append("pictureUrl = " + pictureUrl + ", ");
            sb.Append("giftable = " + giftable + ", ");
            sb.Append("selected = " + selected + ", ");

            return sb.ToString();
        }


    }
}
