// Unity engine stand-in: Animator, Animation and ParticleSystem — their state kept on the simulated clock, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length => Animator.StateLength;
        public float speed { get; internal set; }
        public bool IsName(string name) => this.name != null && (this.name == name || this.name.EndsWith("." + name));
    }

    // No controller asset reaches the stand-in: the current state is the last one asked for by Play, each state
    // lasting one second at speed 1. Parameters are kept so the game can read back what it set.
    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;
        [System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        float stateStart, stateOffset;
        public float speed { get; set; } = 1f;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName; stateStart = Time.time; stateOffset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = state, speed = speed, normalizedTime = stateOffset + (Time.time - stateStart) * speed / StateLength
        };

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    // Legacy animation: a clip plays for one second.
    public class Animation : Behaviour
    {
        string clip;
        float start;
        public bool isPlaying => clip != null && Time.time - start < Animator.StateLength;
        public bool Play() => Play("");
        public bool Play(string animation) { clip = animation; start = Time.time; return true; }
        public void Stop() => clip = null;
        public bool IsPlaying(string name) => isPlaying && clip == name;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        float playStart;
        float simulationSpeed = 1f;
        MinMaxCurve startLifetime = 5f, startSize = 1f, rateOverTime = 10f;
        float duration = 5f;
        bool loop = true, emissionEnabled = true;
        Gradient lifetimeColor = new Gradient();
        readonly List<Burst> bursts = new List<Burst>();

        // A system plays (emitting) from Play until Stop; when it does not loop it stops emitting after its
        // duration and stops playing once the last particle has lived out its lifetime.
        public bool isPlaying => playing && (loop || Age < duration + startLifetime.constantMax);
        public bool isEmitting => isPlaying && emissionEnabled && (loop || Age < duration);
        public bool isStopped => !isPlaying;
        float Age => (Time.time - playStart) * simulationSpeed;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!isPlaying) playStart = Time.time;
            playing = true;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Stop(false);
        }
        public void Pause() => playing = false;
        public void Clear() { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            public int burstCount => ps.bursts.Count;
            public void SetBurst(int index, Burst burst)
            {
                while (ps.bursts.Count <= index) ps.bursts.Add(default);
                ps.bursts[index] = burst;
            }
            public Burst GetBurst(int index) => ps.bursts[index];
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public Gradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Burst
        {
            public float time, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;
            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval)
            { this.time = time; this.count = count; this.cycleCount = cycleCount; this.repeatInterval = repeatInterval; }
        }
    }
}
