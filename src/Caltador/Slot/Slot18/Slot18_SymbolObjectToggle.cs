/*
 * Switches a symbol between two sets of objects: enabling it shows the normal set and hides the
 * bonus set, and SetToggle reverses that until it is enabled again.
 */
using UnityEngine;
namespace Caltador.Slot.Slot18
{
    public class Slot18_SymbolObjectToggle : MonoBehaviour
    {
        public GameObject[] normalObj;
        public GameObject[] bonusObj;
        void OnEnable()
        {
            foreach (GameObject go in normalObj)
                go.SetActive(true);

            foreach (GameObject go in bonusObj)
                go.SetActive(false);
        }

        public void SetToggle()
        {
            foreach (GameObject go in normalObj)
                go.SetActive(false);

            foreach (GameObject go in bonusObj)
                go.SetActive(true);
        }
    }

}
