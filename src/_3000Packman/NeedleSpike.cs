/*
 * Spike collider that shows "Ouch!" on each trigger entry and logs the other collider's name.
 */
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class NeedleSpike : MonoBehaviour
	{
		public TextMeshPro textPrefab;

		void OnTriggerEnter2D(Collider2D other)
		{
			print("SPIKE enter " + other.name);
			Utils3000.ShowFloatingText("Ouch!", Vector3.back * 5, textPrefab.transform);
		}

		void OnTriggerExit2D(Collider2D other)
		{
		}

		void OnTriggerStay2D(Collider2D other)
		{
		}
	}
}
