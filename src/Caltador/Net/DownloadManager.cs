/*
 * Downloads asset bundles and textures with UnityWebRequest coroutines and reports each download
 * through begin, progress and complete events that are kept separate per resource type. In-flight
 * downloads are tracked in one dictionary per type, keyed by id, which is how duplicate starts are
 * refused and how Cancel finds the coroutine and request to stop. A download's entry is added when
 * it starts and removed either when its coroutine finishes or when it is cancelled. Both of these
 * paths raise the complete event. Disk-cached image loading is passed on to WebTextureCacheInDisk
 * and bypasses this tracking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace Caltador.Net {
	// 자원다운로더. 
	public class DownloadManager : GameObjectSingleton<DownloadManager> 
	{
		/// <summary>
		/// One in-flight download; the entry exists only while the download is running.
		/// </summary>
		private class DownloadInfo
		{
			public string id;       // 다운로드 id
			public int version;     // 버젼
			public string url;      // url 주소

			/// <summary>
			/// Handle that Cancel and CancelAll pass to StopCoroutine.
			/// </summary>
			public Coroutine coroutine;

			/// <summary>
			/// Kept so Cancel can release the request of a stopped coroutine.
			/// </summary>
			public UnityWebRequest request;
		}

		//특정 미리 정의된 값으로 제한된, 유한하다는 의미로 정하여진 값들입니다. - 자원종류
		private enum DownloadType
		{
			ASSET_BUNDLE,
			TEXTURE,
		}

		public delegate void BeginDelegate(string id);
		public delegate void ProgressDelegate(string id, float progress);
		public delegate void CompleteDelegate(string id, bool success);
		public delegate void TextureCompleteDelegate(string id, Texture2D texture, bool success);
		public delegate void LoadImageCallback(Texture2D texture);

		// 자원종류에 의한 나누기방식
		private Dictionary<DownloadType, Dictionary<string, DownloadInfo>> m_DownloadDic;

		// 생성자
		private DownloadManager() {
			// Creates one inner dictionary for every DownloadType value, so the indexer in GetDic
			// always finds its key.
			m_DownloadDic = new Dictionary<DownloadType, Dictionary<string, DownloadInfo>>();
			Array enumValues = Enum.GetValues(typeof(DownloadType));
			foreach (var item in enumValues)
			{
				m_DownloadDic.Add((DownloadType)item, new Dictionary<string, DownloadInfo>());
			}
		}

		public event BeginDelegate OnAssetbundleDownloadBegin;
		public event ProgressDelegate OnAssetbundleDownloadProgress;
		public event CompleteDelegate OnAssetbundleDownloadComplete;

		public event BeginDelegate OnTextureDownloadBegin;
		public event ProgressDelegate OnTextureDownloadProgress;
		public event TextureCompleteDelegate OnTextureDownloadComplete;

		#region member method
		/// <summary>
		/// 다운로드 자원종류에 따른 사전 얻기
		/// </summary>
		/// <param name="downloadType"></param>
		/// <returns></returns>
		private Dictionary<string, DownloadInfo> GetDic(DownloadType downloadType)
		{
			return m_DownloadDic[downloadType];
		}


		private bool ContainsKey(DownloadType downloadType, string id)
		{
			return GetDic(downloadType).ContainsKey(id);
		}

		private void Download(DownloadType downloadType, string id, int version, string url)
		{
			// A second start for an id already in flight is dropped without any event, even if its
			// url or version differs.
			if (ContainsKey(downloadType, id))
				return;

			// 다운로드 정보 대상자 등록
			DownloadInfo info = new DownloadInfo();
			info.id = id;
			info.url = url;
			info.version = version;

			// 코루틴실행
			info.coroutine = StartCoroutine(DownloadCoroutine(downloadType, info));

			GetDic(downloadType).Add(id, info);
		}

		private void Cancel(DownloadType downloadType, string id)
		{
			Dictionary<string, DownloadInfo> dic = GetDic(downloadType);

			// An unknown or already finished id is ignored and raises no event.
			if (dic.ContainsKey(id))
			{
				var info = dic[id];
				StopCoroutine(info.coroutine);
				// request is still null if the coroutine has not yet reached its assignment.
				if (info.request != null)
					info.request.Dispose();

				dic.Remove(info.id);
				// A cancelled download reports failure through the normal complete event. For
				// textures, the null request makes the texture argument null.
				DispathComplete(downloadType, id, null, false);
			}
		}

		private void CancelAll(DownloadType downloadType)
		{
			Dictionary<string, DownloadInfo> dic = GetDic(downloadType);

			// Iterates over a copy because removing from dic while enumerating it directly would
			// throw InvalidOperationException.
			foreach (var item in new List<KeyValuePair<string, DownloadInfo>>(dic))
			{
				var info = item.Value;
				StopCoroutine(info.coroutine);
				if (info.request != null)
					info.request.Dispose();

				dic.Remove(info.id);
				DispathComplete(downloadType, info.id, null, false);
			}
		}

		/// <summary>
		/// assetbundle 자원파일을 다운로드 하는 기능
		/// asset - [prefab(gameobject 설비합), texture, materials, AudioClips]
		/// </summary>
		/// <param name="id"></param>
		/// <param name="version"></param>
		/// <param name="url"></param>
		public void DownloadAssetbundle(string id, int version, string url)
		{
			Download(DownloadType.ASSET_BUNDLE, id, version, url);
		}

		/// <summary>
		/// assetbundle 다운로드 취소
		/// </summary>
		/// <param name="id"></param>
		public void CancelAssetbundle(string id)
		{
			Cancel(DownloadType.ASSET_BUNDLE, id);
		}

		/// <summary>
		/// 모든 assetbundle 다운로드 취소
		/// </summary>
		public void CancelAllAssetbundles()
		{
			CancelAll(DownloadType.ASSET_BUNDLE);
		}

		/// <summary>
		/// texture(UI 아이콘그림) 원본다운로드
		/// </summary>
		/// <param name="id"></param>
		/// <param name="url"></param>
		public void DownloadTexture(string id, string url)
		{
			// Version 0 is passed because only the asset-bundle request uses the version.
			Download(DownloadType.TEXTURE, id, 0, url);
		}

		/// <summary>
		/// texture(UI 아이콘그림) 다운로드 취소
		/// </summary>
		public void CancelTexture(string id)
		{
			Cancel(DownloadType.TEXTURE, id);
		}

		/// <summary>
		/// 모든 texture(UI 아이콘그림) 다운로드 취소
		/// </summary>
		public void CancelAllTextures()
		{
			CancelAll(DownloadType.TEXTURE);
        }
        #endregion


        private IEnumerator DownloadCoroutine(DownloadType downloadType, DownloadInfo info)
        {
            DispathBegin(downloadType, info.id);

            // Asset bundles use version as the cache version and crc 0, which skips the CRC check.
            // Textures use a plain texture GET.
            using (UnityWebRequest request = (downloadType == DownloadType.ASSET_BUNDLE) ?
              UnityWebRequestAssetBundle.GetAssetBundle(info.url, (uint)info.version, 0) : UnityWebRequestTexture.GetTexture(info.url))
            {
                info.request = request;
                request.SendWebRequest();
                // Progress is raised once per frame while the request runs, with downloadProgress
                // ranging from 0 to 1.
                while (!request.isDone)
                {
                    DispathProgress(downloadType, info.id, request.downloadProgress);
                    yield return null;
                }

                yield return null;

                bool success = false;
                // Success requires neither a network nor an HTTP error; for example, a 404
                // response sets isHttpError and yields false.
                if (request.isNetworkError || request.isHttpError)
                {
                }
                else
                {
                    success = true;
                }
                // Complete fires before the removal, so the id still counts as in flight here. A
                // handler that restarts the same id is therefore ignored by the duplicate check.
                DispathComplete(downloadType, info.id, request, success);
                GetDic(downloadType).Remove(info.id);
            }
        }

        /// <summary>
        /// 다운로드 완료를 자원종류에 맞는 대리자로 통지.
        /// </summary>
        /// <param name="downloadType"></param>
        /// <param name="id"></param>
        /// <param name="req"></param>
        /// <param name="success"></param>
        private void DispathComplete(DownloadType downloadType, string id, UnityWebRequest req, bool success)
        {
            if (downloadType == DownloadType.ASSET_BUNDLE)
            {
                if (OnAssetbundleDownloadComplete != null)
                    OnAssetbundleDownloadComplete(id, success);
            }
            else
            {
                // The texture is extracted only on success and only when a handler is subscribed,
                // since GetContent is evaluated inside the call.
                if (OnTextureDownloadComplete != null)
                    OnTextureDownloadComplete(id, (req == null || !success) ? null : DownloadHandlerTexture.GetContent(req), success);
            }
        }

        private void DispathProgress(DownloadType downloadType, string id, float progress)
        {
            ProgressDelegate PDelegate = (downloadType == DownloadType.ASSET_BUNDLE) ? OnAssetbundleDownloadProgress : OnTextureDownloadProgress;
            if (PDelegate != null)
                PDelegate(id, progress);
        }

        private void DispathBegin(DownloadType downloadType, string id)
        {
            BeginDelegate BDelegate = (downloadType == DownloadType.ASSET_BUNDLE) ? OnAssetbundleDownloadBegin : OnTextureDownloadBegin;
            if (BDelegate != null) BDelegate(id);
        }

        // 디스크 캐시를 통한 이미지 다운로드
        public void WebDownloadImageInCache(string uri, LoadImageCallback callback, bool ignoreCash = false)
        {
            // Bypasses the tracking dictionaries and events; the callback receives the texture
            // from the disk cache.
            WebTextureCacheInDisk.Instance.GetTexture(uri, callback, ignoreCash);
        }
    }
}
