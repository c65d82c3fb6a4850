/*
 * Each public method plays one named state on every animator of one group, reel lights or
 * diamonds, through Play, which calls StopPlayback on each animator before Play.
 */
using UnityEngine;

namespace Caltador.Slot.Slot4
{
    /// <summary>
    /// Plays the reel light and diamond animations of the machine for idle, spin and win.
    /// </summary>
    public class Slot4_UIManager : MonoBehaviour
    {
        public Animator[] reelLight;
        public Animator[] reelDia;

        public void ReelLightIdleAni() { Play(reelLight, "04_ReelLight_Idle"); }
        public void ReelLightSpinAni() { Play(reelLight, "04_ReelLight_Spin"); }
        public void ReelLightWinAni() { Play(reelLight, "04_ReelLight_Win"); }
        public void ReelDiaIdleAni() { Play(reelDia, "04_ReelDiaIdle"); }
        public void ReelDiaSpinAni() { Play(reelDia, "04_ReelDiaSpin"); }
        public void ReelDiaWinAni() { Play(reelDia, "04_ReelDiaWin"); }

        /// <summary>
        /// An empty group does nothing, and the same state name goes to every animator in it.
        /// </summary>
        private void Play(Animator[] animators, string state)
        {
            foreach (var ani in animators)
            {
                ani.StopPlayback();
                ani.Play(state);
            }
        }
    }
}
