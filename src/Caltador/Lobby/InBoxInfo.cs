/*
 * Holds the data for one inbox entry as read from the server, plus DebugInfo, which joins most of
 * the fields into one line for logging.
 */
using System.Text;

namespace Caltador.Lobby {
    public class InBoxInfo {
        public ulong inboxId;
        public InBoxCategory category;
        public InBoxSubCategory subCategory;
        public string name;
        public ulong senderId;
        public long pay;
        public string due;
        /// <summary>
        /// The non-null default lets the cells' photoUrl.Equals checks run on entries whose URL was
        /// never set, such as those built when a claim reply is parsed.
        /// </summary>
        public string photoUrl = string.Empty;
        public string content;
        public long remain;
        public int resendFlag;              // for user

        /// <summary>
        /// Builds "name = value, " pairs in a fixed order. photoUrl and resendFlag are left out,
        /// and the last field, remain, has no trailing comma.
        /// </summary>
        public string DebugInfo() {
            StringBuilder sb = new StringBuilder();
            sb.Append("inboxId = " + inboxId + ", ");
            sb.Append("category = " + category + ", ");
            sb.Append("subCategory = " + subCategory + ", ");
            sb.Append("name = " + name + ", ");
            sb.Append("senderId = " + senderId + ", ");
            sb.Append("pay = " + pay + ", ");
            sb.Append("content = " + content + ", ");
            sb.Append("due = " + due + ", ");
            sb.Append("remain = " + remain);

            return sb.ToString();
        }
    }
}
