/*
 * Turns the daily quest JSON into objects. DailyQuestInfo.ParseData reads the "quest_main" object
 * and the "quest_complete" and "quest_list" arrays, and passes each entry to QuestMainInfo or
 * QuestItemInfo. When a lookup yields null, the matching field stays null rather than becoming
 * empty, and any exception makes the whole parse return null. Integer flags become true only when
 * they are exactly 1. QuestCompleteInfo is built in code rather than from JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Caltador.Model
{
	public class DailyQuestInfo
	{
		public QuestMainInfo questMain;					// Quest 메인 정보

		public List<QuestItemInfo> questComplete;		// 완료된 Quest Item List
		public List<QuestItemInfo> questList;			// Quest Item List	
	

		public static DailyQuestInfo ParseData(JsonData data)
		{
			DailyQuestInfo info = new DailyQuestInfo();

			try
			{
				JsonData questMainData = JsonWrapper.GetObject(data, "quest_main");
				if(questMainData != null)
					info.questMain = QuestMainInfo.ParseData(questMainData);

				JsonData completeData = JsonWrapper.GetArray(data, "quest_complete");
				if (completeData != null)
				{
					// An empty array gives an empty list, which callers can tell apart from the
					// null left by a missing array.
					info.questComplete = new List<QuestItemInfo>();
					for (int i = 0; i < completeData.Count; i++)
					{
						info.questComplete.Add(QuestItemInfo.ParseData(completeData[i]));
					}
				}

				JsonData questListData = JsonWrapper.GetArray(data, "quest_list");
				if (questListData != null)
				{
					info.questList = new List<QuestItemInfo>();
					for (int i = 0; i < questListData.Count; i++)
					{
						info.questList.Add(QuestItemInfo.ParseData(questListData[i]));
					}
				}
			}
			catch(Exception)
			{
				return null;
			}

			return info;
		}
	}

	public class QuestMainInfo
	{		
		public int totalCurCount;						// quest 전체 수행 횟수
		public int totalMaxCount;						// quest 전체 목표 횟수
		public ulong rewardCoin;						// quest 전체 완료 시 보상 코인		
		public int remainTime;                          // quest 전체 종료까지 남은 시간	
		public bool totalCompleted;						// quest 전체 완료 여부


		/// <summary>
		/// Missing keys give 0; totalCompleted is true only for 1, so 2 or -1 both read as false.
		/// </summary>
		public static QuestMainInfo ParseData(JsonData data)
		{
			return new QuestMainInfo()
			{
				totalCurCount = JsonWrapper.GetInt(data, "total_cur_count", 0),
				totalMaxCount = JsonWrapper.GetInt(data, "total_max_count", 0),
				rewardCoin = JsonWrapper.GetULong(data, "reward_coin", 0),
				remainTime = JsonWrapper.GetInt(data, "remain_time", 0),
				totalCompleted = JsonWrapper.GetInt(data, "total_completed", 0) == 1 ? true : false
			};
		}
	}

	public class QuestItemInfo
	{
		public string questId;			// quest id
		public string title;			// quest 제목	
		public string description;		// quest 설명
		public ulong curCount;			// 현재 완료값
		public ulong maxCount;			// 목표값
		public ulong payCoin;			// 보상 코인
		public bool completed;			// 완료 여부


		/// <summary>
		/// "desc" fills description and "paycoin" fills payCoin, and the counts are unsigned 64-bit
		/// values.
		/// </summary>
		public static QuestItemInfo ParseData(JsonData data)
		{
			return new QuestItemInfo()
			{
				questId = JsonWrapper.GetString(data, "quest_id", string.Empty),
				title = JsonWrapper.GetString(data, "title", string.Empty),
				description = JsonWrapper.GetString(data, "desc", string.Empty),
				curCount = JsonWrapper.GetULong(data, "cur_count", 0),
				maxCount = JsonWrapper.GetULong(data, "max_count", 0),
				payCoin = JsonWrapper.GetULong(data, "paycoin", 0),
				completed = JsonWrapper.GetInt(data, "completed", 0) == 1 ? true: false
			};
		}
	}

	/// <summary>
	/// A struct, so assigning it copies all four fields.
	/// </summary>
	public struct QuestCompleteInfo
	{
		public string title;
		public ulong rewardCoin;
		public ulong totalMaxCount;
		public bool totalCompleted;


		public QuestCompleteInfo(string title, ulong rewardCoin, ulong totalMaxCount, bool totalCompleted)
		{
			this.title = title;
			this.rewardCoin = rewardCoin;
			this.totalMaxCount = totalMaxCount;
			this.totalCompleted = totalCompleted;
		}

		/// <summary>
		/// Told apart from the other constructor by its bool first argument and int count. The
		/// count is widened to ulong, so in an unchecked context -1 becomes 18446744073709551615.
		/// </summary>
		public QuestCompleteInfo(bool completed, ulong rewardCoin, int totalMaxCount, bool totalCompleted)
		{
			title = "any 4 daily quests";
			this.rewardCoin = rewardCoin;
			this.totalMaxCount = (ulong)totalMaxCount;
			this.totalCompleted = totalCompleted;
		}
	}

	public class QuestProgressInfo
	{
		public string questId;
		public ulong value;
		public ulong goal;


		/// <summary>
		/// Unlike DailyQuestInfo, this has no try/catch, so a failure here reaches the caller.
		/// </summary>
		public static QuestProgressInfo ParseData(JsonData data)
		{
			return new QuestProgressInfo()
			{
				questId = JsonWrapper.GetString(data, "quest_id", string.Empty),
				value = JsonWrapper.GetULong(data, "value", 0),
				goal = JsonWrapper.GetULong(data, "goal", 0)
			};
		}
	}
}
