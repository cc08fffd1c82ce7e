/*
 * List row for a sale product. Init instantiates the given prefab under the child "Center", resets
 * its local position and keeps the copy in Product.
 */
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;
using View.M3.DLS;

namespace View.M3.Items
{
    public class SaleBonusItem : ItemController
    {
        public DLSProduct Product;

        public void Init(DLSProduct dlsProduct)
        {
            Product = Instantiate(dlsProduct, transform.Find("Center"));
            Product.transform.ResetLocalPosition();
        }
    }
}
