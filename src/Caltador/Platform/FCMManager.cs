/*
 * Starts Firebase Cloud Messaging after the Firebase dependencies check out, subscribes to a fixed
 * topic and copies each token it receives into the User singleton.
 */
using System;
using Firebase;
using Firebase.Messaging;
using UnityEngine;

namespace Caltador.Platform
{
	public class FCMManager : Singleton<FCMManager>
	{
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

		// Topic names may not hold a space: an underscore joins the two words.
		private string topic = "Caltador_studios";

		private FCMManager()
		{
		}

        public override void Release()
        {            
            base.Release();
        }

        public void Init()
		{
            InitFirebase();
        }

        public void InitFirebase()
        {

            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                // When the dependencies are unavailable, the fix runs asynchronously and the check
                // is repeated afterwards. If the result is still unavailable, messaging is never
                // set up and nothing is reported.
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                });
            }
            else
            {
                InitializeFirebase();
            }
        }

        private void InitializeFirebase()
        {
            // Each call adds these handlers again, so calling Init more than once gives duplicate
            // handlers.
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            FirebaseMessaging.Subscribe(topic);
        }

        public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            // Each new token replaces the one stored before.
            Singleton<User>.Instance.fcmToken.Value = token.Token;
        }

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {

        }
    }
}
