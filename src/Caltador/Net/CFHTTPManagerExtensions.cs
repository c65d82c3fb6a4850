using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Caltador.Model;
using Caltador.Platform;
using Caltador.Scene;
using Caltador.Util;

namespace Caltador.Net
{
    /// <summary>
    /// web server 와의 작업을 수행하기 위한 CFHTTPManager 객체의 확장메쏘드.
    /// 봉사기서버와 작업을 진행하기 위한 CFHTTPManager 객체의 추가메쏘드들.
    /// </summary>
    public static class CFHTTPManagerExtensions
    {
        /// <summary>
        /// Builds the fields every server request carries. Callers add their own fields afterwards
        /// with Hashtable.Add, which throws on a repeated key, so they must not reuse proto, ts,
        /// sessid, userid, appid, version, storeid or guest.
        /// </summary>
        public static CFHTTPRequest MakeCommonRequest(this CFHTTPManager manager, string proto, string path)
        {
            // request 객체생성.
            var request = new CFHTTPRequest();

            // request 의 매개변수 정의.
            var param = new Hashtable();
            // The same Hashtable is kept on the request, so fields the callers add after this
            // method returns still go out with it.
            request.param = param;

            // 프로토콜 이름
            request.proto = proto;
            // The session id is read from the user singleton once per request, so a request built
            // before a new login keeps the old session id.
            request.sessID = Singleton<User>.Instance.sessID.Value;
            request.path = path;

            param.Add("proto", proto);
            // The timestamp is taken when the request is built, not when it is sent.
            param.Add("ts", TimeUtil.UnixTimeStamp());    // 현재시간
            param.Add("sessid", Singleton<User>.Instance.sessID.Value);

            // 게스트가입인가 에 따라 userID 설정
            if (Singleton<User>.Instance.isGuest)
                param.Add("userid", ulong.Parse(Singleton<User>.Instance.userID.Value));
            else
                param.Add("userid", Singleton<User>.Instance.fbUser.Value.uid);

            // 앱 id
            param.Add("appid", int.Parse(Constants.APP_ID));

            // 게임프로버죤
            param.Add("version", Constants.SLOT_PRO_VERSION);

            // 폰운영체계 ap store or google play
            int storeID = 0;
            // The store id is always the Android value, whatever the device.
            storeID = Constants.STORE_ID_ANDROID;
            param.Add("storeid", storeID);

            bool isGuest = Singleton<User>.Instance.isGuest;
            // The flag goes out as 1 or 0, not as a boolean.
            param.Add("guest", isGuest == true ? 1 : 0);

            return request;
        }

        /// <summary>
        /// 폰운영체계에 따르는 기지올라기요청 생성.
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeInitStub(this CFHTTPManager manager)
        {
            int platform = 0;
            // The platform is always the Android device kind.
            platform = Constants.DEVICE_KIND_ANDROID;

            var request = MakeCommonRequest(manager, "initstub", Constants.HTTP_API_INITSTUB);
            // The key "platform" is free here because the common fields do not include it.
            request.param.Add("platform", platform);
            request.param.Add("ver", Constants.APP_VERSION);

            return request;
        }

        /// <summary>
        /// 작업기록에 요청자동생성. - log_write 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="action"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public static CFHTTPRequest LogWrite(this CFHTTPManager manager, string action, int slotId)
        {
            // Action logs put the slot id into the numeric "value" field.
            var request = MakeCommonRequest(manager, "log_write", Constants.HTTP_API_LOG_WRITE);
            request.param.Add("action", action);
            request.param.Add("value", slotId);
            return request;
        }

        /// <summary>
        /// 주문기록을 위한 자동생성요청 - log_write
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="action"></param>
        /// <param name="orderId"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static CFHTTPRequest PurchaseLogWrite(this CFHTTPManager manager, string action, string orderId, string reason)
        {
            // Purchase logs use the same log_write endpoint as action logs, but send the order id
            // and reason as strings in value_str and value_reason instead of "value".
            var request = MakeCommonRequest(manager, "log_write", Constants.HTTP_API_LOG_WRITE);
            request.param.Add("action", action);
            request.param.Add("value_str", orderId);    //주문번호
            request.param.Add("value_reason", reason);  //설명
            return request;
        }

