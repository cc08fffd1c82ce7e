/*
 * Static fields that handlers use as binding paths inside lambda expressions, such as () =>
 * LevelsView.IsVisible, rather than reading their values.
 */
namespace Assets.Scripts.View
{
    public class LevelsView {
        public static object IsVisible;
        public static object Click;
        public static object Back;
        public static object PackName;
        public static object OpenShop;
        public static object Hints;
        public static object Coins;
        public static object IsShopCounterVisible;
        public static object ShopCounterText;
    }
}
