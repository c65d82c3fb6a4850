/*
 * Drives two Spine skeletons, a world-space SkeletonAnimation and a UI SkeletonGraphic, in
 * lockstep on track 0, switching both to the same named animation for the start, idle, highlight
 * and big-win states. The start clip plays once and the other three loop.
 */
using UnityEngine;
using Spine.Unity;

namespace Caltador.Slot.Slot17
{
    public class Slot17_BgAnimController : MonoBehaviour
    {

        [SerializeField] private SkeletonAnimation  m_InterfaceSkel;
        [SerializeField] private SkeletonGraphic    m_ConsoleSkel;
        private bool runIdle;

        public void AnimStart()
        {
            runIdle = false;
            m_InterfaceSkel.state.SetAnimation(0, "1_Start", false);
            m_ConsoleSkel.AnimationState.SetAnimation(0, "1_Start", false);
        }

        public void AnimIdle()
        {
            // The guard stops repeated idle calls from restarting the looping idle clip. Every
            // other state call clears runIdle, so the next AnimIdle switches both skeletons again.
            if (!runIdle)
            {
                runIdle = true;
                m_InterfaceSkel.state.SetAnimation(0, "2_Idle", true);
                m_ConsoleSkel.AnimationState.SetAnimation(0, "2_Idle", true);
            }
        }

        public void AnimNormalWin()
        {
            runIdle = false;
            m_InterfaceSkel.state.SetAnimation(0, "3_Highlight", true);
            m_ConsoleSkel.AnimationState.SetAnimation(0, "3_Highlight", true);
        }

        public void AnimBigWin()
        {
            runIdle = false;
            m_InterfaceSkel.state.SetAnimation(0, "4_Win", true);
            m_ConsoleSkel.AnimationState.SetAnimation(0, "4_Win", true);
        }
    }
}
