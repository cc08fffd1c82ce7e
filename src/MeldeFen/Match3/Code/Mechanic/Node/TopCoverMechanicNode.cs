/*
 * Registers the cover prefab for pooling and answers whether a grid point is covered through a
 * static set that all instances share.
 */
using System.Collections.Generic;
using System.Linq;


using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using Gamelogic.Grids;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TopCoverMechanicNode : MechanicNode<TopCoverMechanicNode>
    {
        [PoolIt]
        public Transform Cover;

        public static bool IsUnderCover(RectPoint point)
        {
            // Plain membership test; a point counts as covered only if something added it to
            // coveredPoints.
            return coveredPoints.Contains(point);
        }
        /// <summary>
        /// Static and public, so the set lives across all instances; this class itself never adds
        /// or removes entries.
        /// </summary>
        public static HashSet<RectPoint> coveredPoints = new HashSet<RectPoint>();
    }
}
