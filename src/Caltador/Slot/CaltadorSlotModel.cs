using System.Collections.Generic;
using Caltador.Model;
using JALNEDOR.Slot;
using LitJson;

namespace Caltador.Slot
{
    /// <summary>
    /// The slot model with this game's extra answer fields. Besides the slot data, a spin answer
    /// may carry the player's level-up bonus, a surprise bonus and the daily quests just
    /// completed, which are handed to User for the game scene to show.
    /// </summary>
    public class CaltadorSlotModel : SlotModel
    {
        /// <summary>Slot-specific values of the last answer ("caltador_extras"), or null.</summary>
        public JsonData caltadorExtras { get; private set; }
        public WinType winType { get; private set; }
        /// <summary>Locked rows per reel ("lock_pos", a cell bitmask), or null when none.</summary>
        public List<List<int>> lockPositionList { get; private set; }
        public long betCoin { get; private set; }
        public int bonusCount { get; private set; }
        /// <summary>The broadcast made of the last big win, for its feedback popup.</summary>
        public string broadId { get; private set; }
        public LevelUpBonusInfo levelUpBonusInfo { get; private set; }

        public override bool ParseEnterData(JsonData enterData)
        {
            if (!base.ParseEnterData(enterData))
            {
                return false;
            }

            ParseCaltadorData(enterData);
            return true;
        }

        public override bool ParseSpinData(JsonData json)
        {
            if (!base.ParseSpinData(json))
            {
                return false;
            }

            ParseCaltadorData(json);
            winType = (WinType)JsonWrapper.GetInt(json, "win_type");
            broadId = JsonWrapper.GetString(json, "broad_id", string.Empty);

            JsonData levelUp = JsonWrapper.GetObject(json, "levelup_bonus");
            if (levelUp != null)
            {
                levelUpBonusInfo = new LevelUpBonusInfo()
                {
                    level = JsonWrapper.GetInt(levelUp, "level"),
                    wasCoin = JsonWrapper.GetULong(levelUp, "was_coin"),
                    membershipGrade = JsonWrapper.GetInt(levelUp, "membership_grade"),
                    membershipRatio = JsonWrapper.GetInt(levelUp, "membership_ratio"),
                    totalCoins = JsonWrapper.GetULong(levelUp, "total_coins"),
                    balance = JsonWrapper.GetULong(levelUp, "balance"),
                    maxTotalBet = JsonWrapper.GetLong(levelUp, "max_total_bet"),
                };
                User.Instance.levelupBonus.Value = 1;
            }

            if (JsonWrapper.GetInt(json, "surprise_bonus") == 1)
            {
                User.Instance.surpriseBonus.Value = 1;
            }

            JsonData questData = JsonWrapper.GetObject(json, "daily_quest");
            DailyQuestInfo quest = questData == null ? null : DailyQuestInfo.ParseData(questData);
            if (quest != null && quest.questComplete != null && quest.questComplete.Count > 0)
            {
                QuestMainInfo main = quest.questMain ?? new QuestMainInfo();
                foreach (QuestItemInfo item in quest.questComplete)
                {
                    User.Instance.questCompleteList.Enqueue(new QuestCompleteInfo(item.title, item.payCoin, (ulong)main.totalMaxCount, main.totalCompleted));
                }

                // The quest that completes the whole set also brings the set's reward.
                if (main.totalCompleted)
                {
                    User.Instance.questCompleteList.Enqueue(new QuestCompleteInfo(true, main.rewardCoin, main.totalMaxCount, true));
                }
            }

            return true;
        }

        private void ParseCaltadorData(JsonData json)
        {
            caltadorExtras = JsonWrapper.GetObject(json, "caltador_extras");
            betCoin = JsonWrapper.GetLong(json, "bet_coin");
            bonusCount = JsonWrapper.GetInt(json, "bonus_count");

            int lockPos = JsonWrapper.GetInt(json, "lock_pos");
            lockPositionList = lockPos == 0 ? null : Util.Utils.ConvertPosition(lockPos, reelColumn, reelRow);
        }
    }
}
