/*
 * Shows paylines as prebuilt GameObjects, one per line index, by switching them on and off. Start
 * hides them all, and Draw turns one on.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Slot;

namespace Caltador.Slot
{
    //UI payline
    public class SpritePayLines : MonoBehaviour, IPaylines
    {
        private ReelController m_ReelController;
        private List<List<int>> m_PaylineList;

        [SerializeField] private GameObject[] goPayLines;

        public void Start()
        {
            Clear();
        }

        public void Init(ReelController reelController, List<List<int>> paylineList)
        {
            m_ReelController = reelController;
            m_PaylineList = paylineList;
        }

        /// <summary>
        /// With clear set to false the line is added to those already shown, so several lines can
        /// be lit together. lineIndex must be a valid index into goPayLines, or the access throws.
        /// </summary>
        public void Draw(int lineIndex, int length, bool clear = true)
        {
            if (clear)
            {
                Clear();
            }
            goPayLines[lineIndex].SetActive(true);
        }

        public void Clear()
        {
            foreach (var item in goPayLines)
            {
                item.SetActive(false);
            }
        }
    }
}
