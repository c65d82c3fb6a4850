/*
 * Shows and drives the download state of one lobby poster. It listens to the download manager's
 * begin, progress and complete events, matching them against an id built from a download prefix
 * and the item id. It also keeps the shared info's progress and flag current and refreshes the
 * idle, downloading, tag and dimming visuals. A click either runs the item's action at once, if
 * already downloaded, or starts the download and runs the action after a successful completion.
 * The abstract lobby item wires a poster's click to this element and lets subclasses supply the
 * action.
 */
using UnityEngine;
using System.Collections;
using System;
using JALNEDOR.Popup;
using Caltador.Net;

namespace Caltador.Lobby
{
	public class LobbyDownloadElement : MonoBehaviour
	{
		[SerializeField]
		protected GameObject m_IdleObject;
		[SerializeField]
		protected GameObject m_PlayObject;
		[SerializeField]
		protected GameObject m_DownloadObject;
		[SerializeField]
		protected UnityEngine.UI.Slider m_DownloadSlider;

		[Header("New Items")]
		[SerializeField]
		protected GameObject m_Downloading;
		[SerializeField]
		protected JALNEDOR.UI.AnimatedNumberCount m_txtProgress;

		[SerializeField]
		protected UnityEngine.UI.Image m_imgPoster;
		
		[SerializeField]
		protected UnityEngine.UI.Image m_imgPosterTag;
		
		[SerializeField]
		protected Sprite[] m_imgTags;
		
		[SerializeField]
		protected Sprite[] m_imgSmallTags;

		/// <summary>
		/// Action kept from Execute for a download still in progress; LateExecute runs it after
		/// success.
		/// </summary>
		System.Action OnExecuteDownloadCallback;

		protected LobbyDownloadInfo m_Info;
		protected string m_ID;

		/// <summary>
		/// The complete event is subscribed here and removed only in OnDestroy. Begin and progress
		/// events are subscribed only while the object is enabled.
		/// </summary>
		public void Init(LobbyDownloadInfo info, string downloadID)
		{
			m_ID = CreateID(downloadID, info.id);
			m_Info = info;
			DownloadManager.Instance.OnAssetbundleDownloadComplete += OnDownloadCompleteHandler;
			UpdateVisual();
		}

		void OnEnable()
		{
			DownloadManager.Instance.OnAssetbundleDownloadBegin += OnDownloadBeginHandler;
			DownloadManager.Instance.OnAssetbundleDownloadProgress += OnDownloadProgressHandler;
			UpdateVisual();
		}

		void OnDisable()
		{
			DownloadManager.Instance.OnAssetbundleDownloadBegin -= OnDownloadBeginHandler;
			DownloadManager.Instance.OnAssetbundleDownloadProgress -= OnDownloadProgressHandler;
		}

		void OnDestroy()
		{
			DownloadManager.Instance.OnAssetbundleDownloadComplete -= OnDownloadCompleteHandler;
		}

		/// <summary>
		/// Set when a matching begin event arrives and cleared when the completion log request
		/// answers, so the completion log is sent only for downloads whose begin this element saw.
		/// </summary>
		bool m_downloading = false;

		public virtual void UpdateVisual()
		{
			if(m_Info != null)
			{
				// The idle object shows only while progress is exactly 0.
				m_IdleObject.SetActive(m_Info.downloadProgress == 0);
				m_PlayObject.SetActive(false);

				if (m_Info is LobbySlotInfo) {
					LobbySlotInfo slotInfo = m_Info as LobbySlotInfo;
					// For slot infos, the download object shows only when the bundle is missing
					// and the slot is not under maintenance.
					m_DownloadObject.SetActive (!m_Info.hasDownloaded && !(((LobbySlotInfo)m_Info).attribute == LobbySlotAttribute.MAINTENANCE));

					if(m_imgPosterTag != null)
					{
						m_imgPosterTag.gameObject.SetActive (false);
						
						int tagSpriteIndex = GetTagSpriteIndex (slotInfo);
						if(tagSpriteIndex >= 0)
						{
							Sprite posterTagSprite = GetGameTagSprite (tagSpriteIndex);
							if(posterTagSprite != null)
							{
								m_imgPosterTag.sprite = posterTagSprite;
								m_imgPosterTag.gameObject.SetActive (true);
							}
						}
					}
				}
				
				if(m_Info.downloadProgress > 0)
				{
					// Progress is a 0 to 1 fraction shown as a whole percent; for example, 0.37
					// becomes 37. The poster is dimmed while a download runs.
					long progressRatio = (long)(m_Info.downloadProgress * 100);
					
					m_Downloading.SetActive (true);
					m_txtProgress.SetNumber (progressRatio, true);
					m_imgPoster.color = new Color (0.4f, 0.4f, 0.4f);
				}
				else
				{
					m_Downloading.SetActive (false);
					m_imgPoster.color = new Color (1f,1f,1f);
				}
			}
		}

