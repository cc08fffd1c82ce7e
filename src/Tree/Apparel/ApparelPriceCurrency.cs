/*
 * Currencies in which an apparel item's price can be set.
 */
namespace Tree.Apparel
{
    public enum ApparelPriceCurrency
    {
        Coins, Hints, MetaStars
    }
}
