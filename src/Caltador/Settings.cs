using System;
using UnityEngine;

namespace Caltador
{
    /// <summary>
    /// 사운드 / 음악 / 진동 / 알림 등의 On/Off 설정 여부를 가지고 있는 데이터를 관리하는 Settings 클래스
    /// PlayerPrefs 기능 한번 감싸서 클래스화 함
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// 세팅 값 키 상수
        /// </summary>
        private enum KEY
        {
            DEVICE_ID,
            SOUND,
            MUSIC,
            NOTIFICATION,
            LAST_LOGIN,
            FACEBOOK_USER,
            ALLOW_FRIEND_REQUEST,
            CONTENT_MANAGEMENT,
            RUNGAME_BET,
            RUNGAME_LINE,
            RUNGAME_SLOTID,
            //login automatic
            USER_ID,
        }

        /// <summary>
        /// PlayerPrefs에 String방식으로 Setting값 저장
        /// </summary>
        /// <param name="key">저장하려는 key</param>
        /// <param name="value">저장하려는 값</param>
        private static void Set(KEY key, string value)
        {
            // Keys are stored under the enum member name, so renaming a KEY member orphans saved
            // values.
            PlayerPrefs.SetString(key.ToString(), value);
        }

        /// <summary>
        /// PlayerPrefs로부터 String방식으로 저장된 값을 가져옴<br/>
        /// 값을 맨처음 가져올 땐, null 상태임으로 defaultValue값을 기본으로 넘겨줌
        /// </summary>
        /// <param name="key">가져오려는 값의 키</param>
        /// <param name="defaultValue">값이 없을 경우 넘겨줄 기본 값</param>
        /// <returns>저장된 값 반환</returns>
        private static string Get(KEY key, string defaultValue)
        {
            return PlayerPrefs.GetString(key.ToString(), defaultValue);
        }

        /// <summary>
        /// PlayerPrefs로부터 String방식으로 저장된 값을 가져옴
        /// </summary>
        /// <param name="key">가져오려는 값의 키</param>
        /// <returns>저장된 값 반환</returns>
        private static string Get(KEY key)
        {
            return PlayerPrefs.GetString(key.ToString());
        }

        private static bool HasKEY(KEY key)
        {
            return PlayerPrefs.HasKey(key.ToString());
        }

        private static void SetInt(KEY key, int value)
        {
            PlayerPrefs.SetInt(key.ToString(), value);
        }

