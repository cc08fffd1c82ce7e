/*
 * Hazard that moves in a loop and shows "Ouch!" when something enters its trigger.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class Fly : MonoBehaviour
	{
		public TextMeshPro textPrefab;

		/// <summary>
		/// Moves 230 local units up and back, linearly over 2.2 s each way, looping forever.
		/// </summary>
		public void Init(RectPoint point)
		{
			var sy = transform.localPosition;
			var moveTo = transform.localPosition + Vector3.up * 115 * 2;
			var sequence = DOTween.Sequence();
			sequence.Append(transform.DOLocalMove(moveTo, 2.2f).SetEase(Ease.Linear));
			sequence.Append(transform.DOLocalMove(sy, 2.2f).SetEase(Ease.Linear));
			sequence.SetLoops(-1);
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			print("trigger enter");
			Utils3000.ShowFloatingText("Ouch!", Vector3.back * 5, textPrefab.transform);
		}
	}
}
