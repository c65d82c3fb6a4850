/*
 * Gives textures for image URLs and keeps the downloaded bytes in a per-URL file under
 * persistentDataPath/WebCache. A cached file is read and decoded in the same call, while a miss or
 * a forced refresh downloads the image in a coroutine and calls back later. Because of this the
 * callback may run at once or on a later frame.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

namespace Caltador.Net
{
	public class WebTextureCacheInDisk : MonoBehaviour
	{
		private static WebTextureCacheInDisk _instance;

		public static WebTextureCacheInDisk Instance
		{
			get
			{
				// Reuses a component already in the scene, or else creates a GameObject to hold
				// one.
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(WebTextureCacheInDisk)) as WebTextureCacheInDisk;

					if (_instance == null)
					{
						var go = new GameObject("WebTextureCacheInDisk");

						_instance = go.AddComponent<WebTextureCacheInDisk>() as WebTextureCacheInDisk;
					}
				}

				return _instance;
			}
		}

		private static readonly int FILE_NAME_MAX = 127;
		private static readonly string PATH_FORMAT = "{0}/WebCache/{1}";

		public void GetTexture(string url, DownloadManager.LoadImageCallback callback, bool ignoreCash = false)
		{
			if (string.IsNullOrEmpty(url))
			{
				// An empty URL calls back with null at once and starts no download.
				callback(null);
				return;
			}

			// With ignoreCash set, the download happens even when a cached file exists, and the
			// new bytes overwrite it.
			if (!File.Exists(GetFullFilePath(url)) || ignoreCash)
			{
				StartCoroutine(DownloadImage(url, callback));

				return;
			}

		    byte[] buffer= File.ReadAllBytes(GetFullFilePath(url));
			if(buffer.Length==0)
			{
				callback(null);
				return;
			}
			// The 130x130 size is only the starting size, because LoadImage resizes the texture to
			// fit the decoded image.
			Texture2D texture2D = new Texture2D(130, 130, TextureFormat.RGBA32, false);
			texture2D.LoadImage(buffer);
			callback(texture2D);
		}

        private IEnumerator DownloadImage(string url, DownloadManager.LoadImageCallback callback)
        {
            if (System.String.IsNullOrEmpty(url))
            {
                callback(null);

                yield break;
            }

            WWW www = new WWW(url);

            yield return www;

            var filePath = GetFullFilePath(url);
            var dirPath = filePath.Substring(0, filePath.LastIndexOf('/') + 1);

            // The directory is created before the error check, so it can exist even when a
            // download fails.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            if (www.error != null)
            {
                callback(null);
                yield break;
            }

            if (www.bytes.Length == 0)
            {
                callback(null);
                yield break;
            }
            // Only a non-empty, error-free response is written to disk, so a failed download never
            // replaces an existing cache file.
            File.WriteAllBytes(filePath, www.bytes);

            Texture2D tex2D;

            tex2D = new Texture2D(130, 130, TextureFormat.RGBA32, false);

            tex2D.LoadImage(www.bytes);

            callback(tex2D);
        }

        private static string GetFullFilePath(string url)
		{
			return string.Format(PATH_FORMAT, Application.persistentDataPath, GetSafeFileName(url));
		}

		/// <summary>
		/// Only the URL path is used, so URLs that differ only in host or query share one file.
		/// "/img/a.png" splits on '/' into "", "img" and "a.png", which join to "_img_a.png".
		/// </summary>
		private static string GetSafeFileName(string url)
		{
			return string.Join("_", GetAbsoulutePath(url).Split(Path.GetInvalidFileNameChars()));
		}

		private static string GetAbsoulutePath(string url)
		{
			var uri = new Uri(url);

			return uri.AbsolutePath;
		}
	}
}
