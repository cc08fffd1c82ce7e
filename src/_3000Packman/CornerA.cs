/*
 * Trigger half of a Corner that forwards entries to its host, naming itself.
 */
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class CornerA : MonoBehaviour
	{
		public TextMeshPro textPrefab;
		public Corner host;

		void OnTriggerEnter2D(Collider2D other)
		{
			host.OnEnter(this);
		}
	}
}
