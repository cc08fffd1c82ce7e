/*
 * Switches a crate's sprites between a plain look and a coloured look taken from the collection of
 * ColoredBoxMechanicNode.Instance.Box. The first coloured call remembers Box's plain collection
 * and Board2's position, so a later SetColor(TokenColor.None) can restore both. Board3 is never
 * touched, and parts left null are skipped.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class CratePartsController : MonoBehaviour
    {
        public tk2dSprite Box;
        public tk2dSprite Board1;
        public tk2dSprite Board2;
        public tk2dSprite Board3;

        /// <summary>
        /// Captured from Box on the first coloured call. While it is null, the None branch resets
        /// sprite names but leaves each part on whatever collection it holds.
        /// </summary>
        private tk2dSpriteCollectionData _plainBoxData;
        /// <summary>
        /// Slot 2 holds Board2's local position from before it was moved for the coloured layout.
        /// </summary>
        private Vector3[] _boardsPositions = new Vector3[3];

        public void SetColor(TokenColor color)
        {
            if (color == TokenColor.None)
            {
                if (Box != null)
                {
                    if (_plainBoxData != null)
                        Box.Collection = _plainBoxData;
                    Box.SetSprite("Box");
                }

                if (Board1 != null)
                {
                    if (_plainBoxData != null)
                        Board1.Collection = _plainBoxData;
                    Board1.SetSprite("Board1");
                }

                if (Board2 != null)
                {
                    if (_plainBoxData != null)
                    {
                        // The position is restored only while Board2 is still on a non-plain
                        // collection, so repeated None calls keep its current position.
                        if (Board2.Collection != _plainBoxData)
                            Board2.transform.localPosition = _boardsPositions[2];
                        Board2.Collection = _plainBoxData;
                    }

                    Board2.SetSprite("Board2");
                }

                return;
            }

            if (Box != null)
            {
                if (_plainBoxData == null)
                    _plainBoxData = Box.Collection;
                Box.Collection = ColoredBoxMechanicNode.Instance.Box.Collection;
                Box.SetSprite("ColoredBox_" + color);
            }
            if (Board1 != null)
            {
                var box = ColoredBoxMechanicNode.Instance.Box;
                Board1.Collection = box.Collection;
                Board1.SetSprite("ColoredBox_" + color + "_Board1");
            }

            if (Board2 != null)
            {
                var box = ColoredBoxMechanicNode.Instance.Box;
                // Saving only when the collection changes keeps repeated coloured calls from
                // overwriting the plain position with the coloured offset.
                if (Board2.Collection != box.Collection)
                    _boardsPositions[2] = Board2.transform.localPosition;
                Board2.transform.localPosition = new Vector3(3, 6, -0.002f);
                Board2.Collection = box.Collection;
                Board2.SetSprite("ColoredBox_" + color + "_Board2");
            }
        }
    }
}
