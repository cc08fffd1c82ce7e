/*
 * Fills the non-anchor cells of a BoomBox square and forwards everything to that box, which Init
 * sets. Neighbour pops add the host to the pop set. Popping the part locks the host and pops it
 * with the part's context. Removing the part from the model removes the host at its point.
 */
using MeldeFen.Match3.Code.Token;
using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class BoomBoxPart : AbstractToken
    {
        /// <summary>
        /// Set by Init right after the part is placed; every handler below dereferences it.
        /// </summary>
        private AbstractToken _host;

        public void Init(AbstractToken host)
        {
            _host = host;
        }

        private void OnEnable()
        {
            OnRemovedFromModelEvent += OnRemoved;
            OnAddedToModelEvent += OnAdded;
        }

        private void OnAdded()
        {
        }

        private void OnRemoved()
        {
            Core.RemoveByPoint(_host.Point);
        }

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemoved;
            OnAddedToModelEvent -= OnAdded;
        }

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return false; }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(_host);
        }

        protected override void OnPop()
        {
            var tokens = new HashSet<AbstractToken>
            {
                _host
            };
            Core.Lock(tokens, "Lock");
            _host.Pop(popContext, false, 0.1f);
        }
    }
}
