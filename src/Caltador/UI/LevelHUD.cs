/*
 * Keeps the level label, XP percentage and gauge in step with the user's XP. Spin responses that
 * carry level_info update the user's level, next XP, XP and gems, and the XP change then drives
 * the display. The spin listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using LitJson;

using Caltador.Net;

namespace Caltador.UI
{
    public class LevelHUD : MonoBehaviour
    {
        public Text levelText;
        public JALNEDOR.UI.AnimatedNumberCount expText;
        public Image gauge;

        public long tweenXpVal;
        public float tweenXpGauge;

        void Start()
        {
            CFHTTPManager.Instance.AddListener(this, "spin", OnSpinHandler);

            User.Instance.xp.AsObservable().DistinctUntilChanged().Subscribe(xp =>
            {
                levelText.text = User.Instance.level.Value.ToString();

                var nextXp = 0L;
                // Gives XP as a whole percent of next XP, floored and capped at 100. For example,
                // 450 of 1000 gives 45, and a 0 for either value gives 0.
                if (xp != 0 && User.Instance.nextXP.Value != 0)
                {
                    nextXp = Mathf.FloorToInt((float)xp / (float)User.Instance.nextXP.Value * 100f);
                    if (nextXp > 100)
                    {
                        nextXp = 100;
                    }
                }

                // Both tweens run for 0.5 s from their last tweened values, so the number and the
                // gauge animate together (45 becomes a fill of 0.45).
                DOTween.To(()=> tweenXpVal, x=> tweenXpVal = x, nextXp, 0.5f)
                    .OnUpdate(() => 
                    {
                        expText.SetNumber(tweenXpVal, true);
                    });

                DOTween.To(()=> tweenXpGauge, x=> tweenXpGauge = x, (float)(nextXp * 0.01), 0.5f)
                    .OnUpdate(() => 
                    {
                        gauge.fillAmount = tweenXpGauge;
                    });
            }).AddTo(gameObject);
        }

        void OnDestroy()
        {
            CFHTTPManager.Instance.RemoveListener(this, "spin");
        }

        void OnSpinHandler(CFHTTPResponse resp)
        {
            if (resp.isSuccess)
            {
                var jinfo = resp.json.Keys.Contains("level_info") ? resp.json["level_info"] : null;
                if (jinfo != null)
                {
                    var grantCoins = jinfo.GetULong("reward");
                    var grantGems = jinfo.GetULong("reward_gem");
                    var level = jinfo.GetInt("level");
                    var xp = jinfo.GetULong("xp");
                    var nextxp = jinfo.GetULong("next_xp");

                    // Level and next XP are set before XP because the XP subscription reads them
                    // when it fires.
                    Singleton<User>.Instance.level.Value = level;
                    Singleton<User>.Instance.nextXP.Value = nextxp;
                    Singleton<User>.Instance.xp.Value = xp;
                    Singleton<User>.Instance.gem.Value += grantGems;
                }
            }
        }

    }
}
