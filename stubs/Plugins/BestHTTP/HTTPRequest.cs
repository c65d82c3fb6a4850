// Stand-in for the BestHTTP plug-in: the request members the project calls, sent for real through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Post }
    public enum HTTPRequestStates { Processing, Finished, Error, ConnectionTimedOut, TimedOut }

    public static class HTTPManager
    {
        public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
        static HttpClient client;

        // Drops the current client, so the next request builds one with the timeouts set by then.
        public static void Setup() { client = null; }

        internal static HttpClient Client
            => client ??= new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
    }

    // Yielded in a coroutine, it waits until the request reaches a final state.
    public class HTTPRequest : CustomYieldInstruction, IDisposable
    {
        readonly Uri uri;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        CancellationTokenSource cts;
        volatile HTTPRequestStates state;

        /// <summary>
        /// The method argument is ignored and every request goes out as a POST here, unlike
        /// BestHTTP, which sends with the method given.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType) { this.uri = uri; }

        public HTTPRequestStates State => state;
        public override bool keepWaiting => state < HTTPRequestStates.Finished;

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public HTTPRequest Send()
        {
            state = HTTPRequestStates.Processing;
            cts = new CancellationTokenSource(HTTPManager.RequestTimeout);
            Engine.AddPending(Run(HTTPManager.Client, cts));
            return this;
        }

        async Task Run(HttpClient http, CancellationTokenSource timeout)
        {
            try
            {
                var msg = new HttpRequestMessage(HttpMethod.Post, uri);
                if (fields.Count > 0) msg.Content = new FormUrlEncodedContent(fields);
                // The response body is read and then dropped, while BestHTTP keeps it on the
                // request as its Response.
                using (var resp = await http.SendAsync(msg, timeout.Token))
                    await resp.Content.ReadAsByteArrayAsync(timeout.Token);
                state = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException) when (timeout.IsCancellationRequested) { state = HTTPRequestStates.TimedOut; }
            catch (Exception e) when (e is OperationCanceledException || e.InnerException is TimeoutException) { state = HTTPRequestStates.ConnectionTimedOut; }
            catch (Exception) { state = HTTPRequestStates.Error; }
        }

        public void Dispose() { cts?.Dispose(); cts = null; }
    }
}
