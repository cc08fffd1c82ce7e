namespace MeldeFen.Match3.Token
{
	/// <summary>
	/// Colour of a board piece. All (also None) is 0, the default: any colour, no colour, or no
	/// bobber. The six playable colours follow from 1 in the order of the level palette
	/// (AbstractColorToken.ColorList), so (int)colour - 1 indexes per-colour sprite lists. Empty
	/// never matches and Rainbow is the rainbow piece's own colour. Level files store the number.
	/// </summary>
	public enum TokenColor
	{
		All = 0,
		None = 0,
		Red = 1,
		Green = 2,
		Blue = 3,
		Purple = 4,
		Yellow = 5,
		Orange = 6,
		Empty = 7,
		Rainbow = 8
	}
}
