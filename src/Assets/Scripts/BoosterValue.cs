namespace AssemblyCSharp
{
    /// <summary>
    /// One booster lot in the shop: how many boosters it gives and its price in coins.
    /// </summary>
    public class BoosterValue
    {
        public readonly int Amount;
        public readonly int Price;

        public BoosterValue(int amount, int price)
        {
            Amount = amount;
            Price = price;
        }
    }
}
