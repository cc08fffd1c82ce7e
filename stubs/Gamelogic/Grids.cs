// Stand-in for Gamelogic Grids (Gamelogic.Grids): rectangular points, grids, world maps and A* path finding.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Grids
{
    /// <summary>An integer point on a rectangular grid; also used as a direction.</summary>
    public struct RectPoint : IEquatable<RectPoint>
    {
        readonly int x, y;
        public RectPoint(int x, int y) { this.x = x; this.y = y; }
        public int X => x;
        public int Y => y;

        public static readonly RectPoint Zero = new RectPoint(0, 0);
        public static readonly RectPoint East = new RectPoint(1, 0);
        public static readonly RectPoint North = new RectPoint(0, 1);
        public static readonly RectPoint West = new RectPoint(-1, 0);
        public static readonly RectPoint South = new RectPoint(0, -1);
        public static readonly RectPoint NorthEast = new RectPoint(1, 1);
        public static readonly RectPoint NorthWest = new RectPoint(-1, 1);
        public static readonly RectPoint SouthWest = new RectPoint(-1, -1);
        public static readonly RectPoint SouthEast = new RectPoint(1, -1);

        // Counter-clockwise, starting east.
        public static readonly PointList<RectPoint> MainDirections = new PointList<RectPoint>(East, North, West, South);
        public static readonly PointList<RectPoint> DiagonalDirections = new PointList<RectPoint>(NorthEast, NorthWest, SouthWest, SouthEast);
        public static readonly PointList<RectPoint> MainAndDiagonalDirections =
            new PointList<RectPoint>(East, NorthEast, North, NorthWest, West, SouthWest, South, SouthEast);

        public static RectPoint operator +(RectPoint a, RectPoint b) => new RectPoint(a.x + b.x, a.y + b.y);
        public static RectPoint operator -(RectPoint a, RectPoint b) => new RectPoint(a.x - b.x, a.y - b.y);
        /// <summary>Component-wise product.</summary>
        public static RectPoint operator *(RectPoint a, RectPoint b) => new RectPoint(a.x * b.x, a.y * b.y);
        public static RectPoint operator *(RectPoint a, int k) => new RectPoint(a.x * k, a.y * k);
        /// <summary>Floor division of each coordinate, so cells of a finer grid map to the coarse cell holding them.</summary>
        public static RectPoint operator /(RectPoint a, int k) => new RectPoint(FloorDiv(a.x, k), FloorDiv(a.y, k));
        public static bool operator ==(RectPoint a, RectPoint b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(RectPoint a, RectPoint b) => !(a == b);

        static int FloorDiv(int a, int b) { int q = a / b; return (a % b != 0 && (a < 0) != (b < 0)) ? q - 1 : q; }

        public RectPoint Negate() => new RectPoint(-x, -y);
        /// <summary>Rotation by 270 degrees counter-clockwise (90 clockwise): North becomes East.</summary>
        public RectPoint Rotate270() => new RectPoint(y, -x);
        /// <summary>Manhattan length: the number of orthogonal steps from the origin.</summary>
        public int Magnitude() => Math.Abs(x) + Math.Abs(y);
        public int DistanceFrom(RectPoint other) => (this - other).Magnitude();
        /// <summary>A bit of its own for each of the nine points with coordinates in -1..1 (each direction and Zero).</summary>
        public int GetInt() => 1 << ((y + 1) * 3 + (x + 1));

        public bool Equals(RectPoint other) => this == other;
        public override bool Equals(object obj) => obj is RectPoint p && this == p;
        public override int GetHashCode() => x * 397 ^ y;
        public override string ToString() => "(" + x + ", " + y + ")";
    }

    /// <summary>A fixed list of points.</summary>
    public class PointList<TPoint> : IEnumerable<TPoint>
    {
        readonly TPoint[] points;
        internal PointList(params TPoint[] points) { this.points = points; }
        public IEnumerator<TPoint> GetEnumerator() => ((IEnumerable<TPoint>)points).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A rectangle of cells at points (0..Width-1, 0..Height-1); enumerates its points row by row from the bottom.</summary>
    public class RectGrid<TCell> : IEnumerable<RectPoint>
    {
        readonly TCell[,] cells;
        internal PointList<RectPoint> neighborDirections = RectPoint.MainDirections;

        RectGrid(int width, int height) { cells = new TCell[width, height]; }
        public static RectGrid<TCell> Rectangle(int width, int height) => new RectGrid<TCell>(width, height);

        public int Width => cells.GetLength(0);
        public int Height => cells.GetLength(1);
        public bool Contains(RectPoint p) => p.X >= 0 && p.X < Width && p.Y >= 0 && p.Y < Height;

        public TCell this[RectPoint p]
        {
            get { return cells[p.X, p.Y]; }
            set { cells[p.X, p.Y] = value; }
        }

        public IEnumerable<TCell> Values { get { foreach (var p in this) yield return this[p]; } }

        /// <summary>Makes the eight surrounding cells neighbours (by default only the four orthogonal ones are).</summary>
        public void SetNeighborsMainAndDiagonals() { neighborDirections = RectPoint.MainAndDiagonalDirections; }

        public IEnumerator<RectPoint> GetEnumerator()
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    yield return new RectPoint(x, y);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Maps grid points to 2D positions and back.</summary>
    public interface IMap<TPoint>
    {
        Vector2 this[TPoint point] { get; }
        TPoint this[Vector2 worldPoint] { get; }
        IMap3D<TPoint> To3DXY() => new XYMap3D<TPoint>(this);
    }

    /// <summary>Maps grid points to 3D positions and back.</summary>
    public interface IMap3D<TPoint>
    {
        Vector3 this[TPoint point] { get; }
        TPoint this[Vector3 worldPoint] { get; }
    }

    /// <summary>Point (x, y) has its centre at (x * width, y * height); a position belongs to the cell whose centre is nearest.</summary>
    public class RectMap : IMap<RectPoint>
    {
        readonly Vector2 cell;
        public RectMap(Vector2 cellDimensions) { cell = cellDimensions; }
        public Vector2 this[RectPoint p] => new Vector2(p.X * cell.x, p.Y * cell.y);
        public RectPoint this[Vector2 v] =>
            new RectPoint((int)Math.Floor(v.x / cell.x + 0.5f), (int)Math.Floor(v.y / cell.y + 0.5f));
        public WindowedMap<RectPoint> WithWindow(Rect window) => new WindowedMap<RectPoint>(this, window);
    }

    /// <summary>A map with a window rectangle that a grid can be aligned in.</summary>
    public class WindowedMap<TPoint>
    {
        readonly IMap<TPoint> map;
        readonly Rect window;
        internal WindowedMap(IMap<TPoint> map, Rect window) { this.map = map; this.window = window; }

        /// <summary>Shifts the map so the block of the grid's cells is centred in the window.</summary>
        public IMap<TPoint> AlignMiddleCenter(IEnumerable<TPoint> grid)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var p in grid)
            {
                var v = map[p];
                minX = Math.Min(minX, v.x); maxX = Math.Max(maxX, v.x);
                minY = Math.Min(minY, v.y); maxY = Math.Max(maxY, v.y);
            }
            // All cells have the same size, so centring their centres centres the cells.
            float cx = window.x + window.width / 2, cy = window.y + window.height / 2;
            return new ShiftedMap<TPoint>(map, new Vector2(cx - (minX + maxX) / 2, cy - (minY + maxY) / 2));
        }
    }

    class ShiftedMap<TPoint> : IMap<TPoint>
    {
        readonly IMap<TPoint> map;
        readonly Vector2 offset;
        public ShiftedMap(IMap<TPoint> map, Vector2 offset) { this.map = map; this.offset = offset; }
        public Vector2 this[TPoint p] { get { var v = map[p]; return new Vector2(v.x + offset.x, v.y + offset.y); } }
        public TPoint this[Vector2 v] => map[new Vector2(v.x - offset.x, v.y - offset.y)];
    }

    /// <summary>A 2D map placed in the XY plane at z = 0; z is ignored going back.</summary>
    class XYMap3D<TPoint> : IMap3D<TPoint>
    {
        readonly IMap<TPoint> map;
        public XYMap3D(IMap<TPoint> map) { this.map = map; }
        public Vector3 this[TPoint p] { get { var v = map[p]; return new Vector3(v.x, v.y, 0); } }
        public TPoint this[Vector3 v] => map[new Vector2(v.x, v.y)];
    }

    public static class Algorithms
    {
        /// <summary>
        /// Shortest path from start to goal over the grid's neighbours (see SetNeighborsMainAndDiagonals), stepping only
        /// into cells that are accessible; the start itself is not tested. Gives the points from start to goal inclusive,
        /// or null when the goal can't be reached.
        /// </summary>
        public static IEnumerable<RectPoint> AStar<TCell>(RectGrid<TCell> grid, RectPoint start, RectPoint goal,
            Func<RectPoint, RectPoint, float> heuristicCostEstimate, Func<TCell, bool> isAccessible,
            Func<RectPoint, RectPoint, float> neighborToNeighborCost)
        {
            var open = new PriorityQueue<RectPoint, float>();
            var cost = new Dictionary<RectPoint, float> { [start] = 0 };
            var cameFrom = new Dictionary<RectPoint, RectPoint>();
            var closed = new HashSet<RectPoint>();
            open.Enqueue(start, heuristicCostEstimate(start, goal));
            while (open.TryDequeue(out var p, out _))
            {
                if (p == goal)
                {
                    var path = new List<RectPoint> { p };
                    while (cameFrom.TryGetValue(p, out p)) path.Add(p);
                    path.Reverse();
                    return path;
                }
                if (!closed.Add(p)) continue;
                foreach (var d in grid.neighborDirections)
                {
                    var n = p + d;
                    if (closed.Contains(n) || !grid.Contains(n) || !isAccessible(grid[n])) continue;
                    float c = cost[p] + neighborToNeighborCost(p, n);
                    if (cost.TryGetValue(n, out var old) && old <= c) continue;
                    cost[n] = c;
                    cameFrom[n] = p;
                    open.Enqueue(n, c + heuristicCostEstimate(n, goal));
                }
            }
            return null;
        }
    }

    public static class GridBuilderUtils
    {
        /// <summary>The screen position as a point in the local space of root (the space its grid's map works in),
        /// through the main camera.</summary>
        public static Vector3 ScreenToWorld(this GameObject root, Vector3 screenPosition)
        {
            return root.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPosition));
        }
    }
}

