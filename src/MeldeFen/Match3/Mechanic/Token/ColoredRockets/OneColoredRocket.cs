using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Mechanic.Token.ColoredRockets
{
	/// <summary>
	/// One rocket of a smart rocket pack, pooled by SmartRocketPackMechanicNode. It flies along the
	/// board plane, nose first.
	/// </summary>
	public class OneColoredRocket : MonoBehaviour
	{
		/// <summary>
		/// Turns to the target and flies there in local board coordinates.
		/// </summary>
		public Tweener Fly(Vector3 start, Vector3 end, float duration)
		{
			transform.localPosition = start;
			var direction = end - start;
			transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
			return transform.DOLocalMove(end, duration).SetEase(Ease.InQuad);
		}
	}
}
