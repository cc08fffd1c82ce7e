/*
 * Holds prefabs for goo borders, corners and debris and for the jar, goo and comb tokens. After
 * every completed move it queues one free honey token for activation, and the handler is attached
 * to MoveCompletedEvent only while the component is enabled.
 */
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class GooMechanicNode : MechanicNode<GooMechanicNode>
	{
		[PoolIt(Preload = 25)]
		public Transform[] GooBorders;

		[PoolIt(Preload = 10)]
		public Transform[] GooRightInCorners;

		[PoolIt(Preload = 16)]
		public Transform[] GooOutCorners;

		[PoolIt]
		public Transform Debris;

		[PoolIt(Preload = 20)]
		public AbstractToken JarToken;

		[PoolIt(Preload = 30)]
		public AbstractToken Token;

        [PoolIt]
        public AbstractToken CombToken;

		public GameObject Goo;
        
        public AudioClip Step;

        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private static void OnMoveCompleted(string arg)
        {
            // Only the first free HoneyToken found in tokens.Values is queued per move; if none is
            // free, nothing is added.
            var honey =
                M3Core.Instance.tokens.Values.FirstOrDefault(t => t is HoneyToken && t.IsFree) as HoneyToken;
            if (honey != null)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(honey);
            }
        }
	}
}
