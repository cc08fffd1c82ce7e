/*
 * A serializable entry linking a SKU or lot key to bonus products and an optional replacement
 * icon.
 */
using System.Collections.Generic;
using UnityEngine;
using View.M3.DLS;

namespace View.Shop
{
    [System.Serializable]
    public class ShopPrizeTuple
    {
        public string sku;
        public List<DLSProduct> products;
        public Transform iconPrefab;
    }
}
