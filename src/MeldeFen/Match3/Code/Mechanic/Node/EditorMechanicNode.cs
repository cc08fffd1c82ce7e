/*
 * Holds level editor references: move, color, width and height icons, an eraser, a mark, a pooled
 * border and a win sound.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class EditorMechanicNode : MechanicNode<EditorMechanicNode>
	{
		public GameObject MovesLeftIcon;

		public GameObject ColorsIcon;

		public GameObject WidthIcon;

		public GameObject HeightIcon;
        
        public AudioClip OnWin;

		public GameObject Eraser;

		[PoolIt]
		public Transform Border;
		
		public GameObject Mark;
	}
}
