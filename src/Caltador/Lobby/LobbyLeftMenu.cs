/*
 * Slide-out left menu driven by a Toggle: HandleValueChanged moves the body between m_PosHide and
 * m_PosShow with DOTween and shows or hides a black backing panel. Clicking that panel or any list
 * button sets the toggle off; when the toggle's change event is wired to HandleValueChanged, this
 * closes the menu through the same path. The list buttons then ask the lobby scene's view
 * controller to switch lists.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using Caltador.Scene;
using DG.Tweening;

namespace Caltador.Lobby
{
    public class LobbyLeftMenu : LobbyUIBehaviour
    {
        Caltador.Scene.LobbyScene m_LobbyScene;

        [SerializeField]
        private Toggle m_menuHandle = null;
        [SerializeField]
        private GameObject m_goBody = null;
        [SerializeField]
        private Image m_imgBG = null;

        [SerializeField]
        protected float m_PosHide = 0f;
        [SerializeField]
        protected float m_PosShow = 250f;
        [SerializeField]
        protected float m_Duration = 0.3f;
        [SerializeField]
        protected Ease m_EaseShow = Ease.OutBack;
        [SerializeField]
        protected Ease m_EaseHide = Ease.InBack;
        [SerializeField]
        private BlackPanel m_blackPanel = null;

        public bool IsShow { get; private set; }

        protected override void Start()
        {
            base.Start();
            // The LobbyScene is found on an ancestor; the OnClick list handlers depend on it.
            m_LobbyScene = GetComponentInParent<Caltador.Scene.LobbyScene>();

            m_blackPanel.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickBlackPanel();
            });

            // The backing panel starts hidden without animation.
            m_blackPanel.HideBgPanel(false);
        }

        public void HandleValueChanged(Toggle change)
        {
            Show(change.isOn);
        }

        private void Show(bool bShow, bool bAnim = true)
        {
            IsShow = bShow;
            // Moving the body to last sibling draws it above the rest of this menu's siblings,
            // including the backing panel if they share a parent.
            m_goBody.transform.SetAsLastSibling();

            float toX = bShow ? m_PosShow : m_PosHide;
            if (bAnim)
            {
                // The backing panel is toggled in OnStart, so it appears or fades as soon as the
                // slide begins rather than after it ends.
                m_goBody.transform.DOLocalMoveX(toX, m_Duration).SetEase(bShow ? m_EaseShow : m_EaseHide).OnComplete(() =>
                {

                }).OnStart(() =>
                {
                    if (bShow)
                    {
                        m_blackPanel.ShowBgPanel(true);
                    }
                    else
                    {
                        m_blackPanel.HideBgPanel(true);
                    }
                });
            }
            else
            {
                // The non-animated path sets x directly and keeps y and z; no caller shown here
                // passes bAnim false.
                Vector3 originPos = m_goBody.transform.localPosition;
                m_goBody.transform.localPosition = new Vector3(toX, originPos.y, originPos.z);
            }
        }

        private void OnClickBlackPanel()
        {
            m_blackPanel.HideBgPanel(true);
            // Setting isOn raises the toggle's change event only when the value actually changes.
            m_menuHandle.isOn = false;
        }

        public void OnClickMainSlot()
        {
            // Closes the menu before switching; the GoTo keys must match the list names used in
            // CaltadorLobbyModel.
            OnClickBlackPanel();
            m_LobbyScene.lobbyViewController.GoTo("main");
        }
        public void OnClickVideoSlot()
        {
            OnClickBlackPanel();
            m_LobbyScene.lobbyViewController.GoTo("video");
        }
        public void OnClickClassicSlot()
        {
            OnClickBlackPanel();
            m_LobbyScene.lobbyViewController.GoTo("classic");
        }

        public void OnClickFavoriteSlot()
        {
            OnClickBlackPanel();
            m_LobbyScene.lobbyViewController.GoTo("favorite");
        }
    }
}
