using UnityEngine;
using UnityEngine.UI;

namespace JALNEDOR
{
    /// <summary>
    /// Gives every CanvasScaler under its object the reference size and mode. With useGlobalResolution they come from
    /// the app-wide setting (globalResolutionMode, globalSize), which Main sets at start-up.
    /// </summary>
    public class Resolution : MonoBehaviour
    {
        public static ResolutionMode globalResolutionMode = ResolutionMode.FIX_HEIGHT;
        public static Vector2 globalSize;

        public bool useGlobalResolution = true;
        public ResolutionMode resolutionMode;
        public Vector2 size;

        private void Start()
        {
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            if (useGlobalResolution)
            {
                resolutionMode = globalResolutionMode;
                size = globalSize;
            }

            foreach (CanvasScaler scaler in GetComponentsInChildren<CanvasScaler>())
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = size;
                scaler.matchWidthOrHeight = resolutionMode == ResolutionMode.FIX_HEIGHT ? 1f : 0f;
            }
        }

        public Vector2 GetSize()
        {
            return useGlobalResolution ? globalSize : size;
        }

        /// <summary>
        /// Swaps width and height (for a turn between portrait and landscape); ForceUpdate applies it.
        /// </summary>
        public void ReverseSize()
        {
            if (useGlobalResolution)
            {
                globalSize = new Vector2(globalSize.y, globalSize.x);
            }
            size = new Vector2(size.y, size.x);
        }
    }
}