        private static int GetInt(KEY key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key.ToString(), defaultValue);
        }

        private static int GetInt(KEY key)
        {
            return PlayerPrefs.GetInt(key.ToString());
        }

        /// <summary>
        /// 사운드 On/Off 상태 저장
        /// Off 상태는 "0", On 상태는 "1"로 저장됨
        /// </summary>
        public static bool sound
        {
            get
            {
                // With no saved value this reads as "1", so sound, music and notification default
                // to on. Any stored string other than "1" reads as off.
                return Get(KEY.SOUND, "1").Equals("1");
            }

            set
            {
                Set(KEY.SOUND, (value == true) ? "1" : "0");
            }
        }

        /// <summary>
        /// 음악 On/Off 상태 저장
        /// Off 상태는 "0", On 상태는 "1"로 저장됨
        /// </summary>
        public static bool music
        {
            get
            {
                return Get(KEY.MUSIC, "1").Equals("1");
            }

            set
            {
                Set(KEY.MUSIC, (value == true) ? "1" : "0");
            }
        }

        /// <summary>
        /// 노티피케이션 on/off
        /// </summary>
        public static bool notification
        {
            get
            {
                return Get(KEY.NOTIFICATION, "1").Equals("1");
            }

            set
            {
                Set(KEY.NOTIFICATION, (value == true) ? "1" : "0");
            }
        }

        /// <summary>
        /// 디바이스의 UniqueId 저장/확인 함수
        /// 최초 저장할 시 무조건 없으니 새로 체크해줌
        /// 과거 사용했던 시스템 UniqueId가 직접 입력되어 있기에 HDD등 저장 공간을 다 날려도
        /// 보안 이슈가 없을 것 같아서 이렇게 처리해줌.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            // The first read saves SystemInfo.deviceUniqueIdentifier, so later reads return that
            // stored id even if the system value changes.
            get
            {
                string ret = string.Empty;
                if(HasKEY(KEY.DEVICE_ID))
                {
                    ret = Get(KEY.DEVICE_ID);
                }    
                else
                {
                    ret = SystemInfo.deviceUniqueIdentifier;
                    Set(KEY.DEVICE_ID, ret);
                }

                return ret;
            }

            // Overwriting this replaces the id that all later reads return.
            set
            {
                Set(KEY.DEVICE_ID, value);
            }
        }

        public static int LastLogin
        {
            get
            {
                // With no saved value this returns 0.
                return GetInt(KEY.LAST_LOGIN);
            }

            set
            {
                SetInt(KEY.LAST_LOGIN, value);
            }
        }

        public static int IsFacebookUser
        {
            get
            {
                return GetInt(KEY.FACEBOOK_USER);
            }
            set
            {
                SetInt(KEY.FACEBOOK_USER, value);
            }
        }

        /// <summary>
        /// 테스트용.. 유니티 디버깅 WebGL은 TimeStamp를 "00:00:00" 식으로 쓰기에 쓰지 못함
        /// 하여, 랜덤한 값으로 대체 해봄.
        /// </summary>
        /// <returns></returns>
        private static string GetWebGLTestDeviceUniqueIdentifier()
        {
            // The result has the form "<timestamp>_<random>", with random in 0 to 99999998,
            // because Random.Range with ints excludes the upper bound.
            string timeStamp = TimeUtil.UnixTimeStampString();
            int random = UnityEngine.Random.Range(0, 99999999);
            return timeStamp + "_" + random.ToString();
        }

        public static bool IsAllowFriendRequest
        {
            get
            {
                // The default is 1, so a missing key reads as allowed; only a stored 1 reads true.
                return GetInt(KEY.ALLOW_FRIEND_REQUEST, 1) == 1 ? true : false;
            }

            set
            {
                SetInt(KEY.ALLOW_FRIEND_REQUEST, value == true ? 1 : 0);
            }
        }

        public static bool IsContentManagement
        {
            get
            {
                return GetInt(KEY.CONTENT_MANAGEMENT, 1) == 1 ? true : false;
            }

            set
            {
                SetInt(KEY.CONTENT_MANAGEMENT, value == true ? 1 : 0);
            }
        }

        public static void SetRunningGameInfo( int bet, int line, int slotid)
        {
            SetInt(KEY.RUNGAME_BET, bet);
            SetInt(KEY.RUNGAME_LINE, line);
            SetInt(KEY.RUNGAME_SLOTID, slotid);
        }

        public static void SetRunningBet(int bet)
        {
            SetInt(KEY.RUNGAME_BET, bet);
        }

        public static void SetRunningLine(int line)
        {
            SetInt(KEY.RUNGAME_LINE, line);
        }

        public static void SetRunningSlotId(int slotid)
        {
            SetInt(KEY.RUNGAME_SLOTID, slotid);
        }

        /// <summary>
        /// Without a saved running-game value, bet, line and slot id all read 0.
        /// </summary>
        public static int GetRunningBet()
        {
            return GetInt(KEY.RUNGAME_BET);
        }

        public static int GetRunningLine()
        {
            return GetInt(KEY.RUNGAME_LINE);
        }

        public static int GetRunningSlotId()
        {
            return GetInt(KEY.RUNGAME_SLOTID);
        }

        public static string UserID
        {
            get
            {
                // An empty string means no user id is saved.
                return Get(KEY.USER_ID, string.Empty);
            }
            set
            {
                Set(KEY.USER_ID, value);
            }
        }
    }
}
