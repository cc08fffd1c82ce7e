/*
 * A 2x2 fixed tray that holds Count items. Its own cell is the anchor, and when it is added to the
 * model, each other visible cell of the square is replaced by a TrayTokenPart that relays pops
 * back to it. Each pop context lowers Count by one, counts one TrayItems target and sends a bug
 * flying to the target view. Up to eight pooled donut sprites, keyed by slot, mirror Count.
 * IntValue is the starting count and is saved as "trayCount".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class TrayToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget, ICanChangeLevelMechanic, IHaveExplicitMinValue
	{
		public TextMeshPro CountText;
		public TrayTokenPart tokenPart;
		public Transform Center;

		private int _intValue = 10;
		/// <summary>
		/// Size of the occupied square, counted from Point towards higher X and Y.
		/// </summary>
		private RectPoint _size = new RectPoint(2, 2);
		private readonly HashSet<TrayTokenPart> _area = new HashSet<TrayTokenPart>();

		private int _count;
		/// <summary>
		/// Maps each donut slot to its spawned transform, so a redraw only spawns or despawns the
		/// difference.
		/// </summary>
		private readonly Dictionary<int, Transform> _donuts = new Dictionary<int, Transform>();

		public PuzzleTargetType PuzzleTargetType
		{
			get { return PuzzleTargetType.TrayItems; }
		}

		// Unity Callbacks

		private void OnEnable()
		{
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
			UpdateForToolbarTileViewEvent += UpdateToolbarTile;
		}

		private void OnDisable()
		{
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
			UpdateForToolbarTileViewEvent -= UpdateToolbarTile;
		}

		/// <summary>
		/// Turns the instance into a toolbar icon: it hides the counter and the front, halves the
		/// background and adds a bug sprite on top of it.
		/// </summary>
		private void UpdateToolbarTile()
		{
			transform.Find("Counter").gameObject.SetActive(false);
			var bgTr = transform.Find("Bg");
			var front = bgTr.Find("Front");
			front.gameObject.SetActive(false);
			bgTr.GetComponent<tk2dBaseSprite>().scale = Vector3.one * 0.5f;
			bgTr.ResetLocalPosition();
			var bugTr = Instantiate(TrayMechanicNode.Instance.TrayBug);
			bugTr.transform.SetParent(bgTr);
			bugTr.transform.ResetLocal();
			bugTr.transform.SetLocalZ(-0.1f);
		}

		private void OnAdded()
		{
			UpdateArea();
		}

		private void OnRemoved()
		{
			UpdateArea(true);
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
				// Count at 1 or less means this pop empties the tray. The context check makes this
				// false once PopImpl has already handled the same context.
				return Count <= 1 && lastTrayTokenPopContext != popContext && IsFree;
			}
		}

		private int Count
		{
			get
			{
				return _count;
			}
			set
			{
				_count = value;
				UpdateTextView();
			}
		}

		public int IntValue
		{
			get
			{
				return _intValue;
			}
			set
			{
				_intValue = value;
				// Changing the capacity pulls Count into 1..IntValue; for example, Count 10
				// becomes 6 when IntValue is set to 6.
				Count = Mathf.Clamp(Count, 1, IntValue);
				UpdateTextView();
			}
		}

		public int ValuesLimit
		{
			get { return int.MaxValue; }
		}

		public int MinValue
		{
			get { return 1; }
		}

		public override void Clear()
		{
			base.Clear();

			Count = IntValue;
		}

        // Methods

        private void UpdateArea(bool onlyClear = false)
		{
			_area.Clear();

			// Walks the square from Point. With the default 2x2 size at (3,4), it visits (3,4),
			// (3,5), (4,4) and (4,5) and skips the anchor itself.
			for (int i = Point.X; i < Point.X + _size.X; i++)
			{
				for (int j = Point.Y; j < Point.Y + _size.Y; j++)
				{
					var p = new RectPoint(i, j);

					if (p == Point)
						continue;

					// Missing or hidden cells get no part, so a tray at the board edge covers
					// fewer cells.
					if (!Core.Cells.ContainsKey(p) || !Core.Cells[p].IsVisible)
						continue;

					// Whatever occupied the cell is removed first; with onlyClear the cells are
					// only emptied, as happens on removal.
					Core.RemoveByPoint(p);

					if (!onlyClear)
					{
						var part = (TrayTokenPart) Core.AddByPoint(p, tokenPart);
						part.Init(this);
						_area.Add(part);
					}
				}
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			// A match next to a free tray adds the tray to the pop set.
			if (IsFree)
			{
				set.Add(this);
			}
		}

		public void PartPop(M3Core.PopContext context)
		{
			PopImpl(context);
		}

		protected override void OnPop()
		{
			PopImpl(popContext);
		}

		private M3Core.PopContext lastTrayTokenPopContext;

		private void PopImpl(M3Core.PopContext context)
		{
			// A tray reached through several parts in one pop is decremented only once for that
			// context.
			if (lastTrayTokenPopContext == context)
				return;

			lastTrayTokenPopContext = context;

			// An empty tray ignores further pops and counts no more targets.
			if (Count <= 0)
				return;

			Count--;
			print("count derc, count: " + Count);
			Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All);
			print("puzzle value inc, value: " + Core.PuzzleValues.GetValue(PuzzleTargetType, TokenColor.All));
			BugFlight();
		}

		private void UpdateTextView()
		{
            CountText.text = Count.ToString();
			DrawDonuts();
		}

	    private void DrawDonuts()
		{
			print("drawing... " + Count);
			// At most eight donuts are shown, however large Count is.
			var countToDraw = Mathf.Clamp(Count, 0, 8);
			var points = new List<int>();

			for (int i = 0; i < countToDraw; i++)
			{
				points.Add(i);
			}

			UpdateItems(points);
		}

		public void UpdateItems(List<int> donutPoints)
		{
			CleanRemovedItems(donutPoints);

			foreach (int donutPoint in donutPoints)
			{
				UpdateItem(donutPoint);
			}
		}

		private void CleanRemovedItems(List<int> donutPoints)
		{
			List<int> pointsToDelete = new List<int>();

			foreach (KeyValuePair<int, Transform> valuePair in _donuts)
			{
				if (donutPoints.Contains(valuePair.Key))
					continue;

				Core.Pool.Despawn(valuePair.Value);
				pointsToDelete.Add(valuePair.Key);

			}

			pointsToDelete.ForEach(pt => _donuts.Remove(pt));
		}

		protected virtual void UpdateItem(int donutPoint)
		{
			if (_donuts.ContainsKey(donutPoint))
				return;

			// Slots fill a 2x2 grid per layer. Slot 5 gives layer 1, row 0 and column 1, and is
			// placed at (Side, 15, -1.1); each layer sits 15 units higher and 0.1 lower in z.
			var index = donutPoint / 4;
			var y = (donutPoint % 4) / 2;
			var x = (donutPoint % 4) % 2;

			var donut = Core.Pool.Spawn(TrayMechanicNode.Instance.TrayBug);
			donut.GetComponent<tk2dBaseSprite>().SetSprite("2by2_Donut" + UnityEngine.Random.Range(1, 5));
			donut.transform.parent = transform;
			donut.transform.localPosition = new Vector3(Core.Side * x, Core.Side * y + 15 * index, -1 - 0.1f * index);

			_donuts.Add(donutPoint, donut);
		}

		public void UpdateTarget()
		{
			M3EditorUtils.UpdateTarget(PuzzleTargetType);
		}

		public bool CanChangeCollectableNumber
		{
			get { return false; }
		}

		public List<RectPoint> AllPoints
		{
			get
			{
				// Lists the anchor point plus the points of its parts, so only cells that received
				// a part are included.
				var points = _area.Select(part => part.Point).ToList();
				points.Add(Point);
				return points;
			}
		}

		protected override void LoadArgsImpl(JsonArgs args)
		{
			if (args != null && !args.ints.IsEmpty())
			{
				// Loading resets Count to the saved capacity, so a loaded tray starts full.
				IntValue = args.ints["trayCount"];
				Count = IntValue;
			}
		}

		public override JsonArgs GetArgs()
		{
			var args = base.GetArgs();

			args.ints.Add("trayCount", IntValue);

			return args;
		}

		private void BugFlight()
		{
			var seq = DOTween.Sequence();

			var outTarget = Core.GetFlightTarget(PuzzleTargetType, TokenColor.All);
			var blowball = Core.Pool.Spawn(TrayMechanicNode.Instance.TrayBug);
			var spawnPos = Center.position;
			// The bug starts at the tray centre but on the target's z.
			spawnPos.z = outTarget.z;
			blowball.position = spawnPos;

			Core.SoundController.Play(BugsMechanicNode.Instance.LidRemovalSound);
			// Despawning in OnKill returns the bug to the pool when the flight tween is killed.
			var tw = FlightTweens.DOBugFlight(blowball, outTarget).OnKill(() => Core.Pool.Despawn(blowball));
			seq.Append(tw);
			var scaleSeq = GetScaleSeq(blowball.GetComponent<tk2dSprite>(), tw);
			seq.Join(scaleSeq);
		}

		public static Sequence GetScaleSeq(tk2dBaseSprite sprite, Tween balloonTweener)
		{
			var initScale = sprite.scale;
			var scaleSeq = DOTween.Sequence();
			// The sprite grows to 1.5 over the first half of the flight and returns to 1 over the
			// second half; OnKill restores the scale it had before.
			scaleSeq.Append(sprite.DOScale(new Vector3(1.5f, 1.5f, 1f), balloonTweener.Duration()/2f).SetEase(Ease.InFlash));
			scaleSeq.Append(sprite.DOScale(Vector3.one, balloonTweener.Duration()/2f).SetEase(Ease.OutFlash));
			scaleSeq.OnKill(() => sprite.scale = initScale);
			return scaleSeq;
		}
	}
}
