/*
 * Reads the server JSON for enter, bet change and spin into the model's shared state and, for
 * spins, into a new SpinResult. The state covers bet tables and indices, free-spin and respin
 * values, progressive values and the gauge. ParseEnterData builds the payline and betchans tables
 * and picks a starting bet. ParseBetData and ParseSpinData read those tables through UpdateBet and
 * UpdateMaxBetIndex, so enter data must be parsed first. Free-spin flags are always recomputed
 * through UpdateFreeGameState after the free-spin counters are written. Each parser returns false
 * on null input, a kind mismatch or any exception, but fields assigned before a failure keep their
 * new values.
 */
using LitJson;
using System.Collections.Generic;
using System;

namespace JALNEDOR.Slot
{
    public class SlotModel : BaseSlotModel
    {
        /// <summary>
        /// 슬롯 게임의 게임 정보 이벤트 결과(enter)에 대한 파싱을 담당했던 함수.<br/>
        /// 게임의 특화 정보를 파싱하고 처리하려면 필요하다면 override해서 구현해주어야한다.<br/>
        /// 리턴 값은 파싱 성공 or 실패 유무를 의미한다.
        /// </summary>
        public override bool ParseEnterData(JsonData enterData)
        {
            if (enterData == null)
            {
                return false;
            }

            try
            {
                paylineCount = JsonWrapper.GetInt(enterData, "payline");

                JsonData linePatternArrayTemp = enterData["paylines"];
                paylines = new List<List<int>>();
                for (var i = 0; i < linePatternArrayTemp.Count; i++)
                {
                    JsonData temp = linePatternArrayTemp[i];
                    List<int> linePattenTemp = new List<int>();
                    for (var j = 0; j < temp.Count; j++)
                    {
                        // Each position is converted by SlotUtil.ConvertPosIndex with reelColumn
                        // and reelRow, so paylines holds converted indices, not the raw values.
                        int posIndex = SlotUtil.ConvertPosIndex(JsonWrapper.GetInt(temp[j]), reelColumn, reelRow);
                        linePattenTemp.Add(posIndex);
                    }

                    paylines.Add(linePattenTemp);
                }

                // betchans is a table of channels, each holding the line bets offered in that
                // channel.
                JsonData betChanArrayTemp = enterData["betchans"];
                betchans = new List<List<ulong>>();
                for (var i = 0; i < betChanArrayTemp.Count; i++)
                {
                    JsonData temp = betChanArrayTemp[i];
                    List<ulong> betTemp = new List<ulong>();
                    for (var j = 0; j < temp.Count; j++)
                    {
                        ulong bet = JsonWrapper.GetULong(temp[j]);
                        betTemp.Add(bet);
                    }

                    betchans.Add(betTemp);
                }

                // A missing betcount gives -1, which UpdateMaxBetIndex treats as the whole table
                // being allowed.
                betCount = JsonWrapper.GetInt(enterData, "betcount", -1);
                UpdateMaxBetIndex(betCount, betchans);
                // The bet limit uses integer division, for example 10000 / 10 = 1000. A zero
                // m_DefaultBetLevel throws, and the parse returns false.
                ulong licenseKeyMaxTotalBet = startUserCoin / (ulong)m_DefaultBetLevel;
                int betChanCountTemp = betChansMaxIndex.Value + 1;
                for (var i = 0; i < betChanCountTemp; i++)
                {
                    // Channels before the last allowed one are scanned to the length of the final
                    // betchans row. The last allowed channel is scanned only up to
                    // lineBetMaxIndex.
                    int lineBetTempCount = (i == (betChanCountTemp - 1)) ? lineBetMaxIndex.Value + 1 : betchans[betchans.Count - 1].Count;
                    List<ulong> lineBetTemp = betchans[i];

                    for (var j = 0; j < lineBetTempCount; j++)
                    {
                        ulong lineBet = lineBetTemp[j];
                        // Scanning forward keeps the last pair whose total bet fits the limit. For
                        // example, with a limit of 1000, 25 paylines and bets 10, 20, 50, the
                        // totals are 250, 500 and 1250, so index 1 (bet 20) is chosen.
                        if (licenseKeyMaxTotalBet >= (ulong)((long)lineBet * paylineCount))
                        {
                            lineBetIndex.Value = j;
                            betChansIndex.Value = i;
                        }
                    }
                }

                // If nothing fit and either index is still negative, the first bet of the first
                // channel is used.
                if (betChansIndex.Value < 0 || lineBetIndex.Value < 0)
                {
                    betChansIndex.Value = 0;
                    lineBetIndex.Value = 0;
                }

                lineBet.Value = betchans[betChansIndex.Value][lineBetIndex.Value];
                // The line bet must be set first, because the total is lineBet times paylineCount.
                UpdateTotalBet();

                freeGame.Value = JsonWrapper.GetInt(enterData, "freegame");
                freekind.Value = JsonWrapper.GetInt(enterData, "freekind");
                freeSpins.Value = JsonWrapper.GetInt(enterData, "freespin");
                freeSpinCount.Value = JsonWrapper.GetInt(enterData, "freeindx");
                respin = JsonWrapper.GetInt(enterData, "respin");
                respinMain = JsonWrapper.GetInt(enterData, "respin_main");
                respinFreegame = JsonWrapper.GetInt(enterData, "respin_freegame");
                // respin takes the first nonzero of respin, respin_main and respin_freegame. For
                // example, 0, 0, 2 gives 2.
                respin = respin == 0 ? respinMain == 0 ? respinFreegame : respinMain : respin;
                isFreeSpin.Value = JsonWrapper.GetInt(enterData, "freegame") == 1;
                totalFreespinWinCoin.Value = JsonWrapper.GetULong(enterData, "totwin");

                // Extras are optional. enterExtras is replaced only when the array is non-empty;
                // otherwise it keeps its previous value.
                JsonData enterExtrasData = JsonWrapper.GetArray(enterData, "extras");
                // extra 데이터가 있는 경우. (있을 수도, 없을 수도. nullable 처리)
                if (enterExtrasData != null && enterExtrasData.Count > 0)
                {
                    // extra 결과 객체를 생성한다.
                    enterExtras = new List<long>();
                    for (var i = 0; i < enterExtrasData.Count; i++)
                    {
                        var enterExtrasDataTemp = enterExtrasData[i];
                        enterExtras.Add(JsonWrapper.GetLong(enterExtrasDataTemp));
                    }
                }

                // Uses the freeSpins and freeSpinCount just read. m_PrevFreeSpins is not updated
                // here, so the extra-spin gap is measured from its last value.
                UpdateFreeGameState();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 규격 통신에서 bet 전환 응답 패킷 파싱.<br/>
        /// Slot에 필요한 정보의 경우 CommonData의 LastRecvGameReq(Last game struct receive)<br/>
        /// 변수로 파악할 수 있으며, 필수는 아니기에 게임의 성격에 맞게 수정하여 사용한다.
        /// </summary>
        public override bool ParseBetData(JsonData betData)
        {
            if (betData == null)
            {
                return false;
            }

            try
            {
                // A kind that differs from the model's kind is rejected before any state changes.
                int kindTemp = JsonWrapper.GetInt(betData, "kind");
                if (kind != kindTemp)
                {
                    return false;
                }

                // A missing chan gives -1, which makes UpdateBet find the channel by searching for
                // the bet value.
                int chansTemp = JsonWrapper.GetInt(betData, "chan", -1);
                ulong betTemp = JsonWrapper.GetULong(betData, "bet");

                // 기어게이지 값 업데이트
                gauge.Value = JsonWrapper.GetInt(betData, "gauge");

                UpdateBet(chansTemp, betTemp);

                int prognTemp = JsonWrapper.GetInt(betData, "progn");
                // Progressive values are replaced only when progn is positive; otherwise the old
                // values stay.
                if (prognTemp > 0)
                {
                    JsonData progsTemp = betData["progs"];
                    progs.Value = CalcProgs(progsTemp);
                }
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        // 슬롯 메인화면에서 SPIN 통신 후 결과물 데이터 정리를 여기서 한다.
        /// <summary>
        /// 슬롯 게임의 게임 정보 이벤트 결과(spin)에 대한 파싱을 담당했던 함수.<br/>
        /// 게임의 특화 정보를 파싱하고 처리하려면 필요하다면 override해서 구현해주어야한다.<br/>
        /// 리턴 값은 파싱 성공 or 실패 유무를 의미한다.
        /// </summary>
        public override bool ParseSpinData(JsonData json)
        {
            if (json == null)
            {
                return false;
            }

            try
            {
                // kind is parsed from the raw JSON text, so a non-numeric value throws and the
                // parse returns false.
                int kindTemp = int.Parse(json["kind"].ToJson());
                if (kind != kindTemp)
                {
                    return false;
                }

                int chansTemp;
                int temp;
                SpinResult spinResultTemp = new SpinResult();
                spinResultTemp.kind = kindTemp;
                spinResultTemp.json = json;
                spinResultTemp.ts = JsonWrapper.GetULong(json, "ts");

                JsonData symsTemp = json["syms"];
                spinResultTemp.symbols = new List<List<int>>();
                // One list is created per symsTemp.Count / reelRow. That matches reelColumn when
                // the array holds exactly reelColumn × reelRow symbols.
                for (temp = 0; temp < (symsTemp.Count / reelRow); temp++)
                {
                    spinResultTemp.symbols.Add(new List<int>());
                }

                for (temp = 0; temp < symsTemp.Count; temp++)
                {
                    int symbol = (int)symsTemp[temp];
                    // The flat array is row by row. With 5 columns, indices 2, 7 and 12 all go to
                    // reel 2, in that order, as its top, middle and bottom symbols.
                    int reelIndex = temp % reelColumn;
                    spinResultTemp.symbols[reelIndex].Add(symbol);
                }

                spinResultTemp.version = JsonWrapper.GetString(json, "version", string.Empty);
                chansTemp = JsonWrapper.GetInt(json, "chan", -1);
                ulong betTemp = JsonWrapper.GetULong(json, "bet");
                // The spin's bet updates the model's bet indices and total bet the same way a
                // bet-change packet does.
                UpdateBet(chansTemp, betTemp);

                int prognTemp = JsonWrapper.GetInt(json, "progn");
                if (prognTemp > 0)
                {
                    JsonData progsTemp = json["progs"];
                    spinResultTemp.progs = CalcProgs(progsTemp);
                    progs.Value = spinResultTemp.progs;
                }

                // 리스핀 트리거 여부 확인.
                bool isPrevRespinTrigger = isRespinTrigger;

                // The raw freegame value is stored both in the result and in the model.
                spinResultTemp.freeGame = JsonWrapper.GetInt(json, "freegame");
                freeGame.Value = spinResultTemp.freeGame;
                spinResultTemp.freeKind = JsonWrapper.GetInt(json, "freekind");
                spinResultTemp.freeSpin = JsonWrapper.GetInt(json, "freespin");
                spinResultTemp.freeIndex = JsonWrapper.GetInt(json, "freeindx");
                spinResultTemp.respin = JsonWrapper.GetInt(json, "respin");

                respin = spinResultTemp.respin;
                respinMain = JsonWrapper.GetInt(json, "respin_main");
                respinFreegame = JsonWrapper.GetInt(json, "respin_freegame");
                // respin takes the first nonzero of respin, respin_main and respin_freegame, as on
                // enter.
                respin = respin == 0 ? respinMain == 0 ? respinFreegame : respinMain : respin;

                spinResultTemp.fiveKind = JsonWrapper.GetInt(json, "fivekind");
                spinResultTemp.jackpot = JsonWrapper.GetInt(json, "jackpot");

                // 기어게이지 값 업데이트
                gauge.Value = JsonWrapper.GetInt(json, "gauge");
                betCount = JsonWrapper.GetInt(json, "betcount", -1);
                // The allowed bet range is recomputed on every spin from that spin's betcount.
                UpdateMaxBetIndex(betCount, betchans);

                // 리스핀 결과 처리.
                isRespinStart = !isPrevRespinTrigger && isRespinTrigger;
                // Start is a change of the respin trigger from false to true across this spin, and
                // end is a change from true to false. Continue needs the trigger while the
                // free-spin end flag from the previous update is still set.
                isRespinEnd = isPrevRespinTrigger && !isRespinTrigger;
                isRespinContinue = isRespinTrigger && isFreeSpinEnd.Value;

                /////////////
                // FREE GAME
                /////////////
                // 모드
                m_PrevFreeSpins = freeSpins.Value;
                // The old total was saved just above, so UpdateFreeGameState can count newly added
                // spins.
                freeSpinCount.Value = spinResultTemp.freeIndex;
                freekind.Value = spinResultTemp.freeKind;
                freeSpins.Value = spinResultTemp.freeSpin;

                // 필드 진입 판단.
                if (isFreeSpinEnd.Value)
                {
                    // An end flagged on the previous spin takes effect now, so free-spin mode is
                    // left on the spin after the last one.
                    isFreeSpinEnd.Value = false;
                    isFreeSpin.Value = false;
                }

                // 필드 진입 판단.
                if (!isFreeSpin.Value && !isRespinTrigger)
                {
                    // Entry happens only when not already in free spins and no respin is
                    // triggered. A freegame value of 1 marks the entry.
                    isFreeSpin.Value = spinResultTemp.freeGame == 1;
                }

                UpdateFreeGameState();

                // 당첨 정보 설정
                JsonData pays = JsonWrapper.GetArray(json, "pays");
                spinResultTemp.paylineHitDataList = new List<PaylineHitInfo>();
                if (pays != null)
                {
                    for (temp = 0; temp < pays.Count; temp++)
                    {
                        JsonData paysTemp = pays[temp];
                        // Entries that are not JSON objects are skipped.
                        if (!paysTemp.IsObject)
                        {
                            continue;
                        }

                        PaylineHitInfo info = new PaylineHitInfo(reelColumn, reelRow, paysTemp);
                        if (info == null)
                        {
                            continue;
                        }

                        // A jackpot index of 0 or more sends the pay to the jackpot total; other
                        // pays go to the win totals.
                        if (info.jackpot >= 0)
                        {
                            spinResultTemp.totalJackpotCoin += info.pay;
                        }
                        else
                        {
                            spinResultTemp.totalWinCoin += info.pay;
                            spinResultTemp.totalOriWinCoin += info.oriPay;

                            // Wins on line -1 count toward the "except" totals only when that line
                            // is listed in m_IncludePaylineList.
                            if (info.line >= 0 || m_IncludePaylineList.Contains(info.line))
                            {
                                spinResultTemp.totalWinCoinExceptNotExistLine += info.pay;
                                spinResultTemp.totalOriWinCoinExceptNotExistLine += info.oriPay;
                            }
                        }

                        // totalEarnCoin sums both jackpot and normal pays.
                        spinResultTemp.totalEarnCoin += info.pay;
                        spinResultTemp.paylineHitDataList.Add(info);
                    }
                }

                spinResultTemp.hitReelIndexList = new List<List<int>>();
                spinResultTemp.hitReelIndexListExceptNotExistLine = new List<List<int>>();
                for (temp = 0; temp < reelColumn; temp++)
                {
                    spinResultTemp.hitReelIndexList.Add(new List<int>());
                    spinResultTemp.hitReelIndexListExceptNotExistLine.Add(new List<int>());
                }

                int hitCount = 0;
                int validHitCount = 0;
                for (var i = 0; i < spinResultTemp.paylineHitDataList.Count; i++)
                {
                    PaylineHitInfo paylineHitInfo = spinResultTemp.paylineHitDataList[i];
                    if (paylineHitInfo.reelPositionList == null)
                    {
                        continue;
                    }

                    for (var j = 0; j < paylineHitInfo.reelPositionList.Count; j++)
                    {
                        // Index j of reelPositionList is used as the reel index, so it must not
                        // exceed reelColumn entries.
                        var reelIndex = spinResultTemp.hitReelIndexList[j];
                        var validReelIndex = spinResultTemp.hitReelIndexListExceptNotExistLine[j];
                        for (var k = 0; k < paylineHitInfo.reelPositionList[j].Count; k++)
                        {
                            var reelCellIndex = paylineHitInfo.reelPositionList[j][k];
                            // Each cell is recorded once per reel, so hitCount counts distinct
                            // cells across all lines.
                            if (!reelIndex.Contains(reelCellIndex))
                            {
                                reelIndex.Add(reelCellIndex);
                                hitCount++;
                                if (paylineHitInfo.line >= 0)
                                {
                                    validReelIndex.Add(reelCellIndex);
                                    validHitCount++;
                                }
                            }
                        }
                    }
                }

                // Empty results become null rather than empty lists, so readers must check for
                // null.
                if (hitCount == 0)
                {
                    spinResultTemp.hitReelIndexList = null;
                }

                if (validHitCount == 0)
                {
                    spinResultTemp.hitReelIndexListExceptNotExistLine = null;
                }

                // 보상 금액.
                if (isFreeSpinStart.Value)
                {
                    // On the first free spin the total restarts at this spin's win; during free
                    // spins it accumulates.
                    totalFreespinWinCoin.Value = spinResultTemp.totalWinCoin;
                }
                else if (isFreeSpin.Value)
                {
                    totalFreespinWinCoin.Value += spinResultTemp.totalWinCoin;
                }
                else if (!isFreeSpin.Value)
                {
                    totalFreespinWinCoin.Value = 0;

                    if (isRespinStart || isRespinContinue)
                    {
                        // A respin start or continue restarts the respin total; other respin spins
                        // add to it.
                        totalRespinWinCoin.Value = spinResultTemp.totalWinCoin;
                    }
                    else if (isRespinTrigger || isRespinEnd)
                    {
                        totalRespinWinCoin.Value += spinResultTemp.totalWinCoin;
                    }
                    else
                    {
                        totalFreespinWinCoin.Value = 0;
                    }
                }

                // spinResultTemp is new, so extras stays null unless the array is non-empty.
                JsonData extrasTemp = JsonWrapper.GetArray(json, "extras");
                // extra 데이터가 있는 경우. (있을 수도, 없을 수도. nullable 처리)
                if (extrasTemp != null && extrasTemp.Count > 0)
                {
                    // extra 결과 객체를 생성한다.
                    spinResultTemp.extras = new List<long>();
                    for (temp = 0; temp < extrasTemp.Count; temp++)
                    {
                        JsonData extraTemp = extrasTemp[temp];
                        spinResultTemp.extras.Add(JsonWrapper.GetLong(extraTemp));
                    }
                }

                spinResultTemp.earn = JsonWrapper.GetString(json, "earn", string.Empty);
                spinResultTemp.coin = JsonWrapper.GetULong(json, "coin");

                // The result is published only after every step succeeds, so a failed parse keeps
                // the previous spinResult.
                spinResult = spinResultTemp;
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the bet indices only when bet is positive and found in the chosen channel;
        /// otherwise the state is unchanged. A negative chans is resolved by searching every
        /// channel. Only the inner loop breaks, so the last channel holding the bet wins: bet 100
        /// in channels 0 and 2 gives channel 2.
        /// </summary>
        private void UpdateBet(int chans, ulong bet)
        {
            if (chans < 0)
            {
                for (var i = 0; i < betchans.Count; i++)
                {
                    List<ulong> betTemp = betchans[i];
                    for (var j = 0; j < betTemp.Count; j++)
                    {
                        if (betTemp[j] == bet)
                        {
                            chans = i;
                            break;
                        }
                    }
                }
            }

            if (chans >= 0 && bet > 0)
            {
                int iPtr = -1;
                if (chans < betchans.Count)
                {
                    List<ulong> betTemp = betchans[chans];
                    for (var i = 0; i < betTemp.Count; i++)
                    {
                        if (betTemp[i] == bet)
                        {
                            iPtr = i;
                            break;
                        }
                    }
                }

                if (iPtr >= 0)
                {
                    betChansIndex.Value = chans;
                    lineBetIndex.Value = iPtr;
                    lineBet.Value = bet;

                    UpdateTotalBet();
                }
            }
        }

        /// <summary>
        /// A null array gives an empty list.
        /// </summary>
        private List<ulong> CalcProgs(JsonData json)
        {
            List<ulong> progs = new List<ulong>();
            if (json != null)
            {
                for (var i = 0; i < json.Count; i++)
                {
                    ulong prog = JsonWrapper.GetULong(json[i]);
                    progs.Add(prog);
                }
            }

            return progs;
        }

        /// <summary>
        /// Start means there are spins and none have been played yet. End means the index has
        /// reached the total, for example 10 of 10, while no respin is triggered, or the respin is
        /// main-only. During a later free spin, a total rising from 10 to 15 reports 5 extra spins;
        /// otherwise the extra values are cleared.
        /// </summary>
        private void UpdateFreeGameState()
        {
            isFreeSpinStart.Value = freeSpins.Value > 0 && freeSpinCount.Value == 0;
            isFreeSpinEnd.Value = freeSpins.Value > 0 && freeSpinCount.Value == freeSpins.Value &&
                                  (!isRespinTrigger || (isRespinMain && !isRespinFreegame));

            if (!isFreeSpinStart.Value && isFreeSpin.Value)
            {
                int gap = freeSpins.Value - m_PrevFreeSpins;
                if (gap > 0)
                {
                    isExtraFreeSpinStart.Value = true;
                    extraFreeSpins.Value = gap;
                }
                else
                {
                    isExtraFreeSpinStart.Value = false;
                    extraFreeSpins.Value = 0;
                }
            }
            else
            {
                isExtraFreeSpinStart.Value = false;
                extraFreeSpins.Value = 0;
            }
        }

        private void UpdateTotalBet()
        {
            // For example, a line bet of 20 with 25 paylines gives 500.
            totalBet.Value = lineBet.Value * (ulong)paylineCount;
        }

        protected virtual void UpdateMaxBetIndex(int betCount, List<List<ulong>> betChansList)
        {
            if (betCount < 0)
            {
                // With no limit, the maximum is the last bet of the last channel.
                betChansMaxIndex.Value = betChansList.Count - 1;
                lineBetMaxIndex.Value = betChansList[betChansMaxIndex.Value].Count - 1;
            }
            else
            {
                // betCount is spread over the bets per channel. For example, betCount 7 with 3
                // bets per channel gives channel index 2 and line index 0.
                int betsPerChan = betChansList[betChansList.Count - 1].Count;
                // betCount 0 gives channel 0 and line index -1, because C# division and remainder
                // truncate toward zero.
                betChansMaxIndex.Value = (betCount - 1) / betsPerChan;
                lineBetMaxIndex.Value = (betCount - 1) % betsPerChan;
            }
        }
    }
}
