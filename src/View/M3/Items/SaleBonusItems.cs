/*
 * Item list controller for SaleBonusItem rows, with no added behaviour.
 */
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;
using View.M3.DLS;

namespace View.M3.Items
{
    public class SaleBonusItems : ItemsController<SaleBonusItem>
    {
    }
}
