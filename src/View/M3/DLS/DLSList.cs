/*
 * Bundles several products. Init instantiates each listed prefab as a child, stacked downward, and
 * Acquire calls Acquire on each entry of the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace View.M3.DLS
{
    public class DLSList : DLSProduct
    {
        public List<DLSProduct> list;

        public override void Init()
        {
            int i = 0;

            foreach (var item in list)
            {
                var newItem = Instantiate(item, transform, false);

                // Each copy sits 200 units below the previous one at z = -3; for example, the
                // third copy lands at y = -400.
                newItem.transform.localPosition = Vector3.back * 3 + Vector3.down * 200f * i++;
            }
        }

        public override void Acquire()
        {
            foreach (var dlsProduct in list)
            {
                dlsProduct.Acquire();
            }
        }
    }
}