        /// <summary>
        /// 손님 요청. 손님은 페이스북 정보가 없이 진행한다.
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeLogin(this CFHTTPManager manager)
        {
            // The login fields shared with the Facebook login come first, and only the profile
            // fields differ below.
            var request = MakeCommonLogin(manager);
            request.param.Add("fname", "GUEST");    // 사용자 이름
            request.param.Add("lname", string.Empty);   // 사용자 성
            request.param.Add("locale", "en_US");   // 지방화언어
            // A null value is stored under the key here, and Hashtable accepts a null value.
            request.param.Add("accesstoken", null); // 접속token 손님접속은 값이 없음.
            // Gender is sent as the string "0", while the Facebook login sends the profile's own
            // sex value.
            request.param.Add("gender", "0");       // 일단은 0 으로 설정
            request.param.Add("email", string.Empty);   // 접속 email. 
            return request;
        }

        /// <summary>
        /// Requires a logged-in Facebook session, because the access token is read from FBMananger
        /// at build time. Only this login sends fb_id, device_origin and fb_img_url.
        /// </summary>
        public static CFHTTPRequest MakeFBLogin(this CFHTTPManager manager, FBUser fbUser)
        {
            var request = MakeCommonLogin(manager);
            request.param.Add("fname", fbUser.first_name);
            request.param.Add("lname", fbUser.last_name);
            request.param.Add("locale", fbUser.locale);
            request.param.Add("accesstoken", FBMananger.Instance.AccessToken.TokenString);
            request.param.Add("gender", fbUser.sex);
            request.param.Add("email", fbUser.email);
            request.param.Add("fb_id", Settings.UserID);    //fb login id
            request.param.Add("device_origin", Settings.deviceUniqueIdentifier); //기계의 고유값
            request.param.Add("fb_img_url", fbUser.pic_url);    // facebook avata 주소
            return request;
        }

        /// <summary>
        /// 공통 로그인 요청을 생성한다.
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeCommonLogin(this CFHTTPManager manager)
        {
            // The proto name "login" is shared by the guest and Facebook logins, so the server
            // tells them apart only by the guest flag and the profile fields.
            var request = MakeCommonRequest(manager, "login", Constants.HTTP_API_LOGIN);
            request.param.Add("adsid", string.Empty); //adsId
            request.param.Add("utm_source", Singleton<User>.Instance.UtmSource);    // 누구에로부터 이등록로브가 시작됬는지 표시. 
            request.param.Add("utm_medium", "none");
            request.param.Add("utm_content", "none");
            request.param.Add("agent", string.Empty);
            request.param.Add("device_info", SystemInfo.operatingSystem);   //이 기계의 OS 버젼.
            // Install is always sent as 0 from here.
            request.param.Add("install", 0);    // 등록검사
            request.param.Add("reward_cat", string.Empty);
            request.param.Add("reward_key", string.Empty);
            request.param.Add("app_version", Constants.APP_VERSION);   // 앱 버젼.
            request.param.Add("fcm_token", Singleton<User>.Instance.fcmToken.Value);   // fcm 토큰

            // 기계정보
            string deviceModel = SystemInfo.deviceModel;
            // The value sent as total_space is the device's system memory size in megabytes as
            // Unity reports it, not the disk size.
            int systemMemorySize = SystemInfo.systemMemorySize;
            long freeSpace = Utils.GetFreeSpace();
            string os = SystemInfo.operatingSystem;

            string platform = "Unity";
            string networkType = Utils.GetNetworkType();

            // 통신사
            string carrier = Utils.GetNetCarrier();
            string country_code = Utils.GetCountryCode();
            // Language is filled from the same country code call as country_code, so both fields
            // carry the same value.
            string language = Utils.GetCountryCode();

            request.param.Add("device_model", deviceModel);
            // Each device field below is added once. "platform" is safe here because
            // MakeCommonRequest does not set it, and MakeInitStub does not call this method.
            request.param.Add("total_space", systemMemorySize);
            request.param.Add("free_space", freeSpace);
            request.param.Add("os_version", os);
            request.param.Add("platform", platform);
            request.param.Add("network_type", networkType);
            request.param.Add("carrier", carrier);
            request.param.Add("country_code", country_code);
            request.param.Add("language", language);

            return request;
        }

        /// <summary>
        /// app 지령리시트로 요청을 생성
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeApi(this CFHTTPManager manager, List<string> cmds)
        {
            // Both MakeApi overloads post to the same "api" endpoint. This one sends the commands
            // as a list.
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            return request;
        }

