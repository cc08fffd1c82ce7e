/*
 * Colour token drawn as a rhomb sprite of its colour. When popped, it queues the dog path mechanic
 * node for activation and increments it. Being added to or removed from the model makes M3Gravity
 * recompute the weight for this type name.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class DogTreatToken : AbstractColorToken
    {
        public DogTreatToken() { }

		protected override void UpdateSpriteColor()
		{
			sprite.SetSprite("RhombToken" + _color);
		}

		public override void Init(M3Core _m3Core)
		{
			base.Init(_m3Core);
			// Default settings for this type: tFreq 10 and maxOnField 3.
			Core.AddJsonMechanic(GetType().Name, new Json.JsonMechanic { Values = new Dictionary<string, int> { { "tFreq", 10 }, { "maxOnField", 3 } } });
		}

		public override bool CanAffectNeighbours
		{
			get { return true; }
		}

		public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false)
		{
			// A given colour is used only when it is non-null and colours are loaded or forced;
			// otherwise a random colour is picked.
			Color = (Core.loadColors || forceLoadColor) && tokenColor != null ? tokenColor.Value : AbstractColorToken.RandomColor();
		}

		protected override void OnPop()
		{
			base.OnPop();
			Core.ReadyToActivateTokens.Add(DogPathMechanicNode.Instance);
			DogPathMechanicNode.Instance.Inc();
		}

		private void OnEnable()
		{
			// The handlers are subscribed only while the object is enabled, so a disabled instance
			// does not trigger weight updates.
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
		}

		private void OnDisable()
		{
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
		}

		private void OnRemoved()
		{
			M3Gravity.UpdateWeightOf(GetType().Name);
		}

		private void OnAdded()
		{
			M3Gravity.UpdateWeightOf(GetType().Name);
		}
    }
}
