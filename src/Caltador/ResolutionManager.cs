/*
 * Stores a target width and height through separate setters and applies both together in OnResize,
 * keeping the current full-screen state. Init and the private constructor do nothing.
 */
using UnityEngine;

namespace Caltador
{
    public class ResolutionManager : GameObjectSingleton<ResolutionManager>
    {
        private int m_Width;
        private int m_Height;
        private ResolutionManager()
        {
        }

        public void Init()
        {
        }

        public void SetWidth(int width)
        {
            this.m_Width = width;
        }

        public void SetHeight(int height)
        {
            this.m_Height = height;
        }

        public void OnResize()
        {
            // Uses the last stored values. A dimension whose setter was never called is still
            // zero.
            Screen.SetResolution(m_Width, m_Height, Screen.fullScreen);
        }
    };
}
