using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.Fx;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Assets.Scripts.Undo;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using State;
using UnityEngine;

/// <summary>
/// The hop-over game. It loads the level's puzzle onto the board (its own transform is the board's
/// root), passes the mouse to the handler, plays the moves and keeps them for undo, and opens the
/// victory view when the level is solved.
/// A move: a cat jumps over a neighbouring piece (in any of the 8 directions) onto the free cell
/// beyond; the piece it hopped over leaves the board. A cat that lands on an arrow slides on.
/// Solved: a single piece is left, a cat, and it stands on the finish. Each solution of a puzzle
/// ends on its own finish point; the level's variant (Settings.solutionVariant) chooses which.
/// </summary>
public class InputController : Singleton<InputController>
{
    /// <summary>
    /// The folder of the puzzles in Resources (and in the editor's working files), one file a level
    /// named by its base level name, such as "1-2".
    /// </summary>
    public const string PuzzlesFolder = "HopoverPuzzles";

    public static JsonSave save
    {
        get { return StateHolder.Instance.Save; }
    }

    public IFxController fxController = new FxController();
    public bool showingSolution;
    public List<JumpStep> steps = new List<JumpStep>();

    private IMouseHandler mouseHandler;
    private List<MapEntity> loadedEntities = new List<MapEntity>();
    private readonly List<Transform> hints = new List<Transform>();
    private Transform tutorialFinger;
    private Tween victoryDelay;

    public bool IsSolved { get; private set; }

    private void Start()
    {
        SetUpMouseHandler();
        OpenLevel();
    }

    private void Update()
    {
        if (mouseHandler == null)
        {
            return;
        }
        var worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            mouseHandler.OnMouseDown(worldPosition);
        }
        else if (Input.GetMouseButton(0))
        {
            mouseHandler.OnMouseMove(worldPosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            mouseHandler.OnMouseUp(worldPosition);
        }
        mouseHandler.Update();
    }

    /// <summary>
    /// Counts the match-3 puzzles in the project and writes the index with that count to the
    /// working index.json.
    /// </summary>
    public static void UpdateIndex_M3(JsonIndex index)
    {
        index.totalM3Puzzles = Constants.GetTotalM3PuzzlesCount();
        FileUtils_Blackies.SafeWriteToFile(index, "index.json");
    }

    public void SetUpMouseHandler()
    {
        if (mouseHandler != null)
        {
            mouseHandler.Clear();
        }
        // The level editor's own handler is not part of this port: the editor plays with this one.
        mouseHandler = new InGameMouseHandler();
    }

    /// <summary>
    /// The pieces the level started with that never jump: guns and fixed cats. The walkthrough
    /// points them out before its moves.
    /// </summary>
    public List<MapEntity> GetNotJumpingMapEntities()
    {
        return loadedEntities.Where(e => e.Layer == MapLayer.Top && (!(e is CatController) || e is FixedCatController)).ToList();
    }

    /// <summary>
    /// Shows the walkthrough steps bought for this level variant over the level as it starts: first
    /// a mark on each piece that never jumps, then the solution's moves, each an arrow over the
    /// piece hopped, pointing the way of the jump.
    /// </summary>
    public void HighlightSolutionStep()
    {
        while (steps.Count > 0)
        {
            Undo(steps.Last());
        }
        mouseHandler.Clear();
        ClearHints();
        showingSolution = true;

        int opened;
        save.solutionOnLevels.TryGetValue(Settings.Instance.GetLevelName(), out opened);
        var targets = GetNotJumpingMapEntities();
        var solution = StateHolder.Instance.HopoverPuzzle.solution;
        var count = Mathf.Min(opened, targets.Count + solution.Count);
        for (var i = 0; i < count; i++)
        {
            if (i < targets.Count)
            {
                AddHint(Singleton<Prefabs>.Instance.hint, targets[i].point, 0);
                continue;
            }
            var move = ToMove(solution[i - targets.Count]);
            // Arrows point west at 0 degrees (see MapEntity.GetArrowVector).
            AddHint(Singleton<Prefabs>.Instance.hintArrow, GetHoppedPoint(move), GetAngle(move) + 180);
        }
    }

