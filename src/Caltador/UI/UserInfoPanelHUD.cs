/*
 * Shows the user's photo, membership emblem and membership points in a HUD panel. Start subscribes
 * to membership point changes so the emblem and point text refresh when the value changes, with
 * the subscription disposed alongside this game object. It then sets up the photo: the default
 * image is shown first, and for Facebook users the downloaded picture replaces it once the
 * callback delivers a texture.
 */
using Caltador.Net;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class UserInfoPanelHUD : MonoBehaviour
    {
        [SerializeField]
        private Image m_imgDefaultPhoto = null;
        [SerializeField]
        private RawImage m_rawPhoto = null;
        [SerializeField]
        private Sprite[] m_emblem = null;
        [SerializeField]
        private Image m_imgEmblem = null;
        [SerializeField]
        private Text m_txtMembershipPoint = null;

        private void Start()
        {
            // DistinctUntilChanged skips repeated equal values, so the emblem is redrawn only on
            // an actual change.
            Singleton<User>.Instance.membershipPoint
                .AsObservable()
                .DistinctUntilChanged()
                .Subscribe(x => { UpdateMembershipEmblem(); })
                .AddTo(this.gameObject);

            UpdateUserInfo();
        }

        private void UpdateUserInfo()
        {
            m_imgDefaultPhoto.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            if (Settings.IsFacebookUser == 1)
            {
                // The swap to the raw photo happens only inside the callback, so the default image
                // stays until a texture arrives.
                DownloadManager.Instance.WebDownloadImageInCache(Singleton<User>.Instance.fbUser.Value.pic_url, (x) =>
                {
                    m_rawPhoto.texture = x;
                    m_imgDefaultPhoto.gameObject.SetActive(false);
                    m_rawPhoto.gameObject.SetActive(true);
                }, true);
            }
        }

        private void UpdateMembershipEmblem()
        {
            if (Singleton<User>.Instance.membershipGrade.Value == 0)
            {
                m_imgEmblem.sprite = m_emblem[0];
            }
            else
            {
                // Grades 0 and 1 both use the first sprite. For example, grade 3 uses m_emblem[2].
                m_imgEmblem.sprite = m_emblem[Singleton<User>.Instance.membershipGrade.Value - 1];
            }
            m_imgEmblem.SetNativeSize();
            // The "#,#0" format groups thousands, so 1234567 shows as 1,234,567 and 0 shows as 0.
            m_txtMembershipPoint.text = Singleton<User>.Instance.membershipPoint.Value.ToString("#,#0");
        }
    }
}
