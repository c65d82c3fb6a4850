using UnityEngine;
using System;
using JALNEDOR;

namespace Caltador
{
    /// <summary>
    /// 상수(고정값) 설정파일
    /// </summary>
    public static class Constants
    {
        // 서버연동 프로토콜
        public const string PROTO_INITSTUB = "initstub";
        public const string PROTO_LOGIN = "login";
        public const string PROTO_API = "api";
        public const string PROTO_TIME_BONUS = "time_bonus";
        public const string PROTO_DAILY_BONUS = "daily_bonus";
        public const string PROTO_TIME_GACHA = "gacha";
        public const string PROTO_SLOT_ENTER = "enter";
        public const string PROTO_SLOT_BET = "bet";
        public const string PROTO_SLOT_SPIN = "spin";
        public const string PROTO_SLOT_NEXT = "next";
        public const string PROTO_SLOT_CHOICE = "choice";
        public const string PROTO_SLOT_LEAVE = "leave";
        public const string PROTO_SLOT_GIVEUP = "giveup";
        public const string PROTO_PAYMENTCHECK = "payment_check";
        public const string PROTO_LOG_WRITE = "log_write";

        // 서버버전
        public static readonly int SERVER_VER = 1;

        /// <summary>
        /// 앱 미니 버전
        /// </summary>
        public static readonly string APP_ID = "1";

        /// <summary>
        /// 앱 버전
        /// </summary>
		public static readonly string APP_VERSION = Application.version; // 앱버전

        /// <summary>
        /// Default traffic-source tags, one for each platform.
        /// </summary>
        public const string FB_UTM_SOURCE = "fb_organic";
        public const string ANDROID_UTM_SOURCE = "android_organic";
        public const string IOS_UTM_SOURCE = "ios_organic";

        // 레이아웃 해상도 설정
        /// <summary>
        /// 일반 해상도 가로크기
        /// </summary>
		public static readonly int RESOLUTION_WIDTH = 1750; // (단말기 가로)
        /// <summary>
        /// 일반 해상도 세로크기 
        /// </summary>
		public static readonly int RESOLUTION_HEIGHT = 830; // (단말기 세로)
        /// <summary>
        /// 패드 해상도 가로크기
        /// </summary>
		public static readonly int RESOLUTION_WIDTH_PAD = 1106;
        /// <summary>
        /// 패드 해상도 세로크기 
        /// </summary>
		public static readonly int RESOLUTION_HEIGHT_PAD = 830;
        /// <summary>
        /// FPS
        /// </summary>
        public static readonly int FPS = 60;
        /// <summary>
        /// 해상도 조정 모드
        /// </summary>
		public static readonly ResolutionMode RESOLUTION_MODE = ResolutionMode.FIX_HEIGHT;

        /// <summary>
        /// 패드기준 비율
        /// </summary>
		public static readonly float MIN_PAD_RATIO = 1.5f;
        /// <summary>
        /// 아이폰X기준 비율
        /// </summary>
        public static readonly float MIN_PHONE_X_RATIO = 2f;
        /// <summary>
        /// 패드단말 여부
        /// </summary>
		public static readonly bool IS_PAD = (((float)Screen.width / (float)Screen.height) <= MIN_PAD_RATIO);
        /// <summary>
        /// 아이폰X 여부
        /// </summary>
        public static readonly bool IS_PHONE_X = (((float)Screen.width / (float)Screen.height) >= MIN_PHONE_X_RATIO);


        /// <summary>
        /// 에셋번들 시뮬레이션 모드(S3서버에서 받기 안하기) - true : 시뮬레이션 모드, false : 에셋번들 S3서버에서 받기 모드
        /// </summary>
		public static readonly bool ASSETBUNDLE_SIMULATION_MODE = true; // 에셋번들 시뮬레이션 모드(S3서버에서 받기 안하기) - true : 시뮬레이션 모드, false : 에셋번들 S3서버에서 받기 모드

