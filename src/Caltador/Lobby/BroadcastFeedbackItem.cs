/*
 * Drives one floating feedback badge in a broadcast feedback popup, showing a liker's photo and a
 * congratulation image. UpdateContents fills and resets the badge while it is hidden, then Spawn
 * fades it in, moves it up and fades it out. Release runs when the move ends: it hides the badge,
 * kills its tweens and clears isPlaying. Pad devices use a lower start point and slower timings.
 */
using DG.Tweening;
using Caltador.Model;
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    /// <summary>
    /// BroadcastFeedbackItem : 패드 대응
    /// </summary>
    public class BroadcastFeedbackItem : MonoBehaviour
    {
        [SerializeField] CanvasGroup m_Body;
        [SerializeField] Image m_imgDefaultPhoto;
        [SerializeField] RawImage m_rawPhoto;

        [Space]
        [SerializeField] Image m_imgDummyPhoto;

        [Space]
        [SerializeField] Image m_ImgCongrat;
        
        public bool isPlaying = false;
        [SerializeField] AnimationCurve m_MoveCurve;

        [Space]
        [SerializeField] BroadcastFeedbackPopup m_BroadFeedbackPopup;

        /// <summary>
        /// The dummy branch follows the liker's own isDummy flag; the isDummy parameter is not
        /// read.
        /// </summary>
        public void UpdateContents(BroadFeedbackLikerInfo broadFeedbackliker, bool isDummy = false)
        {
            if (broadFeedbackliker.isDummy)
            {
                m_imgDefaultPhoto.gameObject.SetActive(false);
                m_rawPhoto.gameObject.SetActive(false);
                m_imgDummyPhoto.sprite = m_BroadFeedbackPopup.GetDummySprite();
                m_imgDummyPhoto.gameObject.SetActive(true);
            }
            else
            {
                // Real likers get the default placeholder first, and the downloaded photo replaces
                // it when the texture arrives.
                RawPhotoDownload(broadFeedbackliker.photoUrl);
            }

            m_ImgCongrat.sprite = m_BroadFeedbackPopup.GetCongratSprite();
            m_ImgCongrat.SetNativeSize();

            // Starts hidden at a random x between 350 and 550, at y -850 on pad or -600 otherwise,
            // ready for Spawn.
            m_Body.alpha = 0;
            m_Body.transform.localPosition = new Vector2(Random.Range(350f, 550f), Constants.IS_PAD ? -850 : -600);
        }
        public void RawPhotoDownload(string pictureUrl)
        {
            try
            {
                m_imgDefaultPhoto.gameObject.SetActive(true);
                m_rawPhoto.gameObject.SetActive(false);
                m_imgDummyPhoto.gameObject.SetActive(false);
                // With a null url the default placeholder stays visible.
                if (pictureUrl != null)
                {
                    // The callback swaps the placeholder for the downloaded texture.
                    GameObjectSingleton<DownloadManager>.Instance.WebDownloadImageInCache(pictureUrl, (x) => {
                        
                            m_rawPhoto.texture = x;
                            m_imgDefaultPhoto.gameObject.SetActive(false);
                            m_rawPhoto.gameObject.SetActive(true);
                    },true);
                }
            }
            catch (System.Exception)
            {
            }
        }
        public void Spawn()
        {
            isPlaying = true;
            m_Body.gameObject.SetActive(true);
            m_Body.DOFade(1f, 0.5f);

            float _delay = 0;
            // Fade-out starts at 2.5s on pad (1.5s otherwise) and lasts 0.5s, so the badge is
            // fully transparent exactly when the 3s (2s) move finishes.
            float _time = Constants.IS_PAD ? 3.0f : 2.0f;
            m_Body.transform.DOLocalMoveY(-100f, _time, false).SetEase(m_MoveCurve).OnComplete(()=> {
                Release();
            });

            _delay = Constants.IS_PAD ? 2.5f : 1.5f;
            m_Body.DOFade(0f, 0.5f).SetDelay(_delay);
        }
        public void Release()
        {
            m_Body.gameObject.SetActive(false);
            // Kills any tweens still running on the transform and canvas group, so a late fade
            // cannot act on a reused badge.
            m_Body.transform.DOKill();
            m_Body.DOKill();
            isPlaying = false;
        }
    }
}
