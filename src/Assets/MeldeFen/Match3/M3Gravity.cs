/*
 * Simulates gravity on the match-3 board: tokens fall straight down into gaps, slide diagonally
 * into empty cells that nothing above can fill, and new tokens are spawned above column tops or
 * pulled through teleporters. Two per-column flag dictionaries drive the work. NextSimulationStep
 * or FallDownColumns sets them, and each UpdateColumn(x) call runs the falling scan and then the
 * sliding scan for a flagged column. Every move updates the core's token model at once and
 * animates afterward; a finished move re-flags its column, so gaps fill over repeated UpdateColumn
 * passes. Clear must run first, since it creates the moving-count observer and seeds the
 * per-column keys that UpdateColumn reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using MeldeFen;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

#pragma warning disable 169
#pragma warning disable 414

namespace Assets.MeldeFen.Match3
{
    public class M3Gravity
    {
        /// <summary>
        /// Index 0 is SouthWest and 1 is SouthEast; SlideColumnDiagonally pairs each index with the
        /// same index of a cell's DiagCells, and (i + 1) % 2 picks the opposite side.
        /// </summary>
        public static readonly RectPoint[] DiagDirections = { RectPoint.SouthWest, RectPoint.SouthEast };

        private static readonly RectPoint DownMovementDirection = RectPoint.South;

        /// <summary>
        /// Candidate names for a randomly spawned token; they are also the keys filled into the
        /// weight cache, so GetTokenWeight is only asked about these.
        /// </summary>
        private static readonly List<string> TokenTypes = new List<string>()
        {
            "SimpleToken",
            "ConeToken",
            "CountdownToken",
            "SmartRocketPackToken",
            "MysterySackToken",
            "DogTreatToken",
        };

        /// <summary>
        /// Static cache of spawn weights read from the core, shared by all instances; filled lazily
        /// on first lookup or by UpdateTokenWeights.
        /// </summary>
        private static readonly Dictionary<string, int> _tokenWeights = new Dictionary<string, int>();
        /// <summary>
        /// Per-column flags: true means SlideColumnDiagonally runs on the next UpdateColumn for
        /// that column.
        /// </summary>
        public readonly Dictionary<int, bool> TEST_MarkedForDiagSlide = new Dictionary<int, bool>();
        /// <summary>
        /// Per-column flags: true means FallDownColumn runs on the next UpdateColumn for that
        /// column; move completions, egg exits, slides and teleports set them again.
        /// </summary>
        public readonly Dictionary<int, bool> TEST_MarkedForFallDown = new Dictionary<int, bool>();
        /// <summary>
        /// Local positions for grid points, used as tween targets in MoveInDirection; it must hold
        /// every destination point, including those reached by spawned tokens.
        /// </summary>
        public readonly Dictionary<RectPoint, Vector3> TEST_Map = new Dictionary<RectPoint, Vector3>();

        /// <summary>
        /// Per column, the number of spawned tokens still tweening down; AddToTopAndMove starts
        /// each new token that many cells higher so queued spawns don't share a start point.
        /// </summary>
        public readonly Dictionary<int, int> TEST_TopStack = new Dictionary<int, int>();
        /// <summary>
        /// Receives the moving-token count after each move completes; Clear hooks it so that a
        /// change to zero flags every column for falling again.
        /// </summary>
        private ObservedValue<int> someValue;

        private readonly M3Core _core;

        private readonly List<RectPoint[]> movements = new List<RectPoint[]>();
        private readonly Dictionary<int, Sequence> sequences = new Dictionary<int, Sequence>();
        private readonly Dictionary<int, Sequence> slides = new Dictionary<int, Sequence>();
        /// <summary>
        /// Number of cells the next resting token found in the falling scan must drop; fixed cells,
        /// south dividers and moving tokens reset it.
        /// </summary>
        private int elevation;
        /// <summary>
        /// Counts only truly empty cells in the current run; a grass token is counted as a gap only
        /// when this is above zero.
        /// </summary>
        private int emptyCounter;
        private static int _totalWeight;

        public M3Gravity(M3Core core)
        {
            _core = core;
        }

        /// <summary>
        /// Only sets the flags; the scans run later when UpdateColumn is called for each column.
        /// </summary>
        public void FallDownColumns()
        {
            for (var x = 0; x < _core.width; x++)
            {
                TEST_MarkedForFallDown[x] = true;
            }
        }

        /// <summary>
        /// Creates the observer once, then rebuilds all three per-column dictionaries for columns 0
        /// to width-1. It must precede UpdateColumn, which reads the flags by indexer and would
        /// throw on a missing key, and any move completion, which writes someValue.
        /// </summary>
        public void Clear()
        {
            if (someValue == null)
            {
                someValue = new ObservedValue<int>(0);
                someValue.OnValueChange += () =>
                {
                    if (someValue.Value == 0)
                    {
                        FallDownColumns();
                    }
                };
            }

            TEST_MarkedForDiagSlide.Clear();
            TEST_MarkedForFallDown.Clear();
            TEST_TopStack.Clear();
            for (var x = 0; x < _core.width; x++)
            {
                TEST_MarkedForDiagSlide.Add(x, false);
                TEST_MarkedForFallDown.Add(x, false);
                TEST_TopStack.Add(x, 0);
            }
        }

        /// <summary>
        /// Flags every column for both scans; the actual moves happen when UpdateColumn runs.
        /// </summary>
        public void NextSimulationStep()
        {
            _core.Control.StopHintAnimation();
            _core.Control.StopWaitingForHint();

            movements.Clear();
            FallDownColumns();
            SlideDiagonally();
        }

        /// <summary>
        /// Walks the column from row 0 upward, counting gaps in elevation and moving each resting
        /// token down by the gap below it; gaps left at the top are filled by spawning elevation
        /// new tokens. Example from the bottom: token, empty, empty, token A. A drops 2 rows,
        /// elevation stays 2, and two tokens are spawned above the top cell.
        /// </summary>
        private void FallDownColumn(int x)
        {
            TEST_MarkedForFallDown[x] = false;
            sequences[x] = null;
            ResetElevation();

            // Incremented per moved token; AddToTopAll continues numbering spawned tokens from its
            // final value.
            var order = 0; // to control UpdateSorting

            var bottom = new RectPoint(x, 0);

            // Once a non-fixed hollow cell or a grass token has been passed, each token that drops
            // restarts the scan from its landing cell.
            var hasHollowUnderneath = false;

            var currentPoint = bottom;
            CellController currentCell = _core.Cells[currentPoint];
            AbstractToken currentToken;
            CellController nextCell;
            do
            {
                var point = currentCell.Point;
                currentPoint = point;
                currentToken = currentCell.Token;

                // A free, resting egg on an egg-exit cell leaves the board instead of being
                // treated as a gap or a falling token.
                if (currentToken != null && !currentToken.IsMoving &&
                    currentToken is EggToken &&
                    currentToken.IsFree && currentCell["EggExit"] > 0)
                {
                    DoEggExit(currentToken, point);
                }
                else
                {
                    if (currentCell["HollowCell"] > 0 && !currentCell.IsFixed())
                    {
                        hasHollowUnderneath = true;
                    }

                    if(currentToken is GrassToken)
                    {
                        hasHollowUnderneath = true;
                    }

                    // A fixed cell splits the column: gaps counted below it are refilled by
                    // spawning onto the cell beneath it, if that cell can emit tokens, and
                    // counting restarts above it.
                    if (currentCell.IsFixed()) //can't be replaced with IsFallable
                    {
                        var bottomCell = currentCell.BottomCell;
                        if (bottomCell != null && bottomCell.CanEmitTokens)
                        {
                            AddToTopAll(elevation, bottomCell.Point, order);
                        }

                        ResetElevation();
                    }
                    else
                    {
                        // A divider on the south side keeps tokens here from dropping past it, so
                        // gaps below no longer count.
                        if (CellDividersMechanicNode.IsThereBorderWith(currentCell, RectPoint.South))
                        {
                            ResetElevation();
                        }

                        // Grass counts as a gap only when an empty cell already lies below it in
                        // this run; otherwise elevation is zero and grass stays put, since no
                        // branch below moves it. Example from the bottom: empty, grass, token
                        // gives elevation 2, so the token drops past the grass into the empty
                        // cell.
                        if (currentToken == null || currentToken is GrassToken && emptyCounter > 0)
                        {
                            elevation++;
                            if (!(currentToken is GrassToken))
                            {
                                emptyCounter++;
                            }
                        }
                        else if (currentToken.IsMoving)
                        {
                            ResetElevation();
                        }
                        else if (elevation > 0)
                        {
                            if (sequences[x] == null)
                            {
                                sequences[x] = DOTween.Sequence();
                            }

                            // MoveInDirection updates the model at once, so this cell reads as
                            // empty to any rescan.
                            MoveInDirection(currentToken, RectPoint.South, elevation, order++);

                            if (hasHollowUnderneath)
                            {
                                // Jumps the scan to the landing cell; the next step reads the cell
                                // above it, so the cells just vacated are counted as gaps again
                                // from zero.
                                currentCell = _core.Cells[point + RectPoint.South*elevation];
                                ResetElevation();
                            }
                        }
                    }
                }


                // Stops after the topmost cell; currentPoint then holds that cell's point.
                nextCell = currentCell.UpperCell;
                currentCell = nextCell;
            } while (nextCell != null);

            // Fills the gaps left at the top, then flags this column and both neighbours for
            // diagonal sliding.
            AddToTopAll(elevation, currentPoint, order);
            OnColumnDown(x);
        }

        private void ResetElevation()
        {
            elevation = 0;
            emptyCounter = 0;
        }

        /// <summary>
        /// Picks a token and starts moving in the direction specified
        /// </summary>
        /// <param name="point">A point where token should disappear</param>
        private void DoEggExit(AbstractToken token, RectPoint point)
        {
            if (_core.goingToJump.Contains(token))
            {
                _core.RemoveFromJumping(token);
            }
            
            token.KillJump();
            // Removing the egg from the model and flagging its column lets the next falling scan
            // treat this cell as empty while the egg animates away.
            _core.RemoveTokenFromModel(point);
            TEST_MarkedForFallDown[point.X] = true;

            // Counts the egg toward the Eggs target before the flight starts, so the targets view
            // updates at once.
            _core.PuzzleValues.IncTarget(PuzzleTargetType.Eggs, TokenColor.All, 1);
            _core.UpdateTargetsView();

            // Drops one cell to the point below, then 30 units further, then flies to the target's
            // world position over one second; the token is despawned when the sequence is killed,
            // which DOTween does by default once it completes.
            var seq = DOTween.Sequence();
            var pos = _core.map[point + RectPoint.South];
            seq.Append(token.transform.DOLocalMove(pos, _core.simulationDurationPerCell));
            seq.Append(token.transform.DOLocalMove(pos + new Vector3(0, -30, 0), _core.simulationDurationPerCell));
            var tt = _core.GetFlightTarget(PuzzleTargetType.Eggs, TokenColor.All);
            seq.Append(token.transform.DOMove(tt, 1).SetEase(Ease.InQuad));
            seq.OnKill(() => { _core.Pool.Despawn(token.transform); });
        }

        private void OnColumnDown(int x)
        {
            // x - 1 and x + 1 may be -1 or width, which adds keys outside the board; UpdateColumn
            // skips those columns by its bounds check.
            TEST_MarkedForDiagSlide[x] = true;
            TEST_MarkedForDiagSlide[x - 1] = true;
            TEST_MarkedForDiagSlide[x + 1] = true;
        }

        private bool IsFixed(RectPoint point)
        {
            return _core.Cells[point].IsFixed();
        }

        /// <summary>
        /// Spawns one token per gap into topPoint's column, numbering each with order + position;
        /// nothing happens with no gaps, or when topPoint is a fixed cell that cannot emit.
        /// </summary>
        private void AddToTopAll(int elevation, RectPoint topPoint, int order)
        {
            if (elevation == 0)
            {
                return;
            }

            if (IsFixed(topPoint) && !_core.Cells[topPoint].CanEmitTokens)
            {
                return;
            }

            for (var position = 0; position < elevation; position++)
            {
                AddToTopAndMove(topPoint, position, elevation, order + position);
            }
        }

        private void SlideDiagonally()
        {
            for (var x = 0; x < _core.width; x++)
            {
                TEST_MarkedForDiagSlide[x] = true;
            }
        }

        /// <summary>
        /// Scans upward for resting tokens that can drop one cell diagonally into an empty,
        /// visible, uncovered cell, trying SouthWest before SouthEast.
        /// </summary>
        private void SlideColumnDiagonally(int x)
        {
            TEST_MarkedForDiagSlide[x] = false;

            // Once a token in this run slides, tokens higher up are skipped until an invisible
            // cell or a fixed token breaks the run, so at most one slide starts per run per scan.
            var siblingMaskTokenGoingToFall = false;
            var currentPoint = new RectPoint(x, 0);
            CellController currentCell = _core.Cells[currentPoint];
            CellController nextCell;
            do
            {
                AbstractToken token = currentCell.Token;
                if (!currentCell.IsVisible || (token != null && token.IsFixed))
                {
                    siblingMaskTokenGoingToFall = false;
                }
                else if (!siblingMaskTokenGoingToFall && token != null && !token.IsMoving)
                {
                    for (var i = 0; i < 2; i++)
                    {
                        var diagCell = currentCell.DiagCells[i];
                        if (diagCell == null)
                        {
                            continue;
                        }

                        if (diagCell.Token != null)
                        {
                            continue;
                        }

                        if (!diagCell.IsVisible)
                        {
                            continue;
                        }

                        if (TopCoverMechanicNode.IsUnderCover(diagCell.Point))
                        {
                            continue;
                        }

                        var diagPoint = diagCell.Point;
                        // The target must have no token at or above it up to the next fixed cell
                        // or north divider, no moving token below it still drawn above its row,
                        // and a route around the corner that dividers leave open.
                        var canStartSlide = HasNoOneHereOrHigher(diagCell) &&
                                            HasNoMovingTokensCrossingThePath(diagCell) &&
                                            !HasBordersAround(currentCell, DiagDirections[i], diagCell);

                        if (canStartSlide)
                        {
                            // slides[x] holds only a callback; once DOTween plays the sequence,
                            // the callback flags both the source and target columns for falling.
                            slides[x] = DOTween.Sequence();
                            MoveInDirection(token, DiagDirections[i]);
                            // The source column falls at once so the vacated cell is refilled from
                            // above; the column on the opposite side is flagged for sliding, since
                            // its tokens may now slide into this one.
                            TEST_MarkedForFallDown[x] = true;
                            TEST_MarkedForDiagSlide[x + DiagDirections[(i + 1) % 2].X] = true;
                            slides[x].AppendCallback(() =>
                            {
                                TEST_MarkedForFallDown[diagPoint.X] = true;
                                TEST_MarkedForFallDown[x] = true;
                            });
                            siblingMaskTokenGoingToFall = true;
                            break;
                        }
                    }
                }

                nextCell = currentCell.UpperCell;
                currentCell = nextCell;
            } while (nextCell != null);
        }

        /// <summary>
        /// A diagonal step passes either beside then down, or down then beside. With dir as the
        /// sideways step, the first route is closed by a divider on cell's side or diagCell's
        /// north, the second by one on cell's south or diagCell's side. The four pairs below are
        /// true only when both routes are closed.
        /// </summary>
        private bool HasBordersAround(CellController cell, RectPoint diagDirection, CellController diagCell)
        {
            var dir = diagDirection * new RectPoint(1, 0);
            return CellDividersMechanicNode.IsThereBorderWith(diagCell, RectPoint.North) &&
                   CellDividersMechanicNode.IsThereBorderWith(diagCell, dir.Negate()) ||
                   CellDividersMechanicNode.IsThereBorderWith(cell, dir) &&
                   CellDividersMechanicNode.IsThereBorderWith(diagCell, dir.Negate()) ||
                   CellDividersMechanicNode.IsThereBorderWith(cell, dir) &&
                   CellDividersMechanicNode.IsThereBorderWith(cell, RectPoint.South) ||
                   CellDividersMechanicNode.IsThereBorderWith(diagCell, RectPoint.North) &&
                   CellDividersMechanicNode.IsThereBorderWith(cell, RectPoint.South);
        }

        /// <summary>
        /// Walks from pCell upward; a fixed cell or a north divider ends the walk as clear, and any
        /// token before that makes it false. The divider test precedes the token test, so a token
        /// in the cell holding the divider does not count.
        /// </summary>
        private bool HasNoOneHereOrHigher(CellController pCell)
        {
            CellController currentCell = pCell;
            AbstractToken currentToken;
            CellController nextCell;
            do
            {
                currentToken = currentCell.Token;
                
                if (currentCell.IsFixed())
                {
                    break;
                }

                if (CellDividersMechanicNode.IsThereBorderWith(currentCell, RectPoint.North))
                {
                    break;
                }

                if (currentToken != null)
                {
                    return false;
                }

                nextCell = currentCell.UpperCell;
                currentCell = nextCell;
            } while (nextCell != null);

            return true;
        }

        /// <summary>
        /// Walks north from point up to the board's height and returns the first token found, or
        /// null; every point on the way must be a key of Cells.
        /// </summary>
        private AbstractToken AnyTokenHigher(RectPoint point)
        {
            while (point.Y < _core.height)
            {
                var cell = _core.Cells[point];
                var token = cell.Token;
                if (token != null)
                {
                    return token;
                }

                point = point + RectPoint.North;
            }

            return null;
        }

        /// <summary>
        /// Walks down from the cell below pCell; a moving token whose local position maps to a row
        /// above pCell is still passing through, so the slide is refused. Example: pCell in row 4
        /// and a falling token below it still drawn in row 5 gives false.
        /// </summary>
        private bool HasNoMovingTokensCrossingThePath(CellController pCell)
        {
            var point = pCell.Point;

            CellController currentCell = pCell.BottomCell;
            if (currentCell == null)
            {
                return true;
            }

            AbstractToken currentToken;
            RectPoint currentPoint;
            bool illegal;
            CellController nextCell;
            do
            {
                currentToken = currentCell.Token;
                if (currentToken != null && currentToken.IsMoving)
                {
                    currentPoint = _core.map[currentToken.transform.localPosition];
                    illegal = currentPoint.Y >= point.Y + 1;
                    if (illegal)
                    {
                        return false;
                    }
                }

                nextCell = currentCell.BottomCell;
                currentCell = nextCell;
            } while (nextCell != null);

            return true;
        }


        /// <summary>
        /// Starts the token one cell above the spawns already in flight over topPoint, then drops
        /// it distance cells. Example with long tweens: topPoint row 7, elevation 3, empty stack
        /// gives starts in rows 8, 9, 10 landing in 5, 6, 7, since MoveInDirection raises
        /// TEST_TopStack after each. A spawn is dropped if its start or landing is taken, the
        /// landing row is at or beyond height, or the landing cell is hidden.
        /// </summary>
        private void AddToTopAndMove(RectPoint topPoint, int position = 0, int distance = 1, int order = 0)
        {
            var point = topPoint + RectPoint.North * (TEST_TopStack[topPoint.X] + 1);
            if (_core.tokens.ContainsKey(point))
            {
                return;
            }

            var newPoint = point + DownMovementDirection * distance;
            if (_core.tokens.ContainsKey(newPoint))
            {
                return;
            }

            if (newPoint.Y >= _core.height)
            {
                return;
            }

            if (_core.HiddenCells.Contains(newPoint))
            {
                return;
            }

            var cell = _core.Cells[topPoint];

            // On a teleport exit no new token is made: the token resting at the paired entry is
            // copied here and falls instead, if it is free and still.
            if (cell["TeleportExit"] > 0)
            {
                var teleporter = _core.TeleportController.Teleporters[cell.GetMechanic<TeleportCellIntMechanic>().TeleportNumber];
                RectPoint inPoint = teleporter.In.Point;
                AbstractToken inToken;
                _core.tokens.TryGetValue(inPoint, out inToken);
                if (inToken != null && !inToken.IsFixed && !inToken.IsMoving)
                {
                    TeleportToken(distance, order, point, inToken, inPoint);
                }
            }
            else
            {
                // The default pick is a weighted random over TokenTypes; a generator cell
                // overrides it below.
                var tokenName = RandomUtils.Random(TokenTypes, GetTokenWeight);

                if (cell["Generator"] > 0)
                {
                    var generatorTokenName = cell.GetMechanic<GeneratorCellIntMechanic>().TokenName;
                    var strings = new[] { generatorTokenName, "SimpleToken", };
                    var generatorWeight = Singleton<M3Core>.Instance.GetTokenWeight(generatorTokenName + "Generator");
                    var generatorWeights = new Dictionary<string, int>()
                    {
                        { "SimpleToken", 10 },
                        { generatorTokenName, generatorWeight },
                    };
                    // A generator weight of zero or less always yields the generator's token;
                    // otherwise the choice is between it and SimpleToken, with weights
                    // generatorWeight and 10.
                    tokenName = generatorWeight <= 0
                        ? generatorTokenName
                        : RandomUtils.Random(strings, s => generatorWeights[s]);
                }

                PuzzleTargetInst eggTarget2 = _core.targets.Find(t => t.Type == PuzzleTargetType.Eggs);
                // Eggs are still due when the target exceeds eggs collected plus eggs on board.
                // Example: target 5, collected 3, one on board gives 5 > 4; with fewer than min(2,
                // target) on board and CanAddEgg set, an egg may spawn.
                bool notHidden = eggTarget2 != null && eggTarget2.amount > 0 && eggTarget2.amount > _core.PuzzleValues.GetValue(PuzzleTargetType.Eggs, TokenColor.All) + _core.EggCounter;
                if (notHidden &&
                    _core.EggCounter < Mathf.Clamp(2, 0, eggTarget2.amount) && _core.CanAddEgg)
                {
                    // At most one egg per column, and only where some cell at or below the spawn
                    // point has an egg exit or teleport entry; CanAddEgg is cleared, so one egg is
                    // added per setting of that flag.
                    if (_core.tokens.Values.Where(t => t.Point.X == point.X).All(t => !(t is EggToken)))
                    {
                        if (_core.Cells.Values.Where(c => c.Point.X == point.X && c.Point.Y <= point.Y).Any(AnyCellAllowEggs))
                        {
                            tokenName = "EggToken";
                            _core.CanAddEgg = false;
                        }
                    }
                }

                // The new token is created at the start point above the column;
                // skipRemoveFromModel is passed so no model removal is made at that start point.
                var token = _core.AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName(tokenName),
                    null, null, true, false);

                _core.OnTopTokenAddedEvent(tokenName, token);
                sequences[point.X] = DOTween.Sequence();
                MoveInDirection(token, DownMovementDirection, distance, order, true, null, true);
            }
        }

        private static bool AnyCellAllowEggs(CellController cell)
        {
            return cell["EggExit"] > 0 || cell["TeleportEntry"] > 0;
        }

        /// <summary>
        /// Copies the entry token's type, color and args into a new token at outPoint, removes the
        /// original from the model and flags its column. The original then shrinks and fades toward
        /// the cell below the entry, while the copy falls from the exit shrunk and invisible,
        /// regrowing and fading in over the last 40% of one cell's duration.
        /// </summary>
        private void TeleportToken(int distance, int order, RectPoint outPoint, AbstractToken token, RectPoint inPoint)
        {
            var targetToken = _core.AddByPoint(outPoint,
                Singleton<M3Prefabs>.Instance.GetTokenByName(token.GetType().Name), null, null, true, false);
            targetToken.Color = token.Color;
            targetToken.LoadArgs(token.GetArgs());

            _core.RemoveTokenFromModel(inPoint);
            TEST_MarkedForFallDown[inPoint.X] = true;

            var baseDuration = _core.simulationDurationPerCell;
            token.transform.DOLocalMove(_core.map[inPoint + RectPoint.South], baseDuration)
                .OnKill(() =>
                {
                    _core.Pool.Despawn(token.transform);

                    FxUtils.SetAlpha(token.sprite, 1);
                });
            token.transform.DOScale(new Vector3(0.3f, 0.3f, 1f), baseDuration * 0.5f);
            token.sprite.DOFade(0, baseDuration * 0.5f);

            sequences[outPoint.X] = DOTween.Sequence();
            MoveInDirection(targetToken, DownMovementDirection, distance, order, true, t =>
            {
                var tr = t.transform;
                tr.SetScaleXY(0.3f, 0.3f);
                FxUtils.SetAlpha(t.sprite, 0);
                t.sprite.DOFade(1, baseDuration * 0.4f).SetDelay(baseDuration * 0.6f).OnKill(() =>
                {
                    FxUtils.SetAlpha(t.sprite, 1);
                });
                tr.DOScale(Vector3.one, baseDuration * 0.4f).SetDelay(baseDuration * 0.6f);
            }, true);
        }

        /// <summary>
        /// Refreshes a single cached weight; _totalWeight is left as it was.
        /// </summary>
        public static void UpdateWeightOf(string tokenType)
        {
            _tokenWeights[tokenType] = Singleton<M3Core>.Instance.GetTokenWeight(tokenType);
        }

        /// <summary>
        /// Fills the cache on first use; a name missing from the cache makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static int GetTokenWeight(string tokenType)
        {
            if (_tokenWeights.IsEmpty())
            {
                UpdateTokenWeights();
            }

            return _tokenWeights[tokenType];
        }

        /// <summary>
        /// Rereads every TokenTypes weight from the core and recomputes their sum.
        /// </summary>
        public static void UpdateTokenWeights()
        {
            foreach (var tokenType in TokenTypes)
            {
                _tokenWeights[tokenType] = Singleton<M3Core>.Instance.GetTokenWeight(tokenType);
            }

            _totalWeight = _tokenWeights.Values.Sum();
        }

        /// <summary>
        /// Moves the token in the model first and then tweens it, so scans run before the tween
        /// ends already see it at its destination. Nothing changes if the token is moving, or if
        /// the destination is occupied or off the board.
        /// </summary>
        private void MoveInDirection(AbstractToken token, RectPoint direction, int distance = 1, int order = 0,
            bool incTopStack = false, Action<AbstractToken> tweenAction = null, bool skipRemoveFromModel = false)
        {
            var point = token.Point;

            if (_core.goingToJump.Contains(token))
            {
                _core.RemoveFromJumping(token);
            }
            
            if (token.IsMoving)
            {
                MonoBehaviour.print("Wtf? Already moving");
                return;
            }

            if (!_core.allowLongTweens)
            {
                // Without long tweens every move covers one cell; the completion handler re-flags
                // the column, so the rest of the gap closes over later passes.
                distance = 1;
            }

            var newPoint = point + direction * distance;
            var downMovement = direction == DownMovementDirection;

            if (_core.tokens.ContainsKey(newPoint))
            {
                Debug.LogError("WOW?? (Tokens)");
                return;
            }

            if (!_core.Cells.ContainsKey(newPoint))
            {
                Debug.LogError("WOW?? (Cells)");
                return;
            }
            _core.AddTokenToModel(newPoint, token);
            
            if (!skipRemoveFromModel)
            {
                _core.RemoveTokenFromModel(point);
            }

            // Longer drops go faster per cell: each cell beyond the first takes 9% of the per-cell
            // time off, with a floor of 0.15 s per cell. Example: per-cell 0.2 and distance 3 give
            // 0.2 - 0.036 = 0.164 per cell, 0.492 in total.
            var step = distance == 1
                ? _core.simulationDurationPerCell
                : _core.simulationDurationPerCell - (_core.simulationDurationPerCell * 0.09f * (distance - 1));
            step = Mathf.Clamp(step, 0.15f, 99f);
            var durationPerToken = step * distance;

            var seq = DOTween.Sequence();
            
            var ease = downMovement ? _core.easeFunction : _core.diagEaseFunction;

            if (_core.GoingToPopAttempt.Contains(token))
            {
                _core.GoingToPopAttempt.Remove(token);
            }

            token.IsSelected = false;

            var transform = token.transform;
            if (incTopStack)
            {
                // Counted until the tween completes, keeping later spawns in this column stacked
                // above this one.
                TEST_TopStack[newPoint.X]++;
            }

            _core.MarkAsMoving(token, "Gravity.MoveInDirection()");
            token.OnVisualPositionChangedEvent(false);
            token.KillJump();
            var tween = transform.DOLocalMove(TEST_Map[newPoint], durationPerToken).SetEase(ease)
                .OnComplete(() =>
                {
                    _core.ClearMovingMark(token, "Gravity.MoveInDirection()");
                    if (incTopStack)
                    {
                        TEST_TopStack[newPoint.X]--;
                    }

                    TEST_MarkedForFallDown[token.Point.X] = true;
                    _core.goingToJump.Add(token);
                    _core.GoingToPopAttempt.Add(token);
                    someValue.Value = _core.movingTokens.Count;
                    token.OnVisualPositionChangedEvent(true, true, new[] { point });
                });

            // Runs right after the tween is created, so callers can set a start scale or fade
            // before the move plays.
            if (tweenAction != null)
            {
                tweenAction(token);
            }

            // Logs when the tween is killed before completing while the token is still marked as
            // moving.
            tween.OnKill(() =>
            {
                if (!tween.IsComplete() && token.IsMoving)
                {
                    Debug.LogError("Error " + token.id);
                    _core.printToken("Killed when moving: ", token);
                }
            });

            seq.Join(tween);
        }
        
        private bool IsColumnOutOfBounds(int x)
        {
            return x < 0 || x >= _core.width;
        }

        /// <summary>
        /// Falling runs before sliding, so slides see the column after its drops are placed; the
        /// flag is read before the bounds check, so the column's key must exist.
        /// </summary>
        public void UpdateColumn(int x)
        {
            if (TEST_MarkedForFallDown[x] && !IsColumnOutOfBounds(x))
            {
                FallDownColumn(x);
            }

            if (TEST_MarkedForDiagSlide[x] && !IsColumnOutOfBounds(x))
            {
                SlideColumnDiagonally(x);
            }
        }
    }
}
