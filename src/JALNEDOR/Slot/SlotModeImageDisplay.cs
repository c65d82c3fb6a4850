/*
 * Shows the image group whose mode matches the current mode and fades out the images of every
 * other group, using DOTween alpha fades. UpdateMode takes the first entry whose mode equals
 * m_CurrentMode (read after the base call), remembers it in m_CurrentInfo, and does nothing more
 * when the match is unchanged or missing. Otherwise it calls Show for the matched entry and Hide
 * for each other entry. Hide checks m_CurrentInfo and leaves alone any image that is also listed
 * in the matched group, so an image shared between modes stays visible.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Mode에 따라 지정된 Image를 On/Off하는 클래스.
    /// </summary>
    public class SlotModeImageDisplay : BaseSlotModeDisplay
    {
        /// <summary>Mode에 따라 지정된 GameObject를 On/Off된 정보들.</summary>
        [SerializeField] private SlotModeImageInfo[] m_InfoList;

        /// <summary>
        /// Last matched entry, or null when no mode matched. It lets repeat calls be skipped, and
        /// Hide uses it to keep shared images on.
        /// </summary>
        private SlotModeImageInfo m_CurrentInfo;

        [Separator("SlotModeImageDisplay")]
        [SerializeField] private float m_TweenDuration = 0.2f;

        protected override void OnEnable()
        {
            // Applies the model's current mode when enabled, or null when there is no model.
            UpdateMode(m_Model == null ? null : m_Model.mode.Value);
        }

        protected override void UpdateMode(string mode)
        {
            base.UpdateMode(mode);

            // Mode에 따른 정보에 해당하는 Image들을 가져온다.
            SlotModeImageInfo info = null;
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                if (string.Equals(m_InfoList[i].mode, m_CurrentMode))
                {
                    info = m_InfoList[i];
                    break;
                }
            }

            // The same entry matched again, or no match twice in a row, returns here, so a
            // repeated mode does not restart fades.
            if (m_CurrentInfo == info)
            {
                return;
            }

            m_CurrentInfo = info;
            // With no match the old entry is forgotten, but no image is shown or hidden, so the
            // screen keeps its last state.
            if (m_CurrentInfo == null)
            {
                return;
            }

            // 순회를 돌며 현재 Mode인 값만 활성화.
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                var tempInfo = m_InfoList[i];
                // This is a reference comparison, so only the first entry with the mode is shown,
                // even if a later entry has the same mode string.
                if (tempInfo == m_CurrentInfo)
                {
                    Show(tempInfo);
                }
                else
                {
                    Hide(tempInfo);
                }
            }
        }

        private void Show(SlotModeImageInfo info)
        {
            for (var i = 0; i < info.imageList.Length; i++)
            {
                var image = info.imageList[i];
                if (image == null)
                {
                    continue;
                }

                if (image.gameObject.activeInHierarchy)
                {
                    // A running fade is replaced without completing it, so a pending hide callback
                    // does not turn the image off; it then fades back in from its current alpha.
                    if (DOTween.IsTweening(image))
                    {
                        image.DOKill();
                        image.DOFade(1f, m_TweenDuration);
                    }

                    continue;
                }

                // The leftover tween is completed before activation, because completing a hide
                // fade runs its callback, which deactivates the object.
                image.DOKill(true);

                image.gameObject.SetActive(true);

                // With a zero duration the image is only activated and keeps whatever color it
                // had.
                if (m_TweenDuration > 0f)
                {
                    // The whole color is reset to white at alpha 0, so any tint on the image is
                    // replaced.
                    image.color = new Color(1f, 1f, 1f, 0f);
                    image.DOFade(1f, m_TweenDuration);
                }
            }
        }

        private void Hide(SlotModeImageInfo info)
        {
            for (var i = 0; i < info.imageList.Length; i++)
            {
                var image = info.imageList[i];
                // Images that are already inactive need no fade-out.
                if (image == null || !image.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (ContainsCurrentInfo(image))
                {
                    continue;
                }

                // Any running fade is completed first, so the fade-out starts from that fade's
                // final alpha.
                image.DOKill(true);

                if (m_TweenDuration > 0f)
                {
                    image.DOFade(0f, m_TweenDuration)
                        .OnComplete(() => { image.gameObject.SetActive(false); });
                }
                else
                {
                    image.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Looks the image up by reference in the current entry's list. It returns false when no
        /// entry is current.
        /// </summary>
        private bool ContainsCurrentInfo(Image image)
        {
            if (m_CurrentInfo == null || m_CurrentInfo.imageList.Length == 0)
            {
                return false;
            }

            return Array.IndexOf(m_CurrentInfo.imageList, image) != -1;
        }

        /// <summary>Mode 별 Image On/Off 정보.</summary>
        [Serializable]
        public class SlotModeImageInfo
        {
            /// <summary>Mode 문자열.</summary>
            public string mode;

            /// <summary>On/Off할 Image들.</summary>
            public Image[] imageList;
        }
    }
}
