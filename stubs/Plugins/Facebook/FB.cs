// Stand-in for the Facebook SDK (Facebook.Unity): a local sign-in service whose two test users are friends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }

        internal Result(Dictionary<string, object> data, string error = null)
        {
            data = data ?? new Dictionary<string, object>();
            if (error != null) data["error"] = Error = error;
            RawResult = JsonSerializer.Serialize(data);
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }

        internal AccessToken(string token, string userId)
        {
            TokenString = token; UserId = userId;
        }
    }

    public static class FB
    {
        // The local test users of this stand-in, made once per process, friends of each other. A log-in signs in the
        // phone's user; after a log-out the next log-in is the other user's (someone else signs in on the phone).
        static readonly Dictionary<string, object>[] users = { NewUser("Test", "User"), NewUser("Test", "Friend") };
        static int current;
        static Dictionary<string, object> me => users[current];
        static string userId => (string)me["id"];
        // The users who have signed in to the app: the friends "me/friends" gives, as Graph gives only those.
        static readonly HashSet<string> installed = new HashSet<string>();

        static Dictionary<string, object> NewUser(string first, string last)
        {
            string id = new System.Random().NextInt64(100000000000000, 999999999999999).ToString();
            return new Dictionary<string, object>
            {
                ["id"] = id, ["name"] = first + " " + last, ["first_name"] = first, ["last_name"] = last,
                ["email"] = (first + "." + last + "." + id).ToLowerInvariant() + "@example.com",
            };
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => LogAppEvent("fb_mobile_activate_app");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized) { Debug.LogError("FB: LogAppEvent before FB.Init: " + logEvent); return; }
            Debug.Log("FB event " + logEvent + (valueToSum.HasValue ? " " + valueToSum : "") + (parameters != null ? " " + JsonSerializer.Serialize(parameters) : ""));
        }

        // Signs the test user in at once with a fresh token; the result lists the asked permissions as granted.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var perms = permissions?.ToList() ?? new List<string> { "public_profile" };
            AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), userId);
            installed.Add(userId);
            callback?.Invoke(new Result(new Dictionary<string, object>
            {
                ["user_id"] = userId, ["access_token"] = AccessToken.CurrentAccessToken.TokenString, ["granted_permissions"] = perms,
            }) { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut()
        {
            if (IsLoggedIn) current = (current + 1) % users.Length;
            AccessToken.CurrentAccessToken = null;
        }

        // Graph queries of the signed-in user: "me" (the fields asked for, or id and name) and "me/friends" (the friends who use the app).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var parts = (query ?? "").Split('?');
            string path = parts[0].Trim('/');
            var fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).SelectMany(p => p.Substring(7).Split(',')).ToList() : new List<string>();
            Result r;
            if (!IsLoggedIn) r = new Result(null, "An active access token must be used to query information about the current user.");
            else if (path == "me")
                r = new Result((fields.Count > 0 ? fields : new List<string> { "id", "name" }).Where(me.ContainsKey).ToDictionary(f => f, f => me[f]));
            else if (path == "me/friends")
                r = new Result(new Dictionary<string, object> { ["data"] = users.Where(u => u != me && installed.Contains((string)u["id"]))
                    .Select(u => (object)new Dictionary<string, object> { ["id"] = u["id"], ["name"] = u["name"], ["installed"] = true }).ToList() });
            else r = new Result(null, "Unsupported get request: " + query);
            callback?.Invoke(r);
        }

        // The dialog is closed without sending: the test users have no one else to ask.
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            callback?.Invoke(new Result(new Dictionary<string, object> { ["cancelled"] = true }) { Cancelled = true });
        }
    }
}