        /// <summary>
        /// 에셋번들 URL
        /// </summary>
		public static readonly string ASSETBUNDLES_URL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://cdn.game-server.example/") + "AssetBundles/"; // 에셋번들 URL
        /// <summary>
        /// Shares the same base address as ASSETBUNDLES_URL.
        /// </summary>
        public static readonly string ASSETBUNDLES_JSON_URL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://cdn.game-server.example/") + "AssetBundles/"; // 에셋번들 URL

        public static readonly string CONFIG_INFO_URL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://cdn.game-server.example/") + "Configs/config_info.json";   
        public static readonly string SLOT_INGAME_URL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://cdn.game-server.example/") + "InGameImages";

        /// <summary>
        /// Directory names end with a slash so that they can be joined directly with the base URLs,
        /// which also end in a slash.
        /// </summary>
        public static readonly string ASSETBUNDLES_DIR_SLOT = "slot/";
        public static readonly string ASSETBUNDLES_DIR_GACHA = "gacha/";

        /// <summary>
        /// 에셋번들 디렉토리 명 - android
        /// </summary>
        public static readonly string ASSETBUNDLES_DIR_ANDROID = "android/";
        /// <summary>
        /// 에셋번들 디렉토리 명 - ios
        /// </summary>		
		public static readonly string ASSETBUNDLES_DIR_IOS = "ios/";
        /// <summary>
		/// 에셋번들 디렉토리 명 - webGL
		/// </summary>
		public static readonly string ASSETBUNDLES_DIR_WEBGL = "webGL/";
        
        /// <summary>
        /// 에셋번들 Builder OutputPath 에셋번들 디렉토리 명
        /// </summary>
		public static readonly string ASSETBUNDLES_BUILDER_OUTPUTPATH = "AssetBundles"; // 에셋번들 Builder OutputPath 에셋번들 디렉토리 명

        /// <summary>
        /// AssetBundleData 파일 Full Path
        /// </summary>
		public static readonly string ASSETBUNDLE_DATA_PATH = "Assets/00.Main/StaticRes/Data/AssetBundleData_{0}.asset"; // AssetBundleData 파일 Full Path

        /// <summary>
        /// SlotDataInfo 파일 Full Name
        /// </summary>
        public static readonly string ASSETBUNDLE_SLOTDATA_FULLNAME = "SlotDataInfo.asset"; // SlotDataInfo 파일 Full Name 

        /// <summary>
        /// SlotDataInfo 이름
        /// </summary>
		public static readonly string ASSETBUNDLE_SLOTDATA_NAME = "SlotDataInfo"; // SlotDataInfo 이름

        /// <summary>
        /// 에셋번들 Variant
        /// </summary>
		public static readonly string ASSETBUNDLE_DEFAULT_VARIANT = "unity3d"; // 에셋번들 Variant

        /// <summary>
        /// 슬롯 에셋번들 이름
        /// </summary>
		public static readonly string ASSETBUNDLE_SLOT_NAME = "slot_{0}"; // 슬롯 에셋번들 이름

        /// <summary>
        /// 가챠 에셋번들 이름
        /// </summary>
		public static readonly string ASSETBUNDLE_GACHA_NAME = "gacha_{0}"; // 가챠 에셋번들 이름
        /// <summary>
        /// Sits under a different root folder from ASSETBUNDLE_DATA_PATH.
        /// </summary>
        public static readonly string ASSETBUNDLE_GACHALIST_PATH = "Assets/0.Hit7/Resources/Data/GachaDataList.asset"; // 가챠 에셋번들 리스트 을 가지고 있는 오브젝트
        public static readonly string ASSETBUNDLE_GACHA_PATH = "/0.Hit7/AssetBundle/Gacha/"; // 가챠 에셋번들 리소스들의 위치
        public static readonly string PRESET_GACHA = "Assets/CF/StaticRes/Prefabs/EditorPreset/Gacha.prefab"; // 가챠 에셋번들 프리셋 오브젝트
        public static readonly string GACHA_LOGIC_PATH = "Assets/CF/StaticRes/Data/GachaLogic.txt"; // 가챠 에셋번들 가챠로직 파일
        

