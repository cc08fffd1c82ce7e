/*
 * Searches the board model for matches and possible moves, reading tokens through M3Core lookups.
 * ScanFor3 grows a same-colour match from one token along one axis and then across the other axis,
 * so L, T and cross shapes come out as one set. ScanFor2All finds adjacent and gapped same-colour
 * pairs. It tries each completing swap in the model and scores it with ScanFor3.
 * ScanForLineLongEnough instead walks eight-way chains. The scans share mutable fields (result,
 * targetColor, resultList, line and the static checkedSets), so calls must not overlap, and a
 * returned set is reused by the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

public class M3Scanner {

    private readonly M3Core m3Core;

    public M3Scanner(M3Core m3Core) {
        this.m3Core = m3Core;
    }

    /// <summary>
    /// A candidate move or chain. For swap results, one is the token to move, direction points from
    /// it to the cell it moves into, and count is the size of the match that move makes. Results
    /// from the chain scan set only list and count.
    /// </summary>
    public class ScannerResult {
        public RectPoint one;
        public RectPoint direction;
        public List<AbstractToken> list;
        public int count;
        public Dictionary<PuzzleTargetInst, int> distancesToTargets = new Dictionary<PuzzleTargetInst, int>();

        /// <summary>
        /// Returns the smallest DistanceFrom between the move's destination cell and any of the
        /// target's points, or 99 when the target has no points.
        /// </summary>
        public int GetDistanceToTarget(PuzzleTargetInst puzzleTarget) {
            var keyPoint = GetKeyPoint();
            var targets = puzzleTarget.GetTargetPoints().ToArray();
            if(!targets.Any()) {
                return 99;
            }
            return targets.MinBy(point => point.DistanceFrom(keyPoint)).DistanceFrom(keyPoint);
        }

        public int GetBombDistanceToTarget(PuzzleTargetInst puzzleTarget) {
            var keyPoint = GetKeyPoint();
            var bomb = M3Core.Instance.tokens[one] as AbstractBomb;
            var victims = bomb.SelectVictims().Select(p => p + direction);
            var points = puzzleTarget.GetTargetPoints().ToArray();
            if(!points.Any()) {
                return 99;
            }
            // Picks the target point nearest to any of the bomb's victim cells, each shifted by
            // direction, but returns that point's distance from the key point rather than from the
            // victim.
            return points.MinBy(point => victims.Min(point.DistanceFrom)).DistanceFrom(keyPoint);
        }

        /// <summary>
        /// The cell the moved token lands on; for example, one at (3,4) with direction West gives
        /// (2,4).
        /// </summary>
        public RectPoint GetKeyPoint() {
            return one + direction;
        }
    }

    /// <summary>
    /// Working set shared by ScanFor3, FillLine and the chain scan; being a set, it keeps a token
    /// once however often it is added.
    /// </summary>
    readonly OrderedSet<AbstractToken> result = new OrderedSet<AbstractToken>();
    public ScannerResult ScanForLongestLine() {
        var results = new List<ScannerResult>();
        ScanForLineLongEnough(results);
        // Null when no chain of three or more tokens was found.
        return results.IsEmpty() ? null : results.MaxBy(r => r.count);
    }

    /// <summary>
    /// With a list, every start cell is tried and each chain of three or more is recorded. Without
    /// a list, it stops at the first chain that reaches three tokens and contains an interactive
    /// one.
    /// </summary>
    public bool ScanForLineLongEnough(List<ScannerResult> list = null) {
        for (int x = 0; x < m3Core.width; x++) {
            for (int y = 0; y < m3Core.height; y++) {
                result.Clear();
                RectPoint p = new RectPoint(x, y);
                // result was just cleared, so the start token always comes from
                // GetInteractiveToken; later chain steps use GetTokenReadyForMatching.
                AbstractToken token = result.IsEmpty() ? m3Core.GetInteractiveToken(p) : m3Core.GetTokenReadyForMatching(p);
                if(token == null) {
                    continue;
                }
                // targetColor must be set before FindLineLongEnough, which compares every
                // neighbour against it.
                targetColor = token.Color;
                result.Add(token);
                if(FindLineLongEnough(p, list)) {
                    if(list != null) {
                        continue;
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Extends the chain greedily and then recurses from the new token, so the chain may bend. The
    /// next token is the first neighbour, in the order of Directions starting at North, that is
    /// matchable, has the target colour and is not yet in the chain. There must also be no cell
    /// divider between it and the last chain token.
    /// </summary>
    private bool FindLineLongEnough(RectPoint point, List<ScannerResult> list) {
        AbstractToken next = null;
        foreach (var direction in Directions) {
            var resultPoint = point + direction;
            var candidate = m3Core.GetTokenReadyForMatching(resultPoint);
            if (candidate == null || candidate.Color != targetColor || result.Contains(candidate) || (!result.IsEmpty() &&
                CellDividersMechanicNode.IsThereBorderBetweenDiagAndOrthCases(
                    result.Last().Point, candidate.Point)))
                continue;
            next = candidate;
            break;
        }
        if (next == null) {
            if(list == null) {
                return false;
            }

            // A chain is kept only once it reaches three tokens; the new list copies it, because
            // result is cleared for the next start cell.
            if (result.Count > 2) {
                list.Add(new ScannerResult { list = new List<AbstractToken>(result), count = result.Count });
                return true;
            }
            return false;
        }
        result.Add(next);
        // The yes/no query returns as soon as three tokens are chained, provided one of them is
        // interactive.
        if (list == null && result.Count > 2) {
            if(result.Any(t => t.IsInteractive))
                return true;
        }
        return FindLineLongEnough(next.Point, list);
    }

    /// <summary>
    /// Index 0 is the vertical axis and index 1 the horizontal; (index + 1) % 2 selects the other
    /// axis.
    /// </summary>
    private static readonly RectPoint[][] DirectionPairs = new[] { new[] { RectPoint.North, RectPoint.South },
        new[] { RectPoint.East, RectPoint.West } };

    /// <summary>
    /// One visited set per axis, static and so shared by every scanner instance; FillLine marks the
    /// cells it walks so the cross-axis recursion never walks the same run twice.
    /// </summary>
    private static readonly List<HashSet<RectPoint>> checkedSets = new List<HashSet<RectPoint>>{ new HashSet<RectPoint>(),
        new HashSet<RectPoint>() };

    private static readonly RectPoint[] Directions = { RectPoint.North, RectPoint.NorthEast, RectPoint.East, RectPoint.SouthEast, 
        RectPoint.South, RectPoint.SouthWest, RectPoint.West, RectPoint.NorthWest};

    private readonly OrderedSet<AbstractToken> globalResult = new OrderedSet<AbstractToken>();

    /// <summary>
    /// Unions the match of each token; the returned set is cleared and refilled by the next call.
    /// </summary>
    public OrderedSet<AbstractToken> ScanFor3(List<AbstractToken> tokens) {
        globalResult.Clear();
        for (int i = 0; i < tokens.Count; i++) {
            globalResult.AddRange(ScanFor3(tokens[i]));
        }
        return globalResult;
    }

    public OrderedSet<AbstractToken> ScanFor3(AbstractToken token) {
        // Null, rainbow, moving and unregistered tokens yield the shared empty set.
        if (token == null || token.Color == TokenColor.Rainbow || !m3Core.tokens.ContainsKey(token.Point) || token.IsMoving) {
            return EmptyHashSet;
        }
        for (var j = 0; j < checkedSets.Count; j++) {
            checkedSets[j].Clear();
        }
        result.Clear();
        targetColor = token.Color;
        // The vertical pass runs first. The horizontal pass runs only when the vertical one found
        // nothing, since a vertical match already branches horizontally from each of its cells.
        FillLine(token.Point, 0);
        if (result.Count == 0)
        {
            FillLine(token.Point, 1);
        }
        return result;
    }

    static readonly OrderedSet<AbstractToken> EmptyHashSet = new OrderedSet<AbstractToken>();

    public ScannerResult ScanFor2() {
        var results = ScanFor2All();
        return results.IsEmpty() ? null : results.MaxBy(r => r.count);
    }

    /// <summary>
    /// Largest ScanFor3 size seen in the current ScanFor2All pass. Without searchAll, a swap is
    /// recorded only when it beats this value, so swaps that make no match, or tie the best, are
    /// dropped.
    /// </summary>
    private int bestScanFor2Count = 0;

    /// <summary>
    /// Checks vertical adjacent pairs, then horizontal ones; gapped pairs are checked only when no
    /// adjacent-pair move was found, or when searchAll is set.
    /// </summary>
    public List<ScannerResult> ScanFor2All(bool searchAll = false) {
        bestScanFor2Count = 0;
        var results = new List<ScannerResult>();
        for (int x = 0; x < m3Core.width; x++) {
            for (int y = 0; y < m3Core.height; y++) {
                ScanForOneColorPart(new RectPoint(x, y), RectPoint.North);
                // Exactly two same-colour tokens from this cell in the scan direction; longer runs
                // are skipped.
                if (resultList.Count == 2) {
                    FormScannerResult(results, 0, searchAll);
                }
            }
        }
        for (int y = 0; y < m3Core.height; y++) {
            for (int x = 0; x < m3Core.width; x++) {
                ScanForOneColorPart(new RectPoint(x, y), RectPoint.East);
                if (resultList.Count == 2) {
                    FormScannerResult(results, 1, searchAll);
                }
            }
        }

        if (results.IsEmpty() || searchAll) {
            for (var x = 0; x < m3Core.width; x++) {
                for (var y = 0; y < m3Core.height; y++) {
                    ScanForOneColorPartWithInterval(new RectPoint(x, y), RectPoint.North);
                    if (resultList.Count == 2) {
                        FormScannerResultWithInterval(results, 0, searchAll);
                    }
                }
            }
            for (int y = 0; y < m3Core.height; y++) {
                for (int x = 0; x < m3Core.width; x++) {
                    ScanForOneColorPartWithInterval(new RectPoint(x, y), RectPoint.East);
                    if (resultList.Count == 2) {
                        FormScannerResultWithInterval(results, 1, searchAll);
                    }
                }
            }	
        }
        return results;
    }

    /// <summary>
    /// Points of the current run or gapped pair, written by the ScanForOneColorPart methods and
    /// read by the FormScannerResult methods.
    /// </summary>
    private readonly List<RectPoint> resultList = new List<RectPoint>();

    /// <summary>
    /// For a gapped pair X_X, the slot is hole + main[0], the middle cell. The candidates are the
    /// two cells beside that slot on the other axis, each paired with the direction back into the
    /// middle.
    /// </summary>
    private void FormScannerResultWithInterval(ICollection<ScannerResult> list, int directionsIndex, bool lookForAllPossibleResults) {
        var main = DirectionPairs[directionsIndex];
        var extra = DirectionPairs[(directionsIndex + 1) % 2];

        var hole = resultList[0];

        var tokenB1 = hole + main[0] + extra[0];
        var tokenB2 = hole + main[0] + extra[1];
        CheckPoint(list, tokenB1, hole, main[0], extra[1], lookForAllPossibleResults);
        CheckPoint(list, tokenB2, hole, main[0], extra[0], lookForAllPossibleResults);
    }

    /// <summary>
    /// For a pair, both ends are tried. The slot is the cell just past an end, and the candidates
    /// are the cell two past that end and the two cells beside the slot. main[0] is the scan
    /// direction, so its end is the last run point and main[1]'s end is the first.
    /// </summary>
    private void FormScannerResult(ICollection<ScannerResult> list, int directionsIndex, bool lookForAllPossibleResults) {
        var main = DirectionPairs[directionsIndex];
        var extra = DirectionPairs[(directionsIndex + 1) % 2];

        for (int index = 0; index < main.Length; index++) {
            var direction = main[index];
            var hole = resultList[index == 1 ? 0 : resultList.Count - 1];
            var tokenB1 = hole + direction * 2;
            var tokenB2 = hole + direction + extra[0];
            var tokenB3 = hole + direction + extra[1];
            // Each resultDir points from the candidate back to the slot; for example, tokenB1 =
            // hole + 2·direction, moved the opposite way, lands on hole + direction.
            CheckPoint(list, tokenB1, hole, direction, main[(index + 1)%2], lookForAllPossibleResults);
            CheckPoint(list, tokenB2, hole, direction, extra[1], lookForAllPossibleResults);
            CheckPoint(list, tokenB3, hole, direction, extra[0], lookForAllPossibleResults);
        }
    }

    /// <summary>
    /// Tests one swap. The candidate at tokenBPoint must be interactive and of targetColor, the
    /// slot token must be interactive, and no divider may lie between them.
    /// </summary>
    private void CheckPoint(ICollection<ScannerResult> list, RectPoint tokenBPoint, RectPoint oneColorSidePoint,
        RectPoint mainDir, RectPoint resultDir, bool lookForAllPossibleResults) {
        var tmpPoint1 = oneColorSidePoint + mainDir;
        AbstractToken tmp1, tmp2;
        if ((tmp2 = m3Core.GetInteractiveToken(tokenBPoint)) != null &&
            (tmp1 = m3Core.GetInteractiveToken(tmpPoint1)) != null
            && tmp2.Color == targetColor && !CellDividersMechanicNode.IsThereBorderBetween(tmpPoint1, tokenBPoint)) {
            // The swap is made in the model only and undone at once, so the board ends unchanged;
            // ScanFor3 on the candidate measures the match the move would make.
            m3Core.SwapTokensInModel(tmp1, tmp2);
            var scan3 = ScanFor3(tmp2);
            m3Core.SwapTokensInModel(tmp1, tmp2);
            if (!lookForAllPossibleResults) {
                if (scan3.Count <= bestScanFor2Count) {
                    return;
                }
                bestScanFor2Count = scan3.Count;
            }
            // ToList copies the shared result set before the next ScanFor3 overwrites it.
            list.Add(new ScannerResult { one = tokenBPoint, direction = resultDir, list = scan3.ToList(), count = scan3.Count });
        }
    }

    private TokenColor targetColor;

    /// <summary>
    /// Collects into resultList the same-colour run that starts at point and goes in direction.
    /// </summary>
    public void ScanForOneColorPart(RectPoint point, RectPoint direction) {
        var tmp = m3Core.GetTokenReadyForMatching(point);
        if (tmp == null) {
            return;
        }
        targetColor = tmp.Color;
        resultList.Clear();
        while ((tmp = m3Core.GetTokenReadyForMatching(point)) != null && tmp.Color == targetColor) {
            resultList.Add(point);
            point += direction;
        }
    }

    /// <summary>
    /// Records point1 and point1 + 2·direction when both are matchable and share a colour; the
    /// middle cell is not inspected.
    /// </summary>
    public void ScanForOneColorPartWithInterval(RectPoint point1, RectPoint direction) {
        var tmp = m3Core.GetTokenReadyForMatching(point1);
        if (tmp == null) {
            return;
        }
        resultList.Clear();
        targetColor = tmp.Color;
        var point3 = point1 + direction * 2;
        if ((tmp = m3Core.GetTokenReadyForMatching(point3)) != null && tmp.Color == targetColor) {
            resultList.Add(point1);
            resultList.Add(point3);
        }
    }

    /// <summary>
    /// Walks both directions of one axis from startPoint over same-colour matchable tokens,
    /// skipping cells already marked for that axis. A run of at least three adds its tokens and
    /// recurses on the other axis from each of its cells. For example, a vertical run of three
    /// whose bottom cell also starts a horizontal run of three yields five tokens.
    /// </summary>
    private void FillLine(RectPoint startPoint, int index) {
        var directions = DirectionPairs[index];
        var checkedSet = checkedSets[index];
        line.Clear();
        line.Add(startPoint);
        for (var j = 0; j < directions.Length; ++j) {
            var point = startPoint + directions[j];
            while (!checkedSet.Contains(point) && m3Core.GetTokenReadyForMatching(point) is var tmp
                && tmp != null && tmp.Color == targetColor) {
                line.Add(point);
                checkedSet.Add(point);
                point = point + directions[j];
            }
        }
        if (line.Count < 3) {
            return;
        }
        // ToArray takes a snapshot of line, because each recursive FillLine clears and refills
        // that shared list.
        foreach (var p in line.ToArray()) {
            result.Add(m3Core.tokens[p]);
            FillLine(p, (index + 1) % 2);
        }
    }

    private readonly List<RectPoint> line = new List<RectPoint>();
}
