/*
 * Collectible that shows "Coins +1!" when something enters its trigger, then hides itself so it
 * fires once.
 */
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class Coin : MonoBehaviour
	{
		public TextMeshPro textPrefab;

		void OnTriggerEnter2D(Collider2D other)
		{
			print("trigger enter");
			Utils3000.ShowFloatingText("Coins +1!", Vector3.back * 5, textPrefab.transform);
			gameObject.SetActive(false);
		}
	}
}
