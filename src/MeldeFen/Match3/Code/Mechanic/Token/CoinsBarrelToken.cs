/*
 * Declares the barrel token whose Key is "coins"; all other behaviour comes from
 * AbstractBarrelToken.
 */
namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class CoinsBarrelToken : AbstractBarrelToken
    {
        public override string Key => "coins";
    }
}
