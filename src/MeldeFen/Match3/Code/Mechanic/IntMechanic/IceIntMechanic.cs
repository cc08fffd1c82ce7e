/*
 * Covers a token with up to three levels of ice. On each view update the ice part is despawned and
 * spawned again from Ices[level - 1] at z -0.3. Each pop lowers the level through CoverPop, using
 * the glass hit and ice debris assets, and adds the token to GoingToPopAttempt.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class IceIntMechanic : AbstractTokenIntMechanic, ICanChangeLevelMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "Ice";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 3;
			}
		}

		public IceIntMechanic(AbstractToken token)
			: base(token)
		{
		}

		protected override void UpdateMechanicView()
		{
			UpdateIceView();
		}

		private void UpdateIceView()
		{
			Dictionary<string, Transform> parts = Token.parts;
			IPool instance = Singleton<M3Core>.Instance.Pool;
			if (parts.ContainsKey("ice"))
			{
				instance.Despawn(parts["ice"]);
				parts.Remove("ice");
			}
			if (IntValue > 0 && !parts.ContainsKey("ice"))
			{
				Transform transform = instance.Spawn(AbstractMechanicNode<IceMechanicNode>.Instance.Ices[IntValue - 1]);
				transform.parent = Token.transform;
				transform.ResetScale();
				transform.localPosition = new Vector3(0f, 0f, -0.3f);
				parts.Add("ice", transform);
			}
		}

		public override bool OnPop()
		{
			bool result = CoverPop(AbstractMechanicNode<IceMechanicNode>.Instance.GlassHit, AbstractMechanicNode<IceMechanicNode>.Instance.DebrisIce);
			// The token is queued even while ice remains, and the result of CoverPop is returned
			// unchanged.
			Singleton<M3Core>.Instance.GoingToPopAttempt.Add(Token);
			return result;
		}

		public override int ContainerLevel()
		{
			return _intValue;
		}
	}
}
