/*
 * Turns touch input on a classic match-3 board into swaps, taps, bomb activations and booster
 * actions, and runs the idle hint cycle and autoplay. OnDown starts a gesture, OnDrag and AddPoint
 * collect at most two cells and call DoSwap once two are held, and OnUp handles taps, double-taps,
 * short flicks and the pickaxe and glove modes. OnFixedUpdate arms a wait sequence, which calls
 * ScanForPossibleMoves; that in turn shakes a hint move, hints a bomb, or reshuffles. The gesture
 * fields, glove selection fields and the two hint sequences are shared across these calls. The
 * class also supplies the core with board settings, token factories, bomb creation rules and pop
 * delays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Code.Tutorial;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using Application = UnityEngine.Application;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code.Control
{
	public class ClassicM3Control : IControl, ITouchHandler
	{
		private readonly M3Core _m3Core;

		/// <summary>
		/// Cells of the current gesture: the start cell, then the swap target. It never holds more
		/// than two, because reaching two triggers DoSwap.
		/// </summary>
		private readonly List<RectPoint> _points = new List<RectPoint>();
		/// <summary>
		/// Set once a swap is made or refused with a shake, so the rest of the gesture is ignored
		/// until the next OnDown.
		/// </summary>
		private bool _doneSwap;
		/// <summary>
		/// Together with _prevPoint, this remembers the last plain tap so OnUp can detect a
		/// double-tap.
		/// </summary>
		private long _lastUpTicks;
		private RectPoint _prevPoint;
		private Vector3 _startPosition;
		private RectPoint _startPoint;

		/// <summary>
		/// Tokens moved by the hint animation; StopHintAnimation puts them back in place.
		/// </summary>
		private readonly List<AbstractToken> _shakingList = new List<AbstractToken>();
		/// <summary>
		/// Pending delay before a hint scan, or null when none is armed; OnFixedUpdate re-arms only
		/// while it is null.
		/// </summary>
		private Sequence _waitingForShakeSeq;
		private float _waitingForShakeInterval = 1f;
		/// <summary>
		/// Looping hint animation; its OnKill handler sets this back to null.
		/// </summary>
		private Sequence _shakingSeq;

		private readonly TutorialController _tutorialController = new TutorialController();
		private ClassicM3MechanicNode _mechanicNode;

		/// <summary>
		/// Glove booster state: the first picked token, its cell, and the neighbour cells it may be
		/// swapped with.
		/// </summary>
		private AbstractToken _gloveSelected;
		private CellController _gloveSelectedCell;
		private List<CellController> _gloveSelectedCells;

		/// <summary>
		/// Last ScanFor2 result, read later by the delayed hint callback.
		/// </summary>
		private M3Scanner.ScannerResult _set;

		public ClassicM3Control(M3Core m3Core)
		{
			_m3Core = m3Core;
		}

		/// <summary>
		/// Input is ignored while the player is out of actions, the puzzle is complete, or tokens
		/// are waiting to activate. Otherwise any hint wait or hint shake is cancelled and a fresh
		/// gesture starts at this cell.
		/// </summary>
		public void OnDown(RectPoint point, Vector3 position)
		{
			if (_m3Core.IsOutOfActions())
			{
				return;
			}

			if (_m3Core.PuzzleValues.IsComplete)
			{
				return;
			}

			if (_m3Core.ReadyToActivateTokens.Count > 0)
			{
				return;
			}

			StopWaitingForHint();
			StopHintAnimation();

			_doneSwap = false;
			_points.Clear();
			AddPoint(point);
			_startPosition = position;
			_startPoint = point;
		}

		public void OnDrag(RectPoint point)
		{
			if (_m3Core.PuzzleValues.IsComplete)
			{
				return;
			}

			if (_m3Core.ReadyToActivateTokens.Count > 0)
			{
				return;
			}

			if (_doneSwap)
			{
				return;
			}

			// A cell more than one step from the start is ignored rather than refused. For
			// example, from (2,2) a fast drag that first reports (2,4) does nothing, and (2,3) can
			// still be taken later.
			if (_points.Contains(point))
			{
				return;
			}

			if (_points.Count == 1 && _points[0].DistanceFrom(point) > 1)
			{
				return;
			}

			// While the pickaxe view is open, drags add nothing; the pickaxe acts on release in
			// OnUp.
			if (_m3Core.UIController.IsPopViewOpen)
			{
				return;
			}

			AddPoint(point);
		}

		public void OnUp(RectPoint point, Vector3 position)
		{
			if (_m3Core.PuzzleValues.IsComplete)
			{
				return;
			}

			if (_m3Core.ReadyToActivateTokens.Count > 0)
			{
				return;
			}

			// The pickaxe applies only when release lands on the same cell as the press.
			if (_m3Core.UIController.IsPopViewOpen && point.Equals(_startPoint))
			{
				ApplyPickaxeBooster(point);
				return;
			}

			// Glove flow: the first tap selects a token and highlights the allowed neighbours, and
			// a tap on one of those neighbours swaps the two. A tap on another selectable cell
			// restarts the selection, and an unusable cell ends glove mode.
			if (_m3Core.UIController.IsGloveViewOpen && point.Equals(_startPoint))
			{
				CellController cell;
				_m3Core.Cells.TryGetValue(point, out cell);

				if (cell == null || !CanSelectForGlove(cell))
				{
					OnGloveComplete();
					return;
				}

				if (_gloveSelected == null)
				{
					SelectTokenWithGlove(cell);
					return;
				}

				if (_gloveSelectedCells.Any(x => x.Point == point))
				{
					GloveTrySwap(point);
					return;
				}

				if (CanSelectForGlove(cell))
				{
					// Passing false clears the old highlights but skips OnGlovePopComplete, so
					// glove mode stays open for the new selection.
					OnGloveComplete(false);
					SelectTokenWithGlove(cell);
					return;
				}
				else
				{
					OnGloveComplete();
					return;
				}
			}

			// Screen-space movement from press to release, measured as start minus end.
			var diff = _startPosition - position;
			// This branch runs only if the gesture never reached a second cell. More than 10 units
			// of travel counts as a flick: a press at (100,100) released at (100,120) gives diff
			// (0,-20), magnitude 20.
			if (!_doneSwap && _points.Count == 1 && _points[0].Equals(point))
			{
				if (diff.magnitude > 10)
				{
					TrySwapByGesture(point, diff);
				}
				else
				{
					// Milliseconds since the previous plain tap. A second tap on the same cell
					// within 250 ms fires the bomb; anything else just selects the cell.
					var delta = (DateTime.Now.Ticks - _lastUpTicks) / TimeSpan.TicksPerMillisecond;
					if (delta < 250 && _startPoint.Equals(point) && _startPoint.Equals(_prevPoint))
					{
						ActivateBombByDoubleClick(point);
					}
					else
					{
						_m3Core.Select(point);
					}

					// This is recorded in both branches, so a third quick tap is measured against
					// the double-tap.
					_lastUpTicks = DateTime.Now.Ticks;
					_prevPoint = point;
				}
			}
		}

		/// <summary>
		/// Highlights, through StartOnNeighbours, only the neighbours that are selectable and have
		/// no divider in between. It keeps the returned list, which OnUp searches for the second
		/// tap and OnGloveComplete uses to stop the tweens.
		/// </summary>
		private void SelectTokenWithGlove(CellController cell)
		{
			_gloveSelected = GloveSelectToken(cell.Point);
			_gloveSelectedCell = cell;
			_gloveSelectedCells = cell.StartOnNeighbours(
				n =>
				{
					n.StartGloveSelectionTween();
				},
				nc => CanSelectForGlove(nc) && !CellDividersMechanicNode.IsThereBorderBetween(_gloveSelected.Point, nc.Point));
			_gloveSelected.IsSelected = true;
		}

		/// <summary>
		/// A cell qualifies only if it has a token that is neither fixed nor non-interactive.
		/// </summary>
		private static bool CanSelectForGlove(CellController cell)
		{
			return cell.Token != null && !cell.Token.IsFixed && cell.Token.IsInteractive;
		}

		/// <summary>
		/// The swap goes through ButterflyToken.SimplySwap with the butterfly node's Whoosh, not
		/// through _m3Core.SwapTokens, and glove mode ends right after.
		/// </summary>
		private void GloveTrySwap(RectPoint point)
		{
			var firstToken = _gloveSelected;
			var lastToken = _m3Core.tokens[point];

			ButterflyToken.SimplySwap(firstToken, lastToken, AbstractMechanicNode<ButterflyMechanicNode>.Instance.Token.Whoosh);
			OnGloveComplete();
		}

		/// <summary>
		/// Each step is null-guarded, so this can run when nothing was selected. The cell list is
		/// cleared in place rather than set to null.
		/// </summary>
		public void OnGloveComplete(bool callUIController = true)
		{
			if (_gloveSelectedCells != null)
				foreach (var cell in _gloveSelectedCells)
				{
					cell.StopGloveSelectionTween();
				}

			if (_gloveSelectedCell != null)
				_gloveSelectedCell.IsInGameSelected = false;

			if (_gloveSelected != null)
				_gloveSelected.IsSelected = false;

			if (callUIController)
			{
				_m3Core.UIController.OnGlovePopComplete();
			}

			_gloveSelected = null;
			_gloveSelectedCell = null;

			if (_gloveSelectedCells != null)
				_gloveSelectedCells.Clear();
		}

		private AbstractToken GloveSelectToken(RectPoint point)
		{
			return _m3Core.tokens[point];
		}

		/// <summary>
		/// The pop set is the tapped cell plus, if it holds a normal bomb, that bomb's victims. The
		/// tokens are locked now and popped only when PopByPickaxe invokes the callback.
		/// </summary>
		private void ApplyPickaxeBooster(RectPoint point)
		{
			var points = new OrderedSet<RectPoint> { point };
			if (_m3Core.tokens.ContainsKey(point) && _m3Core.tokens[point].IsNormalBomb)
			{
				points.AddRange(_m3Core.tokens[point].SelectVictims());
			}

			var tokens = _m3Core.Lock(_m3Core.GetBombReadyTokensByPoints(points));
			_m3Core.UIController.PopByPickaxe(point, () =>
			{
				_m3Core.PopTokens(new M3Core.PopContext
				{
					points = points,
					tokens = tokens,
					affectNeighbours = true,
					byPickaxe = true
				});

				_m3Core.UIController.OnPopComplete();
			});
		}

		/// <summary>
		/// The first call records the start cell. The second call checks the target and either
		/// swaps, or refuses with a shake or by ending glove mode.
		/// </summary>
		private void AddPoint(RectPoint point)
		{
			if (_m3Core.UIController.IsGloveViewOpen && _points.Count == 0)
			{
				if (_m3Core.IsNoCellOrHidden(point) || !_m3Core.IsAllowedPoint(point))
				{
					OnGloveComplete();
					return;
				}
			}

			// If the start cell is not allowed, the gesture stays empty, so a later drag event may
			// start it from another cell.
			if (_points.Count == 0 && !_m3Core.IsAllowedPoint(point))
			{
				return;
			}

			// A target that is missing, hidden, not allowed or behind a divider is refused.
			if (_points.Count == 1 &&
				(_m3Core.IsNoCellOrHidden(point) || !_m3Core.IsAllowedPoint(point) ||
				 CellDividersMechanicNode.IsThereBorderBetween(_points[0], point)))
			{
				if (_m3Core.UIController.IsGloveViewOpen)
				{
					OnGloveComplete();
					return;
				}

				CantGoShake(point);
				return;
			}

			AbstractToken token;
			_m3Core.tokens.TryGetValue(point, out token);

			// A target whose token is moving, is non-interactive, or sits under a cover is
			// refused.
			if (_points.Count == 1 && ((token != null && (token.IsMoving || !token.IsInteractive)) || TopCoverMechanicNode.IsUnderCover(point)))
			{
				CantGoShake(point);
				return;
			}

			// An empty target cell is accepted as the second point; that makes the count 2, so the
			// next check is skipped.
			if (_points.Count == 1 && token == null)
			{
				_points.Add(point);
			}

			// With no points yet, this adds the start cell only if its token is present, still and
			// interactive. With one point, it adds an occupied target that passed the checks
			// above.
			if (_points.Count < 2 && token != null && !token.IsMoving && token.IsInteractive)
			{
				_points.Add(point);
			}

			if (_points.Count == 2)
			{
				DoSwap();
			}
		}

		/// <summary>
		/// Shakes the start token toward the refused cell, using the offset point minus start, then
		/// closes the gesture.
		/// </summary>
		private void CantGoShake(RectPoint point)
		{
			if (_points.Count == 0) return;

			AbstractToken token;
			_m3Core.tokens.TryGetValue(_points[0], out token);

			if (token != null)
			{
				token.CantGoShake(point - _points[0]);
			}

			_doneSwap = true;
		}

		private void DoSwap()
		{
			_m3Core.SwapTokens(_points);
			_doneSwap = true;
		}

		/// <summary>
		/// After completion any non-moving token may be used; before that it must be interactive.
		/// Only normal bombs fire, which counts as a step and raises the swap event with the bomb
		/// as both sides.
		/// </summary>
		public void ActivateBombByDoubleClick(RectPoint point)
		{
			StopWaitingForHint();
			StopHintAnimation();

			var token = _m3Core.PuzzleValues.IsComplete
				? _m3Core.GetNotMovingToken(point)
				: _m3Core.GetInteractiveToken(point);
			if (token != null && token.IsNormalBomb)
			{
				var points = token.SelectVictims();
				_m3Core.PopTokens(new M3Core.PopContext
				{
					host = token,
					points = points,
					tokens = _m3Core.Lock(_m3Core.GetBombReadyTokensByPoints(points)),
					affectNeighbours = false,
					byPlayer = true
				});
				_m3Core.IncStep();
				_m3Core.CallOnSwapEvent(token, token);
			}
		}

		/// <summary>
		/// The dominant axis picks the row of Directions and Functions: |x|&gt;|y| gives 1,
		/// horizontal. Both entries are tried, and only the one whose sign test passes adds a
		/// point. Example: diff (0,-20) gives row 0; y&lt;0 matches entry 0, so the target is
		/// point+North.
		/// </summary>
		private void TrySwapByGesture(RectPoint point, Vector3 diff)
		{
			var dirIndex = Mathf.Abs(diff.x) > Mathf.Abs(diff.y) ? 1 : 0;

			for (var mainIndex = 0; mainIndex < Functions.Length; mainIndex++)
			{
				TrySwapOneByGesture(diff, point, dirIndex, mainIndex);
			}
		}

		public void TrySwapOneByGesture(Vector3 diff, RectPoint point, int dirIndex, int mainIndex)
		{
			var directions = Directions[dirIndex];
			var functions = Functions[dirIndex];

			if (functions[mainIndex](diff))
			{
				var newPoint = point + directions[mainIndex];
				AddPoint(newPoint);
			}
		}

		/// <summary>
		/// Runs a silent shuffle only when ScanFor2 finds no move and FindActiveBomb finds nothing.
		/// </summary>
		public void EnsureMoveAvailable()
		{
			var set = _m3Core.Scanner.ScanFor2();
			if (set == null)
			{
				var token = FindActiveBomb();
				if (token == null)
				{
					MonoBehaviour.print("RUN Silent Shuffle");
					_m3Core.Reshuffle(SilentShuffleController.Instance);
				}
			}
		}

		/// <summary>
		/// Prefers an interactive bomb that can explode, falling back to a rainbow beside another
		/// rainbow. FindDoubleRainbow runs in either case.
		/// </summary>
		public AbstractToken FindActiveBomb()
		{
			var bomb = _m3Core.tokens.Values.FirstOrDefault(t => t.IsBomb && t.IsInteractive && t.CanExplode);
			var doubleRainbow = FindDoubleRainbow();
			return bomb != null ? bomb : doubleRainbow;
		}

		/// <summary>
		/// Returns the first rainbow with a rainbow neighbour in any main direction, or null.
		/// </summary>
		private AbstractToken FindDoubleRainbow()
		{
			var tokens = _m3Core.tokens.Values.OfType<RainbowToken>();
			foreach (var token in tokens)
			{
				foreach (var direction in RectPoint.MainDirections)
				{
					AbstractToken neighbour;
					_m3Core.tokens.TryGetValue(token.Point + direction, out neighbour);
					if (neighbour is RainbowToken)
					{
						return token;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adds plus/minus rows to M3UIView.Items that change board width, height, colour count,
		/// steps and collectable count through M3UIController.
		/// </summary>
		public void AddMockupUIItems()
		{
			var binding = EasySingleton<EasyBinding>.Instance;

			binding.AddItem<object, M3UIViewItem>(() => M3UIView.Items, new M3UIViewItem
			{
				Title = "Ширина",
				OnPlus = () => Singleton<M3UIController>.Instance.ChangeW(1),
				OnMinus = () => Singleton<M3UIController>.Instance.ChangeW(-1),
			});

			binding.AddItem<object, M3UIViewItem>(() => M3UIView.Items, new M3UIViewItem
			{
				Title = "Высота",
				OnPlus = () => Singleton<M3UIController>.Instance.ChangeH(1),
				OnMinus = () => Singleton<M3UIController>.Instance.ChangeH(-1),
			});

			binding.AddItem<object, M3UIViewItem>(() => M3UIView.Items, new M3UIViewItem
			{
				Title = "Цвета",
				OnPlus = () => Singleton<M3UIController>.Instance.ChangeColors(1),
				OnMinus = () => Singleton<M3UIController>.Instance.ChangeColors(-1),
			});

			binding.AddItem<object, M3UIViewItem>(() => M3UIView.Items, new M3UIViewItem
			{
				Title = "Ходы",
				OnPlus = () => Singleton<M3UIController>.Instance.ChangeSteps(1),
				OnMinus = () => Singleton<M3UIController>.Instance.ChangeSteps(-1),
			});

			binding.AddItem<object, M3UIViewItem>(() => M3UIView.Items, new M3UIViewItem
			{
				Title = "Сколько",
				OnPlus = () => Singleton<M3UIController>.Instance.ChangeCollectableNumber(1),
				OnMinus = () => Singleton<M3UIController>.Instance.ChangeCollectableNumber(-1),
			});
		}

		/// <summary>
		/// Pops may affect every neighbour in this mode.
		/// </summary>
		public bool CanAffectOnPop(RectPoint point, RectPoint direction)
		{
			return true;
		}

		public void OnLoadUIMockup()
		{
			Singleton<M3UIController>.Instance.UpdateColorBonusText();
		}

		public void UpdateRainbowView()
		{
			_m3Core.UIController.SetRainbowValue(_m3Core.currentRainbowValue, _m3Core.maxRainbowValue);
		}

		public NewPuzzleJson CreateEmptyPuzzle()
		{
			return new NewPuzzleJson {width = 9, height = 9};
		}

		public int[] GetSpriteIds(tk2dBaseSprite sprite)
		{
			return new[]
			{
				sprite.GetSpriteIdByName("NewTokenRed"),
				sprite.GetSpriteIdByName("NewTokenGreen"),
				sprite.GetSpriteIdByName("NewTokenBlue"),
				sprite.GetSpriteIdByName("NewTokenPurple"),
				sprite.GetSpriteIdByName("NewTokenYellow"),
				sprite.GetSpriteIdByName("NewTokenOrange")
			};
		}

		public string[] GetTileNames()
		{
			return new[] {"GoldCell2", "SilverCell2"};
		}

		/// <summary>
		/// Shifted one unit along -z from the rainbow UI item's position.
		/// </summary>
		public Vector3 GetRainbowBonusTarget()
		{
			return _m3Core.UIController.GetRainbowUIItem().position + Vector3.back;
		}

		/// <summary>
		/// Skipped while tokens move or a wait is already armed. After _waitingForShakeInterval the
		/// field is cleared before scanning, so OnFixedUpdate can arm the next wait.
		/// </summary>
		public void SetUpWaitingForShake()
		{
			if (_m3Core.movingTokens.Count > 0) return;
			if (_waitingForShakeSeq != null) return;
			_waitingForShakeSeq = DOTween.Sequence();
			_waitingForShakeSeq.AppendInterval(_waitingForShakeInterval);
			_waitingForShakeSeq.AppendCallback(() =>
			{
				_waitingForShakeSeq = null;
				ScanForPossibleMoves();
			});
		}

		/// <summary>
		/// Maps a token name to a factory. Each lambda reads its node singleton when called, not
		/// when this dictionary is built.
		/// </summary>
		private readonly Dictionary<string, Func<AbstractToken>> _tokenMakers = new Dictionary<string, Func<AbstractToken>>
		{
			{ "BombMatch4", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch4 },
			{ "BombMatch5", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch5 },

			{ "BombMatch6", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch6 },
			{ "BombMatch7", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch7 },

			{ "RainbowToken", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.RainbowToken },

			{ "ButterflyToken", () => AbstractMechanicNode<ButterflyMechanicNode>.Instance.Token },
			{ "SmartRocketPackToken", () => AbstractMechanicNode<SmartRocketPackMechanicNode>.Instance.Token },
			{ "ColoredTractorToken", () => AbstractMechanicNode<ColoredTractorMechanicNode>.Instance.Token },
			{ "BugsJarToken", () => AbstractMechanicNode<BugsMechanicNode>.Instance.Token },
			{ "JamJarToken", () => AbstractMechanicNode<JamJarMechanicNode>.Instance.Token },
			{ "MysterySackToken", () => AbstractMechanicNode<MysterySackMechanicNode>.Instance.Token },
			{ "TrayToken", () => AbstractMechanicNode<TrayMechanicNode>.Instance.Token },
			{ "ColorMatchToken", () => AbstractMechanicNode<ColorMatchMechanicNode>.Instance.Token },

			{ "IceCubeToken", () => AbstractMechanicNode<IceCubeMechanicNode>.Instance.Token },
			{ "SculptureToken", () => AbstractMechanicNode<SculptureMechanicNode>.Instance.Token },

			{ "DogToken", () => AbstractMechanicNode<DogPathMechanicNode>.Instance.DogToken },
			{ "DogBoneToken", () => AbstractMechanicNode<DogPathMechanicNode>.Instance.DogBoneToken },
			{ "DogTreatToken", () => AbstractMechanicNode<DogPathMechanicNode>.Instance.DogTreatToken },

			{ "BoomBox", () => AbstractMechanicNode<BoomBoxMechanicNode>.Instance.Token },

			{ "BagOfLeaves", () => AbstractMechanicNode<BagOfLeavesMechanicNode>.Instance.Token },
			{ "GrassToken", () => AbstractMechanicNode<GrassMechanicNode>.Instance.GrassToken }
		};

		/// <summary>
		/// When a move exists, the hint plays after a further 4 s, about 5 s of idleness counting
		/// the 1 s wait. The token at _set.one shakes toward _set.direction, and the rest of the
		/// list, minus its first entry, joins in. With no move, an active bomb is hinted; otherwise
		/// the board reshuffles with effects.
		/// </summary>
		public void ScanForPossibleMoves()
		{
			if (!_m3Core.allowChecks) return;
			if (_m3Core.movingTokens.Count > 0) return;

			_set = _m3Core.Scanner.ScanFor2();
			if (_set != null)
			{
				_waitingForShakeSeq = DOTween.Sequence();
				_waitingForShakeSeq.AppendInterval(4f);
				_waitingForShakeSeq.AppendCallback(() =>
				{
					_waitingForShakeSeq = null;
					AbstractToken token;
					// The token is looked up again at callback time, and the hint is dropped if
					// that cell is empty or anything is moving.
					_m3Core.tokens.TryGetValue(_set.one, out token);

					if (token == null)
						return;

					if (_m3Core.movingTokens.Count > 0)
					{
						return;
					}

					ShakeInDirection(token, _set.direction, _set.list.Skip(1));
				});
			}
			else
			{
				var token = FindActiveBomb();
				if (token == null)
				{
					_m3Core.Reshuffle(FxShuffleController.Instance);
				}
				else
				{
					ShakeBomb(token);
				}
			}
		}

		/// <summary>
		/// Hints a bomb by stopping any shake and selecting its cell.
		/// </summary>
		public void ShakeBomb(AbstractToken bomb)
		{
			StopHintAnimation();
			_m3Core.Select(bomb.Point);
		}

		/// <summary>
		/// Kill(false) stops without jumping to the end, and the tokens' positions are reset
		/// explicitly.
		/// </summary>
		public void StopHintAnimation()
		{
			if (_shakingSeq == null) return;

			_shakingSeq.Kill(false);
			foreach (var token in _shakingList)
			{
				token.ResetTokenPosition();
			}
			_shakingList.Clear();
		}

		public void NextMove()
		{
			AutoPlayUtils.NextMoveImpl();
		}

		/// <summary>
		/// Scales the token to 1.1 while moving it 25 units toward the direction, then swings it
		/// between 50 and 25 four times at 0.2 s each while the other tokens' shakes join in. It
		/// then returns, rests 1.5 s, and loops until killed. For direction (1,0) the offsets are
		/// (25,0,-1) and (50,0,-1). All targets come from localPosition as it is when the sequence
		/// is built.
		/// </summary>
		private void ShakeInDirection(AbstractToken token, RectPoint direction, IEnumerable<AbstractToken> list)
		{
			StopHintAnimation();
			_shakingSeq = DOTween.Sequence();
			_shakingSeq.OnKill(() => { _shakingSeq = null; });
			var tr = token.transform;
			token.StopSelectionTween();
			_shakingList.Add(token);
			_shakingSeq.AppendCallback(() => tr.SetLocalZ(-1f));
			_shakingSeq.Append(tr.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.8f));
			var firstPos = direction * 25;
			var secondPos = direction * 50;
			var vectorFirst = new Vector3(firstPos.X, firstPos.Y, -1f);
			var vectorSecond = new Vector3(secondPos.X, secondPos.Y, -1f);
			_shakingSeq.Join(tr.DOLocalMove(tr.localPosition + vectorFirst, 0.4f));

			var smallSeq = DOTween.Sequence();
			smallSeq.Append(tr.DOLocalMove(tr.localPosition + vectorSecond, 0.2f));
			smallSeq.Append(tr.DOLocalMove(tr.localPosition + vectorFirst, 0.2f));
			smallSeq.Append(tr.DOLocalMove(tr.localPosition + vectorSecond, 0.2f));
			smallSeq.Append(tr.DOLocalMove(tr.localPosition + vectorFirst, 0.2f));
			_shakingSeq.Append(smallSeq);

			foreach (var tk in list)
			{
				_shakingSeq.Join(tk.Shake(_shakingList));
			}

			_shakingSeq.Append(tr.DOLocalMove(tr.localPosition, 0.4f));
			_shakingSeq.Join(tr.DOScale(new Vector3(1f, 1f, 1f), 0.4f));
			_shakingSeq.AppendCallback(() => tr.SetLocalZ(0f));
			_shakingSeq.AppendInterval(1.5f);
			_shakingSeq.SetLoops(-1);
		}

		/// <summary>
		/// Indexed [axis][entry] in step with Functions: row 0 is vertical, row 1 horizontal.
		/// </summary>
		private static readonly RectPoint[][] Directions =
		{
			new[] {RectPoint.North, RectPoint.South},
			new[] {RectPoint.East, RectPoint.West}
		};

		/// <summary>
		/// Sign tests on start minus release, so y&lt;0 means the finger moved up and maps to
		/// North.
		/// </summary>
		private static readonly Func<Vector3, bool>[][] Functions =
		{
			new Func<Vector3, bool>[]
			{
				value => value.y < 0,
				value => value.y > 0
			},
			new Func<Vector3, bool>[]
			{
				value => value.x < 0,
				value => value.x > 0
			}
		};

		public void StopWaitingForHint()
		{
			if (_waitingForShakeSeq == null) return;
			_waitingForShakeSeq.Kill(false);
			_waitingForShakeSeq = null;
		}

		/// <summary>
		/// Arms the hint wait only when hints are enabled, Zen mode is off, no hint is pending or
		/// playing, nothing moves and the puzzle is unfinished.
		/// </summary>
		public void OnFixedUpdate()
		{
			if (!_m3Core.disableWaitingForShake && !_m3Core.ZenMode)
			{
				if (_waitingForShakeSeq == null && _shakingSeq == null && _m3Core.movingTokens.Count == 0
				    && !_m3Core.PuzzleValues.IsComplete)
				{
					SetUpWaitingForShake();
				}
			}

			// Slow autoplay proceeds only while nothing moves, and even then this method never
			// calls NextMove for it. Autoplay also stops once the rainbow value reaches its
			// maximum.
			bool enableAutoPlay = !AutoPlayUtils.slowAutoPlay || _m3Core.movingTokens.Count == 0;
			if (_m3Core.autoPlay && _m3Core.currentRainbowValue < _m3Core.maxRainbowValue && enableAutoPlay)
			{
				if (_m3Core.PuzzleValues.IsComplete || _m3Core.PuzzleValues.IsFailed)
				{
					// On completion or failure the next puzzle loads. autoPlay stays on and the
					// app keeps running in the background, so the autoplay run continues
					// unattended.
					LoadNext();

					MonoBehaviour.print("autoPlay done. steps used: " + _m3Core.currentStep);
					_set = null;
					_m3Core.autoPlay = true;
					Application.runInBackground = true;
				}
				else
				{
					if (!AutoPlayUtils.slowAutoPlay)
						NextMove();
				}
			}
		}

		private void LoadNext()
		{
			_m3Core.EditorUtils.LoadNext();
		}

		private void Restart()
		{
			_m3Core.EditorUtils.LoadPuzzle(_m3Core.puzzleName);
		}

		/// <summary>
		/// Clamps the match size to 4..7 bomb names: 9 tokens give BombMatch7. _mechanicNode must
		/// already be set by OnPuzzleLoaded for the sound. The bomb is locked if collateral bombs
		/// exist.
		/// </summary>
		public AbstractBomb CreateBomb(List<AbstractToken> list, [CanBeNull] AbstractToken host, List<AbstractToken> collateralBombs)
		{
			var bonusCount = list.Count >= 7 ? 7 : list.Count;
			_m3Core.RemoveTokenFromModel(host.Point);
			_m3Core.SoundController.Play(_mechanicNode.CreateBonusSound);

			var bomb = (AbstractBomb)_m3Core.AddByPoint(host.Point, Singleton<M3Prefabs>.Instance.GetTokenByName("BombMatch" + bonusCount), null);
			if (collateralBombs.Count > 0)
			{
				bomb.IsBombLocked = true;
			}
			bomb.ShowAppearenceFx();
			return bomb;
		}

		/// <summary>
		/// Requires at least 4 tokens, an unfinished puzzle, and a host that is absent or not a
		/// bomb, gun, tractor or boom box.
		/// </summary>
		public bool IsCreatesBomb(List<AbstractToken> list, [CanBeNull] AbstractToken host)
		{
			return list.Count >= 4 && (host == null || !host.IsBomb) && !_m3Core.PuzzleValues.IsComplete && !(host is GunToken) && !(host is ColoredTractorToken) && !(host is BoomBox);
		}

		/// <summary>
		/// Always runs 20 passes. Each pass recolours every colour token in a 3-match at random,
		/// which can create new matches that later passes handle; some may remain after the last
		/// pass. keepFixedColors skips fixed-colour cells and dirty tokens.
		/// </summary>
		public void RemoveMatchesBy3(bool keepFixedColors = false)
		{
			for (var attempt = 0; attempt < 20; attempt++)
			{
				var set = _m3Core.Scanner.ScanFor3(_m3Core.tokens.Values.OfType<AbstractColorToken>().Select(token => (AbstractToken)token).ToList());
				foreach (var token in set)
				{
					if (keepFixedColors)
					{
						if (_m3Core.Cells[token.Point]["FixedColorCell"] > 0 || token["Dirt"] > 0)
							continue;
					}

					var colorToken = token as AbstractColorToken;
					if (colorToken != null)
					{
						colorToken.Color = AbstractColorToken.RandomColor();
					}
				}
			}
		}

		/// <summary>
		/// Same bomb test as FindActiveBomb, but double rainbows are not counted.
		/// </summary>
		public bool IsGoodBoard()
		{
			return _m3Core.Scanner.ScanFor2() != null || _m3Core.tokens.Values.FirstOrDefault(t => t.IsBomb && t.IsInteractive && t.CanExplode) != null;
		}

		/// <summary>
		/// Copying and clearing the queue first means tokens queued during TryPop wait for the next
		/// call instead of altering the loop.
		/// </summary>
		public void Update_Pop()
		{
			if (!_m3Core.allowMatch3) return;
			if (_m3Core.GoingToPopAttempt.Count > 0)
			{
				var tokens = _m3Core.GoingToPopAttempt.ToList();
				_m3Core.GoingToPopAttempt.Clear();
				foreach (var token in tokens)
				{
					_m3Core.TryPop(_m3Core.Scanner.ScanFor3(token));
				}
			}
		}

		/// <summary>
		/// Delay grows with distance from the source: 0.05 per step for a double rainbow, and 0.1
		/// for bombs, guns and tractors. Three steps from a bomb gives 0.3; other sources give 0.
		/// </summary>
		public float GetDelayToToken(AbstractToken t1, AbstractToken t2, M3Core.PopContext ctx)
		{
			if (t1 == null) return 0;
			if (ctx != null && ctx.isDoubleRainbow)
			{
				return t1.Point.DistanceFrom(t2.Point) * 0.05f;
			}
			return (t1.IsNormalBomb || t1 is GunToken || t1 is ColoredTractorToken) ? t1.Point.DistanceFrom(t2.Point) * 0.1f : 0f;
		}

		public void Clear()
		{
			_m3Core.autoPlay = false;
			_tutorialController.Clear();
			_m3Core.UIController.SetSteps(0, 0);
			UpdateRainbowView();
		}

		public void ResetCheck()
		{
		}

		public string FolderName
		{
			get { return "M3Puzzles"; }
		}

		public IEnumerable<KeyValuePair<string, System.Func<AbstractToken>>> TokenMakers
		{
			get { return _tokenMakers; }
		}

		private const string NodesFolderName = "Mechanics";
		public string NodesFolder
		{
			get { return NodesFolderName; }
		}

		/// <summary>
		/// Fixed value of 115 returned to the core.
		/// </summary>
		public int Side
		{
			get { return 115; }
		}

		/// <summary>
		/// Must run before CreateBomb, which reads _mechanicNode.
		/// </summary>
		public void OnPuzzleLoaded()
		{
			_mechanicNode = AbstractMechanicNode<ClassicM3MechanicNode>.Instance;
			_tutorialController.Start();
			UpdateRainbowView();
		}

		public void OnTokenSelected(RectPoint point, bool value)
		{
			CellController cell;
			_m3Core.Cells.TryGetValue(point, out cell);
			if (cell != null)
			{
				cell.IsInGameSelected = value;
			}
		}

		/// <summary>
		/// If free bombs remain, they detonate, but only once the puzzle is complete. Otherwise
		/// unused steps go to the piggy bank: with 30 max and 22 used, 8 are added, flying from the
		/// steps counter.
		/// </summary>
		public void ClearBombsOnWin()
		{
			var countBombLeft = _m3Core.tokens.Values.Count(t => t.IsBomb && t.IsFree);
			_m3Core.PiggyBankController.Show();

			if (countBombLeft > 0)
			{
				TryFinalDetonate();
			}
			else
			{
				_m3Core.PuzzleValues.AllBombsCleared = true;
				_m3Core.PiggyBankController.Increment(_m3Core.UIController.GetStepsTarget().position + Vector3.back,
					_m3Core.maxSteps - _m3Core.currentStep, _m3Core.PiggyBankController.FinalizePiggy);
			}
		}

		private void TryFinalDetonate()
		{
			if (!_m3Core.PuzzleValues.IsComplete) return;
			_m3Core.EditorUtils.FinalDetonate();
		}
	}
}