        /// <summary>
        /// This overload sends cmds as one string rather than a list, so the body differs in shape
        /// from the list form.
        /// </summary>
        public static CFHTTPRequest MakeApi(this CFHTTPManager manager, string cmds)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            return request;
        }

        /// <summary>
        /// 표시된 시간에 보너스 획득.
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeClaimTimeBonus(this CFHTTPManager manager)
        {
            // Time and daily bonus claims use their own endpoints and send only kind = "claim"
            // beyond the common fields.
            var request = MakeCommonRequest(manager, "time_bonus", Constants.HTTP_API_TIME_BONUS);
            request.param.Add("kind", "claim");
            return request;
        }

        /// <summary>
        /// 날짜 보너스 획득 요청 생성
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeClaimDailyBonus(this CFHTTPManager manager)
        {
            var request = MakeCommonRequest(manager, "daily_bonus", Constants.HTTP_API_DAILY_BONUS);
            request.param.Add("kind", "claim");
            return request;
        }

        /// <summary>
        /// 지불검증을 요청. 진행했는지를 검사
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="productID"></param>
        /// <param name="userLevel"></param>
        /// <param name="userCoin"></param>
        /// <param name="currency"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakePaymentCheck(this CFHTTPManager manager, string productID, int userLevel, ulong userCoin, string currency, string country)
        {
            // The user's coin balance is sent as ulong, so it is not cut to int.
            var request = MakeCommonRequest(manager, "payment_check", Constants.HTTP_PAYMENTCHECK);
            request.param.Add("productid", productID);
            request.param.Add("userlvl", userLevel);
            request.param.Add("usercoin", userCoin);
            request.param.Add("currency", currency);
            request.param.Add("country", country);
            return request;
        }

        /// <summary>
        /// gacha 를 위한 봉사기요청
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="gachaID"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeGacha(this CFHTTPManager manager, int gachaID)
        {
            var request = MakeCommonRequest(manager, "gacha", Constants.HTTP_API_GACHA);
            request.param.Add("gacha_id", gachaID);
            return request;
        }

        /// <summary>
        /// 게임 slot 기동을 생성.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotEnter(this CFHTTPManager manager, int kind)
        {
            // Kind is the slot type number the server opens.
            var request = MakeCommonRequest(manager, "enter", Constants.HTTP_SLOT_API_ENTER);
            request.param.Add("kind", kind);
            return request;
        }

        /// <summary>
        /// slot betting 을 봉사기로 통지하기우한 요청객체 생성기.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="kind">slot 종류번호 id</param>
        /// <param name="lines"></param>
        /// <param name="bet"></param>
        /// <param name="chan"></param>
        /// <param name="lob"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotBetChange(this CFHTTPManager manager, int kind, int lines, ulong bet, int chan, int lob)
        {
            // 최근운용기록 저장
            Settings.SetRunningGameInfo((int)bet, lines, kind);

            // The bet, lines and kind are saved locally before the request is built, so they are
            // stored even if this request is never sent. MakeSlotLeave and MakeLobbyPreLoader read
            // them back.
            var request = MakeCommonRequest(manager, "bet", Constants.HTTP_SLOT_API_BET);
            request.param.Add("kind", kind);
            request.param.Add("chan", chan);
            request.param.Add("bet", bet);
            // The server key is the singular "line" although the value is the line count.
            request.param.Add("line", lines);

            // 지렛대값이 단일돈(single_coin)인지 검사하는 번수.
            request.param.Add("lob", lob);

            return request;
        }

        /// <summary>
        /// 스핀버튼 누른 요청
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="kind"></param>
        /// <param name="betChansIndex"></param>
        /// <param name="lineBet"></param>
        /// <param name="lines"></param>
        /// <param name="autoSpin"></param>
        /// <param name="lob">지렛대값이 단일돈인지</param>
        /// <param name="debug"></param>
        /// <param name="userDefinedArr"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotSpin(this CFHTTPManager manager, int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, bool isMaxBet, object debug = null, int[] userDefinedArr = null)
        {
            // A first spin always sends next = 0. Later respins and free spins go through
            // MakeSlotNext with a nonzero next.
            var request = MakeCommonRequest(manager, "spin", Constants.HTTP_SLOT_API_SPIN);
            request.param.Add("kind", kind);
            request.param.Add("chan", betChansIndex);
            request.param.Add("bet", lineBet);
            request.param.Add("line", lines);
            request.param.Add("next", 0);   // 첫 스핀은 next 가 0
            request.param.Add("autospin", autoSpin == true ? 1 : 0);

            request.param.Add("lob", lob);
            request.param.Add("ismaxbet", isMaxBet == true ? 1 : 0);

            #region 개발자 code 우해 통과되는 변수들
            // The debug fields go out only when a debug object is given, and the symbol array only
            // together with it. debug_symn is always the array length, so the two cannot disagree.
            if (debug != null)
            {
                request.param.Add("debug", debug);

                if (userDefinedArr != null)
                {
                    request.param.Add("debug_symn", userDefinedArr.Length);
                    request.param.Add("debug_syms", userDefinedArr);
                }
            }
            #endregion

            return request;
        }

