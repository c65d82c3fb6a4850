// Unity engine stand-in: Application, Screen, SystemInfo, Input and their enums — a landscape Android phone.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, AutoRotation = 5 }
    public enum KeyCode { Space = 32, E = 101, F = 102, Q = 113, R = 114, W = 119 }

    public static class Application
    {
        /// <summary>
        /// This and the next four properties are fixed values in this stub, where Unity reads them
        /// from the build's settings and the running device.
        /// </summary>
        public static string version => "1.0.0";
        public static string identifier => "com.example.slotgame";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        // UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's local application data; made if missing.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), identifier);
                Directory.CreateDirectory(p);
                return p.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Only logs the url in this stub; Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    [Serializable]
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // The display is 1920x1080 held landscape; turning to a portrait orientation swaps the sides.
    public static class Screen
    {
        const int Long = 1920, Short = 1080;
        static int w = Long, h = Short;
        static ScreenOrientation orient = ScreenOrientation.LandscapeLeft;
        static Screen() { Engine.OnReset += () => { w = Long; h = Short; orient = ScreenOrientation.LandscapeLeft; fullScreen = true; }; }
        static bool Portrait => w < h;
        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = Portrait ? Short : Long, height = Portrait ? Long : Short };
        public static ScreenOrientation orientation
        {
            get => orient;
            set
            {
                orient = value;
                bool wantPortrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (value != ScreenOrientation.AutoRotation && wantPortrait != Portrait) { int t = w; w = h; h = t; }
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed here, as are the operating system and memory size below; Unity reports the real
        /// device.
        /// </summary>
        public static string deviceModel => "Stand-in Phone";
        // Stable per machine and user: a hash of both names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string operatingSystem => "Android OS 10 / API-29";
        public static int systemMemorySize => 4096;
    }

    // No keyboard, mouse or touch reaches the stand-in: the host clicks through the EventSystem instead.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
        public static Vector3 mousePosition => Vector3.zero;
    }
}
