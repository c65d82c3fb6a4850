/*
 * Holds the UI references for one shop row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
	public class ShopListItem : MonoBehaviour
	{
        public Button buyButton;
        public Text coinText;
        public Text cashText;

        public GameObject bg_0;
        public GameObject bg_1;
	}
}
