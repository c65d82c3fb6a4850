/*
 * Runs the Slot15 pick-a-box bonus, where boxes reveal rewards from a sequence fixed beforehand:
 * bet multipliers, extra picks or nothing. Init resets the display, builds the reward queue with
 * InputRewardBox and starts MinigameCoroutine. That coroutine waits for the intro popup and then
 * wires each box's button to OnClickBox. Each click dequeues the next reward and animates the win
 * or pick count, while a full-screen lock object blocks further clicks until that animation ends.
 * Once only the leftover filler remains in the queue, OpenWinPopup reveals the rest, shows the win
 * popup and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using System.Collections;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using Caltador.Util;

namespace Caltador.Slot.Slot15
{
    public class Slot15_Minigame : JALNEDOR.Popup.Popup
    {
        public AudioClip minigameBGM;
        public SFXAudioClipInfo bonusPickSFX;
        public SFXAudioClipInfo bonusDustSFX;
        public SFXAudioClipInfo bonusCountSFX;
        public SFXAudioClipInfo pickCountSFX;
        [Space]
        [SerializeField]
        GameObject m_Body;
        [SerializeField]
        Slot15_Box[] m_Boxes;
        [SerializeField]
        string[] m_BoxSkins;

        [SerializeField]
        Text m_RemainPickText;
        [SerializeField]
        Text m_RemainPickEffectText;
        [SerializeField]
        SkeletonGraphic m_WinCoinTitle;
        [SerializeField]
        Text m_WinCoinText;
        [SerializeField]
        CanvasGroup m_WinCoinLCD;
        [SerializeField]
        CanvasGroup m_TreasureTextLCD;
        [SerializeField]
        CanvasGroup m_RemainPickLCD;
        [SerializeField]
        GameObject m_LockScreen;

        long m_BetCoin;
        /// <summary>
        /// Sum of opened multipliers (1, 2, 3 or 5 each), shown beside the bet in the win popup.
        /// </summary>
        int m_TotalMultiply;
        int m_RemainPick;

        /// <summary>
        /// m_WinCoin is the running amount on screen; m_TotalWinCoin is the amount passed to Init
        /// and the only win sent to the win popup.
        /// </summary>
        long m_WinCoin;
        long m_TotalWinCoin;

        /// <summary>
        /// Stays true until the first coin reward, which switches the title from the seed-coin
        /// display to the total-win display.
        /// </summary>
        bool m_FirstCoin;

        /// <summary>
        /// Holds indices into m_BoxSkins: the given picks in order, followed by the shuffled
        /// leftover pool, which fills the unopened boxes at the end.
        /// </summary>
        Queue<int> m_BoxSequence;
        /// <summary>
        /// Number of leftover entries; once the queue shrinks to this size, every given pick has
        /// been opened.
        /// </summary>
        int m_RewardCount;

        /// <summary>
        /// Example: 5 given picks leave m_RewardCount at 5 in a queue of 10, so this turns true
        /// right after the fifth click.
        /// </summary>
        bool IsReward { get { return m_BoxSequence.Count <= m_RewardCount ? true : false; } }

        /// <summary>
        /// Each box is validated and hidden once; the body stays off until the intro popup has
        /// closed.
        /// </summary>
        void Awake()
        {
            foreach (var box in m_Boxes)
            {
                box.Validate();
                box.SetActiveBody(false, false);
            }

            m_Body.gameObject.SetActive(false);
        }

        public void Init(long betCoin, List<long> boxSequence, long totalWinCoin)
        {
            m_WinCoinLCD.alpha = 0;
            m_WinCoinTitle.DOFade(0, 0);
            m_TreasureTextLCD.alpha = 0;
            m_RemainPickLCD.alpha = 0;

            Init();

            m_BetCoin = betCoin;
            m_TotalMultiply = 0;
            m_RemainPick = 3;
            // A single-digit count is shown with a leading zero, so 3 displays as "03".
            m_RemainPickText.text = "0" + m_RemainPick.ToString();
            // The pick panel starts at y -160 and slides to -270 when the board appears.
            m_RemainPickLCD.transform.localPosition = new Vector3(0, -160, 0);
            m_WinCoinTitle.Initialize(true);
            m_WinCoinTitle.AnimationState.SetAnimation(0, "1_SEED_COINS_Idle", false);
            m_WinCoin = 0;
            // Before any coin reward, the text shows the bet as the seed amount.
            m_WinCoinText.text = betCoin.ToString("#,#0");
            m_TotalWinCoin = totalWinCoin;

            m_FirstCoin = true;

            InputRewardBox(boxSequence);
            // When every given pick maps to a value still in the ten-entry pool, the queue holds
            // ten entries and this count equals the leftover length.
            m_RewardCount = 10 - boxSequence.Count;
            m_LockScreen.SetActive(false);

            StartCoroutine(MinigameCoroutine());
        }

        /// <summary>
        /// The pool holds two each of rewards 0 to 3 and one each of 4 and 5. Given values are
        /// translated (5 becomes 4, -2 becomes 5, 0 to 3 stay, anything else passes through
        /// unchanged), queued in order, and removed once each from the pool. Example: given [1, 5,
        /// 0], the code queues 1, 4, 0 and leaves [0, 1, 2, 2, 3, 3, 5] to be shuffled and
        /// appended.
        /// </summary>
        void InputRewardBox(List<long> boxSequence)
        {
            m_BoxSequence = new Queue<int>();
            var missingBox = new List<int>();
            missingBox.AddRange(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 5 });

            foreach (var rewardNumber in boxSequence)
            {
                var index = (int)rewardNumber;

                switch (index)
                {
                    case 0:
                        index = 0;
                        break;
                    case 1:
                        index = 1;
                        break;
                    case 2:
                        index = 2;
                        break;
                    case 3:
                        index = 3;
                        break;
                    case 5:
                        index = 4;
                        break;
                    case -2:
                        index = 5;
                        break;
                    default:
                        break;
                }

                m_BoxSequence.Enqueue(index);
                // List.Remove drops only the first match, so a reward given twice removes its
                // copies one at a time, and a value not in the pool removes nothing.
                missingBox.Remove(index);
            }

            Utils.ShuffleList(missingBox);

            for (int i = 0; i < missingBox.Count; i++)
                m_BoxSequence.Enqueue(missingBox[i]);
        }

        IEnumerator MinigameCoroutine()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(minigameBGM);

            var isDone = false;
            // The board is shown only after the intro popup's close callback sets isDone; the loop
            // below checks it once per frame.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_MinigameIntroPopup>("Slot15_MinigameIntroPopup",
                a =>
                {
                    a.Init(m_BetCoin);
                },
                () =>
                {
                    isDone = true;
                });

            while (isDone == false)
                yield return null;

            m_Body.gameObject.SetActive(true);

            m_WinCoinLCD.DOFade(1, 1.0f).OnStart(() =>
            {
                m_WinCoinTitle.DOFade(1, 1.0f);
            });

            //game info
            m_RemainPickLCD.DOFade(1, 1.0f);
            // The treasure text fades in only after the pick panel has finished sliding.
            m_RemainPickLCD.transform.DOLocalMoveY(-270, 1.0f).OnComplete(() =>
            {
                m_TreasureTextLCD.DOFade(1, 1.0f);
            });

            for (int i = 0; i < m_Boxes.Length; i++)
            {
                // A copy made per iteration, so each listener passes its own box index rather than
                // the loop variable's final value.
                var index = i;

                m_Boxes[i].SetBody();
                m_Boxes[i].SetActiveBody(true, true);
                // Listeners are added on every run and removed in Close, so each button holds one
                // listener per game.
                m_Boxes[i].Button.onClick.AddListener(() => OnClickBox(index));
                m_Boxes[i].Button.interactable = true;
            }
        }

        public void OnClickBox(int index)
        {
            // The lock goes on first and is released by the dust case, by the completion of the
            // coin tween, or by the pick-count coroutine.
            m_LockScreen.SetActive(true);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusPickSFX.id, bonusPickSFX.audioClip);

            m_Boxes[index].Button.interactable = false;

            // The reward comes from the queue, not from the box clicked, so the order of outcomes
            // is fixed whichever box is chosen.
            var rewardIndex = m_BoxSequence.Dequeue();

            m_Boxes[index].SetBody();
            m_Boxes[index].SetReward(m_BoxSkins[rewardIndex]);
            m_Boxes[index].SetActiveReward();

            // The pick count only drives the display; IsReward decides when the game ends.
            m_RemainPick--;
            m_RemainPickText.text = "0" + m_RemainPick.ToString();

            switch (rewardIndex)
            {
                //dust
                case 0:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusDustSFX.id, bonusDustSFX.audioClip, 1.0f, 1, 0.5f);
                    m_LockScreen.SetActive(false);
                    break;
                //win 1x
                case 1:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusCountSFX.id, bonusCountSFX.audioClip, 1.0f, 1, 0.5f);
                    AddWinCoinText(m_BetCoin);
                    m_TotalMultiply += 1;
                    break;
                //win 2x
                case 2:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusCountSFX.id, bonusCountSFX.audioClip, 1.0f, 1, 0.5f);
                    AddWinCoinText(m_BetCoin * 2);
                    m_TotalMultiply += 2;
                    break;
                //win 3x
                case 3:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusCountSFX.id, bonusCountSFX.audioClip, 1.0f, 1, 0.5f);
                    AddWinCoinText(m_BetCoin * 3);
                    m_TotalMultiply += 3;
                    break;
                //win 5x
                case 4:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusCountSFX.id, bonusCountSFX.audioClip, 1.0f, 1, 0.2f);
                    AddWinCoinText(m_BetCoin * 5);
                    m_TotalMultiply += 5;
                    break;
                //plus 2 pick
                case 5:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusCountSFX.id, bonusCountSFX.audioClip, 1.0f, 1, 0.2f);
                    // Passes the target count. With 3 picks and this as the first pick, the
                    // decrement above leaves 2, so the target is 2 + 2 = 4.
                    AddRemainPickText(m_RemainPick + 2);
                    break;
                default:
                    m_LockScreen.SetActive(false);
                    break;
            }

            if (IsReward)
                StartCoroutine(OpenWinPopup());
        }

        /// <summary>
        /// Buttons are disabled and the opened rewards stay visible for 3 s. Then every box not yet
        /// open is filled from the rest of the queue and greyed, which needs one queue entry per
        /// unopened box.
        /// </summary>
        IEnumerator OpenWinPopup()
        {
            foreach (var box in m_Boxes)
                box.Button.interactable = false;

            yield return new WaitForSeconds(3);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusPickSFX.id, bonusPickSFX.audioClip);

            foreach (var box in m_Boxes)
            {
                if (box.IsOn)
                    continue;

                var rewardIndex = m_BoxSequence.Dequeue();

                box.SetBody();
                box.SetReward(m_BoxSkins[rewardIndex]);
                box.SetGrayColor();
                box.SetActiveReward();
            }

            yield return new WaitForSeconds(4);
            // Moving this popup to the first sibling draws it before, and so behind, its siblings.
            transform.SetAsFirstSibling();
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            var isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_MinigameWinPopup>("Slot15_MinigameWinPopup",
                a =>
                {
                    // The popup receives the total win given to Init, not the sum counted up on
                    // the board.
                    a.Init(m_BetCoin, m_TotalMultiply, m_TotalWinCoin, () =>
                    {
                        isDone = true;
                    });
                });

            while (isDone == false)
                yield return null;

            m_WinCoinLCD.DOFade(0, 1.0f).OnStart(() =>
            {
                m_WinCoinTitle.DOFade(0, 1.0f);
            });

            //game info
            m_TreasureTextLCD.DOFade(0, 1.0f);
            m_RemainPickLCD.DOFade(0, 1.0f);

            //init box
            foreach (var box in m_Boxes)
                box.SetActiveBody(false, true);

            yield return new WaitForSeconds(1);
            Close();
        }

        /// <summary>
        /// Clearing the queue and all button listeners leaves nothing from this game behind; the
        /// next Init rebuilds the queue and the coroutine adds the listeners again.
        /// </summary>
        public override void Close()
        {
            m_Body.gameObject.SetActive(false);
            base.Close();

            m_BoxSequence.Clear();

            for (int i = 0; i < m_Boxes.Length; i++)
                m_Boxes[i].Button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Example with a bet of 1,000: a first reward of 2x resets the text to "0" and counts it
        /// up to "2,000", and a later 1x counts from 2,000 to 3,000. Each count waits 1.5 s and
        /// runs 0.5 s, and its completion releases the lock.
        /// </summary>
        void AddWinCoinText(long winCoin)
        {
            if (m_FirstCoin)
            {
                m_FirstCoin = false;

                m_WinCoinTitle.AnimationState.SetAnimation(0, "2_SEED_COINS_to_TOTAL_WIN", false);
                m_WinCoinText.text = "0";
            }

            // The tween animates a local copy that starts at the old total, while m_WinCoin
            // already holds the new total for the final text.
            var tweenWinCoin = m_WinCoin;
            m_WinCoin = m_WinCoin + winCoin;

            DOTween.To(() => { return tweenWinCoin; },
                (x) => { tweenWinCoin = x; },
                               m_WinCoin, 0.5f).SetDelay(1.5f).OnUpdate(() =>
                               {
                                   m_WinCoinText.text = tweenWinCoin.ToString("#,#0");
                               }
            ).OnComplete(() =>
            {
                m_WinCoinText.text = m_WinCoin.ToString("#,#0");
                m_LockScreen.SetActive(false);
            });
        }

        void AddRemainPickText(int pickCount)
        {
            StartCoroutine(AddRemainPickTextCoroutine(pickCount));
        }

        /// <summary>
        /// After 1.5 s the count rises one step every 0.25 s, with a sound at each step and the
        /// same value on the effect text. The lock is released once the count reaches the target.
        /// </summary>
        IEnumerator AddRemainPickTextCoroutine(int pickCount)
        {
            yield return new WaitForSeconds(1.5f);

            var currentPickCount = m_RemainPick;
            m_RemainPick = pickCount;

            m_RemainPickEffectText.text = m_RemainPickText.text;
            m_RemainPickEffectText.gameObject.SetActive(true);

            while (currentPickCount < m_RemainPick)
            {
                currentPickCount++;
                m_RemainPickText.text = "0" + currentPickCount.ToString("#,#0");
                m_RemainPickEffectText.text = "0" + currentPickCount.ToString("#,#0");

                GameObjectSingleton<SoundManager>.Instance.PlayFX(pickCountSFX.id, pickCountSFX.audioClip);
                yield return new WaitForSeconds(0.25f);
            }

            m_RemainPickEffectText.gameObject.SetActive(false);
            m_LockScreen.SetActive(false);
        }
    }
}