    public void LoadNextPuzzle()
    {
        Settings.Instance.levelNumber++;
        StateHolder.Instance.HopoverLevelNumber = Settings.Instance.levelNumber;
        OpenLevel();
    }

    /// <summary>
    /// Loads the level's current variant from the start. With save, the load counts as a game
    /// played and the save is written. A level with no puzzle file leads back to the level list.
    /// </summary>
    public void LoadPuzzle(bool save = true)
    {
        if (mouseHandler != null)
        {
            mouseHandler.Clear();
        }
        ClearHints();
        steps.Clear();
        showingSolution = false;
        IsSolved = false;
        if (victoryDelay != null)
        {
            victoryDelay.Kill();
        }
        InGameMouseHandler.canDoActions = true;
        transform.DestroyChildren();
        GridBuilder.Clear();

        var puzzle = ReadPuzzle();
        if (puzzle == null)
        {
            Constants.BackToHopoverLevelsScene();
            return;
        }
        var settings = Settings.Instance;
        var finish = puzzle.mapEntities.Find(e => e.name.Equals("Finish")).GetPoint();
        if (puzzle.solutions.Count > 0)
        {
            settings.solutionVariant = Mathf.Clamp(settings.solutionVariant, 0, puzzle.solutions.Count - 1);
            // Read before anything moves: the order of the solutions follows the file's finish.
            finish = puzzle.GetSolutionFinishPoint(settings.solutionVariant);
            puzzle.solution = puzzle.OrderSolutions()[settings.solutionVariant].Value.value;
        }
        StateHolder.Instance.HopoverPuzzle = puzzle;
        loadedEntities = GridBuilder.Build(puzzle, finish, transform);
        AddTutorialFinger(puzzle);

        Constants.UpdateLevelNameText();
        Constants.UpdateHintsText();
        if (save)
        {
            InputController.save.playedGames++;
            StateHolder.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Writes the current puzzle to the editor's working file of the level.
    /// </summary>
    public void SavePuzzleV1()
    {
        FileUtils_Blackies.SafeWriteToFile(StateHolder.Instance.HopoverPuzzle, PuzzlesFolder + "/" + Settings.Instance.GetBaseLevelName() + ".json");
    }

    /// <summary>
    /// Plays a move of the cat at move.point1: the jump, the hopped piece leaving, the slides on
    /// arrows; then checks whether the level is solved. The move goes to steps before the slides
    /// add theirs to it.
    /// </summary>
    public void Jump(MoveAction move)
    {
        var entities = SimpleSingleton<EntitiesController>.Instance;
        var cat = (CatController) entities.GetByPoint(move.point1, MapLayer.Top, null);
        var hopped = entities.GetByPoint(GetHoppedPoint(move), MapLayer.Top, cat);
        var hoppedJson = hopped.ToJson();
        var step = new JumpStep {point1 = move.point1, point2 = move.point2};
        steps.Add(step);
        step.AddAction(() => GridBuilder.Spawn(hoppedJson));

        InGameMouseHandler.canDoActions = false;
        if (tutorialFinger != null)
        {
            Destroy(tutorialFinger.gameObject);
        }
        entities.MoveToOnlyPoint(move.point2, cat);
        cat.JumpStartSound();
        cat.TweenVersion(transform.TransformPoint(GridBuilder.map[move.point2]), () =>
        {
            cat.JumpEndSound();
            hopped.OnHoppedOver(() => SlideOnArrow(cat));
        }, 0.4f);
    }

    /// <summary>
    /// Takes the last move back.
    /// </summary>
    public void Undo()
    {
        if (!InGameMouseHandler.canDoActions || IsSolved || steps.Count == 0)
        {
            return;
        }
        mouseHandler.Clear();
        Undo(steps.Last());
    }

    private void Undo(JumpStep step)
    {
        steps.Remove(step);
        step.Undo();
    }

    /// <summary>
    /// A cat on an arrow slides the arrow's way until the next cell is off the board or holds a
    /// piece, and a simple arrow is used up. Where it stops it may meet the next arrow.
    /// </summary>
    private void SlideOnArrow(CatController cat)
    {
        var entities = SimpleSingleton<EntitiesController>.Instance;
        var arrow = entities.GetByPoint(cat.point, MapLayer.Bg, null) as Assets.Scripts.Grid.ArrowController;
        var start = cat.point;
        var end = start;
        if (arrow != null)
        {
            var direction = arrow.GetArrowVector();
            while (GridBuilder.grid.Contains(end + direction) && !GridBuilder.grid[end + direction].HasObstacle)
            {
                end += direction;
            }
        }
        if (end == start)
        {
            InGameMouseHandler.canDoActions = true;
            CheckSolved();
            return;
        }
        cat.Slide(GridBuilder.map[end], start, end, false, () =>
        {
            var simpleArrow = arrow as SimpleArrowController;
            if (simpleArrow != null)
            {
                entities.Remove(simpleArrow);
                simpleArrow.Disappear();
            }
            SlideOnArrow(cat);
        });
    }

    private void CheckSolved()
    {
        var entities = SimpleSingleton<EntitiesController>.Instance;
        var pieces = entities.GetByLayer(MapLayer.Top);
        var finish = entities.GetByLayer(MapLayer.Fin).FirstOrDefault();
        if (pieces.Count != 1 || !(pieces[0] is CatController) || finish == null || pieces[0].point != finish.point)
        {
            return;
        }
        IsSolved = true;
        fxController.AddSleepy(finish.point);
        victoryDelay = DOTween.Sequence().AppendInterval(0.6f).AppendCallback(() => Views.Get<VictoryViewHandler>().Open());
    }

    private static JsonPuzzle ReadPuzzle()
    {
        var puzzle = StateHolder.DeserializeFile<JsonPuzzle>(PuzzlesFolder + "/" + Settings.Instance.GetBaseLevelName() + ".json");
        if (puzzle != null)
        {
            puzzle.FilterSolutions();
        }
        return puzzle;
    }

    /// <summary>
    /// Starts the level at its first variant not solved yet, or at the first when all are.
    /// </summary>
    private void OpenLevel()
    {
        var settings = Settings.Instance;
        var puzzle = ReadPuzzle();
        var variants = puzzle == null ? 1 : Mathf.Clamp(puzzle.solutions.Count, 1, 3);
        settings.solutionVariant = 0;
        for (var i = variants - 1; i >= 0; i--)
        {
            if (!save.completed.ContainsKey(settings.GetLevelNameWithVariant(i)))
            {
                settings.solutionVariant = i;
            }
        }
        LoadPuzzle();
    }

    /// <summary>
    /// Before the first level is ever solved, a finger shows its first move.
    /// </summary>
    private void AddTutorialFinger(JsonPuzzle puzzle)
    {
        tutorialFinger = null;
        if (Settings.Instance.levelNumber != 1 || save.completed.Count > 0 || puzzle.solution.Count == 0)
        {
            return;
        }
        var move = ToMove(puzzle.solution[0]);
        tutorialFinger = Instantiate(Singleton<Prefabs>.Instance.tutorialFinger, transform);
        tutorialFinger.localPosition = GridBuilder.GetLocalPosition(move.point1, MapLayer.HintOverlay);
        tutorialFinger.localEulerAngles = new Vector3(0, 0, GetAngle(move));
    }

    private void AddHint(Component prefab, RectPoint point, float angle)
    {
        var hint = Instantiate(prefab, transform).transform;
        hint.localPosition = GridBuilder.GetLocalPosition(point, MapLayer.HintOverlay);
        hint.localEulerAngles = new Vector3(0, 0, angle);
        hints.Add(hint);
    }

    private void ClearHints()
    {
        foreach (var hint in hints)
        {
            Destroy(hint.gameObject);
        }
        hints.Clear();
    }

    private static MoveAction ToMove(int[] solutionMove)
    {
        return new MoveAction
        {
            point1 = new RectPoint(solutionMove[0], solutionMove[1]),
            point2 = new RectPoint(solutionMove[2], solutionMove[3]),
        };
    }

    private static RectPoint GetHoppedPoint(MoveAction move)
    {
        return new RectPoint((move.point1.X + move.point2.X) / 2, (move.point1.Y + move.point2.Y) / 2);
    }

    /// <summary>
    /// The move's direction in degrees, anticlockwise from east.
    /// </summary>
    private static float GetAngle(MoveAction move)
    {
        return Mathf.Atan2(move.point2.Y - move.point1.Y, move.point2.X - move.point1.X) * Mathf.Rad2Deg;
    }
}
