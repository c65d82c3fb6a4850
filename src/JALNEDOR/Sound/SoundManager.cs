using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JALNEDOR.Sound
{
    /// <summary>
    /// Plays the background music (one at a time) and the sound effects (one per id) through AudioSources on its own
    /// object. BgmVolume and FxVolume scale every sound of their kind (the player's settings give 1 or 0).
    /// </summary>
    public class SoundManager : GameObjectSingleton<SoundManager>
    {
        private const string BGM_ID = "#bgm";

        private class Sound
        {
            public AudioSource source;
            public float volumeScale;
            public bool bgm;
            public bool paused;
            public Coroutine coroutine;
        }

        private readonly Dictionary<string, Sound> m_sounds = new Dictionary<string, Sound>();
        private float m_bgmVolume = 1f;
        private float m_fxVolume = 1f;

        private SoundManager()
        {
        }

        public float BgmVolume
        {
            get { return m_bgmVolume; }
            set { m_bgmVolume = value; UpdateVolumes(); }
        }

        public float FxVolume
        {
            get { return m_fxVolume; }
            set { m_fxVolume = value; UpdateVolumes(); }
        }

        /// <summary>
        /// Plays clip under id repeat times (-1: until stopped) after delay, each time from startTime to endTime (0: the
        /// clip's end). A sound still playing under the same id fades out over fadeTime, unless overlap keeps it.
        /// </summary>
        public void PlayFX(string id, AudioClip clip, float volumeScale = 1f, int repeat = 1, float delay = 0f, float startTime = 0f, float endTime = 0f, bool overlap = false, float fadeTime = 0.3f)
        {
            Play(id, false, clip, volumeScale, repeat, delay, startTime, endTime, overlap, fadeTime);
        }

        public void StopFX(string id, bool fade = false, float fadeTime = 0.3f)
        {
            Stop(id, fade, fadeTime);
        }

        public void StopFxAll()
        {
            foreach (string id in new List<string>(m_sounds.Keys))
            {
                if (id != BGM_ID)
                {
                    Stop(id, false, 0f);
                }
            }
        }

        /// <summary>
        /// Plays clip as the looping background music, replacing the one before (it fades out over fadeTime). The
        /// same clip already playing only takes the new volume, unless restart.
        /// </summary>
        public void PlayBGM(AudioClip clip, float volume = 1f, float delay = 0f, float startTime = 0f, float endTime = 0f, bool restart = false, float fadeTime = 0.3f)
        {
            Sound bgm;
            if (!restart && m_sounds.TryGetValue(BGM_ID, out bgm) && bgm.source.clip == clip)
            {
                bgm.volumeScale = volume;
                UpdateVolumes();
                return;
            }
            Play(BGM_ID, true, clip, volume, -1, delay, startTime, endTime, false, fadeTime);
        }

        public void StopBGM(bool fade = false, float fadeTime = 0.3f)
        {
            Stop(BGM_ID, fade, fadeTime);
        }

        /// <summary>
        /// Stops the background music only if it is clip.
        /// </summary>
        public void StopBGM(AudioClip clip)
        {
            Sound bgm;
            if (m_sounds.TryGetValue(BGM_ID, out bgm) && bgm.source.clip == clip)
            {
                Stop(BGM_ID, false, 0f);
            }
        }

        public void PauseBGM()
        {
            Sound bgm;
            if (m_sounds.TryGetValue(BGM_ID, out bgm))
            {
                bgm.paused = true;
                bgm.source.Pause();
            }
        }

        public void ResumeBGM()
        {
            Sound bgm;
            if (m_sounds.TryGetValue(BGM_ID, out bgm))
            {
                bgm.paused = false;
                bgm.source.UnPause();
            }
        }

        private void Play(string id, bool bgm, AudioClip clip, float volumeScale, int repeat, float delay, float startTime, float endTime, bool overlap, float fadeTime)
        {
            // A sound without a clip or an id plays nothing.
            if (clip == null || id == null)
            {
                return;
            }
            if (!overlap)
            {
                Stop(id, fadeTime > 0f, fadeTime);
            }

            Sound sound = new Sound { source = gameObject.AddComponent<AudioSource>(), volumeScale = volumeScale, bgm = bgm };
            sound.source.clip = clip;
            m_sounds[id] = sound;
            UpdateVolumes();
            sound.coroutine = StartCoroutine(PlayCoroutine(id, sound, repeat, delay, startTime, endTime));
        }

        private IEnumerator PlayCoroutine(string id, Sound sound, int repeat, float delay, float startTime, float endTime)
        {
            AudioSource source = sound.source;
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            for (int i = 0; repeat < 0 || i < repeat; i++)
            {
                source.Play();
                source.time = startTime;
                do
                {
                    yield return null;
                }
                while (sound.paused || (source.isPlaying && (endTime <= 0f || source.time < endTime)));
            }

            Sound current;
            if (m_sounds.TryGetValue(id, out current) && current == sound)
            {
                m_sounds.Remove(id);
            }
            Destroy(source);
        }

        private void Stop(string id, bool fade, float fadeTime)
        {
            Sound sound;
            if (!m_sounds.TryGetValue(id, out sound))
            {
                return;
            }
            m_sounds.Remove(id);
            if (sound.coroutine != null)
            {
                StopCoroutine(sound.coroutine);
            }

            AudioSource source = sound.source;
            if (fade && fadeTime > 0f)
            {
                source.DOFade(0f, fadeTime).OnComplete(() => Destroy(source));
            }
            else
            {
                Destroy(source);
            }
        }

        private void UpdateVolumes()
        {
            foreach (Sound sound in m_sounds.Values)
            {
                sound.source.volume = (sound.bgm ? m_bgmVolume : m_fxVolume) * sound.volumeScale;
            }
        }
    }
}
