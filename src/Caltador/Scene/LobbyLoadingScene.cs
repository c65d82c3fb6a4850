using System;
using JALNEDOR.Popup;
using Caltador.Lobby;
using Caltador.Net;
using Caltador.Popup;
using LitJson;

namespace Caltador.Scene
{
    /// <summary>
    /// Loading scene before the lobby: after the profile refresh it asks the server for the lobby
    /// data ("preloader"), builds the lobby model from it and opens the lobby with that model.
    /// </summary>
    public class LobbyLoadingScene : BaseLoadingScene
    {
        protected override void OnEnterLoadingScene()
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeLobbyPreLoader(), (CFHTTPResponse resp) =>
            {
                JsonData preloader = (resp.isSuccess && resp.json != null) ? JsonWrapper.GetObject(resp.json, "preloader") : null;
                CaltadorLobbyModel model = null;

                try
                {
                    model = (preloader == null) ? null : CreateModel(preloader);
                }
                catch (Exception)
                {
                }

                if (model == null)
                {
                    OnFailedLoadingScene();
                    return;
                }

                Load(Constants.SCENE_LOBBY, model);
            });
        }

        /// <summary>
        /// ReConnect loads this scene again, which asks the server again; closing the notice goes
        /// back to the login.
        /// </summary>
        protected override void OnFailedLoadingScene()
        {
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.CONNECTION, (closeType) =>
            {
                Load(closeType == MsgCloseType.OK ? Constants.SCENE_LOBBY_LOADING : Constants.SCENE_LOGIN);
            }));
        }

        /// <summary>
        /// Each part the server sent goes through its parse method; the slot attributes come last,
        /// since they re-stamp the lists parsed before them.
        /// </summary>
        private static CaltadorLobbyModel CreateModel(JsonData preloader)
        {
            var model = new CaltadorLobbyModel();
            model.Init();

            Parse(preloader, "main", model.ParseAndUpdateWithMainSlotList);
            Parse(preloader, "video", model.ParseAndUpdateWithVideoSlotList);
            Parse(preloader, "classic", model.ParseAndUpdatefWithClassicSlotList);
            Parse(preloader, "favorite", model.ParseAndUpdatefWithFavoriteSlotList);
            Parse(preloader, "new", model.ParseAndUpdateWithNewSlotList);
            Parse(preloader, "old", model.ParseAndUpdateWithOldSlotList);
            Parse(preloader, "premium", model.ParseAndUpdateWithPremiumSlotList);
            Parse(preloader, "gacha", model.ParseAndUpdateWithGachaList);
            // The banner list is read from the "banner" key of the object it is given.
            Parse(preloader, "banner", data => model.ParseAndUpdateBannerList(preloader));
            Parse(preloader, "daily_spin", model.ParseAndUpdateDailySpin);
            Parse(preloader, "daily_bonus", model.ParseAndUpdateWithDailyBonus);
            Parse(preloader, "time_bonus", model.ParseAndUpdateWithTimeBonus);
            Parse(preloader, "slot_attr", model.ParseAndUpdateWithSlotAttr);

            return model;
        }

        private static void Parse(JsonData preloader, string key, Action<JsonData> parse)
        {
            JsonData data = JsonWrapper.GetObject(preloader, key);
            if (data != null)
            {
                parse(data);
            }
        }
    }
}
