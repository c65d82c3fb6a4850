// Unity engine stand-in: AudioSource — silent, but it plays its clip for the clip's length on the simulated (unscaled) clock.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float start, pausedAt, oneShotEnd = float.NegativeInfinity;
        static float Now => Time.unscaledTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }

        float Length => clip == null ? 0f : clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-3f);
        // Seconds into the clip (0 before its start when delayed).
        public float time
        {
            get
            {
                if (!playing || clip == null) return 0f;
                float t = System.Math.Max(0f, (paused ? pausedAt : Now) - start);
                return (loop && Length > 0 ? t % Length : System.Math.Min(t, Length)) * System.Math.Abs(pitch);
            }
            set => start = (paused ? pausedAt : Now) - value / System.Math.Max(System.Math.Abs(pitch), 1e-3f);
        }
        // True while the clip plays (delay included; paused counts as not playing) or a one-shot still sounds.
        public bool isPlaying =>
            (playing && !paused && clip != null && (loop || Now - start < Length)) || (!paused && Now < oneShotEnd);

        public void Play() { if (clip == null) return; playing = true; paused = false; start = Now; }
        public void PlayDelayed(float delay) { if (clip == null) return; playing = true; paused = false; start = Now + delay; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShotEnd = System.Math.Max(oneShotEnd, Now + clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-3f));
        }
        public void Stop() { playing = paused = false; oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (!paused) { paused = true; pausedAt = Now; } }
        public void UnPause() { if (paused) { paused = false; start += Now - pausedAt; oneShotEnd += Now - pausedAt; } }
    }
}
