/*
 * Keeps a registry of all quest definitions, built once on first use by calling Init on each. It
 * provides lookups by key and checks the saved tree state to tell whether a quest is finished or
 * its room is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using DG.Tweening;
using Gamelogic.Extensions;
using I2.Loc;
using State;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Tree.Tasks
{
	public static class Quests
	{
		/// <summary>
		/// This prefix is shared by every quest's localization terms, not only the first quest's.
		/// </summary>
		public const string Quest1Prefix = "Quests1/";
		static List<QuestDef> _quests;

		public static IEnumerable<string> KnownQuests
		{
			get
			{
				if (!Singleton<TreeView>.Instance.QUESTS_ON)
					return new string[0];
				return AllQuests.Select(def => def.Key);
			}
		}
		
		public static List<QuestDef> AllQuests
		{
			get
			{
				if (_quests == null)
				{
					var list = new [] { NYQuest.NewYearQuest };
					_quests = new List<QuestDef>();
					// NewYearQuest comes first, and Union skips any definition already in the
					// sequence.
					foreach (var questDef in list.Union(Pack1))
					{
						questDef.Init();
						_quests.Add(questDef);
					}
				}
				return _quests;
			}
		}

		public static QuestDef GetByName(string questName)
		{
			return AllQuests.FirstOrDefault(def => def.Key.Equals(questName));
		}

		public static bool IsQuestDone(string key, int treeIndex = 0)
		{
			int state;
			StateHolder.Instance.Save.GetTreeState(treeIndex).QuestStates.TryGetValue(key, out state);
			// NewYear with no progress counts as done, so it is never started. Other quests are
			// done once their state reaches their step count, for example 5 for SunSymbol.
			if (key == "NewYear" && state == 0)
			{
				Debug.Log("NewYear is passed. Do not start this quest.");
				return true;
			}
			
			var updef = GetByName(key);
			return updef != null && state >= updef.Defs.Count;
		}
		
		public static bool IsQuestAvailable(string key, int treeIndex = 0)
		{
			var updef = GetByName(key);
			return StateHolder.Instance.Save.GetTreeState(treeIndex).GetOpenFloorKeys().Contains(updef.AlterRoomKey);
		}

		public static QuestDef[] Pack1 =
		{
			Quest1.ForestDayQuest, Quest2.WarmReminderQuest, Quest3.BlackiesCultureQuest,
			Quest4.SunSymbolQuest, Quest5.VerminsQuest, Quest6.WinterQuest, Quest7.RunnerQuest
		}; 
	}
}
