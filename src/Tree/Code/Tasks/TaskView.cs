/*
 * Shows one task in the tasks list: paying its meta-star price scrolls the tree to a floor and
 * then runs the action chosen at init. The action is one of three: fixing a thing on a floor,
 * inviting a blackie, or opening the dialog for the current quest step. Clicks reach Fix only
 * while the view is enabled, and a successful spend continues in OnFixStart. For a quest tied to
 * another tree, OnFixStart switches trees before scrolling. Static helpers compute prices from a
 * floor's position in FLOORS_SEQ and the current tree index.
 */
using System.Linq;
using Assets.TK2DEasyBinding.Extensions;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Items.Common;
using Tree.Tasks;
using UnityEngine;

namespace Tree.Code.Tasks
{
	public class TaskView : ItemController
	{
		public tk2dSprite FixSprite;
		public tk2dUIItem FixButton;
		public tk2dTextMesh PriceTextMesh;
		public tk2dTextMesh FixText;
		public I2.Loc.Localize LocalizeText;
		public Transform QuestIconPrefab;

		public int _thingIndex;

		public int _floorIndex;
		private int _changeToTree = -1;
		private int _price;
		private System.Action _taskAction;
		private string _questKey;

		private QuestDef _questDef;
		private QuestStepDef _questStepDef;

		#region Properties

		/// <summary>
		/// The setter also writes the price text, so PriceTextMesh must be assigned before any Init
		/// method sets Price.
		/// </summary>
		public int Price
		{
			get { return _price; }
			set
			{
				_price = value;
				PriceTextMesh.text = Price.ToString();
			}
		}

		#region MonoBehaviour

		/// <summary>
		/// The subscription is paired with the removal in OnDisable, so re-enabling never adds a
		/// second handler.
		/// </summary>
		private void OnEnable()
		{
			FixButton.OnClick += Fix;
		}

		private void OnDisable()
		{
			FixButton.OnClick -= Fix;
		}

		#endregion

		private void Fix()
		{
			State.StateHolder.Instance.Save.TrySpendMetaStars(Price, OnFixStart);
		}
		/// <summary>
		/// Runs as the TrySpendMetaStars callback. Each branch first unsubscribes Fix, so further
		/// clicks cannot spend stars again. The tree switch happens only when _changeToTree was set
		/// by InitQuest and differs from the saved current tree.
		/// </summary>
		private void OnFixStart()
		{
			if(_changeToTree > -1 && State.StateHolder.Instance.Save.CurrentTree != _changeToTree)
			{
				FixButton.OnClick -= Fix;
				// The floor index is copied into a local, and the deferred lambda reads that copy.
				int floorIndex = _floorIndex;
				System.Action execute = () =>
				{
					DG.Tweening.DOTween.Sequence()
						.AppendInterval(0)
						.AppendCallback(() =>
						{
							TreeView.Instance.Blackies.ForEach((blk) =>
							{
								blk.StopAnyActions();
							});
							TreeView.Instance.ScrollToFloorAndDo(RoomHanlder.CurrentTree.FLOORS.Length - floorIndex, ExecuteTask, -1f);
						});
				};
				TreeView.SetTree(_changeToTree, execute);
			}
			else
			{
				FixButton.OnClick -= Fix;
				TreeView.Instance.TasksView.Close();

				TreeView.Instance.Blackies.ForEach((blk) => { blk.StopAnyActions(); });
				TreeView.Instance.ScrollToFloorAndDo(RoomHanlder.CurrentTree.FLOORS.Length - _floorIndex, ExecuteTask, 6f);
			}
		}

		/// <summary>
		/// _taskAction stays null when InitQuest returns early for a finished quest, so this check
		/// then skips the call.
		/// </summary>
		private void ExecuteTask()
		{
			if (_taskAction != null )
			{
				_taskAction();
			}
		}

