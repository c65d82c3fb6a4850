using System;
using Caltador.Platform;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using UnityEngine;

namespace Caltador
{
    /// <summary>
    /// The app's start-up, run once by the first scene before it is entered. What it makes lives across scene loads.
    /// </summary>
    public static class Main
    {
        private static PopupManager m_PopupManager;

        /// <summary>
        /// True while the popup manager made by Init is alive.
        /// </summary>
        public static bool IsInitialized
        {
            get { return m_PopupManager != null; }
        }

        public static void Init(Action onComplete)
        {
            // Every canvas that follows the global setting keeps the layout height; a pad is less wide.
            JALNEDOR.Resolution.globalResolutionMode = Constants.RESOLUTION_MODE;
            JALNEDOR.Resolution.globalSize = Constants.IS_PAD
                ? new Vector2(Constants.RESOLUTION_WIDTH_PAD, Constants.RESOLUTION_HEIGHT_PAD)
                : new Vector2(Constants.RESOLUTION_WIDTH, Constants.RESOLUTION_HEIGHT);

            m_PopupManager = GameObjectSingleton<PopupManager>.Instance;
            m_PopupManager.Init();

            Application.targetFrameRate = Constants.FPS;

            GameObjectSingleton<SoundManager>.Instance.FxVolume = Settings.sound ? 1 : 0;
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = Settings.music ? 1 : 0;

            Singleton<FCMManager>.Instance.Init();

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
