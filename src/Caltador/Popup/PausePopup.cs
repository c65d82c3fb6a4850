namespace Caltador.Popup
{
    /// <summary>
    /// How a popup pauses what lies behind it. INGAME popups are counted in
    /// Scene.pausePopupCount while open; NONE popups are not.
    /// </summary>
    public enum PausePopupType
    {
        NONE,
        INGAME,
    }

    /// <summary>
    /// Base of the game's popups: Init opens it with a pause type, Close ends the pause it began.
    /// </summary>
    public class PausePopup : JALNEDOR.Popup.Popup
    {
        private PausePopupType m_pauseType = PausePopupType.NONE;
        private bool m_isPaused;

        protected virtual void Awake()
        {
        }

        public virtual void Init(PausePopupType pauseType)
        {
            m_pauseType = pauseType;

            // A cached popup opened again without closing counts once.
            if (m_pauseType == PausePopupType.INGAME && !m_isPaused)
            {
                m_isPaused = true;
                Scene.Scene.pausePopupCount++;
            }
        }

        public override void Close()
        {
            // The scene resets the count on entry, so it never goes below zero from a popup left
            // open across a scene change.
            if (m_isPaused)
            {
                m_isPaused = false;
                if (Scene.Scene.pausePopupCount > 0)
                {
                    Scene.Scene.pausePopupCount--;
                }
            }

            base.Close();
        }
    }
}
