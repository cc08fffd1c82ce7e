/*
 * Adds a fixator of up to three levels to a token. It is drawn as separate parts from the Fixators
 * array and removed either with a scale tween or at once.
 */
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class FixatorIntMechanic : AbstractTokenIntMechanic, ICanChangeLevelMechanic
	{
		public override string MechanicKey
		{
			get
			{
				return "Fixator";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 3;
			}
		}

		public FixatorIntMechanic(AbstractToken token)
			: base(token)
		{
		}

		protected override void UpdateMechanicView()
		{
			UpdateFixatorView(Token.DespawnPartWithScaleTween);
		}

		protected override void UpdateMechanicViewImmediate()
		{
			UpdateFixatorView(Token.DespawnPartNow);
		}

		private void UpdateFixatorView(System.Action<Transform> despawnFunc)
		{
			Token.UpdateSeparatePartsView(_intValue, "fixator", AbstractMechanicNode<FixatorMechanicNode>.Instance.Fixators, despawnFunc);
		}

		/// <summary>
		/// Each pop at a positive level plays the chain hit sound, lowers the level through Hit and
		/// shows debris. Once the level reaches zero, the token is queued in GoingToPopAttempt. The
		/// method returns true when the level was already zero or the token is a SnowToken.
		/// </summary>
		public override bool OnPop()
		{
			if (IntValue <= 0)
			{
				return true;
			}
			Singleton<M3Core>.Instance.SoundController.Play(AbstractMechanicNode<FixatorMechanicNode>.Instance.ChainHit);
			Hit();
			Token.ShowDebrisTween(AbstractMechanicNode<FixatorMechanicNode>.Instance.ChainDebris);
			if (IntValue == 0)
			{
				Singleton<M3Core>.Instance.GoingToPopAttempt.Add(Token);
			}
			return Token is SnowToken;
		}

		public override int ContainerLevel()
		{
			return _intValue;
		}
	}
}
