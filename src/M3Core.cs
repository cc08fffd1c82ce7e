/*
 * Holds the whole match-three board model as a singleton: a rectangular grid of cell controllers,
 * a point-keyed token dictionary and the puzzle counters (steps, time, rainbow charge, targets).
 * LoadPuzzle calls Clear to tear down the previous board, then builds cells and tokens from the
 * puzzle JSON, applies cell mechanics, fills the remaining reachable cells and hands the board to
 * Control. Each FixedUpdate runs gravity, jumps, pops and queued activations, and does end-of-turn
 * work (rainbow tokens, arrows, win and out-of-moves handling) only once no token is moving or
 * waiting. A player swap goes through SwapTokens, which updates the model first, scans for
 * matches, builds PopContexts and chains DOTween sequences, and PopTokens then cascades into
 * neighbours and collateral bombs recursively. The movingTokens set is the board lock:
 * MarkAsMoving and ClearMovingMark must pair up, or the board never settles. Reshuffling, editor
 * hotkeys and mouse painting also live here.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Localization;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Code.Standalone;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Utils;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-wide board owner reached through Singleton; Init must run before LoadPuzzle because the
/// arrow, teleport, treasure and honey controllers it creates are used by Clear, FixedUpdate and
/// IncStep.
/// </summary>
public class M3Core : Singleton<M3Core>
{
    /// <summary>
    /// GetLevelNumber reads the integer after the first '-', so a name like "level-12" yields 12
    /// and GetLevelLabel turns it into "00012".
    /// </summary>
    public string puzzleName;

    /// <summary>
    /// Copied from the puzzle JSON in LoadPuzzle; Clear sets width and height to 0. width bounds
    /// the per-column gravity loop in FixedUpdate, and colors scales the SimpleToken weight (colors
    /// * 10) and limits the colors Reshuffle may pick.
    /// </summary>
    public int width, height, colors;

    /// <summary>
    /// A value above zero makes the puzzle timed: IsOutOfActions then checks currentTime against it
    /// instead of steps, and LoadPuzzle registers a swap listener that starts the clock.
    /// </summary>
    public int maxTime;

    /// <summary>
    /// maxRainbowValue is the charge one rainbow token costs in TryAddRainbowTokens; maxSteps is
    /// the move limit that IsOutOfActions uses only when the puzzle is not timed.
    /// </summary>
    public int maxRainbowValue = 5, maxSteps = 10;

    public StandaloneSettings StandaloneSettings;

    public Transform Transform { get; set; }

    /// <summary>
    /// allowChecks gates win detection in UpdateTargetsView; in the editor Reshuffle turns both
    /// allowChecks and allowMatch3 off when the board has fewer than five tokens.
    /// </summary>
    public bool allowLongTweens, allowChecks, allowMatch3, loadColors, showLocks;

    public Ease easeFunction, diagEaseFunction;

    /// <summary>
    /// Rebuilt from Puzzle.targets on every load and emptied by Clear; IsWin needs every entry met,
    /// and an empty list never counts as a win.
    /// </summary>
    public List<PuzzleTargetInst> targets = new List<PuzzleTargetInst>();
    [HideInInspector]
    public bool hideFloadingText;

    //<View Stuff
    private RectGrid<MeldeFen.Match3.CellController> cells;
    /// <summary>
    /// Point-keyed mirror of the cells grid. It is null before the first load and after Clear, and
    /// Update and FixedUpdate return early on null, which keeps the simulation idle between
    /// puzzles.
    /// </summary>
    private Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.CellController> cellsDict;
    //div>

    //<Particles
    public float simulationDurationPerCell = 1f;

    public bool disableWaitingForShake;

    /// <summary>
    /// Token highlighted by the first tap of a tap-then-tap swap in Select; ClearSelection resets
    /// it.
    /// </summary>
    private AbstractToken selected;
    //div>

    //<Managers
    public Assets.Scripts.Json.NewPuzzleJson Puzzle { get; set; }

    public MeldeFen.Match3.Code.M3EditorUtils EditorUtils { get; set; }

    public M3Gravity Gravity { get; set; }

    public IPool Pool { get; set; }

    public TeleportController TeleportController { get; private set; }

    public TreasureController TreasureController { get; private set; }

    public HoneyController HoneyController { get; private set; }

    /// <summary>
    /// Returns the live dictionary, not a copy, so it becomes null after Clear until the next load
    /// builds a new one.
    /// </summary>
    public Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.CellController> Cells
    {
        get { return cellsDict; }
    }

    public RectGrid<MeldeFen.Match3.CellController> CellsRectGrid
    {
        get { return cells; }
    }

    public M3Scanner Scanner { get; set; }

    /// <summary>
    /// Created in Init; LoadPuzzle, Clear, FixedUpdate and IncStep all call into it.
    /// </summary>
    private ArrowController _arrowController;

    public IM3UIController UIController { get; set; }

    public MyWrappedItems<PuzzleTargetInst> UITargets { get; set; }

    public ILocalizationProvider LocalizationProvider { get; set; }

    public M3SoundController SoundController { get; set; }
    //div>

    public PiggyBankController PiggyBankController;

    /// <summary>
    /// Replaced by SetBoosters; LoadPuzzle adds its boosters only after the board is fully built.
    /// </summary>
    private M3StartBoosters _startBoosters;

    //<States
    public int currentStep;

    /// <summary>
    /// Seconds added in Update while isTimeRunning is set; it stops growing once it passes maxTime,
    /// and Clear resets it to 0.
    /// </summary>
    public float currentTime;

    /// <summary>
    /// Grows by the BombPrice of each popped non-rainbow host bomb; FixedUpdate converts it into
    /// rainbow tokens once it reaches maxRainbowValue.
    /// </summary>
    public int currentRainbowValue;

    /// <summary>
    /// Clear swaps in a new instance instead of resetting this one, so a reference taken before
    /// Clear keeps the old values.
    /// </summary>
    private PuzzleValues puzzleValues = new PuzzleValues();

    public PuzzleValues PuzzleValues
    {
        get { return puzzleValues; }
    }

    /// <summary>
    /// Set by OnPress to the press state; while true, Update calls OnDrag every frame.
    /// </summary>
    private bool isDrag;

    /// <summary>
    /// Set by the swap listener added in LoadPuzzle for timed puzzles; StopTime and Clear reset it.
    /// </summary>
    private bool isTimeRunning;

    /// <summary>
    /// One-shot latch for the out-of-moves view: FixedUpdate clears it when the view is shown,
    /// UpdateStepsView re-arms it while currentStep is below maxSteps, and Clear sets it again.
    /// </summary>
    public bool CanShowOutOfMovesView;
    //div>

    public Dictionary<string, int> Collectables = new Dictionary<string, int>();

    /// <summary>
    /// Converts both ways: map[point] gives a cell's local position and map[worldPosition] gives
    /// the grid point under a position.
    /// </summary>
    public IMap3D<Gamelogic.Grids.RectPoint> map;

    public IControl Control;

    public MeldeFen.Match3.Code.Standalone.ILogger Logger;

    #region EDITOR

    public int filterId = 14;

    private EditorTreasureControl _editorTreasureControl;
    private EditorDividersControl _editorDividersControl;

    /// <summary>
    /// Tokens waiting to fire; TryActivateTokens activates them in insertion order only once no
    /// token is moving, and FixedUpdate's settle check also waits for this set to empty.
    /// </summary>
    public OrderedSet<IActivatableMechanic> ReadyToActivateTokens = new OrderedSet<IActivatableMechanic>();

    public delegate void MyDelegate(string source);
    public delegate void TokenAddedDelegate(string tokenName, AbstractToken newToken);

    public bool CanAddEgg;

    /// <summary>
    /// Only the four orthogonal directions, so neighbour effects on pop and
    /// CountInteractiveNeighbours never look at diagonals.
    /// </summary>
    public readonly RectPoint[] neighbourDirections = new RectPoint[] { RectPoint.North, RectPoint.East, RectPoint.South, RectPoint.West };

    /// <summary>
    /// Board lock: a token in this set is busy and is skipped by swapping, selection and bomb
    /// victim selection. FixedUpdate runs end-of-turn logic only when the set is empty, so every
    /// MarkAsMoving needs a matching ClearMovingMark.
    /// </summary>
    public readonly HashSet<MeldeFen.Match3.Code.Token.AbstractToken> movingTokens = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>();

    /// <summary>
    /// Filled elsewhere and drained each FixedUpdate by Update_Jump, which calls Jump on every
    /// entry and then clears the set.
    /// </summary>
    public readonly HashSet<MeldeFen.Match3.Code.Token.AbstractToken> goingToJump = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>();

    /// <summary>
    /// LookUpForBug records the moving-token count of the previous tick here to see whether it
    /// changed.
    /// </summary>
    private int previousMovingTokensCount;

    /// <summary>
    /// Time the moving-token count has stayed unchanged; LookUpForBug resets it whenever the count
    /// changes.
    /// </summary>
    private float movingTokensStaysTime;

    /// <summary>
    /// Once set, LookUpForBug stops checking, so its message is logged at most once.
    /// </summary>
    private bool foundBug;

    /// <summary>
    /// Points marked invisible from Puzzle.emptyCells during load.
    /// </summary>
    public readonly HashSet<RectPoint> HiddenCells = new HashSet<RectPoint>();

    /// <summary>
    /// SwapTokensTween adds the swapped tokens that no pop context claimed; FixedUpdate's settle
    /// check requires this set to be empty.
    /// </summary>
    public readonly HashSet<MeldeFen.Match3.Code.Token.AbstractToken> GoingToPopAttempt = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>();

    [NonSerialized]
    public Dictionary<RectPoint, AbstractToken> tokens = new Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.Code.Token.AbstractToken>();

    private Dictionary<RectPoint, AbstractToken> dictionary = new Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.Code.Token.AbstractToken>();

    /// <summary>
    /// Per-puzzle mechanic settings by key, copied from the puzzle JSON on load; GetTokenWeight
    /// reads their maxOnField and tFreq values.
    /// </summary>
    public Dictionary<string, JsonMechanic> Mechanics = new Dictionary<string, JsonMechanic>();

    /// <summary>
    /// When empty, IsAllowedPoint accepts every point; otherwise only the listed points are
    /// accepted.
    /// </summary>
    public readonly HashSet<RectPoint> AllowedPoints = new HashSet<Gamelogic.Grids.RectPoint>();

    /// <summary>
    /// Called with the two points after a successful swap; Clear empties it, and CallOnSwapEvent
    /// iterates a copy so a listener may change the list.
    /// </summary>
    public readonly List<Action<RectPoint, RectPoint>> OnSwapListeners = new List<Action<RectPoint, RectPoint>>();

    public readonly List<Action> OnDownListeners = new List<Action>();

    /// <summary>
    /// Spawn weight per color: 100 by default and 0 for any color used by a DuplicatorToken, set in
    /// UpdateColorWeights and Clear.
    /// </summary>
    private Dictionary<TokenColor, int> _colorWeights = new Dictionary<TokenColor, int>();

    public IUtils TechUtils = new NotEditorUITechUtils();
    #endregion

    public int Side
    {
        get { return Control.Side; }
    }

    private bool _isMouseButton1Pressed;

    private RectPoint _lastMouseButton1DragPoint;

    private RectPoint[] _lastDividerPoints;

    /// <summary>
    /// True from the end of LoadPuzzle until the next Clear.
    /// </summary>
    public static bool IsInGame;

    public event MyDelegate MoveCompletedEvent;

    private RectGrid<MeldeFen.Match3.CellController> testCells;

    //<RANDOM ID
    private static int tokenIds;
    //div>

    private bool _isControlPressed;

    private int _eggCounter;

    /// <summary>
    /// Reset to 0 by Clear; nothing else in this class changes it.
    /// </summary>
    public int EggCounter
    {
        get { return _eggCounter; }
        set { _eggCounter = value; }
    }

    public bool autoPlay;

    [NonSerialized]
    public bool ZenMode;

    public const long Version = 1;

    /// <summary>
    /// Describes one pop wave for PopTokens. tokens must be non-null; points, when set, also lets
    /// empty visible cells there be filled with EmptyToken so they take part; host is the token
    /// that caused the wave, and the flags choose animations and side effects.
    /// </summary>
    public class PopContext
    {
        public static PopContext Empty = new PopContext();
        public TokenColor Color;

        /// <summary>
        /// Bomb-driven contexts set this to false so a blast does not also trigger neighbour
        /// reactions around each victim.
        /// </summary>
        public bool affectNeighbours = true;


        public bool isLaunchRainbow, isDoubleRainbow, byPickaxe, byPlayer, byTractor, bySmartRocket;

        public MeldeFen.Match3.Code.Token.AbstractToken smartRocket;
        /// <summary>
        /// Forwarded unchanged to the contexts PopTokens builds for collateral bombs.
        /// </summary>
        public float multiplier;

        public int atk;

        public readonly HashSet<string> events = new HashSet<string>();

        public MeldeFen.Match3.Code.Token.AbstractToken host;

        public OrderedSet<RectPoint> points;

        public HashSet<MeldeFen.Match3.Code.Token.AbstractToken> tokens;

        public MeldeFen.Match3.Code.Token.AbstractToken collateralBomb;

        /// <summary>
        /// Seconds of interval placed at the start of the sequence PopTokens returns, before any
        /// pop animation.
        /// </summary>
        public float delay;

        public bool IsHostBomb()
        {
            return host != null && host.IsBomb;
        }

        /// <summary>
        /// Returns Color unless it is All, in which case it falls back to the color of the first
        /// token in the set, so tokens must not be empty then.
        /// </summary>
        public TokenColor GetColor()
        {
            if (Color != TokenColor.All)
            {
                return Color;
            }

            return tokens.ToList()[0].Color;
        }
    }

    /// <summary>
    /// Passed with MouseScrollEvent so a handler can set isDone.
    /// </summary>
    public class SomeState
    {
        public bool isDone;
    }

    public event Action<int, SomeState> MouseScrollEvent;

    public event TokenAddedDelegate TopTokenAddedEvent;

    public event Action<string, JsonMechanic> MechanicChangedEvent;

    public event Action<AbstractToken> ColorTokenPoppedEvent;

    public event Action CellSelectedInEditor;

    public event Action ChangedNumbersOfColorsInEditor;

    /// <summary>
    /// The JSON is applied in layers: board size and targets, cell grid and layout, pre-placed
    /// tokens, per-kind cell mechanics, generic per-cell args, then filler tokens, after which
    /// Control takes over and the clock and boosters are set up.
    /// </summary>
    public void LoadPuzzle(string nameArg, Assets.Scripts.Json.NewPuzzleJson puzzleJson)
    {
        Puzzle = puzzleJson;

        puzzleName = nameArg;
        // The snapshot is written before puzzleJson.Clear runs, so the file holds the JSON as it
        // was passed in.
        FileUtils_M3Core.SafeWriteToFile(Puzzle, "current-load.json");
        puzzleJson.Clear();
        // Tears down the previous board first; it despawns the old cells and sets cellsDict to
        // null, so the grid below must be rebuilt from scratch.
        Clear();
        UIController.HideNextButton();
        UIController.SetLevelText(puzzleName);

        width = Puzzle.width;
        height = Puzzle.height;
        colors = Puzzle.colors;
        maxRainbowValue = Puzzle.maxRainbowValue;
        maxSteps = Puzzle.maxSteps;
        maxTime = Puzzle.maxTime;

        // targets was emptied by Clear, so this rebuilds it without duplicates from an earlier
        // load.
        foreach (var puzzleTarget in Puzzle.targets)
        {
            targets.Add(PuzzleTargetInst.GetByJson(puzzleTarget));
        }

        Gravity.Clear();
        Mechanics.Clear();
        Mechanics.AddRange(Puzzle.Mechanics);

        M3Gravity.UpdateTokenWeights();
		
        UpdateStepsView();
        UpdateTargetsView();
        
        UIController.UpdateTimeView();
        // A fresh grid of width by height points; every loop below skips JSON entries whose point
        // falls outside it.
        cells = RectGrid<MeldeFen.Match3.CellController>.Rectangle(width, height);

        cellsDict = new Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.CellController>();
        HiddenCells.Clear();

        // Cells are Side by Side units, centred in the screen rectangle and placed on the XY
        // plane.
        map = new RectMap(new Vector2(Side, Side))
            .WithWindow(GeometryUtils.ScreenRect)
            .AlignMiddleCenter(cells)
            .To3DXY();

        tokens = new Dictionary<Gamelogic.Grids.RectPoint, MeldeFen.Match3.Code.Token.AbstractToken>();

        // With height 8 and Side 100 the mask sits at 8 * 100 / 2 + 500 = 900 above this object's
        // local y; the division is integer division.
        GameObject.Find("DepthMask").transform.SetLocalY(height * Side / 2 + 500 + transform.localPosition.y);

        Gravity.TEST_Map.Clear();

        // Each pooled cell is placed at its mapped position with z 1, named "x,y", registered in
        // both the grid and the dictionary, and its position is recorded in Gravity.TEST_Map.
        foreach (var point in cells)
        {
            var cell = GenerateBoardCell(Transform);
            var position = map[point];
            cell.transform.localPosition = new Vector3(position.x, position.y, 1);
            cell.name = (point.X) + "," + (point.Y);

            cell.Point = point;
            cells[point] = cell;

            cellsDict.Add(point, cell);

            Gravity.TEST_Map.Add(point, map[point]);
        }

        foreach (var jsonToken in Puzzle.tokens)
        {
            var point = new RectPoint(jsonToken.x, jsonToken.y);

            // An out-of-grid token is skipped, and the rest of the load goes on.
            if (!cells.Contains(point))
            {
                // Only this entry is dropped, not the whole load.
                continue;
            }

            // A token entry with no name becomes a SimpleToken; its color and args come from the
            // same entry.
            var name = string.IsNullOrEmpty(jsonToken.name) ? "SimpleToken" : jsonToken.name;
            var colorObj = jsonToken.GetColorObj();


            AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName(name), colorObj, jsonToken.args);
        }

        // Hidden cells stay in the grid but are flagged invisible, which makes IsNoCellOrHidden
        // reject presses there and keeps MakePopOnEmtyCells from filling them.
        foreach (var jsonCell in Puzzle.emptyCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].IsVisible = false;
            HiddenCells.Add(point);
        }

        // The tile count from the JSON becomes the TileCell mechanic's level.
        foreach (var jsonCell in Puzzle.tiledCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("TileCell")
                .LoadArgs(new JsonArgs("TileCell", new Dictionary<string, int>() { { "level", jsonCell.tiles } }));

        }

        // Entry and exit cells carry the same teleportNumber field, each at level 1.
        foreach (var jsonCell in Puzzle.teleportEntryCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("TeleportEntry")
                .LoadArgs(new JsonArgs("TeleportEntry", new Dictionary<string, int>() { { "level", 1 }, { "teleportNumber", jsonCell.teleportNumber } }));
        }

        foreach (var jsonCell in Puzzle.teleportExitCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("TeleportExit")
                .LoadArgs(new JsonArgs("TeleportExit", new Dictionary<string, int>() { { "level", 1 }, { "teleportNumber", jsonCell.teleportNumber } }));
        }

        foreach (var jsonCell in Puzzle.eggExitCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("EggExit")
                .LoadArgs(new JsonArgs
                {
                    mechArgs = new Dictionary<string, Dictionary<string, int>>()
                        { { "EggExit", new Dictionary<string, int>() { { "level", 1 } } } }
                });
        }

        // LoadBorders runs only when the JSON carries no per-cell args list.
        if (Puzzle.cells.Count == 0)
        {
            Puzzle.LoadBorders();
        }

        foreach (var jsonCell in Puzzle.productiveCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("ProductiveCell")
                .LoadArgs(new JsonArgs
                {
                    mechArgs = new Dictionary<string, Dictionary<string, int>>()
                        { { "ProductiveCell", new Dictionary<string, int>() { { "level", 1 } } } }
                });
        }

        Puzzle.LoadArrows();

        Puzzle.LoadTreaures();

        Puzzle.LoadCovers();

        foreach (var jsonCell in Puzzle.fixedColorCells)
        {
            var point = new RectPoint(jsonCell.x, jsonCell.y);

            if (!cells.Contains(point))
            {
                continue;
            }

            cells[point].GetMechanic("FixedColorCell")
                .LoadArgs(new JsonArgs("FixedColorCell", new Dictionary<string, int>() { { "level", 1 } }));
        }

        // Generic per-cell args: null entries and points with no cell are skipped, and each listed
        // mechanic is attached by key before LoadArgs runs on the cell.
        foreach (var cellArg in Puzzle.cells)
        {
            if (cellArg == null)
            {
                continue;
            }
            var point = new RectPoint(cellArg.x, cellArg.y);
            Cells.TryGetValue(point, out MeldeFen.Match3.CellController cellController);
            if (cellController == null)
            {
                continue;
            }

            if (cellArg.args.mechanics != null)
            {
                foreach (var mechanicKey in cellArg.args.mechanics)
                {
                    cellController.AddMechanicByKey(mechanicKey);
                }
            }

            cellController.LoadArgs(cellArg.args);
        }

        // Dividers are refreshed only after every cell's args have been loaded.
        CellDividersMechanicNode.UpdateDividers();

        // Passing true also recolors tokens that sit on a color now blocked by a duplicator.
        UpdateColorWeights(true);

        UIController.UpdateMechanicsView();

        // AddByPoint refuses occupied points, so this fills only the accessible cells still empty,
        // each with a SimpleToken of a color chosen by InitColor.
        foreach (var point in NewPuzzleJsonAlgorithms.FindAccessibleCells(puzzleJson, true, tokens))
        {
            AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName("SimpleToken"), default(TokenColor?), null);
        }

        // A board with no tokens at all is filled by gravity; a pre-filled board is instead
        // cleared of ready-made matches of three (fixed colors kept), given at least one available
        // move and set to wait for a shake.
        if (tokens.IsEmpty())
        {
            Gravity.FallDownColumns();
        }
        else
        {
            Control.RemoveMatchesBy3(keepFixedColors: true);
            Control.EnsureMoveAvailable();
            Control.SetUpWaitingForShake();
        }

        UpdateVisualBordersOfTokens();
        UpdateWater();
        UpdateGoo();
        UpdateCells();

        UIController.OnLoad();
        _arrowController.UpdateChains();
        TeleportController.UpdateTeleports();

        Control.OnPuzzleLoaded();

        IsInGame = true;
        // Timed puzzles start the clock on the first swap made while the puzzle is not complete;
        // Clear emptied OnSwapListeners, so the listener is registered once per load.
        if (maxTime > 0)
        {
            OnSwapListeners.Add((p1, p2) =>
            {
                if (PuzzleValues.IsComplete)
                {
                    return;
                }
                isTimeRunning = true;
            });
        }

        // Boosters are added last so they land on the finished board, then the fade-out and
        // fade-in reveal it.
        _startBoosters.AddBoosters();
        M3EditorUtils.InstantFadeOut();
        M3EditorUtils.FadeIn();
    }

    //<Boosters

    public void AddBooster(string key)
    {
        _startBoosters.AddBooster(key);

    }

    public void AddBoosterByName(string tokenName)
    {
        _startBoosters.AddBoosterByName(tokenName);
    }

    //div>


    //<Color Weights
    public void UpdateColorWeights(bool removeColors = false)
    {
        foreach (TokenColor color in AbstractColorToken.ColorList)
        {
            _colorWeights[color] = 100;
        }

        var arrowTokens = tokens.Values.Where(t => t is DuplicatorToken).ToList();
        var blockedColors = new HashSet<TokenColor>();
        foreach (var token in arrowTokens)
        {
            var arrow = (DuplicatorToken)token;
            SetColorWeight(arrow.DuplicatorColor, 0);
            blockedColors.Add(arrow.DuplicatorColor);
        }

        // Without removeColors only the weights change and tokens already on the board keep their
        // colors.
        if (!removeColors)
        {
            return;
        }

        foreach (var token in tokens.Values)
        {
            if (blockedColors.Contains(token.Color)
                && cells[token.Point]["FixedColorCell"] <= 0
                && token["Dirt"] <= 0)
            {
                token.InitColor(null);
            }
        }
    }

    /// <summary>
    /// Reads the table filled by UpdateColorWeights, SetColorWeight and Clear.
    /// </summary>
    public int GetColorWeight(TokenColor color)
    {
        return _colorWeights[color];
    }

    public void SetColorWeight(TokenColor color, int weight)
    {
        _colorWeights[color] = weight;
    }

    //div>

    public void UpdateVisualBordersOfTokens()
    {
        // Forces every token to redraw its borders for its current position, used after loading.
        foreach (var token in tokens.Values)
        {
            token.OnVisualPositionChangedEvent(isUpdateSelf: true);
        }
    }

    /// <summary>
    /// Only cells with an ArrowCell level above zero redraw their water borders.
    /// </summary>
    public void UpdateWater()
    {
        foreach (KeyValuePair<RectPoint, MeldeFen.Match3.CellController> entry in cellsDict)
        {
            MeldeFen.Match3.CellController cellController = entry.Value;
            if (cellController["ArrowCell"] <= 0)
            {
                continue;
            }

            cellController.GetMechanic<ArrowCellIntMechanic>()
                .UpdateWaterBorders();
        }
    }

    public void UpdateCells()
    {
        foreach (var cell in Cells.Values)
        {
            cell.UpdateCellBorders();
            cell.UpdateDiagCells();
        }
    }

    /// <summary>
    /// Shared press path for the board and the editor divider painter. It ignores input before a
    /// board and map exist, drops presses on missing or hidden cells, and always forwards releases
    /// so a drag can end even off the board.
    /// </summary>
    private void OnPress(ITouchHandler control, bool isDown)
    {
        if (cells == null)
        {
            return;
        }

        if (map == null)
        {
            return;
        }

        if (control == null)
        {
            return;
        }
        // Set before the hidden-cell check, so a press on a hidden cell still starts drag mode.
        isDrag = isDown;
        var worldPosition = GetWorldPosition();
        var point = map[worldPosition];
        if (isDown)
        {
            if (IsNoCellOrHidden(point))
            {
                return;
            }
            control.OnDown(point, worldPosition);
        }
        else
        {
            control.OnUp(point, worldPosition);
        }
    }

    /// <summary>
    /// Called every frame from Update while a press is held; forwards the grid point under the
    /// pointer to Control.
    /// </summary>
    public void OnDrag()
    {
        if (Transform == null)
        {
            return;
        }
        Control.OnDrag(map[GetWorldPosition()]);
    }

    /// <summary>
    /// Converts the current mouse position into world space through the board transform's game
    /// object.
    /// </summary>
    public Vector3 GetWorldPosition()
    {
        return Transform.gameObject.ScreenToWorld((Input.mousePosition));
    }

    /// <summary>
    /// Tap-then-tap swapping: with a token already selected, a tap on a token at Magnitude 1 that
    /// differs on one axis only swaps the two; any other tap on an interactive free token moves the
    /// selection there. Taps on non-interactive or busy tokens change nothing.
    /// </summary>
    public void Select(RectPoint point)
    {
        var token = GetInteractiveToken(point);
        if (token != null && selected != null)
        {
            var distance = token.Point - selected.Point;

            if (distance.Magnitude() == 1)
            {
                if (distance.X == 0 || distance.Y == 0)
                {
                    SwapTokens(new List<RectPoint> { selected.Point, token.Point });
                    return;
                }
            }
        }

        if (token != null)
        {
            ClearSelection();
            token.IsSelected = true;
            selected = token;
        }
    }

    public void ClearSelection()
    {
        if (selected == null)
        {
            return;
        }
        selected.IsSelected = false;
        selected = null;
    }

    /// <summary>
    /// Pooled cells are reused, so Init is followed by Clear to drop any state from an earlier
    /// board.
    /// </summary>
    private MeldeFen.Match3.CellController GenerateBoardCell(Transform cellParent)
    {
        Transform obj = Pool.Spawn(AbstractMechanicNode<CellMechanicNode>.Instance.Cell);
        obj.parent = cellParent;
        obj.localPosition = new Vector3(0, 0);
        obj.ResetScale();

        MeldeFen.Match3.CellController cellController = obj.GetComponent<MeldeFen.Match3.CellController>();
        cellController.Init(this);
        cellController.Clear();
        return cellController;
    }

    /// <summary>
    /// The prefab is looked up by the type's simple name, so it must match a token name known to
    /// M3Prefabs.
    /// </summary>
    public T AddByPoint<T>(RectPoint point) where T : MeldeFen.Match3.Code.Token.AbstractToken
    {
        string typeName = typeof(T).Name;

        Debug.Log("TOKEN NAME: " + typeName);
        return (T)AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName(typeName));
    }

    /// <summary>
    /// Returns null without spawning when the point is occupied or the prefab is null. The color is
    /// set before args are loaded; with skipAddToModel the token is spawned but not registered, so
    /// the caller must add it to the model or despawn it.
    /// </summary>
    public MeldeFen.Match3.Code.Token.AbstractToken AddByPoint(RectPoint point, MeldeFen.Match3.Code.Token.AbstractToken prefab, TokenColor? tokenColor = null, JsonArgs args = null, bool skipAddToModel = false, bool forceLoadColor = false)
    {
        if (tokens.ContainsKey(point))
        {
            return null;
        }
        if (prefab == null)
        {
            return null;
        }

        Transform obj = Pool.Spawn(prefab.transform);

        MeldeFen.Match3.Code.Token.AbstractToken token = obj.GetComponent<MeldeFen.Match3.Code.Token.AbstractToken>();
        token.Init(this);
        token.Point = point;
        token.ResetTokenPosition();
        token.Clear();
        // Ids come from the static counter and are never reused in a run.
        token.id = tokenIds++;


        token.InitColor(tokenColor, forceLoadColor);

        if (args != null)
        {
            token.LoadArgs(args);
        }

        if (!skipAddToModel)
        {
            AddTokenToModel(point, token);
        }
        return token;
    }

    /// <summary>
    /// Does nothing when no token is at the point.
    /// </summary>
    public void RemoveByPoint(RectPoint point)
    {
        tokens.TryGetValue(point, out var token);
        if (token == null)
        {
            return;
        }

        RemoveToken(point, token);
    }

    /// <summary>
    /// Unregisters the token before despawning it so the model never refers to a pooled object.
    /// </summary>
    public void RemoveToken(RectPoint point, MeldeFen.Match3.Code.Token.AbstractToken token)
    {
        RemoveTokenFromModel(point);
        Pool.Despawn(token.transform);
    }

    /// <summary>
    /// Dictionary.Add throws if the point is taken, so callers remove first, as SwapTokensInModel
    /// does; the cell at the point must exist in Cells.
    /// </summary>
    public void AddTokenToModel(RectPoint point, MeldeFen.Match3.Code.Token.AbstractToken token)
    {
        tokens.Add(point, token);
        token.Point = point;
        Cells[point].Token = token;
        token.OnAddedToModel();
    }

    /// <summary>
    /// A point with no token is a no-op; the callback uses the cell's Token reference.
    /// </summary>
    public void RemoveTokenFromModel(RectPoint point)
    {
        if (tokens.Remove(point))
        {
            var cell = Cells[point];
            MeldeFen.Match3.Code.Token.AbstractToken token = cell.Token;
            cell.Token = null;
            token.OnRemovedFromModel();
        }
    }

    /// <summary>
    /// Filters points into bomb victims: a token qualifies when it is not moving, not a locked bomb
    /// and not an EmptyToken, and either is not free or is free and not immune to bombs. Duplicate
    /// points collapse, and the result is a HashSet, so the ordered collection's order is not kept.
    /// </summary>
    public HashSet<MeldeFen.Match3.Code.Token.AbstractToken> GetBombReadyTokensByPoints(IEnumerable<RectPoint> points)
    {
        OrderedSet<AbstractToken> result = new OrderedSet<AbstractToken>();
        foreach (var point in points)
        {
            tokens.TryGetValue(point, out var token);
            if (token != null)
            {
                var bomb = token as AbstractBomb;
                var isBombFree = bomb == null || bomb.IsBombLocked == false;
                var canReadd = token.IsMoving == false && isBombFree && (token is EmptyToken) == false;
                canReadd = canReadd && (token.IsFree && token.IsImmuneToBombs == false || (token.IsFree == false));
                if (canReadd)
                {
                    result.Add(token);
                }
            }

        }

        return new HashSet<AbstractToken>(result);
    }

	/// <summary>
	/// Drains goingToJump once per FixedUpdate after gravity has moved the columns.
	/// </summary>
	private void Update_Jump()
    {
        if (this.goingToJump.Count > 0)
        {
            foreach (var token in this.goingToJump)
            {
                token.Jump();
            }
            this.goingToJump.Clear();
        }
    }
    /// <summary>
    /// Builds and returns the DOTween sequence for one pop wave: filler tokens for empty cells,
    /// optional rainbow rays, pops of each token, neighbour reactions, a new bomb from the match,
    /// recursive pops for collateral bombs, and a final bookkeeping callback. It returns null when
    /// there is nothing to pop.
    /// </summary>
    public DG.Tweening.Sequence PopTokens(PopContext popContext)
    {
        // Runs first so empty visible cells in points get a locked EmptyToken and take part in the
        // wave.
        MakePopOnEmtyCells(popContext);

        if (popContext.tokens.Count == 0)
        {
            return null;
        }

        var tokensList = popContext.tokens.ToList();
        // The first token in the set's iteration order is the one where a match creates a bomb.
        AbstractToken baseToken = tokensList[0];
        AbstractToken host = popContext.host;

        HashSet<MeldeFen.Match3.Code.Token.AbstractToken> neighbourSet = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>();
        var shouldCreateBomb = Control.IsCreatesBomb(tokensList, host);
        List<MeldeFen.Match3.Code.Token.AbstractToken> firstCollateralBombs = new List<MeldeFen.Match3.Code.Token.AbstractToken>();
        AbstractBomb bomb = null;
        

        var seq = DOTween.Sequence();
        if (popContext.delay > 0)
        {
            seq.AppendInterval(popContext.delay);
        }

        // The rays are appended before any pop, so victims pop only after the launch animation.
        if (popContext.isLaunchRainbow)
        {
            var rainbow = host as RainbowToken;
            if (rainbow != null)
            {
                seq.Append(rainbow.LaunchWithRays(popContext.tokens));
            }
        }

        if (popContext.collateralBomb != null)
        {
            firstCollateralBombs.Add(popContext.collateralBomb);
        }

        seq.AppendCallback(() =>
        {

        });
        // With a host or a smart rocket, other free non-rainbow bombs in the set are not popped
        // directly; they are unlocked and detonated below with their own context. In a plain match
        // with no host, bombs pop like any other token.
        var hostIsBombOrBonusableTokenOrBySmartRocket = host != null || popContext.bySmartRocket;
        foreach (var token in tokensList)
        {
            if (hostIsBombOrBonusableTokenOrBySmartRocket && !token.Equals(host) && token.IsBomb && !token.IsRainbow && token.IsFree)
            {
                firstCollateralBombs.Add(token);
                ClearMovingMark(token, "PopTokens(), Collateral");
                continue;
            }
            // Under LineControl, every line bomb other than the host becomes collateral, with or
            // without a host.
            if (Control is LineControl && token is AbstractLineBombToken && !token.Equals(host))
            {
                firstCollateralBombs.Add(token);
                ClearMovingMark(token, "PopTokens(), Collateral");
                continue;
            }

            // Pops run in parallel through Join, each offset by the delay Control gives for its
            // distance from the host.
            var neighbourDelay = Control.GetDelayToToken(host, token, popContext);
            seq.Join(token.Pop(popContext, shouldCreateBomb && token.Equals(baseToken), neighbourDelay));

            // A neighbour is collected only when this token is actually removed, the context
            // allows neighbour effects and the token can affect neighbours. Every token already in
            // neighbourSet is given this token's delay, so each neighbour ends up with the delay
            // of the last token that added or touched the set.
            if (token.CanBeRemovedByThisPop && popContext.affectNeighbours && token.CanAffectNeighbours)
            {
                TryAffectNeighboursOnPop(token, neighbourSet);
                foreach (var affectedToken in neighbourSet)
                {
                    affectedToken.NeighbourDelay = neighbourDelay;
                }
            }
        }

        // Neighbours are locked and popped without creating bombs, 0.1 seconds after their stored
        // delay, joined in parallel with the main pops.
        if (neighbourSet.Count > 0)
        {
            Lock(neighbourSet);
            DG.Tweening.Sequence neighbourSeq = DOTween.Sequence();
            foreach (var token in neighbourSet)
            {
                neighbourSeq.Join(token.Pop(popContext, false, token.NeighbourDelay + 0.1f));
            }
            seq.Join(neighbourSeq);
        }

        // The bomb is created after the pops are queued; it stays locked until the final callback.
        if (shouldCreateBomb)
        {
            bomb = Control.CreateBomb(tokensList, baseToken, firstCollateralBombs);
        }

        // Each collateral bomb pops its own victims through a recursive call: victims are locked,
        // neighbour effects are off, the delay comes from the host-to-bomb distance, and
        // multiplier and atk are inherited.
        foreach (var collateralBomb in firstCollateralBombs)
        {
            var victims = collateralBomb.SelectVictims();
            seq.Join(PopTokens(new PopContext()
            {
                host = collateralBomb,
                points = victims,
                tokens = Lock(GetBombReadyTokensByPoints(victims)),
                affectNeighbours = false,
                delay = Control.GetDelayToToken(host, collateralBomb, null),
                multiplier = popContext.multiplier,
                atk = popContext.atk
            }));
        }

        // Runs after every pop has finished. Example: a host bomb with BombPrice 2 raises a charge
        // of 4 to 6, and with maxRainbowValue 5 the next settled FixedUpdate adds a rainbow token
        // and leaves 1.
        seq.AppendCallback(() =>
        {
            if (bomb != null)
            {
                bomb.IsBombLocked = false;
            }

            if (host != null && host.IsBomb && !host.IsRainbow && !PuzzleValues.IsComplete)
            {
                currentRainbowValue += host.BombPrice;
                Control.UpdateRainbowView();
            }

            // Marks every affected column so gravity refills them on its next pass.
            foreach (AbstractToken token in tokensList)
            {
                Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
            }

            foreach (AbstractToken token in neighbourSet)
            {
                Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
            }

            // Only the context flagged byPlayer raises MoveCompletedEvent, so a swap that creates
            // several contexts reports once.
            if (popContext.byPlayer && MoveCompletedEvent != null)
            {
                MoveCompletedEvent("VOID");
            }

            Control.StopWaitingForHint();
            Control.ResetCheck();
        });
        return seq;
    }

    /// <summary>
    /// Fills each point in the context that has no token but has a visible cell with a locked
    /// EmptyToken and adds it to the pop set.
    /// </summary>
    private void MakePopOnEmtyCells(PopContext popContext)
    {
        if (popContext.points != null)
        {
            foreach (RectPoint point in popContext.points)
            {
                tokens.TryGetValue(point, out var token);
                if (token == null && Cells.ContainsKey(point) && Cells[point].IsVisible)
                {
                    token = AddByPoint(point, Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken"));
                    MarkAsMoving(token, "PopTokens(), Empty");
                    popContext.tokens.Add(token);
                }
            }
        }
    }

    /// <summary>
    /// Both the flag on the token and the shared set are updated together, and the change is logged
    /// with the caller's message.
    /// </summary>
    public void MarkAsMoving(AbstractToken token, string msg)
    {
        token.IsMoving = true;
        movingTokens.Add(token);
        Logger.LogMarkAsMoving(token, msg);
    }

    /// <summary>
    /// Counterpart of MarkAsMoving; removing a token not in the set is harmless for the HashSet.
    /// </summary>
    public void ClearMovingMark(AbstractToken token, string msg)
    {
        token.IsMoving = false;
        movingTokens.Remove(token);
        Logger.LogClearMovingMark(token, msg);
    }

    public void printToken(string msg, AbstractToken token)
    {
        Debug.Log(msg + token.GetType().Name + " ID: " + token.id + " GO.name: " + token.name);
    }

    /// <summary>
    /// Returns the same set so callers can lock and pass it in one expression.
    /// </summary>
    public HashSet<MeldeFen.Match3.Code.Token.AbstractToken> Lock(HashSet<MeldeFen.Match3.Code.Token.AbstractToken> set, string msg = "Lock")
    {
        foreach (var token in set)
        {
            MarkAsMoving(token, msg);
        }
        return set;
    }

    /// <summary>
    /// Asks Control whether the pop may reach across each of the four sides before letting the
    /// neighbour react; the neighbour decides whether it joins neighbourSet.
    /// </summary>
    private void TryAffectNeighboursOnPop(MeldeFen.Match3.Code.Token.AbstractToken token, HashSet<MeldeFen.Match3.Code.Token.AbstractToken> neighbourSet)
    {
        for (int i = 0; i < neighbourDirections.Length; i++)
        {
            RectPoint direction = neighbourDirections[i];
            if (!Control.CanAffectOnPop(token.Point, direction))
            {
                continue;
            }
            RectPoint point = token.Point + direction;
            tokens.TryGetValue(point, out var neighbourToken);

            if (neighbourToken != null)
            {
                neighbourToken.BaseOnNeighbourPop(token, neighbourSet);
            }
        }
    }
    //div>
    public void SelectToken(RectPoint point, bool isSelected)
    {

        if (!tokens.ContainsKey(point))
        {
            return;
        }

        if (tokens[point].IsMoving)
        {
            return;
        }
        tokens[point].IsSelected = isSelected;
    }

    /// <summary>
    /// Runs the simulation in a fixed order: gravity per column, queued jumps, Control's pops and
    /// update, then queued activations. End-of-turn work waits until nothing is moving, queued to
    /// activate or waiting for a pop attempt.
    /// </summary>
    private void FixedUpdate()
    {
        if (cellsDict == null)
        {
            return;
        }

        for (int i = 0; i < width; i++)
        {
            Gravity.UpdateColumn(i);
        }

        Update_Jump();
        Control.Update_Pop();
        Control.OnFixedUpdate();
        TryActivateTokens();

        if (movingTokens.Count == 0
            && ReadyToActivateTokens.Count == 0
            && GoingToPopAttempt.Count == 0)
        {
            // Rainbow tokens, arrow moves and egg spawning happen only on a settled board.
            TryAddRainbowTokens();
            _arrowController.TryMoveByArrows();
            CanAddEgg = true;

            // Rechecked after the rainbow and arrow steps, so win and out-of-moves handling run
            // only if those steps left nothing moving.
            if (movingTokens.Count == 0)
            {
                if (PuzzleValues.IsComplete)
                {
                    Control.StopHintAnimation();
                    Control.StopWaitingForHint();
                    // Bombs left on a won board are set off until PuzzleValues reports them all
                    // cleared.
                    if (!PuzzleValues.AllBombsCleared)
                    {
                        Control.ClearBombsOnWin();
                    }
                }
                else if (IsOutOfActions() && CanShowOutOfMovesView && !PuzzleValues.IsFailed)
                {
                    CanShowOutOfMovesView = false;
                    UIController.OnOutOfMoves();
                }
            }
        }
    }

    /// <summary>
    /// Flags the board as stuck when the moving count stays the same, above zero, for more than two
    /// seconds of fixed ticks; any change to the count restarts the timer.
    /// </summary>
    private void LookUpForBug()
    {
        if (foundBug)
        {
            return;
        }
        if (movingTokens.Count > 0)
        {
            if (movingTokens.Count == previousMovingTokensCount)
            {
                movingTokensStaysTime += Time.fixedDeltaTime;
                if (movingTokensStaysTime > 2)
                {
                    Debug.Log("Found bug!");
                    foundBug = true;
                }
            }
            else
            {
                movingTokensStaysTime = 0;
            }
        }

        previousMovingTokensCount = movingTokens.Count;
    }

    /// <summary>
    /// Waits for a still board; activates queued tokens in order, stops early once the puzzle is
    /// complete, and then clears the whole queue, including any tokens it skipped.
    /// </summary>
    private void TryActivateTokens()
    {
        if (movingTokens.Count != 0)
        {
            return;
        }

        if (ReadyToActivateTokens.Count == 0)
        {
            return;
        }

        foreach (var token in ReadyToActivateTokens)
        {
            if (PuzzleValues.IsComplete)
            {
                break;
            }
            token.Activate();
        }

        ReadyToActivateTokens.Clear();
    }

    /// <summary>
    /// Per-frame work: editor hotkeys, the puzzle clock and pointer dragging, all skipped while no
    /// board is loaded.
    /// </summary>
    private void Update()
    {
        if (cellsDict == null)
        {
            return;
        }

        UpdateControls();
        if (isTimeRunning)
        {
            // The clock stops advancing once it passes maxTime, which IsOutOfActions then treats
            // as out of actions.
            if (currentTime > maxTime)
            {
                return;
            }

            currentTime += Time.deltaTime;
            UIController.UpdateTimeView();
        }

        if (isDrag)
        {
            OnDrag();
        }
    }

    public void StopTime()
    {
        isTimeRunning = false;
    }

    /// <summary>
    /// Hotkeys and editor mouse painting are only read in the Unity editor.
    /// </summary>
    public bool CanListenHotKeys
    {
        get { return Application.isEditor; }
    }

    /// <summary>
    /// Only one key command runs per frame: Shift commands take precedence over Ctrl commands,
    /// which take precedence over plain ones, and a match returns before the arrow keys and mouse
    /// handling.
    /// </summary>
    private void UpdateControls()
    {
        if (!CanListenHotKeys)
        {
            return;
        }
        _isControlPressed = IsControlPressed();
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            foreach (var keyCommand in HotKeysMapping.KeyShiftCommands)
            {
                if (Input.GetKeyDown(keyCommand.KeyCode))
                {
                    keyCommand.Command();
                    return;
                }
            }

        }
        else if (_isControlPressed)
        {
            foreach (var keyCommand in HotKeysMapping.KeyCtrlCommands)
            {
                if (Input.GetKeyDown(keyCommand.KeyCode))
                {
                    keyCommand.Command();
                    return;
                }
            }
        }
        else
        {
            foreach (var keyCommand in HotKeysMapping.KeyCommands)
            {
                if (Input.GetKeyDown(keyCommand.KeyCode))
                {
                    keyCommand.Command();
                    return;
                }
            }
        }

        // Arrow-style keys move the editor selection in the mapped direction.
        foreach (var direction in HotKeysMapping.Directions)
        {
            if (Input.GetKeyDown(direction.Key))
            {
                EditorUtils.MoveSelection(direction.Value);
                return;
            }
        }

        // Mouse Buttons:
        if (Input.GetMouseButtonDown(1))
        {
            _lastMouseButton1DragPoint = map[GetWorldPosition()];
            _lastDividerPoints = _editorDividersControl.GetPoints(map[GetWorldPosition()], GetWorldPosition());
            if (!CellDividersMechanicNode.IsDividerInBuffer())
            {
                DrawObject();
            }
            else
            {
                DrawDivider();
            }
            return;
        }

        // While the right button is held, painting repeats only when the pointer reaches a new
        // cell or a new set of divider points, so holding still does not repaint.
        if (Input.GetMouseButton(1))
        {
            if (!CellDividersMechanicNode.IsDividerInBuffer())
            {
                RectPoint newPoint = map[GetWorldPosition()];
                if (newPoint != _lastMouseButton1DragPoint)
                {
                    _lastMouseButton1DragPoint = map[GetWorldPosition()];
                    DrawObject();
                }
            }
            else
            {
                RectPoint[] newDividerPoints = _editorDividersControl.GetPoints(map[GetWorldPosition()], GetWorldPosition());
                if (!newDividerPoints.SequenceEqual(_lastDividerPoints))
                {
                    _lastDividerPoints = newDividerPoints;
                    DrawDivider();
                }
            }
        }

        // A middle click on a selectable UI item simulates clicking it; anywhere else it toggles
        // the cell selection.
        if (Input.GetMouseButtonDown(2))
        {
            tk2dUIItem hit = RaycastForUIItem(Input.mousePosition);
            if (hit != null && hit.GetComponent<SelectableUIItem>() != null)
            {
                hit.SimulateClick();
            }
            else
            {
                EditorUtils.ToggleCellSelection(true);
            }
        }
    }



    /// <summary>
    /// Adds value to the mechanic level and clamps it between its minimum (0 unless it declares
    /// one) and ValuesLimit - 1; for example level 2 plus 5 with a limit of 4 becomes 3. A level of
    /// 0 removes the mechanic from its holder, so a mechanic with a minimum above zero is never
    /// removed here.
    /// </summary>
    public void ChangeLevel(ICanChangeLevelMechanic mechanic, int value, AbstractMechanicsHodler holder)
    {
        var minLimitValue = mechanic is IHaveExplicitMinValue withMinValue ? withMinValue.MinValue : 0;
        mechanic.IntValue = Mathf.Clamp(mechanic.IntValue + value, minLimitValue, mechanic.ValuesLimit - 1);

        if (mechanic is ICanUpdateTarget withUpdateTarget)
        {
            withUpdateTarget.UpdateTarget();
        }
        if (mechanic.IntValue == 0)
        {
            if (mechanic is IMechanic m)
            {
                var key = m.MechanicKey;
                holder.Remove(key);
            }
        }
        UIController.OnChange();
    }

    /// <summary>
    /// Reuses the board's press path with the editor divider control as the handler.
    /// </summary>
    private void DrawDivider()
    {
        OnPress(_editorDividersControl, true);
    }

    /// <summary>
    /// Toggles the cell selection at the pointer, then repeats the last placed object there.
    /// </summary>
    private void DrawObject()
    {
        EditorUtils.ToggleCellSelection();
        EditorUtils.RepeatLastObject();
    }

    public static bool IsControlPressed()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    public static bool IsShiftPressed()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    #region DebugGUI

    /// <summary>
    /// Finds the tk2d UI item under a screen position by overlapping a 2D point with the UI
    /// camera's filter mask; returns null when nothing is hit.
    /// </summary>
    private tk2dUIItem RaycastForUIItem(Vector2 screenPos)
    {
        Camera controlCam = tk2dUIManager.Instance.GetUICameraForControl(this.gameObject);
        Debug.Log(controlCam);
        // Find out what's under the mouse
        Collider2D hitCollider = Physics2D.OverlapPoint(
            controlCam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.0f)),
            controlCam.gameObject.GetComponent<tk2dUICamera>().FilteredMask);

        if (hitCollider != null)
        {
            return hitCollider.GetComponent<tk2dUIItem>();
        }
        return null;
    }
    #endregion

    /////// Info ////////////
    #region Info

    public void UpdateTargetsView()
    {
        SetTargetsText();
        bool isWin = IsWin();

        if (!allowChecks)
        {
            return;
        }

        if (isWin)
        {
            MarkPuzzleComplete();
        }
    }

    public void SetTargetsText()
    {
        UIController.SetTargetText(targets, PuzzleValues);
    }

    /// <summary>
    /// A puzzle with no targets is never won; otherwise every target's value in PuzzleValues must
    /// reach its amount.
    /// </summary>
    private bool IsWin()
    {
        bool isWin = !targets.IsEmpty();

        foreach (var puzzleTargetInst in targets)
        {
            var type = puzzleTargetInst.Type;

            isWin = isWin && PuzzleValues.GetValue(type, puzzleTargetInst.tokenColor) >= puzzleTargetInst.amount;
        }

        return isWin;
    }

    /// <summary>
    /// Completion also shortens the per-cell animation time to 0.15 seconds, which speeds up the
    /// bombs cleared on win.
    /// </summary>
    public void MarkPuzzleComplete()
    {
        PuzzleValues.IsComplete = true;
        StopTime();
        simulationDurationPerCell = 0.15f;
        Control.StopHintAnimation();
        Control.StopWaitingForHint();
    }

    /// <summary>
    /// At most one rainbow token per settled tick; a larger charge is spent over several ticks.
    /// </summary>
    private void TryAddRainbowTokens()
    {
        if (currentRainbowValue < maxRainbowValue)
        {
            return;
        }

        currentRainbowValue -= maxRainbowValue;
        AddRainbowToken();
        Control.UpdateRainbowView();
    }

    /// <summary>
    /// Replaces a random free, non-moving SimpleToken that has at least one interactive colored
    /// neighbour.
    /// </summary>
    private void AddRainbowToken()
    {
        var tokensForBonusPosition = GetTokensForBonusPosition(mustHaveInteractiveNeighbours: true);
        if (tokensForBonusPosition.Count > 0)
        {
            var token = tokensForBonusPosition[UnityEngine.Random.Range(0, tokensForBonusPosition.Count)];
            RemoveToken(token.Point, token);
            AddByPoint(token.Point, Singleton<M3Prefabs>.Instance.GetTokenByName("RainbowToken"));
            SoundController.Play(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.AddRainbowSound, 1);
        }
    }

    /// <summary>
    /// Candidates are free, non-moving SimpleTokens; optionally they must not sit on a
    /// FixedColorCell and must have an interactive colored neighbour not cut off by a divider.
    /// </summary>
    public List<MeldeFen.Match3.Code.Token.AbstractToken> GetTokensForBonusPosition(bool mustHaveInteractiveNeighbours = true, bool allowFixedColorCells = true)
    {
        var result = new List<MeldeFen.Match3.Code.Token.AbstractToken>();
        foreach (MeldeFen.Match3.Code.Token.AbstractToken token in tokens.Values)
        {
            if (!allowFixedColorCells && cellsDict[token.Point]["FixedColorCell"] > 0)
            {
                continue;
            }

            var fitsVrithoutNeibours = true;
            if (mustHaveInteractiveNeighbours)
            {
                var count = CountInteractiveNeighbours(token);
                fitsVrithoutNeibours = count > 0;
            }

            if (token.IsMoving == false && token is MeldeFen.Match3.Token.SimpleToken && token.IsFree && fitsVrithoutNeibours)
            {
                result.Add(token);
            }
        }
        return result;
    }

    /// <summary>
    /// Stops at the first match, so the result is 0 or 1 and is used as a yes or no answer.
    /// </summary>
    private int CountInteractiveNeighbours(MeldeFen.Match3.Code.Token.AbstractToken t)
    {
        int count = 0;

        foreach (RectPoint neighbourDirection in neighbourDirections)
        {
            tokens.TryGetValue((t.Point + neighbourDirection), out var neighbour);
            if (neighbour != null && neighbour.IsInteractive && neighbour is AbstractColorToken && !CellDividersMechanicNode.IsThereBorderBetween((t.Point + neighbourDirection), t.Point))
            {
                count++;
            }

            if (count > 0)
            {
                break;
            }
        }
        return count;
    }

    #endregion

    /////// Managers! ////////////
    #region Managers

    //<CELLS
    public event Action ClearEvent;

    /// <summary>
    /// Resets every piece of per-puzzle state: flags, color weights, controllers, listeners, values
    /// and targets, then despawns cells and tokens, kills running tweens and destroys the mechanic
    /// nodes. LoadPuzzle calls it before building a new board.
    /// </summary>
    public void Clear()
    {
        ZenMode = false;
        IsInGame = false;
        foreach (TokenColor color in AbstractColorToken.ColorList)
        {
            _colorWeights[color] = 100;
        }

        width = 0;
        height = 0;

        isTimeRunning = false;

        CanShowOutOfMovesView = true;

        EggCounter = 0;

        TeleportController.Clear();
        TreasureController.Clear();
        HoneyController.Clear();

        Collectables.Clear();

        OnClearEvent();

        // Outside the editor the per-cell animation time goes back to 0.187 seconds, undoing the
        // speed-up from MarkPuzzleComplete.
        if (!Application.isEditor)
        {
            simulationDurationPerCell = 0.187f;
        }


        _arrowController.Clear();

        goingToJump.Clear();
        GoingToPopAttempt.Clear();
        AllowedPoints.Clear();
        OnSwapListeners.Clear();
        OnDownListeners.Clear();
        SimpleSingleton<FxShuffleController>.Instance.Clear();

        puzzleValues = new PuzzleValues();

        targets.Clear();
        UIController.SetTargetText(targets, PuzzleValues);

        // Cells are cleared before being returned to the pool, and cellsDict ends as null, which
        // is what stops Update and FixedUpdate.
        if (cells != null)
        {
            foreach (Gamelogic.Grids.RectPoint coords in cells)
            {
                cells[coords].Clear();
                Pool.Despawn(cells[coords].transform);
            }
            cells = null;
            cellsDict.Clear();
            cellsDict = null;
        }
        Control.StopWaitingForHint();
        Control.StopHintAnimation();
        Control.Clear();
        // Tokens go back to the pool and lose their moving mark before the model and lock set are
        // emptied.
        foreach (var keyValuePair in tokens)
        {
            Pool.Despawn(keyValuePair.Value.transform);
            if (keyValuePair.Value.IsMoving)
            {
                ClearMovingMark(keyValuePair.Value, "Clear");
            }
        }
        tokens.Clear();
        movingTokens.Clear();

        UIController.Clear();
        UIController.OnPrepareToKillTwins();
        // Running tweens are killed so no old sequence callback touches the next board.
        DOTween.KillAll(false);
        LeanTween.cancelAll(true);
        ReadyToActivateTokens.Clear();

        currentStep = 0;
        currentTime = 0;
        currentRainbowValue = 0;
        UpdateStepsView();

        ClearNodes();
    }

    //<garbage collection
    private static void ClearNodes()
    {
        AbstractMechanicBehaviour[] nodes = GameObject.Find("M3/MECHANICS").GetComponentsInChildren<AbstractMechanicBehaviour>();
        foreach (AbstractMechanicBehaviour node in nodes)
        {
            node.ClearRecycleBins();
            UnityEngine.Object.DestroyImmediate(node.gameObject);
        }
    }

    public bool CanInteractWithToken(RectPoint point)
    {
        return GetInteractiveToken(point) != null;
    }

    /// <summary>
    /// Returns the token only when it exists and is interactive and free; otherwise null.
    /// </summary>
    public MeldeFen.Match3.Code.Token.AbstractToken GetInteractiveToken(RectPoint point)
    {
        tokens.TryGetValue(point, out var token);
        if (token == null)
        {
            return null;
        }

        if (!token.IsInteractiveAndFree)
        {
            return null;
        }

        return token;
    }

    /// <summary>
    /// Returns null for empty points and for moving tokens.
    /// </summary>
    public MeldeFen.Match3.Code.Token.AbstractToken GetNotMovingToken(RectPoint point)
    {
        if (!tokens.TryGetValue(point, out var token))
        {
            return null;
        }
        if (token.IsMoving)
        {
            return null;
        }

        return token;
    }

    /// <summary>
    /// Returns null for empty points and for tokens not ready for matching.
    /// </summary>
    public MeldeFen.Match3.Code.Token.AbstractToken GetTokenReadyForMatching(RectPoint point)
    {
        if (!tokens.TryGetValue(point, out var token))
        {
            return null;
        }
        if (!token.IsReadyForMatching)
        {
            return null;
        }

        return token;
    }

    /// <summary>
    /// Handles a player swap of two points: the model is swapped at once, matches are scanned on
    /// the new layout, and a forward tween either ends in the pops or is followed by a tween back.
    /// It returns without effect for identical points, an empty first point or a moving token.
    /// </summary>
    public void SwapTokens(List<RectPoint> list)
    {
        Control.StopHintAnimation();
        Control.StopWaitingForHint();
        if (list[0] == list[1])
        {
            return;
        }

        tokens.TryGetValue(list[0], out AbstractToken tokenA);
        tokens.TryGetValue(list[1], out AbstractToken tokenB);

        if (tokenA == null)
        {
            return;
        }

        if (tokenA.IsMoving)
        {
            return;
        }

        if (tokenB != null && tokenB.IsMoving)
        {
            return;
        }
        // Swapping into an empty cell uses an EmptyToken of color All as the partner; the final
        // callback removes it again.
        if (tokenB == null)
        {
            tokenB = AddByPoint(list[1], Singleton<M3Prefabs>.Instance.GetTokenByName("EmptyToken"), TokenColor.All);
        }

        MeldeFen.Match3.Code.Token.AbstractToken[] pairToken = new[] { tokenA, tokenB };

        ClearSelection();
        // The model is swapped before scanning so ScanFor3 sees the board as it will be after the
        // move.
        SwapTokensInModel(tokenA, tokenB);

        var guid = M3EditorUtils.RandomString(5);
        // A run of three or more is locked at once so nothing else can take those tokens while the
        // swap animates.
        HashSet<MeldeFen.Match3.Code.Token.AbstractToken> resultA = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>(Scanner.ScanFor3(tokenA));
        if (resultA.Count >= 3)
        {
            Lock(resultA, "SwapTokens LockResultA #" + guid);
        }
        HashSet<MeldeFen.Match3.Code.Token.AbstractToken> resultB = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>(Scanner.ScanFor3(tokenB));
        if (resultB.Count >= 3)
        {
            Lock(resultB, "SwapTokens LockResultB #" + guid);
        }

        HashSet<MeldeFen.Match3.Code.Token.AbstractToken>[] pairResult = { resultA, resultB };
        List<PopContext> popContexts = new List<PopContext>();
        FillPopContexts(pairToken, pairResult, popContexts);

        // Collects which of the two swapped tokens are in some pop context; SwapTokensTween keeps
        // those locked and releases the others into GoingToPopAttempt.
        var tokensPopped = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>();

        for (int i = 0; i < popContexts.Count; i++)
        {
            if (popContexts[i].tokens.Contains(tokenA))
            {
                tokensPopped.Add(tokenA);
            }
            if (popContexts[i].tokens.Contains(tokenB))
            {
                tokensPopped.Add(tokenB);
            }
        }


        var popSuffix = "forward #" + guid;
        MarkAsMoving(tokenA, "BeforeTween SwapTokensLockA " + popSuffix);
        MarkAsMoving(tokenB, "BeforeTween SwapTokensLockB " + popSuffix);
        Sequence seq = SwapTokensTween(tokenA, tokenB, tokensPopped, isForward: true, text: popSuffix);

        // A swap that pops counts as a step, and only the first context is flagged byPlayer so
        // MoveCompletedEvent fires once.
        if (popContexts.Count > 0)
        {
            IncStep();

            seq.AppendCallback(() =>
            {
                for (int i = 0; i < popContexts.Count; i++)
                {
                    if (i == 0)
                    {
                        popContexts[i].byPlayer = true;
                    }
                    PopTokens(popContexts[i]);
                }

                // Listeners get the tokens' new points, after the model swap.
                CallOnSwapEvent(tokenA, tokenB);

            });
        }
        else
        {
            // A swap with no result is undone in the model at once, and the tween back is appended
            // to the same sequence, re-marking both tokens as moving in its first callback.
            SwapTokensInModel(tokenB, tokenA);
            SwapTokensTween(tokenA, tokenB, tokensPopped, isForward: false, text: "backward", hostSeq: seq);
        }


        // The temporary EmptyToken is removed after the animation and its column is marked for
        // gravity.
        seq.AppendCallback(() =>
        {
            if (tokenB is EmptyToken)
            {
                RemoveByPoint(tokenB.Point);
                Gravity.TEST_MarkedForFallDown[tokenB.Point.X] = true;
            }
        });
    }

    /// <summary>
    /// Iterates a copy, so a listener may add or remove listeners while being called.
    /// </summary>
    public void CallOnSwapEvent(AbstractToken tokenA, AbstractToken tokenB)
    {
        OnSwapListeners.ToList().ForEach(listener =>
        {
            listener(tokenA.Point, tokenB.Point);
        });
    }

    public void CallOnDownEvent()
    {
        OnDownListeners.ToList().ForEach(listener => { listener(); });
    }

    /// <summary>
    /// Builds contexts in order of precedence: two rainbows make one double-rainbow wave and
    /// nothing else; otherwise each run of three or more is a context, then a rainbow next to a
    /// non-bomb launches and ends here, and if no launch happened each normal bomb in the pair
    /// detonates.
    /// </summary>
    private void FillPopContexts(MeldeFen.Match3.Code.Token.AbstractToken[] tokenPair, HashSet<MeldeFen.Match3.Code.Token.AbstractToken>[] resultPair, List<PopContext> popContexts)
    {
        MeldeFen.Match3.Code.Token.AbstractToken baseToken = tokenPair[0];
        MeldeFen.Match3.Code.Token.AbstractToken swapTokenB = tokenPair[1];

        // DoubleRainbow
        if (baseToken.IsRainbow && swapTokenB.IsRainbow)
        {
            var doubleRainbow = baseToken as RainbowToken;
            if (doubleRainbow != null)
            {
                var victims = doubleRainbow.SelectDoubleRainbowVictims();
                var bakedVictims = new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>()
                {
                    baseToken,
                    swapTokenB
                };
                bakedVictims.AddRange(GetBombReadyTokensByPoints(victims));
                popContexts.Add
                (
                    new PopContext
                    {
                        points = victims,
                        tokens = Lock(bakedVictims),
                        affectNeighbours = false,
                        isDoubleRainbow = true,
                        host = baseToken
                    }
                );
            }

            return;
        }

        var matchCount = 0;

        //SIMPLE MATCH 3
        for (int i = 0; i < 2; i++)
        {
            HashSet<MeldeFen.Match3.Code.Token.AbstractToken> currentResult = resultPair[i];
            MeldeFen.Match3.Code.Token.AbstractToken freeToken = tokenPair[(i + 1) % 2];
            if (currentResult.Count >= 3)
            {
                popContexts.Add(new PopContext { tokens = currentResult });
                matchCount++;
            }
        }

        //RAINBOW LAUNCH
        if (baseToken.IsRainbow || swapTokenB.IsRainbow)
        {
            for (int i = 0; i < 2; i++)
            {
                MeldeFen.Match3.Code.Token.AbstractToken token = tokenPair[i];
                MeldeFen.Match3.Code.Token.AbstractToken neigbour = tokenPair[(i + 1) % 2];
                if (token.IsRainbow)
                {
                    // A rainbow swapped with a bomb does not launch; the bomb case below handles
                    // it.
                    if (neigbour.IsBomb)
                    {
                        break;
                    }

                    var rainbow = token as RainbowToken;
                    if (rainbow != null)
                    {
                        var victims = rainbow.SelectRainbowVictims(neigbour);
                        if (victims == null)
                        {
                            break;
                        }

                        // The launch needs at least two victims, since the color is taken from the
                        // second one.
                        if (victims.Count < 2)
                        {
                            break;
                        }
                        popContexts.Add
                        (
                            new PopContext
                            {
                                tokens = Lock(new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>(victims)),
                                isLaunchRainbow = true,
                                Color = victims[1].Color,
                                host = rainbow
                            }
                        );
                        return;
                    }
                }
            }
        }

        //BOMBS INTERACTIONS

        for (int i = 0; i < 2; i++)
        {
            // Each normal bomb in the pair detonates over its own victims, locked and without
            // neighbour effects.
            var token = tokenPair[i];
            if (token.IsNormalBomb)
            {
                var victims = token.SelectVictims();
                popContexts.Add(new PopContext
                {
                    host = token,
                    points = victims,
                    tokens = Lock(GetBombReadyTokensByPoints(victims)),
                    affectNeighbours = false
                });
            }
        }
    }

    /// <summary>
    /// With autoPlay the step is always counted while the puzzle is incomplete; otherwise it is
    /// skipped once the puzzle is complete or out of actions, so the counter never goes past the
    /// limit through this path.
    /// </summary>
    public void IncStep()
    {
        if (autoPlay && !PuzzleValues.IsComplete)
        {
            currentStep++;
            UpdateStepsView();
            _arrowController.IncSwaps();
            return;
        }

        if (PuzzleValues.IsComplete)
        {
            return;
        }

        if (IsOutOfActions())
        {
            return;
        }

        currentStep++;
        UpdateStepsView();
        _arrowController.IncSwaps();
    }

    /// <summary>
    /// Re-arms the out-of-moves view whenever steps remain, for example after a booster lowers
    /// currentStep.
    /// </summary>
    public void UpdateStepsView()
    {
        UIController.SetSteps(currentStep, maxSteps);
        if (currentStep < maxSteps)
        {
            CanShowOutOfMovesView = true;
        }
    }

    /// <summary>
    /// Pops only runs of three or more, locking them first.
    /// </summary>
    public void TryPop(OrderedSet<MeldeFen.Match3.Code.Token.AbstractToken> result)
    {
        var match = result.Count >= 3;
        if (match)
        {
            PopTokens(new PopContext { tokens = Lock(new HashSet<MeldeFen.Match3.Code.Token.AbstractToken>(result)) });
        }
    }

    /// <summary>
    /// Animates two tokens to their current model positions, so the model must already be swapped.
    /// Token A is drawn in front (z -1), grows to 1.2 and back while B shrinks to 0.8 and back,
    /// each half taking half the duration; with the default 0.187 seconds that is 0.0935 per half.
    /// With hostSeq the steps are appended to that sequence instead of a new one.
    /// </summary>
    public Sequence SwapTokensTween(MeldeFen.Match3.Code.Token.AbstractToken tokenA, MeldeFen.Match3.Code.Token.AbstractToken tokenB, HashSet<MeldeFen.Match3.Code.Token.AbstractToken> lockedTokens, bool isForward, string text = null, DG.Tweening.Sequence hostSeq = null, float durationArg = -1)
    {
        DG.Tweening.Sequence seq;
        if (hostSeq == null)
        {
            seq = DG.Tweening.DOTween.Sequence();
        }
        else
        {
            seq = hostSeq;
        }
        seq.AppendCallback(() =>
        {
            // On the forward tween the caller has already marked both tokens; the tween back must
            // mark them here because the forward tween's end callback unlocked them.
            if (!isForward)
            {
                MarkAsMoving(tokenA, "SwapTokensLockA " + text);
                MarkAsMoving(tokenB, "SwapTokensLockB " + text);
            }
            tokenA.transform.SetLocalZ(-1);
            tokenB.transform.SetLocalZ(0);
        });

        var duration = durationArg > 0 ? durationArg : simulationDurationPerCell;
        var half = duration / 2;
        seq.Append(tokenA.transform.DOLocalMove(map[tokenA.Point], duration));
        seq.Join(tokenB.transform.DOLocalMove(map[tokenB.Point], duration));

        DG.Tweening.Sequence resizeA = DOTween.Sequence();
        resizeA.Append(tokenA.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), half));
        resizeA.Append(tokenA.transform.DOScale(new Vector3(1f, 1f, 1f), half));
        seq.Join(resizeA);

        DG.Tweening.Sequence resizeB = DOTween.Sequence();
        resizeB.Append(tokenB.transform.DOScale(new Vector3(0.8f, 0.8f, 1f), half));
        resizeB.Append(tokenB.transform.DOScale(new Vector3(1f, 1f, 1f), half));
        seq.Join(resizeB);

        // Tokens claimed by a pop stay locked; the others are unlocked and queued for a pop
        // attempt, and both columns are marked for gravity.
        seq.AppendCallback(() =>
        {
            if (!lockedTokens.Contains(tokenA))
            {
                ClearMovingMark(tokenA, "SwapTokensTweenA " + text);
                GoingToPopAttempt.Add(tokenA);
            }
            if (!lockedTokens.Contains(tokenB))
            {
                ClearMovingMark(tokenB, "SwapTokensTweenB " + text);
                GoingToPopAttempt.Add(tokenB);
            }
            Gravity.TEST_MarkedForFallDown[tokenA.Point.X] = true;
            Gravity.TEST_MarkedForFallDown[tokenB.Point.X] = true;
        });
        // A tiny trailing interval so anything appended after this call runs after the end
        // callback.
        seq.AppendInterval(0.0001f);

        return seq;
    }

    /// <summary>
    /// Both points are removed before either is re-added, so Dictionary.Add never finds the other
    /// token still in place.
    /// </summary>
    public void SwapTokensInModel(MeldeFen.Match3.Code.Token.AbstractToken tokenA, MeldeFen.Match3.Code.Token.AbstractToken tokenB)
    {
        RectPoint a = tokenA.Point;
        RectPoint b = tokenB.Point;
        RemoveTokenFromModel(a);
        RemoveTokenFromModel(b);

        AddTokenToModel(b, tokenA);
        AddTokenToModel(a, tokenB);

        tokenA.Point = b;
        tokenB.Point = a;
    }

    /// <summary>
    /// Moves free SimpleTokens to new positions until Control reports a good board, up to 20 tries.
    /// With fewer than five such tokens it goes straight to the colors-only reshuffle, and in the
    /// editor it turns off checks and matching if the whole board has fewer than five tokens.
    /// </summary>
    public void Reshuffle(IShuffleController controller)
    {
        Debug.Log("RE-SHUFFLE");
        Control.StopWaitingForHint();
        Control.StopHintAnimation();

        if (tokens.Values.Count == 0)
        {
            return;
        }

        var freeTokens = tokens.Values.Where(t => t.IsInteractiveAndFree && t is SimpleToken).ToList();
        if (freeTokens.Count < 5)
        {
            if (ExtremeReshuffle(controller))
            {
                return;
            }

            if (tokens.Values.Count < 5)
            {
                Debug.Log("No free tokens, disable reshuffle and match3");
                if (Application.isEditor)
                {
                    allowChecks = false;
                    allowMatch3 = false;
                }
            }

            return;
        }

        controller.OnShuffleStart();
        Debug.Log("Reshuffle started! " + freeTokens.Count);

        var points = freeTokens.Select(token => token.Point).ToList();
        // Every free token leaves the model first so the shuffled placement below never collides
        // with an old position.
        for (int i = 0; i < freeTokens.Count; i++)
        {
            RemoveTokenFromModel(freeTokens[i].Point);
        }

        var matchWas3 = false;

        for (int i = 0; i < 20; i++)
        {
            points.Shuffle();
            for (int j = 0; j < freeTokens.Count; j++)
            {
                var token = freeTokens[j];
                // Later tries clear whatever the previous try placed at the point before placing
                // the new token there.
                RemoveTokenFromModel(points[j]);
                AddTokenToModel(points[j], token);
            }

            // If no color has three tokens, three randomly chosen tokens get one random color from
            // the first colors entries so a match stays possible.
            var matchBy3 = AbstractColorToken.ColorList.Select(color => freeTokens.Count(t => t.Color == color)).Any(count => count >= 3);
            if (!matchBy3)
            {
                var rColor = AbstractColorToken.ColorList.Take(colors).RandomItem();
                for (int c = 0; c < 3; c++)
                {
                    freeTokens.RandomItem().Color = rColor;
                }
            }

            Control.RemoveMatchesBy3(keepFixedColors: false);
            if (Control.IsGoodBoard())
            {
                matchWas3 = true;
                Debug.Log("Good reshufle on " + i + " iteration");
                break;
            }
        }

        // After 20 failed tries the tokens are moved without the shuffle animation and the
        // colors-only reshuffle takes over.
        if (!matchWas3)
        {
            var controlView = new SilentShuffleController();
            for (int j = 0; j < freeTokens.Count; j++)
            {
                controlView.MoveToken(freeTokens[j]);
            }

            Debug.Log("No GOOD reshuffle!");
            ExtremeReshuffle(controller);
        }
        else
        {
            for (int i = 0; i < freeTokens.Count; i++)
            {
                controller.MoveToken(freeTokens[i]);
            }
        }

        controller.OnShuffleComplete();
    }

    /// <summary>
    /// Looks for a colored SimpleToken whose GetM3Neighbours gives a group, paints the group one
    /// random allowed color and pops it; returns false when no token has such a group.
    /// </summary>
    private bool CreateMatch3()
    {
        var toConsider = tokens.Values.Where(t => t.Color != TokenColor.All && t is SimpleToken).ToList();
        foreach (var token in toConsider)
        {
            var m3Neighbours = token.GetM3Neighbours();

            if (m3Neighbours != null)
            {
                var color = AbstractColorToken.ColorList.Take(colors).RandomItem();
                m3Neighbours.ForEach(p => tokens[p].Color = color);
                Debug.Log("DONE M3 FIX: " + m3Neighbours[0] + ", " + m3Neighbours[1] + ", " + m3Neighbours[2]);
                var result = new OrderedSet<MeldeFen.Match3.Code.Token.AbstractToken>();
                result.AddRange(m3Neighbours.Select((point, i) => tokens[point]));
                TryPop(result);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps positions and shuffles colors among colored tokens instead, up to 20 tries. Before and
    /// after the tries it falls back to activating a gun or removing a top-row honey token; the
    /// random color added when no color reaches three may be any color in the list, not only the
    /// first colors.
    /// </summary>
    private bool ExtremeReshuffle(IShuffleController controller)
    {
        Debug.Log("START COLORS_ONLY RESHUFFLE");

        var toConsider = tokens.Values.Where(t => t.Color != TokenColor.All).ToList();
        var colors = toConsider.Select(t => t.Color).ToList();
        if (toConsider.Count < 5)
        {
            if (tokens.Values.Any(t => t is GunToken))
            {
                return ActivateGuns();
            }

            if (RemoveTopGoos())
            {
                Debug.Log("Removed TOP GOO");
                CompleteExtremeReshuffle(controller);
                return true;
            }
        }

        controller.OnShuffleStart();
        for (int i = 0; i < 20; i++)
        {
            colors.Shuffle();
            for (int j = 0; j < toConsider.Count; j++)
            {
                toConsider[j].Color = colors[j];
            }

            var matchBy3 = false;
            foreach (var color in AbstractColorToken.ColorList)
            {
                var count = toConsider.Count(t => t.Color == color);
                if (count >= 3)
                {
                    matchBy3 = true;
                }
            }

            if (!matchBy3)
            {
                var rColor = AbstractColorToken.ColorList.RandomItem();
                for (int c = 0; c < 3; c++)
                {
                    toConsider.RandomItem().Color = rColor;
                }
            }

            if (Control.IsGoodBoard())
            {
                Debug.Log("Good reshufle on COLORS_ONLY " + i + " iteration");
                CompleteExtremeReshuffle(controller);
                return true;
            }
        }

        if (CreateMatch3())
        {
            CompleteExtremeReshuffle(controller);
            return true;
        }

        if (tokens.Values.Any(t => t is GunToken))
        {
            return ActivateGuns();
        }

        if (tokens.Values.Any(t => t is HoneyToken) && RemoveTopGoos())
        {
            Debug.Log("Removed TOP GOO");
            CompleteExtremeReshuffle(controller);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes only the leftmost honey token in the top row and marks its column for gravity.
    /// </summary>
    private bool RemoveTopGoos()
    {
        Debug.Log("TRY REMOVE TOP GOOs");
        var topRow = height - 1;
        for (int c = 0; c < width; c++)
        {
            var point = new RectPoint(c, topRow);
            if (tokens.ContainsKey(point) && tokens[point] is HoneyToken)
            {
                RemoveByPoint(point);
                Gravity.TEST_MarkedForFallDown[c] = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ends the shuffle, lets the editor utilities pop any matches, and steps gravity once.
    /// </summary>
    private void CompleteExtremeReshuffle(IShuffleController controller)
    {
        controller.OnShuffleComplete();
        EditorUtils.TryPop();
        Gravity.NextSimulationStep();
    }

    /// <summary>
    /// Queues the first gun found; FixedUpdate activates it once the board is still.
    /// </summary>
    private bool ActivateGuns()
    {
        GunToken token = tokens.Values.FirstOrDefault(t => t is GunToken) as GunToken;
        if (token == null)
        {
            return false;
        }

        ReadyToActivateTokens.Add(token);
        return true;
    }
    #endregion

    /// <summary>
    /// True when the point has no cell or its cell is invisible.
    /// </summary>
    public bool IsNoCellOrHidden(RectPoint point)
    {
        Cells.TryGetValue(point, out var cell);
        return ReferenceEquals(cell, null) || !cell.IsVisible;
    }

    public void RemoveFromJumping(MeldeFen.Match3.Code.Token.AbstractToken token)
    {
        goingToJump.Remove(token);
    }

    public void InitMouseHandlers(tk2dUIItem boardUIItem)
    {
        boardUIItem.OnDown += BoardUIItem_OnDown;
        boardUIItem.OnRelease += BoardUIItem_OnRelease;
    }

    private void BoardUIItem_OnRelease()
    {
        OnPress(Control, false);
    }

    private void BoardUIItem_OnDown()
    {
        CallOnDownEvent();
        OnPress(Control, true);
    }
    public bool IsAllowedPoint(RectPoint point)
    {
        if (AllowedPoints.IsEmpty())
        {
            return true;
        }

        return AllowedPoints.Contains(point);
    }

    /// <summary>
    /// A timed puzzle ends on time alone and a step puzzle on steps alone; a failed puzzle is out
    /// of actions either way. With maxTime 60 and currentTime 61 it returns true, and with maxTime
    /// 0 and 10 of 10 steps used it also returns true.
    /// </summary>
    public bool IsOutOfActions()
    {
        bool timeout = maxTime > 0 && currentTime > maxTime;
        return (maxTime > 0 ? timeout : currentStep >= maxSteps) || PuzzleValues.IsFailed;
    }

    /// <summary>
    /// Bounds check against the loaded size only; it does not look at cells or hidden points.
    /// </summary>
    public bool IsOnGrid(RectPoint point)
    {
        return point.X >= 0 && point.X < width && point.Y >= 0 && point.Y < height;
    }

    public void TestRectGrid()
    {
    }

    /// <summary>
    /// Does nothing while activations are queued; otherwise speeds up animation, turns a random
    /// free still SimpleToken into a BombMatch7 and fires it. Control must be a ClassicM3Control
    /// here, or the cast throws.
    /// </summary>
    public void FastDetonations()
    {
        if (!ReadyToActivateTokens.IsEmpty())
        {
            return;
        }

        simulationDurationPerCell = 0.15f;
        var toConsider = tokens.Values.Where(t => t.IsFree && !t.IsMoving && t is SimpleToken).ToList();
        MeldeFen.Match3.Code.Token.AbstractToken token = toConsider.RandomItem();
        RemoveByPoint(token.Point);
        AddByPoint(token.Point, Singleton<M3Prefabs>.Instance.GetTokenByName("BombMatch7"));
        ClassicM3Control control = (ClassicM3Control)Control;
        control.ActivateBombByDoubleClick(token.Point);
    }

    /// <summary>
    /// Boosters are stored first, then the controllers that need this core; it must run before the
    /// first LoadPuzzle or Clear.
    /// </summary>
    public void Init(string[] boosters)
    {
        SetBoosters(boosters);

        _arrowController = new ArrowController(this);
        TeleportController = new TeleportController(this);
        TreasureController = new TreasureController(this);
        HoneyController = new HoneyController(this);

        _editorTreasureControl = new EditorTreasureControl(this);
        _editorDividersControl = new EditorDividersControl(this);
    }

    public void SetBoosters(string[] boosters)
    {
        _startBoosters = new M3StartBoosters(boosters);
    }

    public int GetLevelNumber()
    {
        return int.Parse(puzzleName.Split('-')[1]);
    }

    /// <summary>
    /// Creates and stores an empty entry for an unknown key, without the UI and weight refresh that
    /// AddJsonMechanic does.
    /// </summary>
    public JsonMechanic GetJsonMechanic(string key)
    {
        if (!Mechanics.ContainsKey(key))
        {
            Mechanics[key] = new JsonMechanic();
        }

        return Mechanics[key];
    }

    /// <summary>
    /// Returns 0 both for an unknown mechanic and for a missing value key.
    /// </summary>
    public int GetMechanicValue(string key, string valueKey)
    {
        int value;
        if (!Mechanics.TryGetValue(key, out var mechanic))
        {
            return 0;
        }
        mechanic.Values.TryGetValue(valueKey, out value);
        return value;
    }

    /// <summary>
    /// The mechanic key is the type's simple name.
    /// </summary>
    public int GetMechanicValue<T>(string valueKey)
    {
        var key = typeof(T).Name;
        return GetMechanicValue(key, valueKey);
    }

    public void UpdateGoo()
    {
        foreach (var honeyToken in tokens.Values.OfType<HoneyToken>())
        {
            honeyToken.UpdateGooBorders();
        }
    }

    public void OnTopTokenAddedEvent(string tokenName, AbstractToken newToken)
    {
        TopTokenAddedEvent?.Invoke(tokenName, newToken);
    }

    public void OnMechanicChanged(string key, JsonMechanic mechanic)
    {
        MechanicChangedEvent?.Invoke(key, mechanic);
    }

    public void OnColorTokenPopped(AbstractToken token)
    {
        ColorTokenPoppedEvent?.Invoke(token);
    }

    public void OnCellSelectedInEditor()
    {
        CellSelectedInEditor?.Invoke();
    }

    /// <summary>
    /// SimpleToken weighs colors * 10, so 5 colors give 50. Other tokens weigh 0 without settings
    /// or once maxOnField tokens of that exact type name are on the board; otherwise their weight
    /// is tFreq.
    /// </summary>
    public int GetTokenWeight(string key)
    {
        var tokenName = key;
        if (tokenName.Equals("SimpleToken"))
        {
            return colors * 10;
        }

        Mechanics.TryGetValue(tokenName, out var json);
        if (json == null)
        {
            return 0;
        }

        json.Values.TryGetValue("maxOnField", out var maxOnField);
        if (maxOnField > 0 && tokens.Values.Count(token => token.GetType().Name.Equals(tokenName)) >= maxOnField)
        {
            return 0;
        }

        return json.Values["tFreq"];
    }

    /// <summary>
    /// An existing key is left as it is; a new one refreshes the UI and the token weights.
    /// </summary>
    public void AddJsonMechanic(string key, JsonMechanic inst)
    {
        if (!Mechanics.ContainsKey(key))
        {
            Mechanics.Add(key, inst);
            UIController.OnChange();
            UIController.UpdateMechanicsView();
            M3Gravity.UpdateTokenWeights();
        }
    }

    protected virtual void OnMouseScrollEvent(int arg1, SomeState arg2)
    {
        MouseScrollEvent?.Invoke(arg1, arg2);
    }

    /// <summary>
    /// TokenColor.All matches a target of any color; the first match in list order is returned.
    /// </summary>
    public PuzzleTargetInst GetPuzzleTargetInstByType(PuzzleTargetType puzzleTargetType, TokenColor tokenColor = TokenColor.All)
    {
        return targets.FirstOrDefault(inst => inst.Type == puzzleTargetType && (tokenColor == TokenColor.All || inst.tokenColor == tokenColor));
    }

    public Vector3 GetFlightTarget(PuzzleTargetType puzzleTargetType, TokenColor tokenColor = TokenColor.All)
    {
        var puzzleTargetInst = GetPuzzleTargetInstByType(puzzleTargetType, tokenColor);

        return GetFlightTarget(puzzleTargetInst);
    }

    /// <summary>
    /// Returns the target's UI object position moved 5 units toward the camera on z, or the zero
    /// vector when there is no target or no UI object.
    /// </summary>
    private Vector3 GetFlightTarget(PuzzleTargetInst puzzleTargetInst)
    {
        if (puzzleTargetInst == null)
        {
            return Vector3.zero;
        }
        var targetTransform = UITargets.GetGOByPuzzleTargetType(puzzleTargetInst);
        Vector3 flightTarget = Vector3.zero;
        if (targetTransform != null)
        {
            flightTarget = targetTransform.transform.position + new Vector3(0, 0, -5);
        }

        return flightTarget;
    }

    public Vector3 GetStepsTarget()
    {
        return UIController.GetStepsTarget().position;
    }

    /// <summary>
    /// Pads the level number to five digits, so 12 becomes "00012".
    /// </summary>
    public string GetLevelLabel()
    {
        return GetLevelNumber().ToString("D5");
    }

    public void NextMove()
    {
        Control.NextMove();
    }

    protected virtual void OnClearEvent()
    {
        Action handler = ClearEvent;
        if (handler != null)
        {
            handler();
        }
    }

    public void OnChangedNumbersOfColorsInEditor()
    {
        if (ChangedNumbersOfColorsInEditor != null)
        {
            ChangedNumbersOfColorsInEditor();
        }
    }
}
