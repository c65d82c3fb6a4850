/*
 * Holds the state of one gacha kind for a scene. Init stores the kind, gem cost and unlock info,
 * reads the user's current coin and gem balances from the User singleton, and builds the asset
 * bundle name from the kind. ParseAndUpdateGacha then overwrites the reel, balances and rewards
 * from a server JSON reply, and ignores any reply whose gacha_id differs from the stored kind. All
 * properties have private setters, so only these two methods change them. If Init has not run,
 * kind is 0.
 */
using JALNEDOR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Caltador.Gacha
{
    public class GachaModel
    {
        public int kind { get; private set; }
        public string assetBundleName { get; private set; }

        public ulong userCoin { get; private set; }
        public ulong userGem { get; private set; }
        public ulong useGem { get; private set; }

        public int[] gachaReel { get; private set; }
        public ulong rewardCoin { get; private set; }
        public ulong rewardGem { get; private set; }
        public ulong rewardGauge { get; private set; }
        public UnlockInfo unlockInfo { get; private set; }

        public void Init( int kind, ulong useGem, UnlockInfo unlockInfo)
        {
            this.kind = kind;
            this.useGem = useGem;
            this.unlockInfo = unlockInfo;
            // The kind is formatted into the bundle name template. GachaScene loads its gacha
            // prefab from the bundle with this name and unloads that bundle on destroy.
            this.assetBundleName = string.Format( Constants.ASSETBUNDLE_GACHA_NAME, kind );

            // These balances are a snapshot taken at Init time and stay until a parsed reply
            // replaces them.
            this.userCoin = Singleton<User>.Instance.coin.Value;
            this.userGem = Singleton<User>.Instance.gem.Value;
        }

        public void ParseAndUpdateGacha(LitJson.JsonData jsonData)
        {
            int kind = JsonWrapper.GetInt(jsonData, "gacha_id", 0);
            // A missing gacha_id reads as 0, so it only matches when kind is 0. Any mismatch
            // leaves the model untouched.
            if (kind != this.kind) return;
          
            var gacahReelJsonData = JsonWrapper.GetArray(jsonData, "gacha_reel");
            // An absent or empty reel returns before anything else is read, so the balances and
            // rewards keep their earlier values.
            if( gacahReelJsonData == null || gacahReelJsonData.Count == 0 ) return;

            gachaReel = new int[ gacahReelJsonData.Count ];
            for(int i = 0; i < gacahReelJsonData.Count; ++i )
            {
                // Each reel entry falls back to 0 when it cannot be read as an int.
                gachaReel[i] = JsonWrapper.GetInt(gacahReelJsonData[i], 0);
            }

            // Balances are overwritten even when their keys are absent, in which case they become
            // 0.
            this.userGem = JsonWrapper.GetULong(jsonData, "user_gem", 0);
            this.userCoin = JsonWrapper.GetULong(jsonData, "user_coin", 0);

            // Rewards are replaced only when gacha_reward is present. Otherwise they keep the
            // values from an earlier reply.
            if( jsonData.Keys.Contains("gacha_reward"))
            {
                var gachaRewardJsonData = jsonData["gacha_reward"];
                this.rewardCoin = JsonWrapper.GetULong(gachaRewardJsonData, "coin", 0);
                this.rewardGem = JsonWrapper.GetULong(gachaRewardJsonData, "gem", 0);
                if( gachaRewardJsonData.Keys.Contains("gauge"))
                {
                    this.rewardGauge = JsonWrapper.GetULong(gachaRewardJsonData, "gauge", 0);
                    // Unlock data is read only when the reward carries a gauge. The fields are
                    // written into the UnlockInfo object passed to Init.
                    if( jsonData.Keys.Contains("user_unlock"))
                    {
                        var unlockJsonData = jsonData["user_unlock"];
                        this.unlockInfo.slotID = JsonWrapper.GetInt(unlockJsonData, "slotid", 0);
                        this.unlockInfo.gauge = JsonWrapper.GetInt(unlockJsonData, "gauge", 0);
                        this.unlockInfo.maxGauge = JsonWrapper.GetInt(unlockJsonData, "max_gauge", 0);
                        var unlockedJsonData = JsonWrapper.GetArray(unlockJsonData, "unlocked");
                        // The list is rebuilt rather than appended to, so it holds only this
                        // reply's unlocked entries.
                        this.unlockInfo.unlockedList = new List<int>();
                        for( int i = 0; i < unlockedJsonData.Count; ++i )
                        {
                            unlockInfo.unlockedList.Add(JsonWrapper.GetInt(unlockedJsonData[i], 0));
                        }
                    }
                }
            }
        }
    }
}
