/*
 * Starts a named Spine animation on one track each time the object is enabled. The animation-state
 * component is found in Awake. If its state is not ready yet, a coroutine checks once per frame
 * until it is and then plays.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class SpineAutoPlay : MonoBehaviour
{
    public string animationName;
    public bool loop;
    public int trackIndex = 0;

    IAnimationStateComponent m_SkeletonAnim;

    private void Awake()
    {
        m_SkeletonAnim = GetComponent<IAnimationStateComponent>();
    }

    void OnEnable()
    {
        if (m_SkeletonAnim.AnimationState != null)
        {
            Play();
        }
        else
        {
            // Started by name. Unity stops it if the object is disabled before the state appears.
            StartCoroutine("FindState");
        }
    }

    IEnumerator FindState()
    {
        while (m_SkeletonAnim.AnimationState == null)
        {
            yield return null;
        }
        Play();
    }

    public void Play()
    {
        // Replaces whatever is playing on that track.
        m_SkeletonAnim.AnimationState.SetAnimation(trackIndex, animationName, loop);
    }
}
