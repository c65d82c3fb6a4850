// Unity engine stand-in: Animator, Animation and ParticleSystem — the state the game reads back, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string name) => this.name != null && (this.name == name || this.name.EndsWith("." + name));
    }

    // No controller asset reaches the stand-in: the current state is the last one asked for by Play.
    // Parameters are kept so the game can read back what it set.
    public class Animator : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        public float speed { get; set; } = 1f;

        public void Play(string stateName) => state = stateName;
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state };

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    // Legacy animation: nothing reads a clip's state back, so playing keeps none.
    public class Animation : Behaviour
    {
        /// <summary>
        /// Always reports success; Unity returns false when the component has no clip of that name.
        /// </summary>
        public bool Play(string animation) => true;
        public void Stop() { }
    }

    public class ParticleSystem : Component
    {
        float simulationSpeed = 1f;
        MinMaxCurve startLifetime = 5f, startSize = 1f, rateOverTime = 10f;
        bool emissionEnabled = true;
        Gradient lifetimeColor = new Gradient();

        // Nothing reads a system's state back, so playing keeps none.
        public void Play() { }
        public void Stop() { }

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
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            /// <summary>
            /// Ignores the burst; Unity stores it at that index.
            /// </summary>
            public void SetBurst(int index, Burst burst) { }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public Gradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            /// <summary>
            /// Keeps only max; Unity's two-constant curve also keeps min in constantMin and
            /// switches its mode to TwoConstants.
            /// </summary>
            public MinMaxCurve(float min, float max) { constantMax = max; }
            public float constant { get => constantMax; set => constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Burst
        {
            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval) { }
        }
    }
}
