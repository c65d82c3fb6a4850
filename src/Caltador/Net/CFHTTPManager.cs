using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine.Networking;

namespace Caltador.Net
{
    /// <summary>
    /// Talks to the game server. Send posts a request's param table as JSON and hands the answer to the callback, then
    /// to every listener of the request's proto. A request that fails on the network is sent again, up to
    /// Constants.HTTP_RETRY_COUNT more times.
    /// </summary>
    public class CFHTTPManager : Singleton<CFHTTPManager>
    {
        private readonly Dictionary<string, Dictionary<object, Action<CFHTTPResponse>>> m_listeners = new Dictionary<string, Dictionary<object, Action<CFHTTPResponse>>>();

        private CFHTTPManager()
        {
        }

        /// <summary>
        /// The answer comes on a later frame; callback may be null. Returns the request, which stands for the exchange.
        /// </summary>
        public CFHTTPRequest Send(CFHTTPRequest request, Action<CFHTTPResponse> callback)
        {
            Send(request, callback, Constants.HTTP_RETRY_COUNT);
            return request;
        }

        private void Send(CFHTTPRequest request, Action<CFHTTPResponse> callback, int retry)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(request.param));
            UnityWebRequest www = new UnityWebRequest(request.path, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/json" });
            // UnityWebRequest has one timeout for the whole exchange: connecting and then answering.
            www.timeout = Constants.HTTP_CONNECT_TIMEOUT + Constants.HTTP_REQUEST_TIMEOUT;
            www.SendWebRequest().completed += operation =>
            {
                if (www.isNetworkError && retry > 0)
                {
                    www.Dispose();
                    Send(request, callback, retry - 1);
                    return;
                }

                CFHTTPResponse response = new CFHTTPResponse();
                response.isSuccess = !www.isNetworkError && !www.isHttpError;
                response.data = www.downloadHandler.text;
                www.Dispose();
                if (!string.IsNullOrEmpty(response.data))
                {
                    try
                    {
                        response.json = JsonMapper.ToObject(response.data);
                    }
                    catch (JsonException)
                    {
                        // An answer that is not JSON is not a success.
                        response.isSuccess = false;
                    }
                }

                if (callback != null)
                {
                    callback(response);
                }

                Dictionary<object, Action<CFHTTPResponse>> handlers;
                if (request.proto != null && m_listeners.TryGetValue(request.proto, out handlers))
                {
                    foreach (Action<CFHTTPResponse> handler in new List<Action<CFHTTPResponse>>(handlers.Values))
                    {
                        handler(response);
                    }
                }
            };
        }

        /// <summary>
        /// handler gets every answer to a request of proto, until owner removes it.
        /// </summary>
        public void AddListener(object owner, string proto, Action<CFHTTPResponse> handler)
        {
            Dictionary<object, Action<CFHTTPResponse>> handlers;
            if (!m_listeners.TryGetValue(proto, out handlers))
            {
                handlers = new Dictionary<object, Action<CFHTTPResponse>>();
                m_listeners.Add(proto, handlers);
            }
            handlers[owner] = handler;
        }

        public void RemoveListener(object owner, string proto)
        {
            Dictionary<object, Action<CFHTTPResponse>> handlers;
            if (m_listeners.TryGetValue(proto, out handlers))
            {
                handlers.Remove(owner);
            }
        }
    }
}
