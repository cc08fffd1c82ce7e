/*
 * Barrel token that differs from its base only by returning the key "crystal".
 */
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class CrystalTreasureToken : AbstractBarrelToken
	{
		public CrystalTreasureToken() { }

		public override string Key
		{
			get { return "crystal"; }
		}
	}
}
