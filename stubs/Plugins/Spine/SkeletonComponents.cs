// Stand-in for the Spine-Unity runtime (namespace Spine.Unity): skeleton components whose animation state runs on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// Builds an empty skeleton and state, reading neither skeletonDataAsset nor initialSkinName;
    /// Spine builds both from the data asset and sets the initial skin.
    /// </summary>
    public interface ISkeletonComponent { Skeleton Skeleton { get; } }
    public interface IAnimationStateComponent { Spine.AnimationState AnimationState { get; } }

    public class SkeletonDataAsset : ScriptableObject { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true) { }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; skeleton.A = color.a;
        }
    }

    // The state of one skeleton component; built on first use (or by Initialize) and advanced each frame while the component is active and enabled.
    sealed class SkeletonState
    {
        static readonly List<SkeletonState> live = new List<SkeletonState>();
        static bool hooked;
        Behaviour owner;
        internal Skeleton skeleton;
        internal Spine.AnimationState state;

        internal static SkeletonState Get(Behaviour owner, ref SkeletonState s, bool overwrite)
        {
            if (s == null || !ReferenceEquals(s.owner, owner))
            {
                s = new SkeletonState { owner = owner };
                if (!hooked) { hooked = true; Engine.OnUpdate += Tick; Engine.OnReset += live.Clear; }
                live.Add(s);
            }
            // Builds an empty skeleton and state, reading neither skeletonDataAsset nor
            // initialSkinName; Spine builds both from the data asset and sets the initial skin.
            if (s.state == null || overwrite) { s.skeleton = new Skeleton(); s.state = new Spine.AnimationState(); }
            return s;
        }

        static void Tick()
        {
            foreach (var s in live.ToArray())
            {
                if (s.owner == null) live.Remove(s);
                else if (s.owner.isActiveAndEnabled) s.state.Update(Time.deltaTime);
            }
        }
    }

    public class SkeletonAnimation : MonoBehaviour, ISkeletonComponent, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized] SkeletonState s;

        public void Initialize(bool overwrite) => SkeletonState.Get(this, ref s, overwrite);
        public Spine.AnimationState AnimationState => SkeletonState.Get(this, ref s, false).state;
        public Spine.AnimationState state => AnimationState;
        public Skeleton skeleton => SkeletonState.Get(this, ref s, false).skeleton;
        public Skeleton Skeleton => skeleton;
        public void ClearState() => AnimationState.ClearTracks();
        /// <summary>
        /// Only advances the state; Spine's Update also applies it to the skeleton, which neither
        /// this nor the frame tick does here.
        /// </summary>
        public void Update(float deltaTime) => AnimationState.Update(deltaTime);
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent
    {
        public string initialSkinName;
        [NonSerialized] SkeletonState s;

        public void Initialize(bool overwrite) => SkeletonState.Get(this, ref s, overwrite);
        public Spine.AnimationState AnimationState => SkeletonState.Get(this, ref s, false).state;
        public Skeleton Skeleton => SkeletonState.Get(this, ref s, false).skeleton;
    }
}
