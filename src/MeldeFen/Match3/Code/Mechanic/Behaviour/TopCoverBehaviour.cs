/*
 * While enabled, passes each colour-token-popped event from the core to the
 * TopCoverCellIntMechanic of the cell this object is parented to.
 */
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class TopCoverBehaviour : MonoBehaviour
    {
        private void OnEnable()
        {
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent += ColorTokenPopped;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent -= ColorTokenPopped;
        }

        private void ColorTokenPopped(AbstractToken obj)
        {
            if (transform.parent == null)
            {
                return;
            }

            var com = transform.parent.GetComponent<CellController>();
            if (com == null)
            {
                return;
            }

            // GetMechanic<T> uses First, so a parent cell without a TopCoverCellIntMechanic throws
            // here.
            var top = com.GetMechanic<TopCoverCellIntMechanic>();
            top.ColorTokenPopped(obj);
        }
    }
}
