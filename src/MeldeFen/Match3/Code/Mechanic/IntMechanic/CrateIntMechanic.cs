/*
 * Wraps a token in a crate that has a color and a level, and draws the level with a sprite from
 * the crate node's Crates array. On each view update the current crate part is removed, either
 * with a scale-and-fade tween or at once. When the level is above zero, the prefab for that level
 * is spawned and the color is reapplied through its CratePartsController. Popping lowers the level
 * through CoverPop. When the level falls to zero, the puzzle's crate target is incremented, and a
 * crate on an EmptyToken also takes that token off the board. The color is saved and loaded under
 * the mechanic key.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mock.HelpView;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class CrateIntMechanic : AbstractTokenIntMechanic, ICollectableMechanic, ICanUpdateTarget, ICanChangeLevelMechanic
	{
		private TokenColor _color;

		private CratePartsController _currentPartsController;

		public PuzzleTargetType PuzzleTargetType
		{
			get
			{
				return PuzzleTargetType.Crates;
			}
		}

		public bool CanChangeCollectableNumber
		{
			get
			{
				return false;
			}
		}

		public TokenColor Color
		{
			get
			{
				return _color;
			}
			set
			{
				// Any value at or below All collapses to All, and higher values go through
				// M3Common.ClampColor. Setting the color repaints the live crate part right away.
				if (value > TokenColor.All)
				{
					_color = M3Common.ClampColor(value);
				}
				else
				{
					_color = TokenColor.All;
				}
				UpdateColor();
			}
		}

		public override string MechanicKey
		{
			get
			{
				return "Crate";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				// A colorless crate (All) allows one more value than a colored one: with 3 crate
				// prefabs the limit is 4 for All and 3 otherwise.
				return (Color == TokenColor.All) ? (AbstractMechanicNode<CrateMechanicNode>.Instance.Crates.Length + 1) : AbstractMechanicNode<CrateMechanicNode>.Instance.Crates.Length;
			}
		}

		public CrateIntMechanic(AbstractToken token)
			: base(token)
		{
		}

		public override void FillHelpListImpl(HelpData data)
		{
			data.title = "\u041a\u043e\u0440\u043e\u0431\u043a\u0430";
			data.dictionary.AddRange(new Dictionary<string, string>
			{
				{ "PgUp", "C\u043c\u0435\u043d\u0438\u0442\u044c \u0446\u0432\u0435\u0442+" },
				{ "PgDn", "C\u043c\u0435\u043d\u0438\u0442\u044c \u0446\u0432\u0435\u0442-" }
			});
		}

		protected override void UpdateMechanicView()
		{
			UpdateCrateView(DespawnPartTween);
		}

		protected override void UpdateMechanicViewImmediate()
		{
			UpdateCrateView(DespawnPartNow);
		}

		private void UpdateCrateView(System.Action<Transform> despawnFunc)
		{
			Dictionary<string, Transform> partsDictionary = Token.parts;
			IPool instance = Singleton<M3Core>.Instance.Pool;
			if (partsDictionary.ContainsKey("crate"))
			{
				Transform arg = partsDictionary["crate"];
				despawnFunc(arg);
				partsDictionary.Remove("crate");
			}
			if (IntValue <= 0)
			{
				return;
			}
			// Level n uses Crates[n - 1], so level 1 is the first prefab.
			Transform transform = instance.Spawn(AbstractMechanicNode<CrateMechanicNode>.Instance.Crates[IntValue - 1]);
			transform.parent = Token.transform;
			transform.ResetScale();
			transform.localPosition = new Vector3(0f, 0f, -0.3f);
			partsDictionary.Add("crate", transform);
			tk2dBaseSprite component = transform.Find("Sprite").GetComponent<tk2dBaseSprite>();
			component.SetAlpha(1f);
			Transform transform2 = transform.Find("Bg");
			if (transform2 != null)
			{
				transform2.gameObject.SetActive(true);
			}
			// The controller is cached so that a later change to Color can repaint this part
			// without spawning it again.
			_currentPartsController = transform.GetComponent<CratePartsController>();
			UpdateColor();
		}

		private static void DespawnPartNow(Transform tr)
		{
			Singleton<M3Core>.Instance.Pool.Despawn(tr);
		}

		private static void DespawnPartTween(Transform part)
		{
			Sequence seq = DOTween.Sequence();
			// Detaching the old crate from the token lets it finish its animation while a new
			// crate part is spawned under the same key. The z shift of -1 moves it in depth away
			// from the new part.
			part.parent = null;
			Transform transform = part.Find("Bg");
			if (transform != null)
			{
				transform.gameObject.SetActive(false);
			}
			Vector3 localPosition = part.localPosition;
			localPosition.z -= 1f;
			part.localPosition = localPosition;
			seq.Append(part.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f));
			seq.Append(part.Find("Sprite").GetComponent<tk2dBaseSprite>().DOFade(0f, 0.1f));
			// Despawning is tied to OnKill, so the part returns to the pool when the sequence is
			// killed, which DOTween does on completion under default auto-kill.
			seq.OnKill(delegate
			{
				Singleton<M3Core>.Instance.Pool.Despawn(part);
			});
		}

		public override bool OnPop()
		{
			// The level before the pop is kept so that the target counts only the pop that takes
			// the level from above zero to zero, for example 1 to 0. Later pops at 0 do not count.
			int intValue = IntValue;
			bool result = CoverPop(AbstractMechanicNode<CrateMechanicNode>.Instance.WoodImpact, AbstractMechanicNode<CrateMechanicNode>.Instance.WoodDebris);
			if (IntValue == 0 && Token is EmptyToken)
			{
				Singleton<M3Core>.Instance.GoingToPopAttempt.Remove(Token);
				Singleton<M3Core>.Instance.RemoveByPoint(Token.Point);
			}
			if (intValue > 0 && IntValue == 0)
			{
				Singleton<M3Core>.Instance.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);
			}
			return result;
		}

		public override int ContainerLevel()
		{
			return _intValue;
		}

		public void UpdateTarget()
		{
			M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true, false);
		}

		private void UpdateColor()
		{
			if (_currentPartsController != null)
			{
				_currentPartsController.SetColor(_color);
			}
		}

		public override void SetArgs(JsonArgs args)
		{
			base.SetArgs(args);
			args.mechArgs[MechanicKey] = new Dictionary<string, int>
			{
				{
					"color",
					(int)Color
				}
			};
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			base.LoadArgsInternal(args);
			if (args.mechArgs.ContainsKey(MechanicKey))
			{
				Color = (TokenColor)args.mechArgs[MechanicKey]["color"];
			}
		}
	}
}
