/*
 * A typed list controller for ShopItem entries, with all of its behaviour inherited.
 */
using Items.Common;
using UnityEngine;

namespace View.Shop
{
    public class ShopItems : ItemsController<ShopItem>
    {
    }
}
