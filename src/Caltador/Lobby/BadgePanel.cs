/*
 * Shows one badge from a serialized list: Init hides every badge, then activates the one at the
 * given index, which must be within the array.
 */
using UnityEngine;

namespace Caltador.Lobby
{
    public class BadgePanel : MonoBehaviour
    {
        [SerializeField] GameObject[] badges;

        public void Start()
        {
        }

        public void Init(int index)
        {
            foreach (var badge in badges)
            {
                badge.SetActive(false);
            }

            badges[index].SetActive(true);
        }
    }
}