        /// <summary>
        /// respin 또는 free spin 의 다음 스핀 요청
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="kind"></param>
        /// <param name="betChansIndex"></param>
        /// <param name="lineBet"></param>
        /// <param name="lines"></param>
        /// <param name="respin"></param>
        /// <param name="nRespinCnt"></param>
        /// <param name="freeSpinCount"></param>
        /// <param name="autoSpin"></param>
        /// <param name="lob"></param>
        /// <param name="debug"></param>
        /// <param name="userDefinedArr"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotNext(this CFHTTPManager manager, int kind, int betChansIndex, ulong lineBet, int lines, int respin, int nRespinCnt, int freeSpinCount, bool autoSpin, int lob, bool isMaxBet, object debug = null, int[] userDefinedArr = null)
        {
            // The next value depends on the spin type. For a respin it is the respin count plus
            // one, for example respin 1 with nRespinCnt 2 sends 3. Otherwise it is the free spin
            // count as given, for example 5 sends 5.
            int nextParam = 0;
            // The increment changes only the local copy, so the caller's counter is unchanged and
            // the caller must keep its own count.
            ++nRespinCnt;
            if (respin > 0)
                nextParam = nRespinCnt;
            else
                nextParam = freeSpinCount;

            var request = MakeCommonRequest(manager, "next", Constants.HTTP_SLOT_API_NEXT);
            request.param.Add("kind", kind);
            request.param.Add("chan", betChansIndex);
            request.param.Add("bet", lineBet);
            request.param.Add("line", lines);
            request.param.Add("next", nextParam);   // next 값 통과전송
            request.param.Add("autospin", autoSpin == true ? 1 : 0);

            request.param.Add("lob", lob);
            request.param.Add("ismaxbet", isMaxBet == true ? 1 : 0);

            #region 개발자 code 우해 통과되는 변수들
            // This works like the debug block in MakeSlotSpin: symbols are sent only with a debug
            // object.
            if (debug != null)
            {
                request.param.Add("debug", debug);

                if (userDefinedArr != null)
                {
                    request.param.Add("debug_symn", userDefinedArr.Length);
                    request.param.Add("debug_syms", userDefinedArr);
                }
            }
            #endregion

            return request;
        }

        /// <summary>
        /// Same request as the longer overload below, but it never sends debug fields.
        /// </summary>
        public static CFHTTPRequest MakeSlotChoice(this CFHTTPManager manager, int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autospin, int lob)
        {
            var request = MakeCommonRequest(manager, "choice", Constants.HTTP_SLOT_API_CHOICE);
            request.param.Add("kind", kind);
            request.param.Add("chan", betChansIndex);
            request.param.Add("bet", lineBet);
            request.param.Add("line", lines);
            // Choice carries the player's pick from the pick game.
            request.param.Add("choice", choice);  // pick 4 에서의 선택결과가 넘어감

            request.param.Add("autospin", autospin == true ? 1 : 0);

            request.param.Add("lob", lob);  // single_coin 기능이 동작가능한지 표식전송

            return request;
        }