		void OnDownloadBeginHandler(string id)
		{
			if(string.Equals(m_ID, id))
			{
				m_downloading = true;

				CFHTTPManager.Instance.Send (CFHTTPManager.Instance.LogWrite ("slot_install", m_Info.id), (res) => {
					
				});

				// A small non-zero progress marks the element as downloading before the first
				// progress report, so Execute ignores clicks from this point on.
				m_Info.downloadProgress = 0.01f;
				UpdateVisual();
			}
		}

		void OnDownloadProgressHandler(string id, float progress)
		{
			if(string.Equals(m_ID, id))
			{
				m_Info.downloadProgress = progress;
				UpdateVisual();
			}
		}

		void OnDownloadCompleteHandler(string id, bool success)
		{
			if(string.Equals(m_ID, id))
			{
				if (m_downloading) {
					CFHTTPManager.Instance.Send (CFHTTPManager.Instance.LogWrite ("slot_complete", m_Info.id), (res) =>
					{
						m_downloading = false;
					});
				}

				// Progress returns to 0 whether or not the download succeeded; hasDownloaded
				// records the outcome.
				m_Info.downloadProgress = 0f;
				m_Info.hasDownloaded = success;
				UpdateVisual();
				if (success && OnExecuteDownloadCallback != null)
				{
					StartCoroutine(LateExecute());
				}
			}
		}

		/// <summary>
		/// Ignored while downloading. Already downloaded runs the callback now; otherwise the
		/// callback is kept and runs after a successful completion.
		/// </summary>
		public void Execute(System.Action OnExecuteCallback)
		{
			if(m_Info.downloadProgress > 0)
			{
				return;
			}

			if(m_Info.hasDownloaded)
			{
				if(OnExecuteCallback != null)
				{
					OnExecuteCallback();
				}
			}
			else
			{
				if(OnExecuteCallback != null)
				{
					// A null callback leaves any previously stored callback in place.
					OnExecuteDownloadCallback = OnExecuteCallback;
				}
				DownloadManager.Instance.DownloadAssetbundle(m_ID, m_Info.version, m_Info.downloadURL);
			}
		}

		/// <summary>
		/// For example, prefix "slot" and id 12 give "slot_12", the id matched against download
		/// events.
		/// </summary>
		string CreateID(string downloadID, int kind)
		{
			return string.Format ("{0}_{1}", downloadID, kind);
		}

		/// <summary>
		/// NEW maps to 0, FEATURED to 1, HOT to 2. Any other attribute returns -1, which leaves the
		/// tag hidden.
		/// </summary>
		int GetTagSpriteIndex(LobbySlotInfo slotInfo)
		{
			if (slotInfo.attribute == LobbySlotAttribute.NEW)
			{
				return 0;
			}
			else if(slotInfo.attribute == LobbySlotAttribute.FEATURED)
			{	
				return 1;
			}
			else if(slotInfo.attribute == LobbySlotAttribute.HOT)
			{	
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Waits half a second after completion, closes all popups, then runs the stored action.
		/// </summary>
		IEnumerator LateExecute()
		{
			yield return new WaitForSeconds(0.5f);
			PopupManager.Instance.CloseAll(true, true);
			if(OnExecuteDownloadCallback != null)
			{
				OnExecuteDownloadCallback();
			}
		}


		/// <summary>
		/// Size 2 items use the large tag sprites and every other size uses the small ones. An
		/// index outside the array gives null, so the tag stays hidden.
		/// </summary>
		Sprite GetGameTagSprite(int tagIndex)
		{
			Sprite resultSprite = null;

			try
			{
				if(m_Info.size == 2)
				{
					resultSprite = m_imgTags[tagIndex];
				}
				else
				{
					resultSprite = m_imgSmallTags[tagIndex];
				}
			} catch(Exception ex)
			{
				resultSprite = null;
			}

			return resultSprite;
		}
	}

	public abstract class LobbyDownloadItem : LobbyPosterItem
	{
		[SerializeField]
		protected LobbyDownloadElement m_DownloadElement;
		[SerializeField]
		protected bool m_ShowGameId;

		public virtual void Init(LobbyBaseView view, LobbyDownloadInfo info, string downloadID)
		{
			base.Init(view, info);
			
			m_DownloadElement.Init(info, downloadID);
		}

		public override void OnClickHandler()
		{
			// Resets scale before running, undoing any scale change on the poster.
			transform.localScale = Vector3.one;
			m_DownloadElement.Execute(()=>Execute());
		}
		
		/// <summary>
		/// Runs once the bundle is available; empty by default for subclasses to override.
		/// </summary>
		protected virtual void Execute()
		{

		}
	}
}
