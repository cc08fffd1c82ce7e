using System;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Dividers
{
	/// <summary>
	/// The wall between two cells. The key is the same whichever cell is named first.
	/// </summary>
	public struct DividerKey : IEquatable<DividerKey>
	{
		private readonly RectPoint _a;
		private readonly RectPoint _b;

		public DividerKey(RectPoint p1, RectPoint p2)
		{
			var firstIsLower = p1.X < p2.X || p1.X == p2.X && p1.Y <= p2.Y;
			_a = firstIsLower ? p1 : p2;
			_b = firstIsLower ? p2 : p1;
		}

		public bool Equals(DividerKey other)
		{
			return _a == other._a && _b == other._b;
		}

		public override bool Equals(object obj)
		{
			return obj is DividerKey && Equals((DividerKey)obj);
		}

		public override int GetHashCode()
		{
			return _a.GetHashCode() * 31 ^ _b.GetHashCode();
		}
	}
}