		private void FixThing()
		{
			// The thing index is turned into a string, the same key form InitFixThing uses for the
			// Entities lookup.
			RoomHanlder cur = TreeView.Instance.GetByIndex(_floorIndex);
			cur.Fix(_thingIndex.ToString());
		}

		#endregion
		#region Inits

		public void InitFixThing(int floorIndex, int thingIndex)
		{
			InitBase();

			_taskAction = FixThing;

			_floorIndex = floorIndex;
			_thingIndex = thingIndex;

			Price = GetPriceByFloor(_floorIndex);

			RoomHanlder currentRoom = TreeView.Instance.ActiveRoomHanlder;
			EntityDecriptor ed;
			// If the key is missing, ed stays null and FixSprite keeps its current sprite.
			currentRoom.Entities.TryGetValue(_thingIndex.ToString(), out ed);

			if (ed != null)
			{
				tk2dSprite ts = ed.Bad;
				FixSprite.SetSprite(ts.Collection, ts.spriteId);
				FixSprite.AdjustSizeToSquare(220);
			}
		}

		public void InitInviteBlackie(string roomKey)
		{
			InitBase();

			_taskAction = TreeView.Instance.TasksView.AddBlackie;
			_floorIndex = TreeView.RoomKeyToIndexMap[roomKey];
			Price = GetPriceByFloor(_floorIndex);

			FixSprite.GetComponent<MeshRenderer>().enabled = false;

			// The renderer is hidden and a blackie copy is placed under FixSprite as the icon.
			// Speaking, jumping and actions are switched off.
			var panda = Instantiate(TreeView.Instance.Blackie);
			panda.HideUI();
			panda.transform.SetParent(FixSprite.transform);
			panda.transform.ResetLocal();
			panda.CanSpeak = false;
			panda.CanJump = false;
			panda.AllowAnyActions = false;
			panda.Cat.ResetPupils(Vector3.back);

			LocalizeText.SetTerm("Tree/invite");
		}

		public static int GetPriceByFloor(string key)
		{
			return GetPriceByFloor(TreeView.RoomKeyToIndexMap[key]);
		}

		/// <summary>
		/// Example: with FLOORS.Length 10 and floorIndex 3, the value 7 is looked up in FLOORS_SEQ.
		/// If it sits at position 2, idx is 8. With CurrentTree 1 that gives 9, which is clamped to
		/// the range 0 to 5, so the price is 5.
		/// </summary>
		public static int GetPriceByFloor(int floorIndex)
		{
			int idx = RoomHanlder.CurrentTree.FLOORS.Length - RoomHanlder.CurrentTree.FLOORS_SEQ.ToList().IndexOf(RoomHanlder.CurrentTree.FLOORS.Length - floorIndex);
			return Mathf.Clamp(idx + State.StateHolder.Instance.Save.CurrentTree, 0, State.StateHolder.Instance.Save.CurrentTree + 4);
		}

		public void InitQuest(string key)
		{
			InitBase();

			_questKey = key;
			QuestDef qd = Quests.GetByName(key);
			_questDef = qd;
			int state;
			if (qd.TreeIndex < 0)
			{
				// A missing entry leaves state at 0, so a new quest starts at its first step.
				State.StateHolder.Instance.Save.GetCurrentTreeState().QuestStates.TryGetValue(key, out state);
			}
			else
			{
				State.StateHolder.Instance.Save.GetTreeState(qd.TreeIndex).QuestStates.TryGetValue(key, out state);
			}

			if(Quests.IsQuestDone(key, 0))
			{
				return;
			}

			_questStepDef = qd.Defs[state];

			// A non-empty step floor overrides the quest's own floor.
			string fi = string.IsNullOrEmpty(_questStepDef.FloorIndex) ? _questDef.FloorIndex : _questStepDef.FloorIndex;

			_floorIndex = GetIntFloorIndexForQuest(_questDef, fi);

			Price = GetQuestStepPrice(key, state, 0);

			FixSprite.GetComponent<MeshRenderer>().enabled = false;

			print("QUEST STATE: "+state);

			Transform questIcon = Instantiate(QuestIconPrefab);
			questIcon.transform.SetParent(FixSprite.transform);
			questIcon.transform.ResetLocal();

			FixText.text = _questStepDef.LocalizedTitle;
			_taskAction = ShowDialogBox;
			// This stays negative for quests that keep the current tree, and OnFixStart then takes
			// its else branch.
			_changeToTree = qd.TreeIndex;
		}

