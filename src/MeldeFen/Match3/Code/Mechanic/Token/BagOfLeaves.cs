/*
 * Implements a fixed 2x2 board object. When added to the model it replaces the tokens on its three
 * other footprint cells with BoomBoxPart copies linked back to it, and it clears those cells again
 * on removal. Each pop context lowers its Level once, down to zero, and the sprite follows the
 * Level. When removed by a pop it bursts: it gathers a BombMatch5 blast around each footprint cell
 * and places up to four two-cell treasures in the free cells. It then sets CoverCell on those
 * cells and lowers the Treasures target by any treasures that did not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token{
	public class BagOfLeaves : AbstractToken, ICanUpdateTarget{
		/// <summary>
		/// Footprint size; area points run from Point up to Point plus size minus one, e.g. Point
		/// (3,4) covers (3,4), (4,4), (3,5) and (4,5).
		/// </summary>
		private readonly RectPoint _size = new RectPoint(2, 2    );
		private readonly HashSet<BoomBoxPart> _area = new HashSet<BoomBoxPart>();
		public BoomBoxPart tokenPart;
		
		
		/// <summary>
		/// Each subscription is paired with a removal in OnDisable; without the pair, handlers
		/// would run twice after a re-enable.
		/// </summary>
		private void OnEnable() {
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
			UpdateForToolbarTileViewEvent += UpdateToolbarTile;
			OnRemovedByPopEvent += RemovedByPop;
		}

		private void OnDisable() {
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
			UpdateForToolbarTileViewEvent -= UpdateToolbarTile;
			OnRemovedByPopEvent -= RemovedByPop;
		}

		private void RemovedByPop() {
			Boom();
		}

		private void UpdateToolbarTile() {
			sprite.scale = Vector3.one * 0.5f;
			sprite.transform.ResetLocalPosition();
		}

		private void OnAdded() {
			UpdateArea();
		}

		private void OnRemoved() {
			UpdateArea(true);
		}
		
		private int _level;
		
		public override bool IsFixed => true;
		public override bool IsInteractive => false;
		public override bool CanBeRemovedByThisPop {
			// PopImpl stores the context it has handled, so the bag cannot be removed in the same
			// pop context that just lowered its Level.
			get { return _level <= 1 && _lastTrayTokenPopContext != popContext && IsFree; }
		}

		public int Level {
			get {
				return _level;
			}
			set {
				_level = value;
				// Level 3 shows BigBag1, 2 shows BigBag2, and both 1 and 0 clamp to BigBag3.
				sprite.SetSprite("BigBag"+Mathf.Clamp(3-Level+1, 1, 3));
			}
		}

		public override void Clear() {
			base.Clear();
			Stack.Clear();
			Level = 3;
		}

		/// <summary>
		/// _area is emptied first; with onlyClear, footprint tokens are removed and nothing is
		/// re-added, so _area stays empty.
		/// </summary>
		private void UpdateArea(bool onlyClear = false) {
			_area.Clear();
			IterateOverAreaPoints(onlyClear, UpdateAreaPoint);
		}

		private void IterateOverAreaPoints(bool onlyClear, Action<bool, int, int> updateAreaPoint) {
			for (int x = Point.X; x < Point.X + _size.X; x++) {
				for (int y = Point.Y; y < Point.Y + _size.Y; y++) {
					updateAreaPoint(onlyClear, x, y);
				}					
			}
		}

		private void UpdateAreaPoint(bool onlyClear, int x, int y) {
			RectPoint currentPoint = new RectPoint(x, y);
			if (currentPoint == Point) {
				 return;
			}
			if (!Core.Cells.ContainsKey(currentPoint) || Core.Cells[currentPoint].IsVisible == false) {
				return;
			}
			Core.RemoveByPoint(currentPoint);
			if (!onlyClear) {
				BoomBoxPart tokenPart =
					(BoomBoxPart) Core.AddByPoint(currentPoint, this.tokenPart);
				tokenPart.Init(this);
				_area.Add(tokenPart);
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set) {
			if (IsFree) {
				set.Add(this);
			}
		}

		private M3Core.PopContext _lastTrayTokenPopContext;
		/// <summary>
		/// Shares PopImpl's per-context guard with OnPop, so any number of hits carrying the same
		/// context lower Level only once.
		/// </summary>
		public void PartPop(M3Core.PopContext context) {
			PopImpl(context);
		}

		protected override void OnPop() {
			PopImpl(popContext);
		}

		private void PopImpl(M3Core.PopContext context) {
			if (_lastTrayTokenPopContext == context) {
				return;
			}
			_lastTrayTokenPopContext = context;
			// Level never drops below zero: 3 becomes 2, and 0 stays 0.
			Level = Mathf.Clamp(Level - 1, 0, int.MaxValue);
		}
		
		/// <summary>
		/// Shared by every bag. A Boom requested while another is running is pushed here instead of
		/// nesting inside BoomImpl; queued entries are popped and boomed after it ends.
		/// </summary>
		private static readonly Stack<BagOfLeaves> Stack = new Stack<BagOfLeaves>();
		private void Boom() {
			if (Stack.Count > 0) {
				Stack.Push(this);
				return;
			}
			Stack.Push(this);
			print("BOOOM!");
			BoomImpl();
			Stack.Pop();
			if (Stack.Count > 0) {
				Stack.Pop().Boom();
			}
		}

		private void BoomImpl() {
			Core.SoundController.Play(CellMechanicNode.Instance
				.SavedBlackieSound);
			
			// Ordered union of the BombMatch5 blast points around all four footprint cells;
			// overlapping points are kept once.
			IEnumerable<RectPoint> bomb5Victims = new OrderedSet<RectPoint>();
			IterateOverAreaPoints(false, (onlyClear, x, y) => {
				((OrderedSet<RectPoint>) bomb5Victims).AddRange(
					BombMatch5.GetVictimsByPivot(new RectPoint(x, y)));
			});
			
			// Deferred query; the ToList below reads it fully before any new treasure is placed.
			IEnumerable<RectPoint> boardTreasurePoints = from cell in Core.Cells.Values
				where cell["TreasureCell"] > 0
				from point in cell.GetMechanic<TreasureCellIntMechanic>().GetTreasurePoints()
				select point;
			
			List<RectPoint> freeSpace = bomb5Victims
				.Where(point => Core.Cells.ContainsKey(point))
				.Select(point => Core.Cells[point])
				.Where(cell => cell.IsVisible && cell["TreasureCell"] == 0
			              && !boardTreasurePoints.Contains(cell.Point))
				.Select(cell => cell.Point)
				.ToList();

			List<RectPoint[]> treasures = new List<RectPoint[]>();
			
			
			List<RectPoint> toTakePoints = new List<RectPoint>(freeSpace);
			List<RectPoint> allDirections = new List<RectPoint>(RectPoint.MainDirections);
			
			// Picks a random free cell, tries the main directions in shuffled order and takes the
			// first free neighbour as the second cell. Stops at four treasures, 50 attempts, or
			// fewer than two cells left.
			for (int i = 0; treasures.Count < 4 && i < 50 && toTakePoints.Count >= 2; i++) {
				RectPoint pointOfFirstCell = toTakePoints.RandomItem();
				allDirections.Shuffle();
				foreach (RectPoint direction in allDirections) {
					RectPoint fromPointOfSecondCell = pointOfFirstCell + direction;
					if (toTakePoints.Contains(fromPointOfSecondCell)) {
						treasures.Add(new[] {pointOfFirstCell, direction});
						toTakePoints.Remove(pointOfFirstCell);
						toTakePoints.Remove(fromPointOfSecondCell);
						break;
					}
				}
			}
			if (treasures.Count < 4) {
				print("Couldn't fit all 4 treasures! " + treasures.Count);
				print("UPDATING TARGET:");
				M3Core core = Singleton<M3Core>.Instance;
				PuzzleTargetInst target = core.targets
					.FirstOrDefault(t => t.Type == PuzzleTargetType.Treasures);
				if (target != null) {
					print("TARGET was: " + target.amount);
					// The shortfall comes off the Treasures target; e.g. 3 placed lowers the
					// amount by 1.
					target.amount -= 4 - treasures.Count;
					print("TARGET now: " + target.amount);
				}
				core.UIController.SetTargetText(core.targets, core.PuzzleValues);
			}

			foreach (RectPoint point in freeSpace) {
				CellController cellController = Core.Cells[point];
				int countFoundInBomb = 0;
				foreach (RectPoint direction in RectPoint.MainDirections) {
					if (bomb5Victims.Contains(point + direction)) {
						countFoundInBomb++;
					}
				}

				// A cell whose four main-direction neighbours all lie in the blast gets CoverCell
				// 2; edge cells get 1.
				int newValue = countFoundInBomb == 4 ? 2 : 1; 
				cellController["CoverCell"] = newValue;
			}

			foreach (RectPoint[] treasure in treasures) {
				AddTreasure(treasure);
			}
		}

		private void AddTreasure(IList<RectPoint> treasure) {
			CellController cell = Core.Cells[treasure[0]];
			cell["TreasureCell"] = 1;
			cell.GetMechanic<TreasureCellIntMechanic>().TreasureDirection =
				Array.IndexOf(TreasureCellIntMechanic.TreasureDirections, treasure[1]) % 4;
		}

		public void UpdateTarget() {
			M3EditorUtils.UpdateTarget(PuzzleTargetType.Treasures, true);
		}

		public bool CanChangeCollectableNumber => false;
	}
}