        /// <summary>
        /// 선택기능의 봉사기적접수. choice 를 찾아 전송
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="choice"></param>
        /// <param name="kind"></param>
        /// <param name="betChansIndex"></param>
        /// <param name="lineBet"></param>
        /// <param name="lines"></param>
        /// <param name="autospin"></param>
        /// <param name="lob">지렛대값이 단일돈인지</param>
        /// <param name="debug"></param>
        /// <param name="userDefinedArr"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotChoice(this CFHTTPManager manager, int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autospin, int lob, object debug, int[] userDefinedArr)
        {
            var request = MakeCommonRequest(manager, "choice", Constants.HTTP_SLOT_API_CHOICE);
            request.param.Add("kind", kind);
            request.param.Add("chan", betChansIndex);
            request.param.Add("bet", lineBet);
            request.param.Add("line", lines);
            request.param.Add("choice", choice);  // pick 4 에서의 선택결과가 넘어감

            request.param.Add("autospin", autospin == true ? 1 : 0);

            request.param.Add("lob", lob);  // single_coin 기능이 동작가능한지 표식전송

            #region 개발자 code 우해 통과되는 변수들
            // The debug object is a required argument here, but a null value still skips all debug
            // fields.
            if (debug != null)
            {
                request.param.Add("debug", debug);

                if (userDefinedArr != null)
                {
                    request.param.Add("debug_symn", userDefinedArr.Length);
                    request.param.Add("debug_syms", userDefinedArr);
                }
            }
            #endregion

            return request;
        }

        /// <summary>
        /// slot 을 탈퇴하기 위한 봉사기 요청
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotLeave(this CFHTTPManager manager)
        {
            // Leave sends the bet, line and slot last saved by MakeSlotBetChange, not the values
            // in the scene, so it reports the old slot if no bet change was made in this one.
            var request = MakeCommonRequest(manager, "leave", Constants.HTTP_SLOT_API_LEAVE);
            request.param.Add("bet", Settings.GetRunningBet());
            request.param.Add("line", Settings.GetRunningLine());
            request.param.Add("slotid", Settings.GetRunningSlotId());

            return request;
        }

        /// <summary>
        /// 포기. - 슬롯머신 포기 요청.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="kind"></param>
        /// <param name="betChansIndex"></param>
        /// <param name="lineBet"></param>
        /// <param name="lob">지렛대값이 단일코인인지 표식</param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSlotGiveUp(this CFHTTPManager manager, int kind, int betChansIndex, ulong lineBet, int lob)
        {
            // Give-up sends no line count, unlike the spin requests.
            var request = MakeCommonRequest(manager, "giveup", Constants.HTTP_SLOT_API_GIVEUP);
            request.param.Add("kind", kind);
            request.param.Add("chan", betChansIndex);
            request.param.Add("bet", lineBet);
            request.param.Add("lob", lob);

            return request;
        }

        /// <summary>
        /// gift 전송을 위한 봉사기 요청 생성
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="fbFriends"></param>
        /// <param name="gameFriends"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSendGiftApi(this CFHTTPManager manager, List<string> cmds,string fbFriends, string gameFriends)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);

            // Friend lists that are null or empty are left out entirely rather than sent as empty
            // strings.
            if (!string.IsNullOrEmpty(fbFriends))
                request.param.Add("fb_friend_ids", fbFriends);

            if (!string.IsNullOrEmpty(gameFriends))
                request.param.Add("game_friend", gameFriends);

