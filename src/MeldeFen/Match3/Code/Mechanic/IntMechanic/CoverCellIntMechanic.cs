/*
 * Gives a cell a cover level that is drawn as a pooled sprite chosen by that level. Each pop
 * lowers the level by one and asks the treasure controller to reveal the treasure at this cell.
 * The static UpdateCoverView is also used by PathCellIntMechanic: it despawns any old part stored
 * under the key and spawns the prefab for the current level, so prefabs[0] stands for level 1.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Mechanic.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class CoverCellIntMechanic : AbstractCellIntMechanic, ICanChangeLevelMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "CoverCell";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 3;
			}
		}

		public CoverCellIntMechanic(CellController cell)
			: base(cell)
		{
		}

		public override void OnSelectedInToolbar()
		{
			TreasureCellIntMechanicBase.AddGrassButtons(Singleton<M3UIController>.Instance.MechanicTools);
		}

		protected override void UpdateMechanicView()
		{
			UpdateCoverView(Cell, "cover", IntValue, AbstractMechanicNode<TreasureMechanicNode>.Instance.Covers);
		}

		/// <summary>
		/// Returns true whether or not a layer was removed; at level 0 nothing changes and no
		/// reveal is requested.
		/// </summary>
		public override bool OnPop()
		{
			if (IntValue > 0)
			{
				IntValue--;
				Singleton<M3Core>.Instance.TreasureController.RevealTreasure(Cell.Point);
			}
			return true;
		}

		public static void UpdateCoverView(CellController cell, string partKey, int level, Transform[] prefabs, System.Action<Transform> initAction = null)
		{
			Dictionary<string, Transform> parts = cell.parts;
			IPool pool = Singleton<M3Core>.Instance.Pool;
			if (parts.ContainsKey(partKey))
			{
				pool.Despawn(parts[partKey]);
				parts.Remove(partKey);
			}
			// The ContainsKey check always passes after the removal above. Level 2 spawns
			// prefabs[1], so the level must not exceed prefabs.Length.
			if (level > 0 && !parts.ContainsKey(partKey))
			{
				Transform transform = pool.Spawn(prefabs[level - 1]);
				transform.parent = cell.transform;
				transform.ResetScale();
				transform.localPosition = new Vector3(0f, 0f, 0f);
				if (initAction != null)
				{
					initAction(transform);
				}
				parts.Add(partKey, transform);
			}
		}
	}
}