		/// <summary>
		/// For a quest on another tree, the index counts from the top of that tree's FLOORS. With 8
		/// floors and the key at position 2, the result is 6.
		/// </summary>
		private static int GetIntFloorIndexForQuest(QuestDef questDef, string floorIndex)
		{
			if (questDef.TreeIndex < 0)
			{
				return TreeView.RoomKeyToIndexMap[floorIndex];
			}
			else
			{
				TreeDescriptor td = TreeDescriptors.Trees[questDef.TreeIndex];
				int result = td.FLOORS.Length - td.FLOORS.ToList().IndexOf(floorIndex);
				return result;
			}
		}

		/// <summary>
		/// Example: with a floor price of 4 and state 2, the value is 5, clamped to the range 2 to
		/// 6 for tree 0. A positive MaxStepPrice replaces that upper bound.
		/// </summary>
		public static int GetQuestStepPrice(string key, int state, int treeIndex)
		{
			var questDef = Quests.GetByName(key);
			int fi = GetIntFloorIndexForQuest(questDef, questDef.AlterRoomKey);
			var maxPrice = 6 + treeIndex; // for tree 0 => 6, tree 1 => 7, tree 2 => 8
			if(questDef.MaxStepPrice > 0)
			{
				maxPrice = questDef.MaxStepPrice;
			}
			return Mathf.Clamp(GetPriceByFloor(fi) - 1 + state, 2, maxPrice);
		}

		private void ShowDialogBox()
		{
			DialogBoxView db = TreeView.Instance.TasksView.DialogBox;

			db.Quest = _questDef;
			db.QuestStep = _questStepDef;
			db.Pages = _questStepDef.Dialog.ToArray();

			// Cleared first so that actions from an earlier step do not carry over.
			db.Actions = null;
			if(_questStepDef.Actions != null)
			{
				db.Actions = new System.Collections.Generic.Dictionary<int, System.Action<QuestDef>>(_questStepDef.Actions);
			}

			// On close, the step counter in the current tree's state is advanced and saved. Rooms
			// named in ObjectsToAttach are then re-initialised. The cleared view opens once the
			// quest is done.
			db.Open(() =>
			{
				int state;
				State.StateHolder.Instance.Save.GetCurrentTreeState().QuestStates.TryGetValue(_questKey, out state);
				state++;
				State.StateHolder.Instance.Save.GetCurrentTreeState().QuestStates[_questKey] = state;
				State.StateHolder.Instance.SaveGame();

				if(_questStepDef.ObjectsToAttach != null)
				{
					foreach(string key in _questStepDef.ObjectsToAttach.Keys)
					{
						TreeView.Instance.GetByIndex(TreeView.RoomKeyToIndexMap[key]).Init();
					}
				}

				if(Quests.IsQuestDone(_questKey, 0))
				{
					TreeView.Instance.FloorClearedView.Open(new FloorClearedView.RewardProps()
					{
						skipNewRoomAvailableMsg = true,
						localizeTerm = _questDef.QuestCompleteTerm ?? "Tree/quest_cleared",
						getBigPrize = _questDef.GetBigPrize
					});
				}
			});
		}

		/// <summary>
		/// Called first by every Init method, so each task starts at local z -1 with its scale
		/// reset.
		/// </summary>
		private void InitBase()
		{
			transform.SetLocalZ(-1);
			transform.ResetScale();
		}

		#endregion


    }
}
