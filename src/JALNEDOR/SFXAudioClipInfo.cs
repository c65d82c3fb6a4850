/*
 * Pairs a string id with an AudioClip so the two can be set together in Unity's inspector.
 */
using UnityEngine;

namespace JALNEDOR
{
    [System.Serializable]
    public class SFXAudioClipInfo
    {
        public string id;
        public AudioClip audioClip;
    }
}
