using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Token
{
	/// <summary>
	/// Base for pieces that carry one of the playable colours. Subclasses draw the colour in
	/// UpdateSpriteColor.
	/// </summary>
	public abstract class AbstractColorToken : AbstractToken
	{
		/// <summary>
		/// The playable colours in palette order; a level with n colours uses the first n.
		/// </summary>
		public static readonly List<TokenColor> ColorList = new List<TokenColor>
		{
			TokenColor.Red, TokenColor.Green, TokenColor.Blue, TokenColor.Purple, TokenColor.Yellow, TokenColor.Orange
		};

		protected TokenColor _color;

		public override TokenColor Color {
			get { return _color; }
			set { SimplySetColor(value); }
		}

		/// <summary>
		/// Sets the colour and redraws the sprite; usable on pieces that are not on the board, such
		/// as goal icons.
		/// </summary>
		public void SimplySetColor(TokenColor color)
		{
			_color = color;
			UpdateSpriteColor();
		}

		protected virtual void UpdateSpriteColor()
		{
		}

		/// <summary>
		/// Reports the pop to the core's colour-pop listeners (top covers, the line mode).
		/// </summary>
		protected override void OnPop()
		{
			base.OnPop();
			Core.OnColorTokenPopped(this);
		}

		/// <summary>
		/// A colour of the level palette, picked by the core's colour weights, so colours blocked by
		/// duplicators never come up.
		/// </summary>
		public static TokenColor RandomColor()
		{
			var core = M3Core.Instance;
			return RandomUtils.Random(ColorList.Take(core.colors), core.GetColorWeight);
		}
	}
}
