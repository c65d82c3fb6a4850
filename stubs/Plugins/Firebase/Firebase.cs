// Stand-in for the Firebase plug-in (Firebase, Firebase.Messaging): dependencies are present and messaging hands out a locally made token.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        // Nothing native is needed on this machine, so the dependencies are always there.
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(CheckDependencies());
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs { }

    public static class FirebaseMessaging
    {
        // This device's registration token, made once per process.
        static readonly string token = Guid.NewGuid().ToString("N");
        static readonly List<EventHandler<TokenReceivedEventArgs>> waiting = new List<EventHandler<TokenReceivedEventArgs>>();
        static bool hooked;

        // Each handler added gets the token on the next frame, as the service delivers it after registering.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                if (!hooked) { hooked = true; Engine.OnUpdate += Deliver; Engine.OnReset += () => waiting.Clear(); }
                waiting.Add(value);
            }
            remove { waiting.Remove(value); }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        static void Deliver()
        {
            if (waiting.Count == 0) return;
            var handlers = waiting.ToArray();
            waiting.Clear();
            foreach (var h in handlers) h(null, new TokenReceivedEventArgs(token));
        }

        // Topic names may hold only [a-zA-Z0-9-_.~%]; the service refuses any other.
        public static void Subscribe(string topic)
        {
            if (topic == null || !Regex.IsMatch(topic, @"^[a-zA-Z0-9\-_.~%]+$")) Debug.LogError("FirebaseMessaging: invalid topic name \"" + topic + "\"");
            else Debug.Log("FirebaseMessaging: subscribed to topic " + topic);
        }
    }
}
