/*
 * Quest-complete banner. It slides in, fills a progress gauge and counts up the reward, then
 * streams coins to the top UI before sliding away and invoking the completion callback. Init
 * resets the state and starts PanelCoroutine. While m_canSkip is true, a swipe stops that
 * coroutine and runs the shorter SkipCoroutine instead. Both paths end in Close, which stops all
 * coroutines, hides the body and invokes the callback.
 */
using System.Collections;
using JALNEDOR.Sound;
using JALNEDOR.UI;
using DG.Tweening;
using Caltador.Model;
using Caltador.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup {
public class QuestCompletePopup : MonoBehaviour {

    [SerializeField] private GameObject m_goBody;
    [SerializeField] private GameObject m_groupProgress;
    [SerializeField] private Image m_imgProgress;
    [SerializeField] private GameObject m_imgComplete;
    [SerializeField] private GameObject m_progressEffect;

    [SerializeField] private AnimatedNumberCount m_txtCurCount;
    [SerializeField] private Text m_txtTotalCount;
    [SerializeField] private Text m_txtTitle;
    [SerializeField] private AnimatedNumberCount m_txtRewardCoin;

    /// <summary>
    /// Copied from completeInfo in Init; the coin stream uses it as the amount to fly.
    /// </summary>
    private ulong m_rewardCoin;
    private System.Action m_onCompleteCallback;

    [SerializeField] private CoinStreamController m_bonusCoin;
    [SerializeField] private CoinStreamController m_bonusCoinFast;
    /// <summary>
    /// Found among the parents on Awake. Coin streams are parented to it and fly to its
    /// collectCoinTr, so a TopUI ancestor is needed.
    /// </summary>
    private TopUI m_topUI;

    [SerializeField] JALNEDOR.SFXAudioClipInfo m_gaugeSFX;
    [SerializeField] JALNEDOR.SFXAudioClipInfo m_completeSFX;

    /// <summary>
    /// Handle to PanelCoroutine, so OnSwipe can stop that coroutine alone.
    /// </summary>
    private Coroutine m_coroutine;
    private bool m_skip;
    /// <summary>
    /// True from Init until the counting stage ends or a swipe is taken. A skip is therefore
    /// accepted at most once, and never during the coin stream.
    /// </summary>
    private bool m_canSkip;
    private QuestCompleteInfo m_completeInfo;

    void Awake() {
        m_goBody.SetActive(false);

        if (m_topUI == null) {
            m_topUI = GetComponentInParent<TopUI>();
        }
    }

    public void Init(QuestCompleteInfo completeInfo, System.Action onCompleteCallback) {
        m_onCompleteCallback = onCompleteCallback;

        m_goBody.transform.localPosition = Vector3.zero;
        // Moves this object first among its siblings, so later siblings draw over it.
        transform.SetAsFirstSibling();

        m_rewardCoin = completeInfo.rewardCoin;
        m_skip = false;
        m_canSkip = true;

        m_goBody.SetActive(true);
        m_completeInfo = completeInfo;

        m_coroutine = StartCoroutine(PanelCoroutine());
    }

    IEnumerator PanelCoroutine() {
        m_groupProgress.SetActive(true);

        m_imgProgress.fillAmount = 0.0f;
        m_txtTitle.text = m_completeInfo.title.ToUpper();
        m_txtRewardCoin.SetNumber(0, false);

        // The body slides down to y -190 over 0.5 s, covered by the wait below; it slides back to
        // 0 before Close.
        m_goBody.transform.DOLocalMoveY(-190f, 0.5f);

        m_txtCurCount.SetNumber(0, false);
        m_txtTotalCount.text = m_completeInfo.totalMaxCount.ToString();
        m_progressEffect.transform.DOLocalRotate(Vector3.zero, 0f);
        yield return new WaitForSeconds(0.5f);

        // The gauge tween runs without a yield. Its sounds and the swap to the complete image
        // happen in its callbacks, while the effect spins 360 degrees alongside it.
        m_imgProgress.fillAmount = 0.0f;
        m_imgProgress.DOFillAmount(1.0f, 0.5f).OnStart(() => {
            SoundManager.Instance.PlayFX(m_gaugeSFX.id, m_gaugeSFX.audioClip, 1);
        }).OnComplete(() => {
            SoundManager.Instance.PlayFX(m_completeSFX.id, m_completeSFX.audioClip, 1);
            m_groupProgress.SetActive(false);
            m_imgComplete.SetActive(true);
        });

        m_progressEffect.SetActive(true);

        m_progressEffect.transform.DOLocalRotate(new Vector3(0, 0, -360f), 0.5f, RotateMode.FastBeyond360)
            .OnComplete(() => {
                m_progressEffect.SetActive(false);
            });

        m_txtCurCount.SetNumber((long)m_completeInfo.totalMaxCount, true);
        m_txtRewardCoin.SetNumber((long)m_completeInfo.rewardCoin, true);
        // The counts animate during this 1.5 s window, which is the only time a swipe is accepted.
        yield return new WaitForSeconds(1.5f);

        // Skipping is blocked from here on, so the normal coin stream always runs to its end.
        m_canSkip = false;
        // The reward label animates back to 0 while the coins fly out.
        m_txtRewardCoin.SetNumber(0, true);

        yield return StartCoroutine(MoveCoinCoroutine());

        m_goBody.transform.DOLocalMoveY(0, 0.5f);
        yield return new WaitForSeconds(0.5f);

        m_imgComplete.SetActive(false);

        Close();
    }

    public void OnSwipe() {
        if (m_canSkip) {
            m_skip = true;
            m_canSkip = false;
            // Only PanelCoroutine is stopped. Tweens already started on the gauge and the effect
            // keep running, and their callbacks can still toggle the same objects.
            StopCoroutine(m_coroutine);
            StartCoroutine(SkipCoroutine());
        }
    }

    IEnumerator SkipCoroutine() {
        m_groupProgress.SetActive(false);
        m_imgComplete.SetActive(true);

        m_txtTitle.text = m_completeInfo.title.ToUpper();
        // The reward jumps to its full value without animation, then counts down to 0 as the fast
        // coin stream starts.
        m_txtRewardCoin.SetNumber((long)m_completeInfo.rewardCoin, false);
        m_progressEffect.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        m_txtRewardCoin.SetNumber(0, true);
        m_goBody.transform.DOLocalMoveY(0, 0.5f);

        yield return StartCoroutine(MoveCoinCoroutineFast());

        yield return new WaitForSeconds(0.5f);

        m_imgComplete.SetActive(false);
        Close();
    }

    /// <summary>
    /// Spawns a CoinStreamController clone under the top UI, then checks once per frame until its
    /// completion callback sets isDone. If that callback never fires, this coroutine never ends.
    /// </summary>
    IEnumerator MoveCoinCoroutine() {
        bool isDone = false;

        var bonusCoin = Instantiate(m_bonusCoin.gameObject, m_topUI.transform).GetComponent<CoinStreamController>();
        bonusCoin.CoinStreamPlay(() => {
            isDone = true;
        }, m_txtRewardCoin.transform.position, m_topUI.collectCoinTr.position, m_rewardCoin);

        while (!isDone) yield return null;
    }

    IEnumerator MoveCoinCoroutineFast() {
        bool isDone = false;

        var bonusCoin = Instantiate(m_bonusCoinFast.gameObject, m_topUI.transform).GetComponent<CoinStreamController>();
        bonusCoin.CoinStreamPlay(() => {
            isDone = true;
        }, m_txtRewardCoin.transform.position, m_topUI.collectCoinTr.position, m_rewardCoin);

        while (!isDone) yield return null;
    }

    /// <summary>
    /// Called as the last step of both paths. The callback is invoked without a null check, so Init
    /// must have set it.
    /// </summary>
    private void Close() {
        StopAllCoroutines();
        m_goBody.SetActive(false);
        m_progressEffect.SetActive(false);
        m_onCompleteCallback();
    }
}}
