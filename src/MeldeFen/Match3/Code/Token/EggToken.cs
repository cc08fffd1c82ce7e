/*
 * Collectable egg that no pop removes. While enabled, it keeps Core.EggCounter in step with the
 * model, adding one when it is placed and subtracting one when it is removed. Selecting it in the
 * toolbar adds two mechanic tools that change the egg count by +1 and -1.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;

namespace MeldeFen.Match3.Code.Token
{
	public class EggToken : AbstractToken, ICollectableMechanic
    {
		public EggToken() { }

		public override bool CanBeRemovedByThisPop
		{
			get { return false; }
		}

		private void OnEnable()
		{
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
		}

		private void OnDisable()
		{
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
		}

		private void OnRemoved()
		{
			Core.EggCounter--;
		}

		private void OnAdded()
		{
			Core.EggCounter++;
		}
		
		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.Eggs; }
		}

		public override void OnSelectedInToolbar()
		{
			var tools = Gamelogic.Extensions.Singleton<M3UIController>.Instance.MechanicTools;

			tools.AddOne().Init("Яйцо +1", () => Gamelogic.Extensions.Singleton<M3UIController>.Instance.ChangeEggs(1));
			tools.AddOne().Init("Яйцо -1", () => Gamelogic.Extensions.Singleton<M3UIController>.Instance.ChangeEggs(-1));
		}
	}
}
