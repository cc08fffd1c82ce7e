/*
 * Turning piece built from two CornerA triggers. Entering one queues a swipe in the direction
 * paired with the other trigger on the packman's action stack. That swipe runs when the packman
 * finishes its current move.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
	public class Corner : MonoBehaviour
	{
		public TextMeshPro textPrefab;
		bool isRunning;

		/// <summary>
		/// Expected to hold exactly two CornerA entries, matched by position with directions.
		/// </summary>
		public List<CornerA> list = new List<CornerA>();
		public List<RectPoint> directions = new List<RectPoint>
		{
			RectPoint.East,
			RectPoint.South
		};

		void OnTriggerEnter2D(Collider2D other)
		{
			print("trigger enter");
			Utils3000.ShowFloatingText("Coins +1!", Vector3.back * 5, textPrefab.transform);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// isRunning ignores further entries for 0.5 s. Entering list[0] selects directions[1]
		/// (South), and entering list[1] selects East. A trigger missing from the list gets index
		/// -1, which also selects East.
		/// </summary>
		public void OnEnter(CornerA cornerA)
		{
			if (isRunning)
			{
				return;
			}

			isRunning = true;
			var index = list.IndexOf(cornerA);
			var nextIndex = (index + 1) % 2;
			var seq = DOTween.Sequence().SetDelay(0.5f).AppendCallback(() =>
			{
				isRunning = false;
			});

			var direction = directions[nextIndex];
			print("new direction: " + direction);

			Grid3000.Instance.packmanInst.actions.Push(() =>
			{
				// Splits the direction into an axis and a sign: South (0,-1) becomes vector (0,1),
				// sign -1, with swapXY true.
				Grid3000.Instance.SwipeByX(new RectPoint(Mathf.Abs(direction.X), Mathf.Abs(direction.Y)), (int)Mathf.Sign(direction.X + direction.Y), direction.X == 0);
			});
		}
	}
}
