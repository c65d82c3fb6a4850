/*
 * Downloads one slot asset bundle and shows its progress as the X scale of a bar. Reset stores the
 * completion callback, sets the bar to zero width and starts the DownloadSlot coroutine. Each
 * frame, the coroutine tweens the bar toward the request's progress. On a network or HTTP error it
 * reports false. On success it fills the bar, waits half a second and reports true. Both paths
 * close the popup after reporting.
 */
using System;
using System.Collections;

using DG.Tweening;

using Caltador.Slot;

using UnityEngine;
using UnityEngine.Networking;

namespace Caltador.Popup
{

    public class SlotDownloadPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField] private Transform m_Bar;
        private Action<bool> m_OnCompleteCallback;

        public void Reset(int kind, int version, Action<bool> onCompleteCallback)
        {
            m_OnCompleteCallback = onCompleteCallback;
            m_Bar.localScale = new Vector3(0f, 1f, 1f);
            StartCoroutine(DownloadSlot(kind, version));
        }

        private IEnumerator DownloadSlot(int kind, int version)
        {
            var uri = SlotDataManager.Instance.GetSlotPath(kind, version);

            // The slot version is used as the cache version, so a bundle already cached at that
            // version is not fetched again; a CRC of 0 turns off the CRC check.
            var request = UnityWebRequestAssetBundle.GetAssetBundle(uri, (uint)version, 0);
            request.Send();

            while (!request.isDone)
            {
                // Kills the previous frame's tween before starting a new one, so that tweens do
                // not pile up on the bar.
                m_Bar.DOKill();
                m_Bar.DOScaleX(request.downloadProgress, 0.2f);
                yield return null;
            }

            if (request.isNetworkError || request.isHttpError)
            {
                // The request is disposed before the callback runs and the popup closes.
                request.Dispose();
                m_OnCompleteCallback(false);
                Close();
                yield break;
            }

            m_Bar.DOKill();
            m_Bar.DOScaleX(1f, 0.3f);
            m_Bar.localScale = new Vector3(1f, 1f, 1f);
            yield return new WaitForSeconds(0.5f);

            request.Dispose();
            m_OnCompleteCallback(true);
            Close();
        }
    }
}
