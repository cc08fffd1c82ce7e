/*
 * Gives a cell an on/off productive flag; each view refresh shows or removes the cell's
 * "productiveMark" part. The part is built from the cell mechanic node's ProductiveMark prefab.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class ProductiveCellIntMechanic : AbstractCellIntMechanic
    {
        public ProductiveCellIntMechanic(CellController cell) : base(cell)
        {
        }

        protected override void UpdateMechanicView()
        {
            // When BoolValue is false, SimplyRemovePart takes the mark off. When it is true, the
            // mark is placed under the cell at local z -0.2.
            AbstractToken.UpdateTokenPartView(
                Cell.parts, BoolValue,
                "productiveMark", Cell.transform,
                AbstractMechanicNode<CellMechanicNode>.Instance.ProductiveMark,
                AbstractToken.SimplyRemovePart,
                z: -0.2f);
        }

        public override string MechanicKey { get { return "ProductiveCell"; } }
        /// <summary>
        /// Two values means the flag is either off (0) or on (1).
        /// </summary>
        public override int ValuesLimit { get { return 2; } }
    }
}
