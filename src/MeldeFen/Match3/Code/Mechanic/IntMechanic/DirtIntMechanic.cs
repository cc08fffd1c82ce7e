/*
 * Puts a dirt overlay on a token, switched in the editor between levels 0 and 1. Switching it on,
 * or inserting it in the editor, registers a Dirt JSON mechanic with freq 5 in the core. The view
 * is built lazily: the dirt part is spawned once while the level is positive and removed at zero.
 * At level 1 its sprite is set to "Dirt" plus the token color. Loading restores the level and, for
 * level 1, the token's color from the puzzle's token list.
 */
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.JsonMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class DirtIntMechanic : AbstractTokenIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "Dirt";
			}
		}

		public DirtIntMechanic(AbstractToken token)
			: base(token)
		{
		}

		public override void Toggle()
		{
			// Cycles 0 to 1 to 0; a higher value wraps through the modulo, so 2 becomes 1.
			IntValue = (IntValue + 1) % 2;
			OnChangeInEditor();
			Singleton<M3Core>.Instance.UIController.OnChange();
		}

		private void OnChangeInEditor()
		{
			if (IntValue > 0)
			{
				TryInit();
			}
		}

		private static void TryInit()
		{
			Singleton<M3Core>.Instance.AddJsonMechanic("Dirt", new DirtJsonMechanic
			{
				Values = new Dictionary<string, int> { { "freq", 5 } }
			});
		}

		public override void RunOnEditorInsert()
		{
			TryInit();
		}

		protected override void UpdateMechanicView()
		{
			LazyUpdatePart(() => AbstractMechanicNode<DirtMechanicNode>.Instance.Dirt, delegate
			{
			}, "dirt");
			// With color 0 the sprite is left as it was spawned.
			if (IntValue == 1 && Token.Color != 0)
			{
				Token.parts["dirt"].GetComponentInChildren<tk2dSprite>().SetSprite("Dirt" + Token.Color);
			}
		}

		private void LazyUpdatePart(System.Func<Transform> prefabGetter, System.Action<Transform> initAction, string partKey)
		{
			IPool instance = Singleton<M3Core>.Instance.Pool;
			if (IntValue <= 0)
			{
				AbstractToken.SimplyRemovePart(Token.parts, partKey, instance);
			}
			else
			{
				// An existing part is kept as it is, so initAction runs only when a part is first
				// spawned.
				if (Token.parts.ContainsKey(partKey))
				{
					return;
				}
				Transform transform = instance.Spawn(prefabGetter());
				transform.gameObject.SetActive(true);
				transform.parent = Token.transform;
				transform.ResetScale();
				transform.localPosition = new Vector3(0f, 0f, -0.101f);
				Token.parts.Add(partKey, transform);
				if (initAction != null)
				{
					initAction(transform);
				}
			}
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			// The entry under MechanicKey with a "level" key must be present, because indexing a
			// missing key throws.
			IntValue = args.mechArgs[MechanicKey]["level"];
			if (IntValue != 1)
			{
				return;
			}
			M3Core instance = Singleton<M3Core>.Instance;
			if (Token != null)
			{
				// The color is restored from the puzzle's token entry at the same x and y, and
				// UpdateMechanicView uses it to pick the dirt sprite.
				JsonToken jsonToken = instance.Puzzle.tokens.Find((JsonToken t) => t.x.Equals(Token.Point.X) && t.y.Equals(Token.Point.Y));
				if (jsonToken != null)
				{
					Token.Color = (TokenColor)jsonToken.color;
				}
			}
		}

		public override void SetArgs(JsonArgs args)
		{
			// A level of 0 writes nothing, so a token without dirt leaves no Dirt entry in the
			// saved args.
			if (IntValue != 0)
			{
				args.mechArgs[MechanicKey] = new Dictionary<string, int>();
				args.mechArgs[MechanicKey]["level"] = IntValue;
			}
		}
	}
}
