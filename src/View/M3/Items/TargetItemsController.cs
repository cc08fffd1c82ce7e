/*
 * Item list controller for TargetItemController rows, with no added behaviour.
 */
using Items.Common;

namespace View.M3.Items
{
    public class TargetItemsController : ItemsController<TargetItemController>
    {
    }
}
