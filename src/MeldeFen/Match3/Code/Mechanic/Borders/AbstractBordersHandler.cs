/*
 * Keeps the border pieces around one grid point in step with its neighbours. UpdateBorders works
 * out the needed pieces from where HasBorderWith reports borders on the sides and diagonals,
 * spawns missing ones from the core pool under the owning transform, and despawns stale ones.
 * Subclasses decide what counts as a border and supply the prefab arrays. A piece id is 4 × row +
 * direction, where row selects Arrays[0], [1] or [2] and direction is an index into Directions.
 */
using System.Linq;
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public abstract class AbstractBordersHandler
    {
        private M3Core _m3Core;
        private readonly Dictionary<int, Transform> _snowBorders = new Dictionary<int, Transform>();
        private readonly Transform _transform;
        /// <summary>
        /// The order is South, East, North, West, so direction i and direction (i + 1) % 4 are
        /// adjacent sides, and their sum points at the diagonal between them.
        /// </summary>
        private static readonly RectPoint[] Directions = {RectPoint.South, RectPoint.East, RectPoint.North, RectPoint.West};

        protected abstract bool CanHaveBorders { get; }

        protected abstract RectPoint Point { get; }

        protected abstract bool HasBorderWith(RectPoint point);

        protected abstract Transform[][] Arrays { get; }

        protected AbstractBordersHandler(Transform transform)
        {
            _transform = transform;
        }

        protected M3Core Core
        {
            get { return _m3Core ?? (_m3Core = M3Core.Instance); }
        }

        public void UpdateBorders()
        {
            if (!CanHaveBorders)
            {
                if (_snowBorders.Count > 0)
                {
                    foreach (var kvp in _snowBorders.Values)
                    {
                        Core.Pool.Despawn(kvp);
                    }
                }

                _snowBorders.Clear();
                return;
            }
            var listToAdd = new HashSet<int>();
            var isBorder = new bool[4];
            var isTangent = new bool[4];
            for (int i = 0; i < Directions.Length; i++)
            {
                RectPoint nextPoint = Point + Directions[i];
                // The diagonal neighbour between side i and the next side; for example, i = 0
                // gives Point + South + East.
                RectPoint nextPoint2 = nextPoint + Directions[(i + 1) % 4];
                if (HasBorderWith(nextPoint))
                {
                    isBorder[i] = true;
                    listToAdd.Add(i);
                }

                if (!HasBorderWith(nextPoint2))
                {
                    isTangent[i] = true;
                }
            }

            for (int i = 0; i < 4; i++)
            {
                // Id 4 + i marks two adjacent bordered sides; for example, South and East give id
                // 4.
                if (isBorder[i] && isBorder[(i + 1)%4])
                {
                    listToAdd.Add(4 + i);
                }
            }

            // Id 8 + i marks a border on side i, with no border on the next side or on the
            // diagonal between them. For example, a border only on South with a same-kind
            // South-East diagonal adds ids 0 and 8.
            for (int i = 0; i < 4; i++)
            {
                if (isBorder[i] && !isBorder[(i + 1)%4] && isTangent[i])
                    listToAdd.Add(8 + i);
            }

            foreach (int i in listToAdd)
            {
                if (!_snowBorders.ContainsKey(i))
                {
                    AddSnowPart(i, GetSnowPartByIndex(i));
                }
            }

            var forRemove = new List<int>();

            foreach (KeyValuePair<int, Transform> kvp in _snowBorders)
            {
                if (!listToAdd.Contains(kvp.Key))
                {
                    forRemove.Add(kvp.Key);
                }
            }

            foreach (int id in forRemove)
            {
                Core.Pool.Despawn(_snowBorders[id]);
                _snowBorders.Remove(id);
            }
        }

        private void AddSnowPart(int index, Transform prefab)
        {
            Transform t = Core.Pool.Spawn(prefab);
            t.transform.parent = _transform;
            t.localPosition = new Vector3(0, 0, 0);
            // Keeps the sign of each axis from the prefab, so mirrored pieces stay mirrored, while
            // the size becomes 1.
            t.localScale = new Vector3(Mathf.Sign(t.localScale.x), Mathf.Sign(t.localScale.y), 1);
            _snowBorders.Add(index, t);
        }

        private Transform GetSnowPartByIndex(int index)
        {
            int i = index%4;
            int j = index/4;
            return Arrays[j][i];
        }
    }
}
