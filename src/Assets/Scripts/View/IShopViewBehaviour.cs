/*
 * Shop view hook asked to refresh resources when the shop closes.
 */
namespace Assets.Scripts.View
{
    public interface IShopViewBehaviour
    {
        void UpdateResourcesOnClose();
    }
}