        /// <summary>
        /// Caltador 에셋 리소스 Path - UI
        /// </summary>
		public static readonly string RESOURCES_PATH_PREFABS_UI = "Prefabs/UI/"; // Caltador 리소스 Path - UI

        /// <summary>
        /// Caltador 에셋 리소스 Path - Popup
        /// </summary>
		public static readonly string RESOURCES_PATH_PREFABS_POPUP = "Prefabs/Popup/"; // Caltador 리소스 Path - Popup

        /// <summary>
        /// Caltador 에셋 리소스 Path - Debug
        /// </summary>
		public static readonly string RESOURCES_PATH_PREFABS_DEBUG = "Prefabs/Debug/"; // Caltador 리소스 Path - Debug

        // HTTP
        public static readonly int HTTP_RETRY_COUNT = 3; // 재시도 횟수
        /// <summary>
        /// Given in seconds.
        /// </summary>
        public static readonly int HTTP_REQUEST_TIMEOUT = 15; // 요청 Timeout
        public static readonly int HTTP_CONNECT_TIMEOUT = 15; // 접속 Timeout
        /// <summary>
        /// Name of the signed request field.
        /// </summary>
        public static readonly string HTTP_SIGNED_REQUEST = "signed_request";

        // 서버 HTTP API URL
        public static readonly string HTTP_URL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://live01.game-server.example/";
        /// <summary>
        /// Static readonly fields are initialised in textual order. HTTP_URL must stay above these
        /// lines, or the concatenation would use a null prefix and yield only the path. HTTP_URL
        /// ends in a slash, so paths start without one.
        /// </summary>
        public static readonly string HTTP_API_INITSTUB = HTTP_URL + "endpoint/initstub.php";
        public static readonly string HTTP_API_LOGIN = HTTP_URL + "login/login.php";
        public static readonly string HTTP_API_API = HTTP_URL + "api.php";
        public static readonly string HTTP_API_UPDATE_USER_INFO = HTTP_URL + "user/update2.php";
        public static readonly string HTTP_API_DAILY_BONUS = HTTP_URL + "user/daily_bonus.php";
        public static readonly string HTTP_API_DAILY_SPIN = HTTP_URL + "user/dailyspin2.php";
        public static readonly string HTTP_API_DAILY_SPIN_PAY = HTTP_URL + "user/dailyspinpay.php";
        public static readonly string HTTP_API_TIME_BONUS = HTTP_URL + "user/time_bonus.php";
        public static readonly string HTTP_API_INBOX = HTTP_URL + "user/inbox.php";
        public static readonly string HTTP_API_GACHA = HTTP_URL + "user/gacha.php";
        public static readonly string HTTP_PAYMENTCHECK = HTTP_URL + "payment/payment_check.php";
        public static readonly string HTTP_API_LOG_WRITE = HTTP_URL + "endpoint/log_write.php";
        public static readonly string HTTP_API_SLOT_RANK = HTTP_URL + "slot/slot_rank.php";
        public static readonly string HTTP_API_SLOT_JACKPOT = HTTP_URL + "slot/jackpot.php";
        /// <summary>
        /// The slot endpoints follow the PROTO_SLOT_* names above, except miss, which has no
        /// protocol constant.
        /// </summary>
        public static readonly string HTTP_SLOT_API_ENTER = HTTP_URL + "slot/enter.php"; // 슬롯 서버 API URL enter
        public static readonly string HTTP_SLOT_API_BET = HTTP_URL + "slot/bet.php"; // 슬롯 서버 API URL bet
        public static readonly string HTTP_SLOT_API_SPIN = HTTP_URL + "slot/spin.php"; // 슬롯 서버 API URL spin
        public static readonly string HTTP_SLOT_API_NEXT = HTTP_URL + "slot/next.php"; // 슬롯 서버 API URL next
        public static readonly string HTTP_SLOT_API_MISS = HTTP_URL + "slot/miss.php"; // 슬롯 서버 API URL miss
        public static readonly string HTTP_SLOT_API_LEAVE = HTTP_URL + "slot/leave.php"; // 슬롯 서버 API URL leave
        public static readonly string HTTP_SLOT_API_CHOICE = HTTP_URL + "slot/choice.php"; // 슬롯 서버 API URL choice
        public static readonly string HTTP_SLOT_API_GIVEUP = HTTP_URL + "slot/giveup.php"; // 슬롯 서버 API URL giveup

