using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// Pages between the lobby views under it. A view's id is its object's name without the
    /// ending "View", in lower case ("MainView" is "main", "VideoView" is "video"); one view is
    /// shown at a time, and it gets OnFocus(true) and OnEnter() when it comes, OnFocus(false) when
    /// it goes. Hidden views stay active (their banners keep running), only unseen and untouchable.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class LobbyViewController : MonoBehaviour
    {
        [SerializeField]
        float m_FadeDuration = 0.3f;

        Dictionary<string, LobbyBaseView> m_Views = new Dictionary<string, LobbyBaseView>();
        LobbyBaseView m_CurrentView;

        /// <summary>
        /// Gives every view the model, then shows the main view.
        /// </summary>
        public void Init(CaltadorLobbyModel model)
        {
            LobbyBaseView[] views = GetComponentsInChildren<LobbyBaseView>(true);
            for (int i = 0; i < views.Length; i++)
            {
                string name = views[i].name;
                if (name.EndsWith("View"))
                {
                    name = name.Substring(0, name.Length - "View".Length);
                }
                m_Views[name.ToLowerInvariant()] = views[i];
            }

            // Each view is built while inactive, so that its items' OnEnable (the banners' rolling) runs once they
            // have their data.
            foreach (LobbyBaseView view in m_Views.Values)
            {
                Show(view, false);
                view.gameObject.SetActive(false);
                view.Init(model, this);
                view.gameObject.SetActive(true);
            }

            GoTo(DEF.LOBBY_LIST_MAIN);
        }

        public string GetLobbyViewID(LobbyBaseView view)
        {
            foreach (KeyValuePair<string, LobbyBaseView> pair in m_Views)
            {
                if (pair.Value == view)
                {
                    return pair.Key;
                }
            }
            return string.Empty;
        }

        public LobbyBaseView GetLobbyView(string id)
        {
            LobbyBaseView view;
            m_Views.TryGetValue(id, out view);
            return view;
        }

        public void GoTo(string id)
        {
            GoTo(GetLobbyView(id), true);
        }

        /// <summary>
        /// An unknown view, or the one shown, changes nothing. With anim the new view fades in.
        /// </summary>
        public void GoTo(LobbyBaseView view, bool anim)
        {
            if (view == null || view == m_CurrentView)
            {
                return;
            }

            if (m_CurrentView != null)
            {
                m_CurrentView.OnFocus(false);
                Show(m_CurrentView, false);
            }

            m_CurrentView = view;
            Show(view, true);
            if (anim)
            {
                CanvasGroup canvasGroup = view.GetComponent<CanvasGroup>();
                canvasGroup.alpha = 0f;
                canvasGroup.DOFade(1f, m_FadeDuration);
            }
            view.OnFocus(true);
            view.OnEnter();
        }

        static void Show(LobbyBaseView view, bool value)
        {
            CanvasGroup canvasGroup = view.GetComponent<CanvasGroup>() ?? view.gameObject.AddComponent<CanvasGroup>();
            canvasGroup.DOKill();
            canvasGroup.alpha = value ? 1f : 0f;
            canvasGroup.blocksRaycasts = value;
        }

        public void SetInteractable(bool value)
        {
            GetComponent<CanvasGroup>().blocksRaycasts = value;
        }
    }
}
