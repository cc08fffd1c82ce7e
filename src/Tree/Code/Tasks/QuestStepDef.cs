/*
 * Holds one quest step: its dialog lines, its title and the objects each room should show, plus a
 * title that comes either from the code string or from a translated term.
 */
using System;
using I2.Loc;
using State;
using Tree.Tasks;
using UnityEngine;

namespace Tree.Code.Tasks
{
	public class QuestStepDef
	{
		public Tree.Tasks.QuestDef QuestDef { get; set; }
		public string FloorIndex;
		public string[] Dialog;
		public string Title;
		public int Index { get; set; }
		public System.Collections.Generic.Dictionary<int, Action<Tree.Tasks.QuestDef>> Actions;
	    public System.Collections.Generic.Dictionary<int, string[]> ObjectsToFocus;
	    public System.Collections.Generic.Dictionary<string, string[]> ObjectsToAttach;

		public string LocalizedTitle
		{
			get
			{
				if (StateHolder.Instance.DevSettings.useStringsFromCode)
					return Title;
				// QuestDef and Index are set by QuestDef.Init. For example, step 0 of SunSymbol
				// gives the term Quests1/SunSymbol_1_title.
				var key = Quests.Quest1Prefix + QuestDef.Key + "_" + (Index + 1) + "_title";
				Debug.Log("looking for title term: " + key);
				return LocalizationManager.GetTranslation(key);
			}
		}
	}
}
