using Spine.Unity;
using System;
using UnityEngine;

/// <summary>
/// Serializable data pairing a Spine skeleton with an animation name and a delay.
/// </summary>
[Serializable]
public class FightAni
{
    public SkeletonAnimation skAni;
    public string aniName;
    public float delay;
}
