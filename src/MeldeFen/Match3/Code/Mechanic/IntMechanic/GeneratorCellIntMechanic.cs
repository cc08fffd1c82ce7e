/*
 * Builds on the teleport cell mechanic to mark a cell as a generator exit for one of three token
 * names picked in the editor. PageUp and PageDown cycle the choice. Each change redraws the mark
 * with a picture of the chosen prefab, passing 0.6 to SetPrettyPicture, and registers a JSON
 * mechanic named after the token plus "Generator" with tFreq 15. While the mechanic is attached,
 * the cell moves to local y -55 on the toolbar tile view event.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class GeneratorCellIntMechanic : TeleportCellIntMechanic
	{
		private List<string> _possibleTokens = new List<string> { "BombMatch4", "BombMatch5", "ConeToken" };

		private int _currentToken;

		public override string MechanicKey
		{
			get
			{
				return "Generator";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public string TokenName
		{
			get
			{
				return _possibleTokens[_currentToken];
			}
		}

		public GeneratorCellIntMechanic(CellController cell)
			: base(cell)
		{
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "generatorExitMark", Cell.transform, AbstractMechanicNode<GeneratorMechanicNode>.Instance.GeneratorMark, AbstractToken.SimplyRemovePart);
			if (BoolValue)
			{
				Transform transform = Cell.parts["generatorExitMark"];
				// Old pictures under Sprite are removed first so that pictures do not pile up when
				// the choice changes.
				transform.Find("Sprite").DestroyChildren();
				M3UIController.SetPrettyPicture(transform.gameObject, Singleton<M3Prefabs>.Instance.GetGOByName(TokenName), 0.6f);
			}
		}

		public void UpdateForToolbarTileView()
		{
			Cell.transform.SetLocalY(-55f);
		}

		public override void Clear()
		{
			base.Clear();
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
		}

		public override void RunOnEditorInsert()
		{
			Singleton<M3Core>.Instance.AddJsonMechanic(TokenName + "Generator", new MeldeFen.Match3.Code.Json.JsonMechanic
			{
				Values = new Dictionary<string, int> { { "tFreq", 15 } }
			});
		}

		public override void OnPageUp()
		{
			_currentToken = (_currentToken + 1) % _possibleTokens.Count;
			UpdateMechanicView();
			RunOnEditorInsert();
		}

		public override void OnPageDown()
		{
			// Adding Count before the modulo keeps the index non-negative: from 0 with three
			// names, (0 - 1 + 3) % 3 = 2.
			_currentToken = (_currentToken - 1 + _possibleTokens.Count) % _possibleTokens.Count;
			UpdateMechanicView();
			RunOnEditorInsert();
		}
	}
}
