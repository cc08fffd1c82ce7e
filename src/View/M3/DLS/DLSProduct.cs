/*
 * Base for purchasable items. Init is an optional setup hook and Acquire grants the item.
 */
using UnityEngine;

namespace View.M3.DLS
{
    public abstract class DLSProduct : MonoBehaviour
    {
        public virtual void Init()
        {

        }

        public abstract void Acquire();
    }
}
