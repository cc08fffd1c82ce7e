/*
 * A placeholder cell in a TrayToken's square that forwards everything to its host. A neighbouring
 * pop adds the host to the pop set, the part's own pop locks and pops the host, and removing the
 * part removes the host too. Init must run before any of these, because all of them use _host.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class TrayTokenPart : AbstractToken
	{
		private TrayToken _host;

		public void Init(TrayToken host)
		{
			_host = host;
		}

		// Unity Callbacks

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
			get
			{
				return true;
			}
		}

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		public override bool CanBeRemovedByThisPop
		{
			get
			{
				return false;
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			set.Add(_host);
		}

		protected override void OnPop()
		{
			Core.Lock(new HashSet<AbstractToken>() { _host }, "Lock");
			_host.Pop(popContext, false);
		}
	}
}
