using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace _3000Packman
{
	/// <summary>
	/// The player token, placed and moved by Grid3000 like any other token.
	/// </summary>
	public class Packman : Token3000
	{
		public void ResetPosition()
		{
			// Snaps to the map position without the Vector3.back offset that Grid3000 applies.
			transform.localPosition = Grid3000.Instance.Map[point];
		}
	}
}
