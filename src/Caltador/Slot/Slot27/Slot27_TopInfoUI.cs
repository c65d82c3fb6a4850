/*
 * Holds the top information area's title objects, free spin and bonus count texts, bonus Spine
 * animation and total coin counter, and turns them on or off together.
 */
using UnityEngine;
using JALNEDOR.UI;
using UnityEngine.UI     ;
using DG.Tweening       ;
using Spine.Unity;

namespace Caltador.Slot.Slot27 {
    public class Slot27_TopInfoUI : MonoBehaviour {
   
        public GameObject normalTitle;

        public Text freespinCountText;
        public GameObject freeTitle;

        public Text bonusCountText;
        public GameObject bonusTitle;
        public SkeletonAnimation bonusEffect;
    
        public AnimatedNumberCount totalCoin;
        public GameObject totalWon;

        /// <summary>
        /// Gives all eight referenced objects the same active state, so showing a single title
        /// takes separate calls after this one.
        /// </summary>
        public void SetActiveAll(bool isOn) {
            normalTitle.SetActive(isOn);
            freespinCountText.gameObject.SetActive(isOn);
            freeTitle.SetActive(isOn);
            bonusCountText.gameObject.SetActive(isOn);
            bonusTitle.SetActive(isOn);
            bonusEffect.gameObject.SetActive(isOn);
            totalCoin.gameObject.SetActive(isOn);
            totalWon.SetActive(isOn);
        }
    }
}
