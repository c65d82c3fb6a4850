/*
 * Fills the user panel of the daily spin from the shared User singleton and the DailySpinInfo
 * passed in. It shows the level and membership tier as text, each bonus rate as a whole percent, a
 * tier emblem and a profile photo. The default photo is shown first. When Settings.IsFacebookUser
 * is 1, the picture is fetched through DownloadManager's cache and swapped in from the callback.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using JALNEDOR.UI;

namespace Caltador.Lobby {
	public class DailySpinUserInfoView : DailySpinInfoView {
		[SerializeField] private Image m_imgDefaultPhoto;
		[SerializeField] private RawImage m_rawPhoto;
        [SerializeField] private Text txtLevel;
		[SerializeField] private AnimatedNumberCount txtLevelBonusPercent;

		[SerializeField] private Image imgEmblem;
		[SerializeField] private Sprite[] spriteEmblems;
		[SerializeField] private Text txtTier;
		[SerializeField] private AnimatedNumberCount txtTierBonusPercent;

        public override void UpdateContents(Caltador.Model.DailySpinInfo dailySpinInfo) {
            txtLevel.text = Singleton<User>.Instance.level.Value.ToString();
            // The rate is a fraction that is scaled to a percent and rounded, so 0.15 shows as 15.
            txtLevelBonusPercent.SetNumber(Mathf.RoundToInt(dailySpinInfo.levelBonusRate * 100), false);

            int tier = Singleton<User>.Instance.membershipGrade.Value;
            // Tier 0 and tier 1 both use the first emblem, and any other tier n uses index n-1, so
            // the array needs as many sprites as the highest tier.
            imgEmblem.sprite = tier == 0 ? spriteEmblems[0] : spriteEmblems[tier - 1];
            imgEmblem.SetNativeSize();
            // Tier 0 is shown as BRONZE; other tiers show the MembershipTier enum name in upper
            // case.
            txtTier.text = tier == 0 ? "BRONZE" : ((MembershipTier)Singleton<User>.Instance.membershipGrade.Value).ToString().ToUpper();
            txtTierBonusPercent.SetNumber(Mathf.RoundToInt(dailySpinInfo.membershipBonusRate * 100), false);

            // The default photo is restored on every call, so an earlier texture is not left
            // showing while the download is pending or when the user is not a Facebook user.
            m_imgDefaultPhoto.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            if (Settings.IsFacebookUser == 1) {
                // The callback swaps the default picture for the downloaded texture; if the
                // callback never runs, the default stays.
                DownloadManager.Instance.WebDownloadImageInCache(Singleton<User>.Instance.fbUser.Value.pic_url, x => {
                    m_rawPhoto.texture = x;
                    m_imgDefaultPhoto.gameObject.SetActive(false);
                    m_rawPhoto.gameObject.SetActive(true);
                });
            }
        }
    }
}