            return request;
        }

        /// <summary>
        /// 날자보너스 기증을 위한 응용봉사기로의 요청생성기. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeDailyStampApi(this CFHTTPManager manager, List<string> cmds, string kind)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);

            return request;
        }

        /// <summary>
        /// 인박스를 꺼내기위한 봉사기요청.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <param name="allFlag"></param>
        /// <param name="inboxId"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeInBoxListApi(this CFHTTPManager manager, List<string> cmds, string kind, int allFlag, ulong inboxId)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);

            // query 가 아닐때만 allflag, inboxid 를 전송
            if (!kind.Equals("query"))
            {
                request.param.Add("allflag", allFlag);
                if (allFlag == 0)
                {
                    request.param.Add("inboxid", inboxId);
                }
            }

            return request;
        }

        /// <summary>
        /// 봉사기로의 지불진행에 대한 요청자동생성. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="storeType"></param>
        /// <param name="couponType"></param>
        /// <param name="couponIndex"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakePaymentApi(this CFHTTPManager manager, List<string> cmds, int storeType, int couponType, long couponIndex)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("store_type", storeType);
            request.param.Add("coupon_type", couponType);
            request.param.Add("coupon_index", couponIndex);
            return request;
        }

        /// <summary>
        /// 봉사기에로 코인이 구입되였음을 표시.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="productInfo"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeBuyCoinShopItemApi(this CFHTTPManager manager, List<string> cmds, InAppProductInfo productInfo)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            // The product info object is stored as it is, and how it is written into the body is
            // left to the sender.
            request.param.Add("data", productInfo); //상품정보

            request.param.Add("friend_count", Singleton<User>.Instance.fbAppFriends.Count);
            request.param.Add("userlvl", Singleton<User>.Instance.level.Value);

            // 현재의 씨인을 얻어 slot 구하기. 있을수도, 없을수도.
            GameScene scene = Caltador.Scene.Scene.runningScene.GetComponent<GameScene>();
            if (scene != null)
            {
                var slotid = scene.slotModel.kind;
                request.param.Add("slotid", slotid);
            }
            return request;
        }

        /// <summary>
        /// 기습상에 대한 봉사기요청
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSurpriseBonusApi(this CFHTTPManager manager, List<string> cmds, string kind)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);
            return request;
        }

        /// <summary>
        /// 시간보너스에 대한 봉사기요청
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeTimeBonusApi(this CFHTTPManager manager, List<string> cmds, string kind)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);
            return request;
        }

        /// <summary>
        /// daily spin 에 대한 봉사기요청 생성.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind">획득, 현시를 식별</param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeDailySpinApi(this CFHTTPManager manager, List<string> cmds, string kind, string type)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);
            request.param.Add("type", type);
            // The friend count is read when the request is built.
            request.param.Add("friend_count", Singleton<User>.Instance.fbAppFriends.Count);
            return request;
        }

        /// <summary>
        /// smart package 정보에 대한 봉사기에로의 요청자동생성. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <param name="dealType"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeSmartPackageInfoApi(this CFHTTPManager manager, List<string> cmds, string kind, int dealType)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);
            request.param.Add("deal_type", dealType);
            return request;
        }

        /// <summary>
        /// LobbyPreLoader 에 대한 봉사기와의 작업. - 미리 준비
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeLobbyPreLoader(this CFHTTPManager manager)
        {
            // 최근 플레이한 slot 정보
            LastPlayedInfo lastPlayed = new LastPlayedInfo();
            // The last played values come from the settings saved by MakeSlotBetChange. They hold
            // whatever was stored last, which may be from an earlier session.
            lastPlayed.bet = Settings.GetRunningBet();
            lastPlayed.line = Settings.GetRunningLine();
            lastPlayed.slotid = Settings.GetRunningSlotId();

            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            // The command list is fixed to "preloader" here rather than passed in.
            request.param.Add("cmds", new List<string>() { "preloader" });
            request.param.Add("lastplayed", lastPlayed);
            return request;
        }

        /// <summary>
        /// 날자적 업부 봉사기요청 생성기. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeDailyQuestApi(this CFHTTPManager manager, List<string> cmds, string kind)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("kind", kind);
            return request;
        }

        /// <summary>
        /// 판본갱신에 대한 봉사기에로의 요청생성. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeAppUpdate(this CFHTTPManager manager, List<string> cmds)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            // The app version constant is sent so the server can compare it for updates.
            request.param.Add("app_version", Constants.APP_VERSION);   // 앱 버젼.

            return request;
        }

        /// <summary>
        /// 방송목록요청에 대한 봉사기 요청생성기. 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="broadListReqData"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeBroadcastListApi(this CFHTTPManager manager, List<string> cmds, BroadListReqData broadListReqData)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("data", broadListReqData);
            return request;
        }

        /// <summary>
        /// 방송에 좋아요 하기에 대한 봉사기 요청생성기
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="broadLikeReqData"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeBroadcastLikeApi(this CFHTTPManager manager, List<string> cmds, BroadLikeReqData broadLikeReqData)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("data", broadLikeReqData);
            return request;
        }

        /// <summary>
        /// 방송 의견전송 봉사기요청생성기
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="cmds"></param>
        /// <param name="broadFeedbackReqData"></param>
        /// <returns></returns>
        public static CFHTTPRequest MakeBroadcastFeedbackApi(this CFHTTPManager manager, List<string> cmds, BroadFeedbackReqData broadFeedbackReqData)
        {
            var request = MakeCommonRequest(manager, "api", Constants.HTTP_API_API);
            request.param.Add("cmds", cmds);
            request.param.Add("data", broadFeedbackReqData);
            return request;
        }

        /// <summary>
        /// 최근 플레이한 slot 정보
        /// </summary>
        private class LastPlayedInfo
        {
            /// <summary>
            /// Int fields because the saved running values are ints, even though the spin bet is
            /// ulong.
            /// </summary>
            public int bet;
            public int line;
            public int slotid;
        }
    }
}
