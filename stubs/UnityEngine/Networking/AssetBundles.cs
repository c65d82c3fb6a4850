// Unity engine stand-in: asset bundle downloads and Caching, the downloaded bundles kept on disk by url and version.
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    // A bundle fetched with a version is stored under persistentDataPath/UnityCache; that version of that url is
    // then cached and later requests for it are served from the disk.
    public static class Caching
    {
        internal static string PathOf(string url, long version)
        {
            string key = System.Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url ?? ""))).ToLowerInvariant();
            return Path.Combine(Application.persistentDataPath, "UnityCache", key, version.ToString());
        }
        public static bool IsVersionCached(string url, int version) => File.Exists(PathOf(url, version));
    }
}

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string url;
        readonly long version;
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.url = url; this.version = version; }

        // A versioned bundle already on disk is read from there instead of the network.
        internal bool TryCache()
        {
            string p = version > 0 ? Caching.PathOf(url, version) : null;
            if (p == null || !File.Exists(p)) return false;
            base.Received(File.ReadAllBytes(p), true);
            return true;
        }
        internal override void Received(byte[] body, bool ok)
        {
            base.Received(body, ok);
            if (!ok || version == 0) return;
            string p = Caching.PathOf(url, version);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllBytes(p, body);
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
    }
}
