/*
 * Coloured line bonus whose level runs from 1 up to the subclass's MaxLevel. The level is shown as
 * text, saved together with the colour, and stepped with shift plus and shift minus.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using JetBrains.Annotations;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public abstract class AbstractLineBonus : AbstractColorToken
    {
        public tk2dTextMesh Text;
		public tk2dSprite Symbol;

        public const int MinLevel = 1;
        protected abstract int MaxLevel { get; } 

        private int _level = MinLevel;

        public int Level
        {
            get { return _level; }
            set
            {
                // Every write is clamped. Stepping past MaxLevel or below 1 changes nothing, and a
                // 0 read from a missing key becomes 1.
                _level = Mathf.Clamp(value, MinLevel, MaxLevel);
                Text.text = _level.ToString();
            }
        }

        public override void InitColor(TokenColor? tokenColor, bool forceLoadColor = false) {
			// The passed colour is used only when the core loads colours or the caller forces it,
			// and only if a colour was given; otherwise a random colour is drawn.
			if ((this.Core.loadColors || forceLoadColor) && tokenColor != null) {
				Color = tokenColor.Value;
			} else {
				Color = RandomColor();
			}
		}

        protected override void UpdateSpriteColor()
        {
            var spriteId = SimpleToken.GetSpriteId( sprite, _color );
            sprite.SetSprite( spriteId );
        }

        public override void Clear() {
            base.Clear();
            Level = MinLevel;
        }

        protected override void LoadArgsImpl(JsonArgs args) {
            // Without a "color" entry nothing is loaded, not even the level. With one, a missing
            // "lineBombLevel" reads as 0 and clamps to MinLevel.
            if ( args == null || args.ints.IsEmpty() || !args.ints.ContainsKey("color")) {
                return;
            }
            Color = (TokenColor) args.ints["color"];
            int lineBombLevel;
            args.ints.TryGetValue("lineBombLevel", out lineBombLevel);
            Level = lineBombLevel;
        }

        public override JsonArgs GetArgs() {
            JsonArgs jsonArgs = base.GetArgs();
            jsonArgs.ints.Add("color", (int)Color);
            jsonArgs.ints.Add( "lineBombLevel", Level);
            return jsonArgs;
        }
        
        public override void OnShiftPlus()
        {
            Level++;
        }

        public override void OnShiftMinus()
        {
            Level--;
        }
    }
}
