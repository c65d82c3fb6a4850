/*
 * Shows a deal package's coin amount on an animated counter. Init makes the item active if it is
 * not already and sets the counter to the package's coins. Close sets the counter to 0 and hides
 * the item.
 */
using DG.Tweening;
using Caltador.UI;
using Caltador.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby {
    public class DealPopupItem : MonoBehaviour {
        [SerializeField] private AnimatedNumberCountEx m_txtCoins;

        public void Init(SmartPackageInfo packageInfo) {
            if (gameObject.activeInHierarchy == false) { 
                gameObject.SetActive(true);
            }
            this.m_txtCoins.SetNumber((long)packageInfo.coin, true);
        }

        public void Close() {
            this.m_txtCoins.SetNumber(0, false);
            if (gameObject.activeInHierarchy == true) { 
                gameObject.SetActive(false);
            }
        }
    }
}
