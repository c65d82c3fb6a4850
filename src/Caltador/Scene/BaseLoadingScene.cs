/*
 * Base for loading scenes: it loads the user's profile and time bonus, then hands control to a
 * subclass. Start is sealed and always runs base.Start, a garbage collection and LoadAPI in that
 * order. LoadAPI asks for user_core and time_bonus in one request. On success it fills User with
 * coins, gems and level data, then aux data, then the time bonus, and calls OnEnterLoadingScene.
 * On failure it calls OnFailedLoadingScene. Subclasses pick the next scene in those two hooks.
 */
using System;
using System.Collections.Generic;
using Caltador.Model;
using Caltador.Net;
using LitJson;

namespace Caltador.Scene
{
    public abstract class BaseLoadingScene : Scene
    {
        protected sealed override void Start()
        {
            base.Start();
            GC.Collect();
            LoadAPI();
        }

        private void LoadAPI()
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi(new List<string>
            {
                "user_core",
                "time_bonus"
            }), (CFHTTPResponse resp) =>
            {
                if (resp.isSuccess)
                {
                    var root = resp.json;
                    var core = root["user_core"];
                    var timebonus = root["time_bonus"];

                    var levelInfo = core["level_info"];

                    // A field missing from user_core or level_info becomes 0.
                    User.Instance.coin.Value = core.GetULong("coin", 0);
                    User.Instance.gem.Value = core.GetULong("gem", 0);
                    User.Instance.level.Value = levelInfo.GetInt("level", 0);
                    User.Instance.xp.Value = levelInfo.GetULong("xp", 0);
                    User.Instance.needXP.Value = levelInfo.GetULong("need_xp", 0);
                    User.Instance.nextXP.Value = levelInfo.GetULong("next_xp", 0);
                    User.Instance.reward.Value = levelInfo.GetULong("reward", 0);
                    User.Instance.nextReward.Value = levelInfo.GetULong("next_reward", 0);

                    ParseAuxDatas(core);
                    ParseTimeBonus(timebonus);

                    // Runs only after every User field from the response has been set.
                    OnEnterLoadingScene();
                }
                else
                {
                    OnFailedLoadingScene();
                }
            });
        }

        private void ParseAuxDatas(JsonData data)
        {
            // Only a new_user value of exactly 1 marks the user as new.
            User.Instance.isNewUser = (data.GetInt("new_user", 0) == 1) ? true : false;
            User.Instance.badgeCount.Value = data.GetInt("badge_count", 0);
            User.Instance.membershipGrade.Value = data.GetInt("membership_grade", 0);
            User.Instance.membershipPoint.Value = data.GetInt("membership_point", 0);

            // Any exception while parsing the piggy bank or deal state is swallowed; if the piggy
            // bank parse throws, the deal state is skipped and both keep their earlier User
            // values.
            try
            {
                JsonData piggybagObj = data["piggybank_info"];
                if (piggybagObj != null)
                {
                    PiggyBankInfo piggyBankInfo = PiggyBankInfo.ParseData(piggybagObj);
                    User.Instance.piggyBankInfo.Value = piggyBankInfo;
                }

                JsonData dealStateObj = data["dealStateInfo"];
                if (dealStateObj != null)
                {
                    DealStateInfo dealState = DealStateInfo.ParseData(dealStateObj);
                    User.Instance.dealStateInfo.Value = dealState;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs after ParseAuxDatas even when the aux parse hit an exception, because that
        /// exception never leaves the catch.
        /// </summary>
        private void ParseTimeBonus(JsonData data)
        {
            TimeBonusInfo timeBonusInfo = TimeBonusInfo.ParseData(data);
            User.Instance.timebonusInfo.Value = timeBonusInfo;
        }

        protected abstract void OnEnterLoadingScene();
        protected abstract void OnFailedLoadingScene();
    }
}
