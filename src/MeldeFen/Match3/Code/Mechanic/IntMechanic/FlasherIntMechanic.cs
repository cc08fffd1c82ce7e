/*
 * Attaches a flasher part to a token, switched in the editor between levels 0 and 1. Turning it
 * on, or inserting it, registers a Flasher JSON mechanic with freq 5. The part is spawned once
 * while the level is positive, receives its host token through its FlasherBehaviour, and is
 * removed at zero.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.JsonMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class FlasherIntMechanic : AbstractTokenIntMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "Flasher";
			}
		}

		public FlasherIntMechanic(AbstractToken token)
			: base(token)
		{
		}

		public override void Toggle()
		{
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

		public override void RunOnEditorInsert()
		{
			TryInit();
		}

		private static void TryInit()
		{
			Singleton<M3Core>.Instance.AddJsonMechanic("Flasher", new FlasherJsonMechanic
			{
				Values = new System.Collections.Generic.Dictionary<string, int> { { "freq", 5 } }
			});
		}

		protected override void UpdateMechanicView()
		{
			System.Action<Transform> initAction = delegate(Transform tr)
			{
				// HostToken becomes null when the token is not a SimpleToken, because the cast
				// uses as.
				tr.GetComponent<FlasherBehaviour>().HostToken = Token as SimpleToken;
			};
			System.Func<Transform> prefabGetter = () => AbstractMechanicNode<FlasherMechanicNode>.Instance.Flasher.transform;
			LazyUpdatePart(prefabGetter, initAction, "flasher");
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
			string key = MechanicKey + "Level";
			// The level is read only from the ints entry MechanicKey + "Level", here
			// "FlasherLevel", and only for a colored token or an EmptyToken; otherwise the level
			// keeps its current value. The field is assigned directly instead of going through the
			// IntValue property.
			if (args.ints.ContainsKey(key) && (Token.Color != 0 || Token is EmptyToken))
			{
				_intValue = args.ints[key];
			}
		}
	}
}
