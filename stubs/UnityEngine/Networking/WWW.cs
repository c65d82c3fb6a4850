// Unity engine stand-in: WWW, WWWForm and multipart form sections, on top of the UnityWebRequest stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string name, type;
        readonly byte[] bytes;
        public MultipartFormDataSection(string data) : this(null, data) { }
        public MultipartFormDataSection(string name, string data) : this(name, Encoding.UTF8.GetBytes(data ?? ""), "text/plain; encoding=utf-8") { }
        public MultipartFormDataSection(string name, byte[] data, string contentType = null) { this.name = name; bytes = data; type = contentType; }
        public string sectionName => name;
        public byte[] sectionData => bytes;
        public string fileName => null;
        public string contentType => type;
    }

    internal static class MultipartFormSections
    {
        internal static byte[] Serialize(List<IMultipartFormSection> sections, string boundary)
        {
            var ms = new MemoryStream();
            void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
            foreach (var s in sections)
            {
                W("--" + boundary + "\r\nContent-Disposition: form-data");
                if (s.sectionName != null) W($"; name=\"{s.sectionName}\"");
                if (s.fileName != null) W($"; filename=\"{s.fileName}\"");
                W("\r\n");
                if (s.contentType != null) W("Content-Type: " + s.contentType + "\r\n");
                W("\r\n");
                ms.Write(s.sectionData ?? new byte[0], 0, s.sectionData?.Length ?? 0);
                W("\r\n");
            }
            W("--" + boundary + "--\r\n");
            return ms.ToArray();
        }
    }
}

namespace UnityEngine
{
    // Fields sent url-encoded, as Unity does for a form without binary data.
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in fields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    // Sent when made; `yield return www` waits until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest req;
        public WWW(string url) : this(UnityWebRequest.Get(url)) { }
        public WWW(string url, WWWForm form) : this(UnityWebRequest.Post(url, form)) { }
        WWW(UnityWebRequest request)
        {
            req = request;
            req.SendWebRequest();
        }

        public bool isDone => req.isDone;
        public override bool keepWaiting => !isDone;
        // Network failures give the transport's message, HTTP failures "code reason".
        public string error => !isDone ? null : req.isNetworkError ? req.error : req.responseCode >= 400 ? $"{req.responseCode} {req.reasonPhrase}" : null;
        public byte[] bytes => isDone ? req.downloadHandler.data ?? new byte[0] : new byte[0];
        public void Dispose() => req.Dispose();
    }
}
