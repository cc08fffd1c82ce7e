/*
 * Describes a quest and places its objects in the scene. Steps are read through the save's
 * per-tree quest state, an int per quest key that indexes Defs. Attaching objects reconciles a
 * named container under a root: children matching requested names stay, others fade out and are
 * destroyed, and missing ones are instantiated from the quest node, placed, scaled or localized,
 * and may unlock achievements. Init must run before steps use QuestDef or Index.
 */
using System;
using System.Reflection;
using Assets.Scripts;
using DG.Tweening;
using Gamelogic.Extensions;
using I2.Loc;
using JetBrains.Annotations;
using State;
using TMPro;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;
using UnityEngine.SceneManagement;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Tree.Tasks
{
	public class QuestDef
	{
		public string Key;
		public Type NodeType;
		public int TreeIndex = -1;
		public int MaxStepPrice = -1;
		public System.Collections.Generic.Dictionary<string, string> PrefabTexts;
		public System.Collections.Generic.Dictionary<string, string> Achievements;
		private AbstractQuestNode _node;
		/// <summary>
		/// The node is looked up and cached: first a scene object of NodeType, then a public static
		/// Instance property, including inherited ones. If both fail, it stays null and the next
		/// call tries again.
		/// </summary>
		public AbstractQuestNode Node
		{
			get
			{
				if(_node == null)
				    _node = (AbstractQuestNode) GameObject.FindObjectOfType(NodeType);
				if (_node == null)
				{
					MonoBehaviour.print("loading QUEST_NODE from Resources: " + Key);
					var prop = NodeType.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
					if(prop != null)
						_node = (AbstractQuestNode) prop.GetValue(null, null);
				}
				return _node;
			}
		}

		public bool IsStarted
		{
			get
			{
				int state;
				StateHolder.Instance.Save.GetCurrentTreeState().QuestStates.TryGetValue(Key, out state);
				return state > 0;
			}
		}

		public System.Collections.Generic.List<QuestStepDef> Defs;
		public string AlterRoomKey;
		public string FloorIndex;
		public string QuestCompleteTerm;
		public bool GetBigPrize;
		/// <summary>
		/// Requires Key to be present in the quest states with a state of at least 1. For example,
		/// state 3 gives Defs[2].
		/// </summary>
		public QuestStepDef PrevStep => Defs[StateHolder.Instance.Save.GetCurrentTreeState().QuestStates[Key] - 1];
		public QuestStepDef CurrentStep
		{
			get
			{
				int state;
				StateHolder.Instance.Save.GetCurrentTreeState().QuestStates.TryGetValue(Key, out state);
				MonoBehaviour.print("state: " + state);
				// A missing key reads as state 0, which is the first step. Callers must not read
				// this once state equals Defs.Count, which means the quest is finished.
				return Defs[state];
			}
		}

		public void AttachQuestObjectsToCenter(params string[] prefabs)
		{
			var center = GameObject.Find("QuestObjectsRoot");
			if (center == null)
				center = new GameObject("QuestObjectsRoot");
			// Center objects sit at z -20 with scale 1.5. Prefabs that contain a TextMeshPro keep
			// their own scale and get localized text instead.
			AttachQuestObjects("QuestObjectsInCenter", center.transform, new Vector3(0,0,-20), Vector3.one * 1.5F, prefabs);
		}
		
		public Sequence AttachQuestObjectsToCenter(float delay, params string[] prefabs)
		{
			Sequence seq = DOTween.Sequence();
			// The attach runs as a callback after the interval. The returned sequence lets the
			// caller chain it or kill it before it fires.
			seq.AppendInterval(delay);
			seq.AppendCallback(() => AttachQuestObjectsToCenter(prefabs));
			return seq;
		}
		
		public void AttachQuestObjects(Transform goodRoot, params string[] prefabs)
		{
			AttachQuestObjects("QuestObjects", goodRoot, null, null, prefabs);			
		}

		void AttachQuestObjects(string rootCategoryName, Transform goodRoot, Vector3? initPos, Vector3? initScale, params string[] prefabNames)
		{
			Transform obRoot;
			if (!goodRoot.Find(rootCategoryName))
			{
				var o = new GameObject(rootCategoryName);
				o.transform.SetParent(goodRoot);
				obRoot = o.transform;
			}
			else
				obRoot = goodRoot.Find(rootCategoryName);
			obRoot.ResetLocalPosition();
			// A child named Key keeps each quest's objects apart under the shared category
			// container.
			if (!obRoot.Find(Key))
			{
				var o = new GameObject(Key);
				o.transform.SetParent(obRoot);
				obRoot = o.transform;
			}
			else
				obRoot = obRoot.Find(Key);
			
			var needRestorePrefabs = new System.Collections.Generic.List<string>();
			var needDestroyPrefabs = new System.Collections.Generic.List<Transform>();
			foreach (Transform child in obRoot)
			{
				needDestroyPrefabs.Add(child);
			}
			foreach (Transform child in obRoot)
			{
				foreach (var text in prefabNames)
				{
					// A prefix match is used so that instantiated copies, which Unity names with a
					// (Clone) suffix, still match their prefab name.
					if (child.name.StartsWith(text))
					{
						needRestorePrefabs.Add(text);
						needDestroyPrefabs.Remove(child);
					}
				}
			}
			foreach (var child in needDestroyPrefabs)
			{
				var destr = child;
				// Each child is destroyed only after its fade tween ends and is killed. The local
				// copy destr is captured once per iteration.
				Constants.FancyFadeUp(child, 0, 0.5f).OnKill(() => UnityEngine.Object.Destroy(destr.gameObject));
			}
			obRoot.ResetLocalPosition();
			foreach (var text in prefabNames)
			{
				if (needRestorePrefabs.Contains(text))
					continue;
				// Example: existing children {CupOfTea, HeaterOff} with requested {CupOfTea,
				// HeaterOn} keep CupOfTea, fade out HeaterOff and add only HeaterOn.
				AttachQuestObject(text, obRoot, initPos, initScale);
			}
		}

		void AttachQuestObject(string prefabName, Transform root, Vector3? initPos, Vector3? initScale)
		{
			var go = UnityEngine.Object.Instantiate(Node.FindByName(prefabName), root);
			TryUnlockPrefabAchievement(prefabName);
			// Z is set to -4 before the optional position, so a given initPos replaces it.
			go.transform.SetLocalZ(-4);
			if(initPos.HasValue)
				go.transform.localPosition = initPos.Value;
			if (initScale.HasValue)
			{
				var text = go.GetComponentInChildren<TextMeshPro>();
				if (text == null)
					go.transform.localScale = initScale.Value;
				else
				{
					// For example, prefab Note in the Runner quest gives the term
					// Quests1/Runner_Note.
					var termy = Quests.Quest1Prefix + Key + "_" + prefabName;
					MonoBehaviour.print("looking for prefab term: " + termy);
					text.text = LocalizationManager.GetTranslation(termy);
				}
			}
			Constants.ShakeScaleBounceRememberInit(go);
		}
		
		public void TryUnlockPrefabAchievement(string prefabName)
		{
			if (Achievements != null && Achievements.ContainsKey(prefabName))
			{
				Constants.UnlockAchievement(Achievements[prefabName]);
			}
		}

		public void Init()
		{
			// Gives each step its owning quest and its zero-based index, which LocalizedTitle
			// needs to build its term.
			for (var index = 0; index < Defs.Count; index++)
			{
				var defStep = Defs[index];
				defStep.QuestDef = this;
				defStep.Index = index;
			}
		}

	}
}
