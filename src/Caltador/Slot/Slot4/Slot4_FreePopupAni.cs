using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot4
{
    /// <summary>
    /// The bonus popup over the reels: the choice of free-game option (buttons 1 to 3, sent to the
    /// machine's ChoiceClick) and the retrigger notice for the chosen option.
    /// </summary>
    public class Slot4_FreePopupAni : MonoBehaviour
    {
        public Animator choiceBody;
        [SerializeField] private Button[] choiceButtons;
        [SerializeField] private GameObject[] retriggerBodies;

        public void Init()
        {
            var slot = GetComponentInParent<Slot4>();
            for (int i = 0; i < choiceButtons.Length; i++)
            {
                int num = i + 1;
                choiceButtons[i].onClick.RemoveAllListeners();
                choiceButtons[i].onClick.AddListener(() => slot.ChoiceClick(num));
            }
            Show(false);
            gameObject.SetActive(false);
        }

        public void Show(bool bShow)
        {
            foreach (var body in retriggerBodies) body.SetActive(false);
            choiceBody.gameObject.SetActive(bShow);
            if (bShow) choiceBody.Play("FreePopupStartAni");
        }

        /// <summary>
        /// Shows the retrigger body of the option chosen (1 to 3); 0 shows the first.
        /// </summary>
        public void ShowRetriggerPopup(int choice)
        {
            choiceBody.gameObject.SetActive(false);
            for (int i = 0; i < retriggerBodies.Length; i++)
                retriggerBodies[i].SetActive(i == Mathf.Max(choice - 1, 0));
        }
    }
}
