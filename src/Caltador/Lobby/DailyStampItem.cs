/*
 * Shows one day's stamp on a daily reward board, identified by its serialized index. Init compares
 * that index with the day count to pick the background sprite, grey out days already passed and
 * show their completed mark. PlayStampFX, Collect and Completed then drive the stamp and collect
 * effects. OnEnable hides all three effect objects, so each time the stamp is shown it starts
 * clean.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby {
    public class DailyStampItem : MonoBehaviour {
        [SerializeField] private Sprite[] m_BGs;
        [SerializeField] private Image m_BG;
        [SerializeField] private Text m_txtDailyCoin;
        [SerializeField] private GameObject m_goCompletedFX;
        [SerializeField] private GameObject m_goCompleted;
        [SerializeField] private GameObject m_collectFX;
		[SerializeField] private int m_index;
		/// <summary>
		/// Cleared at the end of the first Init, so only the first Init can leave a passed day's
		/// completed mark hidden, and only when claimOK is true.
		/// </summary>
		private bool m_isFirst = true;

		[Header ("- Sound")]
        public SFXAudioClipInfo stampSFX;

        private void OnEnable() {
            m_goCompletedFX.SetActive(false);
            m_goCompleted.SetActive(false);
            m_collectFX.SetActive(false);
        }

        public void Init(int days, int dailyCoin, bool claimOK) {
            // The second sprite marks the stamp whose index equals days, and every other stamp
            // uses the first; with days 3, the stamp with index 3 is highlighted.
            m_BG.sprite = m_BGs[m_index == days ? 1 : 0];
            // The "#,#0" format groups thousands, so 12000 reads as 12,000.
            m_txtDailyCoin.text = dailyCoin.ToString("#,#0");
            // Indices below days count as passed and are greyed; the index equal to days and those
            // above it stay white.
            if (m_index < days) {
                m_BG.color = Color.gray;
                if (m_isFirst && claimOK) { }
                else { m_goCompleted.SetActive (true); }
            }
            else { 
                m_BG.color = Color.white;
            }
            m_isFirst = false;
        }

        public void PlayStampFX() {
            m_goCompletedFX.SetActive(true);
        }

        public void Collect() {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(stampSFX.id,
                                            stampSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, 
                                            false, 0.3f);
            // Marks the stamp as taken: a grey background, the collect and stamp effects on, and
            // the stamp sound played at the same time.
            m_BG.color = Color.gray;
            m_collectFX.SetActive(true);
            m_goCompletedFX.SetActive(true);
        }

	    public void Completed() {
		    m_BG.color = Color.gray;
		    m_goCompleted.SetActive(true);
	    }
    }
}