        // 씬 이름
        public static readonly string SCENE_LOGIN = "LoginScene";
        public static readonly string SCENE_LOBBY = "LobbyScene";
        public static readonly string SCENE_LOBBY_LOADING = "LobbyLoadingScene";
        public static readonly string SCENE_GAME = "GameScene";
        public static readonly string SCENE_GAME_LOADING = "GameLoadingScene";
        public static readonly string SCENE_GACHA = "GachaScene";
        public static readonly string SCENE_GACHA_LOADING = "GachaLoadingScene";

        // 슬롯머신 프리팹 이름
        public static readonly string SLOTMACHINE_PREFAB_NAME = "SlotMachine";
        /// <summary>
        /// The pad prefab variant, presumably picked when IS_PAD is true.
        /// </summary>
        public static readonly string SLOTMACHINE_PAD_PREFAB_NAME = "SlotMachine_pad";

        // 스토어 ID
        public static readonly int STORE_ID_IOS = 1;
        public static readonly int STORE_ID_ANDROID = 2;
        public static readonly int STORE_ID_AMAZON = 3;
        public static readonly int STORE_ID_FACEBOOK = 4;

        // 디바이스 종류
        public static readonly int DEVICE_KIND_WEBGL = 0;
        public static readonly int DEVICE_KIND_IOS = 1;
        public static readonly int DEVICE_KIND_ANDROID = 2;
        public static readonly int DEVICE_KIND_AMAZON = 3;
        public static readonly int DEVICE_KIND_FACEBOOK = 4;

        /// <summary>
        /// 프로 버전
        /// </summary>
        public static readonly string SLOT_PRO_VERSION = "2.0";

        /// <summary>
        /// 배팅 디폴트 레벨
        /// </summary>
		public static readonly int SLOT_DEFAULT_BET_LVL = 80;

        /// <summary>
        /// 릴 스트립 최소 길이
        /// </summary>
		public static readonly int SLOT_MIN_REELSTRIPS_LENGTH = 20;

        /// <summary>
        /// 승리 팝업 자동종료 시간(초 단위)
        /// </summary>
		public static readonly float SLOT_WIN_POPUP_AUTOCLOSE_TIME = 10.0f;

        /// <summary>
        /// 잭팟 당첨 팝업 자동종료 시간(초 단위).
        /// </summary>
        public static readonly float SLOT_JACKPOT_POPUP_AUTOCLOSE_TIME = 10.0f;

        /// <summary>
        /// Free Spins 결과 팝업 자동종료 시간(초 단위)
        /// </summary>
		public static readonly float SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME = 10.0f;

        /// <summary>
        /// Free Game Over 알림 팝업 자동종료 시간(초 단위)
        /// </summary>
		public static readonly float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME = 10.0f;

        /// <summary>
        /// 서버에 Spin 요청시에 요청할 횟수(Attribute 필드)
        /// </summary>
		public static readonly int SLOT_REQUEST_SPIN_COUNT = 3;
        /// <summary>
        /// 가챠 프리팹 이름
        /// </summary>
        public static readonly string GACHA_PREFAB_NAME = "Gacha";
        /// <summary>
        /// Pad variant of the gacha prefab, matching the SlotMachine naming pattern.
        /// </summary>
        public static readonly string GACHA_PAD_PREFAB_NAME = "Gacha_pad";
    }
}
