/*
 * Base MonoBehaviour for every game scene. On Awake it starts Main's initialization if needed,
 * records itself as the running scene and activates the Facebook SDK. Entry logic then runs once
 * through OnEnter, which is called either from Main's init callback or from Start when Main was
 * already initialized. OnEnter calls the overridable OnEnterScene, which preloads shared popups
 * into PopupManager's cache, and then raises the static onEnterScene event. The static Load
 * methods switch scenes, remember the previous scene name and stash arguments in a static array
 * that the next scene reads through parameters. SetOrientation pins screen rotation to portrait or
 * landscape and keeps the Resolution component's size in step with it.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using Caltador.Lobby;
using Caltador.Popup;
using Caltador.Slot;
using Caltador.UI;
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Caltador.Scene
{
    [DisallowMultipleComponent]
    public class Scene : MonoBehaviour
    {
        // static member variables ============================================
        protected static Scene m_runningScene;
        /// <summary>
        /// Name of the scene that was active when Load was last called. It is left untouched when
        /// loading away from a scene whose name contains "LoadingScene", so a loading scene in
        /// between does not replace the real previous scene.
        /// </summary>
        protected static string m_prevSceneName;

        // member variables ===================================================
        protected static object[] m_Parameters = null;

        /// <summary>
        /// Reset to 0 by OnEnterScene on every scene entry. Because it is public and static, any
        /// code may change it in between.
        /// </summary>
        public static int pausePopupCount = 0;

        [SerializeField]
        protected bool m_StartToLoginScene = true;

        /// <summary>
        /// Guards OnEnter so the entry logic runs once per instance, even if both Main's init
        /// callback and Start reach it.
        /// </summary>
        private bool m_AlreadyEnter;
        /// <summary>
        /// Makes OnApplicationPause ignore its very first call. Only later resumes reactivate
        /// Facebook.
        /// </summary>
        protected bool m_IsFirst = true;
        /// <summary>
        /// The Resolution component on the same GameObject, fetched in Awake. It may be null, and
        /// SetOrientation checks for that before using it.
        /// </summary>
        private JALNEDOR.Resolution m_Resolution;

        // delegate types =====================================================
        public delegate void SceneDelegate(Scene scene);

        // events =============================================================

        public static event SceneDelegate onEnterScene;

        // methods ============================================================

        protected virtual void Awake()
        {
            // When Main is not ready, OnEnter is handed to Main.Init as its completion callback.
            // In that case Start does nothing, because Start only calls OnEnter when Main is
            // already initialized.
            if (!Main.IsInitialized)
            {
                Main.Init(OnEnter);
            }

            m_Resolution = GetComponent<JALNEDOR.Resolution>();
            // Set in Awake, before Start, so runningScene refers to this scene by the time
            // Start-driven entry code runs.
            m_runningScene = this;

            // Fb init and activate app for measure user acquisition and usage
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // FB.Init completes asynchronously, so ActivateApp is deferred to its callback. It
                // is called directly only when the SDK is already initialized.
                FB.Init(delegate
                {
                    FB.ActivateApp();
                });
            }
        }

        // Use this for initialization
        protected virtual void Start()
        {
            if (Main.IsInitialized)
            {
                OnEnter();
            }
        }

        //Must prevent from Facebook's delay
        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            if (m_IsFirst)
            {
                m_IsFirst = false;
                return;
            }

            // Only a resume (pauseStatus false) reactivates the app. Going into the background
            // does nothing here.
            if (!pauseStatus)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    FB.Init(delegate
                    {
                        FB.ActivateApp();
                    });
                }
            }
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Single entry point shared by Main's init callback and Start. The first call sets the
        /// guard, runs the subclass entry work, and only then notifies static listeners.
        /// </summary>
        private void OnEnter()
        {
            if (m_AlreadyEnter)
            {
                return;
            }

            m_AlreadyEnter = true;
            // Runs before onEnterScene listeners, so listeners see a scene whose own entry work
            // has already run.
            OnEnterScene();
            
            if (onEnterScene != null)
            {
                onEnterScene(this);
            }
        }

        /// <summary>
        /// OnEnter() 이벤트 리스너에 의해 호출된다.
        /// 씬 진입에 필요한 행동을 구현하도록 상속받은 클래스에서 Override 해줘야 하며,
        /// base.OnEnterScene() 를 반드시 호출 해주어야 한다.
        /// </summary>
        protected virtual void OnEnterScene()
        {
            // Overrides must call the base method, or the shared popups are not cached and
            // pausePopupCount keeps its value from the previous scene.
            CachedPopups();
            pausePopupCount = 0;
        }

        /// <summary>
        /// Registers each shared popup under its DEF id, using the prefab path prefix plus that id
        /// as the resource path. Each cache entry is added only if PopupManager does not already
        /// hold that id, so entering further scenes does not add duplicates. To add a popup, copy
        /// one block with a new id and type.
        /// </summary>
        protected void CachedPopups()
        {
            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_NOTICE_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<NoticeErrorPopup>(
                    DEF.CACHED_NOTICE_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_NOTICE_POPUP_ID, id: DEF.CACHED_NOTICE_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_SELECT_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<SelectPopup>(
                    DEF.CACHED_SELECT_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_SELECT_POPUP_ID, id: DEF.CACHED_SELECT_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_COMMON_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<CommonPopup>(
                    DEF.CACHED_COMMON_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_COMMON_POPUP_ID, id: DEF.CACHED_COMMON_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_MEMBERSHIP_CLASSUP_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<MembershipClassUpPopup>(
                    DEF.CACHED_MEMBERSHIP_CLASSUP_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_MEMBERSHIP_CLASSUP_POPUP_ID, id: DEF.CACHED_MEMBERSHIP_CLASSUP_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_COINSHOP_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<CoinShopPopup>(
                    DEF.CACHED_COINSHOP_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_COINSHOP_POPUP_ID, id: DEF.CACHED_COINSHOP_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_NETWORK_LOADING_POPUP_ID))
            {
                // Unlike the other entries, this one passes the id positionally and adds a third
                // argument, 0.9f, to PopupOptions.New.
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<NetLoadingPopup>(
                   DEF.CACHED_NETWORK_LOADING_POPUP_ID,
                   PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_NETWORK_LOADING_POPUP_ID, DEF.CACHED_NETWORK_LOADING_POPUP_ID, 0.9f),
                   true
               );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_PIGGYBANK_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<PiggyBankPopup>(
                    DEF.CACHED_PIGGYBANK_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_PIGGYBANK_POPUP_ID, id: DEF.CACHED_PIGGYBANK_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_FB_CONNECT_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<FBConnectPopup>(
                    DEF.CACHED_FB_CONNECT_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_FB_CONNECT_POPUP_ID, id: DEF.CACHED_FB_CONNECT_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_SURPRISE_BONUS_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<SurpriseBonusPopup>(
                    DEF.CACHED_SURPRISE_BONUS_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_SURPRISE_BONUS_POPUP_ID, id: DEF.CACHED_SURPRISE_BONUS_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_THANKS_PURCHASE_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<ThanksPurchasePopup>(
                    DEF.CACHED_THANKS_PURCHASE_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_THANKS_PURCHASE_POPUP_ID, id: DEF.CACHED_THANKS_PURCHASE_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_INBOX_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<InboxPopup>(
                    DEF.CACHED_INBOX_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_INBOX_POPUP_ID, id: DEF.CACHED_INBOX_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_QUEST_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<DailyQuestPopup>(
                    DEF.CACHED_QUEST_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_QUEST_POPUP_ID, id: DEF.CACHED_QUEST_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_DEAL_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<DealPopup>(
                    DEF.CACHED_DEAL_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_DEAL_POPUP_ID, id: DEF.CACHED_DEAL_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_MENU_SETTINGS_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<MenuSettingsPopup>(
                    DEF.CACHED_MENU_SETTINGS_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_MENU_SETTINGS_POPUP_ID, id: DEF.CACHED_MENU_SETTINGS_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_MENU_RATEUS_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<MenuRateUsPopup>(
                    DEF.CACHED_MENU_RATEUS_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_MENU_RATEUS_POPUP_ID, id: DEF.CACHED_MENU_RATEUS_POPUP_ID),
                    true
                );
            }

            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_MENU_ABOUT_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<MenuAboutPopup>(
                    DEF.CACHED_MENU_ABOUT_POPUP_ID,
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_MENU_ABOUT_POPUP_ID, id: DEF.CACHED_MENU_ABOUT_POPUP_ID),
                    true
                );
            }
        }

        /// <summary>
        /// Sets a concrete orientation first and then switches to AutoRotation limited to the
        /// chosen pair. Portrait always forces Portrait. Landscape forces LandscapeLeft only when
        /// neither landscape autorotation flag was set before, as when coming from portrait. If
        /// landscape was already allowed, the current landscape side is kept.
        /// </summary>
        public void SetOrientation(bool isPortrait)
        {
            if (isPortrait)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else if (!Screen.autorotateToLandscapeLeft && !Screen.autorotateToLandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }

            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = isPortrait;
            Screen.autorotateToPortraitUpsideDown = isPortrait;
            Screen.autorotateToLandscapeLeft = !isPortrait;
            Screen.autorotateToLandscapeRight = !isPortrait;
            if (m_Resolution != null)
            {
                // The reference width is compared with the Resolution size's x. Portrait calls
                // ReverseSize when x equals the width, and landscape calls it when x differs. For
                // example, with a width of 1280, portrait reverses a size whose x is 1280, while
                // landscape leaves such a size as it is.
                int width = Constants.IS_PAD ? Constants.RESOLUTION_WIDTH_PAD : Constants.RESOLUTION_WIDTH;
                if(isPortrait)
                {
                    if(m_Resolution.GetSize().x == width)
                    {
                        m_Resolution.ReverseSize();
                    }
                }
                else
                {
                    if(m_Resolution.GetSize().x != width)
                    {
                        m_Resolution.ReverseSize();
                    }
                }
            }
        }
		
        // static methods =====================================================

        public static void Load(int index, params string[] args)
        {
            // The previous name is captured before LoadScene changes the active scene. Loading
            // from a scene whose name contains "LoadingScene" keeps the earlier value.
            if (!runningSceneName.Contains("LoadingScene"))
            {
                m_prevSceneName = SceneManager.GetActiveScene().name;
            }
            SceneManager.LoadScene(index);
            // Assigned after LoadScene is called. Unity's LoadScene completes on a later frame, so
            // the new scene still finds these arguments in its Awake or entry code.
            m_Parameters = args;
        }

        /// <summary>
        /// Same as the index overload, but takes a scene name and object arguments instead of
        /// strings.
        /// </summary>
        public static void Load(string sceneName, params object[] args)
        {
            if (!runningSceneName.Contains("LoadingScene"))
            {
                m_prevSceneName = SceneManager.GetActiveScene().name;
            }
            SceneManager.LoadScene(sceneName);
            m_Parameters = args;
        }

        // properties =========================================================

        public static Scene runningScene
        {
            get
            {
                return m_runningScene;
            }
        }

        /// <summary>
        /// Read live from SceneManager, so during a load it can name a different scene than
        /// runningScene.
        /// </summary>
        public static string runningSceneName
        {
            get
            {
                return SceneManager.GetActiveScene().name;
            }
        }

        public static string prevSceneName
        {
            get
            {
                return m_prevSceneName;
            }
        }

        /// <summary>
        /// An instance property backed by the static array, so every Scene instance returns the
        /// arguments of the latest Load, not the ones it was loaded with.
        /// </summary>
        public object[] parameters
        {
            get
            {
                return m_Parameters;
            }
        }

        public void JavaScriptTest(bool bLoad)
        {
        }
    }
}
