/*
 * Shows the Graphics configured for the slot's current mode and hides the other sets, fading with
 * DOTween. UpdateMode finds the entry whose mode string matches, then walks every entry, showing
 * the match and hiding the rest. A graphic listed under both the old and the new mode stays
 * visible. m_CurrentInfo remembers the entry last shown, so repeated updates for the same mode do
 * nothing.
 */
namespace Caltador.Slot
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using JALNEDOR;
    using JALNEDOR.Slot;
    using DG.Tweening;

    public class SlotModeGraphicDisplay : BaseSlotModeDisplay
    {
        /// <summary>
        /// Pairs a mode string with the graphics shown in that mode; the same Graphic may appear in
        /// several entries.
        /// </summary>
        [Serializable]
        public class SlotModeGraphicInfo
        {
            public string mode;
            public Graphic[] graphicList;
        }

        [SerializeField]
        private SlotModeGraphicInfo[] m_InfoList;

        private SlotModeGraphicInfo m_CurrentInfo;

        [Separator("SlotModeGraphicDisplay")]
        [SerializeField]
        private float m_TweenDuration = 0.2f;

        protected override void OnEnable()
        {
            UpdateMode(m_Model == null ? null : m_Model.mode.Value);
        }

        /// <summary>
        /// 當模式切換時，用此方式得知現在是什麼模式。
        /// </summary>
        protected override void UpdateMode(string mode)
        {
            base.UpdateMode(mode);

            // GetCurrentInfo matches the inherited m_CurrentMode, not the mode argument, with an
            // exact ordinal comparison; the first matching entry wins.
            var info = GetCurrentInfo();
            if (m_CurrentInfo == info)
            {
                return;
            }

            m_CurrentInfo = info;
            // An unknown mode leaves every graphic as it was, but m_CurrentInfo becomes null, so
            // switching back to the previous mode shows it again.
            if (m_CurrentInfo == null)
            {
                return;
            }

            for (int i = 0; i < m_InfoList.Length; i++)
            {
                var item = m_InfoList[i];
                if (item == m_CurrentInfo)
                {
                    Show(item);
                }
                else
                {
                    Hide(item);
                }
            }
        }

        private SlotModeGraphicInfo GetCurrentInfo()
        {
            for (int i = 0; i < m_InfoList.Length; i++)
            {
                var item = m_InfoList[i];
                if (string.Equals(item.mode, m_CurrentMode))
                {
                    return item;
                }
            }
            return null;
        }

        private void Show(SlotModeGraphicInfo info)
        {
            for (int i = 0; i < info.graphicList.Length; i++)
            {
                var graphic = info.graphicList[i];
                if (graphic == null || graphic.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // DOKill(true) completes any tween still on the graphic, so its end callback runs
                // before the reactivation below and cannot undo it.
                graphic.DOKill(true);
                graphic.gameObject.SetActive(true);
                if (m_TweenDuration > 0)
                {
                    // The colour is reset to transparent white, which drops any tint, before
                    // fading to opaque; with a zero duration the graphic keeps its existing
                    // colour.
                    graphic.color = new Color(1, 1, 1, 0);
                    graphic.DOFade(1, m_TweenDuration);
                }
            }
        }

        private void Hide(SlotModeGraphicInfo info)
        {
            for (int i = 0; i < info.graphicList.Length; i++)
            {
                var graphic = info.graphicList[i];
                if (graphic == null || !graphic.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Graphics shared with the newly shown entry are left on.
                if (ContainsCurrentInfo(graphic))
                {
                    continue;
                }

                graphic.DOKill(true);
                if (m_TweenDuration > 0)
                {
                    graphic.DOFade(0, m_TweenDuration).OnComplete(() => {
                        graphic.gameObject.SetActive(false);
                    });
                }
                else
                {
                    graphic.gameObject.SetActive(false);
                }
            }
        }

        private bool ContainsCurrentInfo(Graphic graphic)
        {
            if (m_CurrentInfo == null || m_CurrentInfo.graphicList.Length == 0)
            {
                return false;
            }
            return Array.IndexOf(m_CurrentInfo.graphicList, graphic) != -1;
        }
    }
}
