/*
 * Spike trap that, when triggered, extends after a delay, stays out for one second, then retracts.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class Needle : MonoBehaviour
	{
		public GameObject activeState;
		public TextMeshPro textPrefab;
		public float delay = 0.5f;

		void OnTriggerEnter2D(Collider2D other)
		{
			print("trigger enter");
			// Only an already-extended spike hurts; every entry still starts a new extend cycle.
			if (activeState.activeSelf)
			{
				Utils3000.ShowFloatingText("Ouch!", Vector3.back * 5, textPrefab.transform);
			}
			SetActive();
		}

		void SetActive()
		{
			// Repeated entries start overlapping sequences, each with its own on and off calls.
			var seq = DOTween.Sequence();
			seq.SetDelay(delay);
			seq.AppendCallback(() =>
			{
				activeState.SetActive(true);
			});
			seq.AppendInterval(1);
			seq.AppendCallback(() =>
			{
				activeState.SetActive(false);
			});
		}
	}
}
