/*
 * Declares a shop bonus item type and its list controller, adding nothing to their bases.
 */
using Items.Common;

namespace View.Shop
{
	public class ShopBonusItem : ItemController
	{

	}

	public class ShopBonusItems : ItemsController<ShopBonusItem>
	{

	}
}
