/*
 * Level-editor helper for a match-3 board: it keeps a selected grid point and cell, plus a
 * clipboard holding the last token JSON, the last cell JSON or a special erase tool. It turns
 * editor actions (repeat, remove, color and level shifts, rotation, row or column removal) into
 * changes on the core's token dictionary and cell map. Some edits run as command objects through
 * CommandManager, while others change the core directly and then call OnChange to refresh the UI.
 * In the editor, puzzles load from a persistent data folder first and fall back to Resources;
 * saves are written as JSON under that persistent folder. Most actions read _currentPoint and
 * _currentCell, so a cell must be selected first with ToggleCellSelection or MoveSelection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.TK2DEasyBinding.Bindings;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3.Code.Control;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.M3EditorUI;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using Assets.Scripts.Json;


namespace MeldeFen.Match3.Code
{
    public class M3EditorUtils
    {
        /// <summary>
        /// Board model that every edit reads and changes; it is set once by the constructor.
        /// </summary>
        public readonly M3Core Core;
        /// <summary>
        /// Grid point of the selection. ClearSelection resets only _currentCell, so this keeps the
        /// last selected point and point-based methods still address it.
        /// </summary>
        private RectPoint _currentPoint;
        private CellController _currentCell;
        /// <summary>
        /// Clipboard token JSON. SaveToBuffer clears it and _lastJsonCell before storing, so
        /// RepeatLastObject always sees the most recent kind of object.
        /// </summary>
        private JsonToken _lastJsonToken;
        private NewJsonCell _lastJsonCell;
        /// <summary>
        /// Index into the token chooser list of the token type found at the selection; an open
        /// chooser advances to the next index, wrapping around.
        /// </summary>
        private int _selectedToken;
        /// <summary>
        /// When non-empty, this tool name takes precedence over the clipboard JSON in
        /// RepeatLastObject; DoSpecialTool handles "eraseAll" and "eraseTokens".
        /// </summary>
        private string _specialTool;
        public CommandManager CommandManager = new CommandManager();


        public M3EditorUtils(M3Core m3Core)
        {
            Core = m3Core;
        }

        public CellController CurrentCell
        {
            get { return _currentCell; }
        }

        public NewJsonCell LastJsonCell
        {
            get { return _lastJsonCell; }
        }

        public JsonToken LastJsonToken
        {
            get { return _lastJsonToken; }
        }
		
        /// <summary>
        /// Returns null when no cell is selected, and also when the selected point holds no token,
        /// because TryGetValue leaves the out value null.
        /// </summary>
        public AbstractToken GetSelectedToken()
        {
            if (_currentCell == null)
            {
                return null;
            }
            AbstractToken resToken;
            Core.tokens.TryGetValue(_currentPoint, out resToken);
            return resToken;
        }

        private static System.Random random = new System.Random();

        /// <summary>
        /// Draws each of the length characters independently from the 36 letters and digits using
        /// the shared static Random; for example, length 4 yields four such characters, and length
        /// 0 yields an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Does nothing when no file is found, because LoadPuzzleFile logs the miss and returns
        /// null.
        /// </summary>
        public void LoadPuzzle(string puzzleName)
        {
            var puzzle = LoadPuzzleFile(puzzleName);
            if (puzzle == null)
                return;
            Core.LoadPuzzle(puzzleName, puzzle);
        }

        /// <summary>
        /// The path is the folder plus "/" plus the name; the folder defaults to the control's
        /// FolderName. For example, folder "Levels" and name "level-3" try "Levels/level-3.json"
        /// under the persistent path first, then the Resources asset "Levels/level-3".
        /// </summary>
        public static NewPuzzleJson LoadPuzzleFile(string puzzleName, string folderName = null)
		{
			var folder = string.IsNullOrEmpty(folderName) ? Singleton<M3Core>.Instance.Control.FolderName : folderName;
			var path = folder + "/" + puzzleName;
			// The editor reads the levels it saved under the persistent folder first.
			NewPuzzleJson puzzle = Application.isEditor ? LoadAndDeserializeFromDropbox<NewPuzzleJson>(path + ".json") : null;

			if (puzzle == null)
			{
				if (Application.isEditor)
					Debug.Log("Loading " + puzzleName + " from /Resources...");
				// Resources paths take no file extension, so ".json" is added only on the
				// persistent-path attempt.
				var asset = Resources.Load<TextAsset>(path);
				if (asset != null)
				{
					puzzle = FileUtils_M3Core.LoadAndDeserializeFromAsset<NewPuzzleJson>(asset);
				}
			}

			if (puzzle == null)
			{
				Debug.Log("No such puzzle: " + puzzleName);
				return null;
			}
			
			return puzzle;
		}

		/// <summary>
		/// Builds the full path by prefixing the persistent puzzle folder. It returns default(T),
		/// which is null for class types, when the file is absent or an IOException occurs; only
		/// IOException is caught here.
		/// </summary>
		public static T LoadAndDeserializeFromDropbox<T>(string path)
		{
			Debug.Log("dropbox path: " + path);
			T res;
			res = default(T);
			try
			{
				var text = GetPuzzlesPersistentDataPath() + "/" + path;
				if (File.Exists(text))
				{
					using (var streamReader = new StreamReader(text))
					{
						res = FileUtils_M3Core.Deserialize<T>(streamReader.ReadToEnd());
					}
				}

				return res;
			}
			catch (IOException ex)
			{
				Debug.LogError(ex.StackTrace);
			}

			return default(T);
		}

		/// <summary>
		/// Uses the StandaloneSettings path when those settings exist and Unity's
		/// persistentDataPath otherwise. Loads, saves and GetNextNewName all resolve files against
		/// this root.
		/// </summary>
		public static string GetPuzzlesPersistentDataPath()
		{
			string persistentDataPath = Singleton<M3Core>.Instance.StandaloneSettings == null
				? Application.persistentDataPath
				: Singleton<M3Core>.Instance.StandaloneSettings.PuzzlesPersistentDataPath;
			return persistentDataPath;
		}

        public void LoadNext()
        {
            LoadPuzzle(GetNextName());
        }

        /// <summary>
        /// Splits on '-' and increments the second part, so "level-7" becomes "level-8". Any parts
        /// after the second are dropped: "a-7-b" becomes "a-8". int.Parse throws if the second part
        /// is not an integer.
        /// </summary>
        public string GetNextName()
        {
            var nameArr = Core.puzzleName.Split('-');
            var number = int.Parse(nameArr[1]) + 1;
            return nameArr[0] + "-" + number;
        }

        /// <summary>
        /// Starts at the next number and keeps increasing it while a JSON file of that name exists
        /// in the persistent folder. For example, if "level-8.json" and "level-9.json" exist, it
        /// returns "level-10". Resources assets are not checked.
        /// </summary>
        public string GetNextNewName()
        {
            var nameArr = Core.puzzleName.Split('-');
            var number = int.Parse(nameArr[1]) + 1;
            string name = nameArr[0] + "-" + number;
            while (File.Exists(GetPuzzlesPersistentDataPath() + "/" +
                               Singleton<M3Core>.Instance.Control.FolderName + "/" + name + ".json"))
            {
                number++;
                name = nameArr[0] + "-" + number;
            }
            return name;
        }

        /// <summary>
        /// Decrements the number, so "level-1" becomes "level-0"; if that puzzle does not exist,
        /// LoadPuzzle simply returns.
        /// </summary>
        public void LoadPrev()
        {
            var nameArr = Core.puzzleName.Split('-');
            var number = int.Parse(nameArr[1]) - 1;
            LoadPuzzle(nameArr[0] + "-" + number);  
        }

        /// <summary>
        /// A visible cell is hidden through RemoveCell, which records the point in HiddenCells. A
        /// hidden cell is shown again and its point is removed from that set. In both cases
        /// targets, cell views and the UI are refreshed afterwards.
        /// </summary>
        public void ToggleCell(CellController cell, RectPoint point)
        {
            if (cell.IsVisible)
            {
                RemoveCell(cell, point);
            }
            else
            {
                cell.IsVisible = true;
                Core.HiddenCells.Remove(cell.Point);
            }
            cell.UpdateTargetOnToggle();
            Core.UpdateCells();
            OnChange();
        }

        /// <summary>
        /// Triggers one special effect. A free normal bomb that is not a GunToken is activated
        /// through the classic control's double-click path. Otherwise a rainbow token is swapped
        /// with a matchable neighbour, or, failing that, popped against a random SimpleToken.
        /// </summary>
        public void FinalDetonate()
        {
            var bomb = Core.tokens.Values.FirstOrDefault(
                t => t.IsNormalBomb && t.IsFree && !(t is GunToken));
            if (bomb != null)
            {
                var classicControl = Core.Control as ClassicM3Control;
                if (classicControl != null)
                    classicControl.ActivateBombByDoubleClick(bomb.Point);
            }
            else
            {
                RainbowToken rainbowToken = Core.tokens.Values.FirstOrDefault(value => value.IsRainbow) as RainbowToken;
                if (rainbowToken != null)
                {
                    // The order of NeighbourDirections decides which matchable neighbour wins;
                    // only the first is swapped.
                    foreach (var rectPoint in M3Common.NeighbourDirections)
                    {
                        var newPoint = rainbowToken.Point + rectPoint;
                        AbstractToken other;
                        Core.tokens.TryGetValue(newPoint, out other);
                        if (other != null && RainbowToken.CanMatchWith(other))
                        {
                            var points = new List<RectPoint> {rainbowToken.Point, newPoint};
                            Core.SwapTokens(points);
                            return;
                        }
                    }

                    // The victims are chosen relative to a randomly picked SimpleToken, so
                    // repeated runs can clear different colors.
                    var anotherToken = Core.tokens.Values.Where(t => t is SimpleToken).RandomItem();
                    var victims = rainbowToken.SelectRainbowVictims(anotherToken);
                    if (victims == null)
                        return;
                    // The victims are locked through Core.Lock before being handed to PopTokens,
                    // and the pop is flagged as a rainbow launch with the color taken from the
                    // victim list.
                    var popContext = new M3Core.PopContext
                    {
                        tokens = Core.Lock(new HashSet<AbstractToken>(victims), "Lock"), isLaunchRainbow = true, Color = victims[1].Color
                    };
                    Core.PopTokens(popContext);
                }
            }
        }

        /// <summary>
        /// Hints are stopped before the action. Priority order: the special tool, then the
        /// clipboard token, then the clipboard cell.
        /// </summary>
        public void RepeatLastObject()
        {
            StopAllHints();
            if (!string.IsNullOrEmpty(_specialTool))
            {
                DoSpecialTool();
                return;
            }
            if (_lastJsonToken != null)
            {
                RepeatLastToken();
            }
            else if (LastJsonCell != null)
            {
                RepeatLastCell();
            }
        }

        /// <summary>
        /// "eraseAll" removes the token, clears and hides the cell directly, without a command.
        /// "eraseTokens" goes through Remove, which uses commands. Any other tool name does
        /// nothing.
        /// </summary>
        private void DoSpecialTool()
        {
            switch (_specialTool)
            {
                case "eraseAll":
                    RemoveTokenByPoint(_currentPoint);
                    CurrentCell.Clear(false);
                    CurrentCell.IsVisible = false;
                    Core.UpdateCells();
                    break;
                case "eraseTokens":
                    Remove();
                    break;
            }
        }

        /// <summary>
        /// Needs a selected, visible cell that the token's own CanBeInsertedHere accepts.
        /// PrepareForInsert runs before the command is built, so the command receives the prepared
        /// JSON.
        /// </summary>
        private void RepeatLastToken()
        {
            if (CurrentCell == null || !CurrentCell.IsVisible || !_lastJsonToken.CanBeInsertedHere(CurrentCell))
                return;
            _lastJsonToken.PrepareForInsert(CurrentCell);
            CommandManager.ExecuteCmd(new InsertTokenCommand {_lastJsonToken = _lastJsonToken, _currentPoint = _currentPoint});
        }

        private void RepeatLastCell()
        {
            // The cell JSON decides acceptance from the target cell's visibility flag alone.
            if (CurrentCell == null || !LastJsonCell.CanBeInsertedHere(CurrentCell.IsVisible))
                return;
            CommandManager.ExecuteCmd(new InsertCellCommand(_currentPoint, LastJsonCell));
        }

        public void StopAllHints()
        {
            Core.Control.StopHintAnimation();
            Core.Control.StopWaitingForHint();
        }

        /// <summary>
        /// Priority: a token that handles page keys, then a top cover on the cell (value above 0),
        /// then a color shift of -1. The shift applies only when the color index is above 0, so
        /// index 0 stays put.
        /// </summary>
        public void ToggleTokenColorDown()
        {
            var iHandlePageUpAndDown = CurrentCell.Token as IHandlePageUpAndDown;
            if (iHandlePageUpAndDown != null)
            {
                iHandlePageUpAndDown.OnPageDown();
                OnChange();
                return;
            }
            if (CurrentCell.LazyIntMechanicValue<TopCoverCellIntMechanic>() > 0)
            {
                CurrentCell.GetMechanic<TopCoverCellIntMechanic>().ColorDown();
                return;
            }
            if (CurrentCell.Token.GetIndexOfColor() > 0)
                CommandManager.ExecuteCmd(new ChangeTokenColorCommand(CurrentCell.Point, -1));
        }

        public void ToggleTokenColorUp()
        {
            var iHandlePageUpAndDown = CurrentCell.Token as IHandlePageUpAndDown;
            if (iHandlePageUpAndDown != null)
            {
                iHandlePageUpAndDown.OnPageUp();
                OnChange();
                return;
            }
            if (CurrentCell.LazyIntMechanicValue<TopCoverCellIntMechanic>() > 0)
            {
                CurrentCell.GetMechanic<TopCoverCellIntMechanic>().ColorUp();
                return;
            }
            // The upper bound is colors - 1; for example, with 5 colors a token at index 4 is left
            // unchanged.
            if (CurrentCell.Token.GetIndexOfColor() < Core.colors - 1)
                CommandManager.ExecuteCmd(new ChangeTokenColorCommand(CurrentCell.Point, 1));
        }

        /// <summary>
        /// For crate tokens, the crate mechanic's color changes instead of the token's. Stepping
        /// down from Blue sets TokenColor.All. The crate path returns before OnChange.
        /// </summary>
        public void ChangeColor(AbstractToken token, int value)
        {
            if (token.ContainsMechanic("Crate"))
            {
                var crateMechanic = token.GetMechanic<CrateIntMechanic>();
                if (crateMechanic.Color == TokenColor.Blue && value < 0)
                {
                    crateMechanic.Color = TokenColor.All;
                    return;
                }
                crateMechanic.Color = crateMechanic.Color.ShiftColorBy(value);
                return;
            }
            token.Color = token.Color.ShiftColorBy(value);
            OnChange();
        }

        /// <summary>
        /// Core.map turns the world position from GetWorldPosition into a grid point. Picking the
        /// already selected point deselects it when canDeselect is true; otherwise the point is
        /// selected and its token details are logged.
        /// </summary>
        public void ToggleCellSelection(bool canDeselect = true)
        {
            var newPoint = this.Core.map[this.Core.GetWorldPosition()];
            if (canDeselect && newPoint == _currentPoint && this.CurrentCell != null)
            {
                ClearSelection();
                return;
            }

            SelectCellByPoint(newPoint);
            AbstractToken token;
            this.Core.tokens.TryGetValue(newPoint, out token);
            if (token == null)
            {
                Debug.Log(newPoint + ": Null token");
                return;
            }
            // Reached only after selection, so a point with a token but no cell entry is still
            // selected, just without the detail log.
            if (!this.Core.Cells.ContainsKey(newPoint)) return;
            var cell = this.Core.Cells[newPoint];
            Debug.Log(newPoint + ": " + token.GetType().Name + " Mask: " + cell.BorderMask + "Color: " + token.Color);
            if (cell["TeleportEntry"] > 0 || cell["TeleportExit"] > 0)
            {
                // Both teleport entries and exits look up their teleporter node by the cell
                // mechanic's TeleportNumber.
                var teleporterNode = this.Core.TeleportController.Teleporters[cell.GetMechanic<TeleportCellIntMechanic>().TeleportNumber];
                Debug.Log("In:" + (teleporterNode.In != null ? teleporterNode.In.Point.ToString() : "null"));
                Debug.Log("Out:" + (teleporterNode.Out != null ? teleporterNode.Out.Point.ToString() : "null"));
            }
        }

        public void ClearSelection()
        {
            if (CurrentCell == null)
                return;
            CurrentCell.IsInEditorSelected = false;
            _currentCell = null;
        }

        /// <summary>
        /// Points outside Cells are ignored, so moving off the grid keeps the old selection. Every
        /// cell's flag is cleared before the new cell is flagged, which leaves exactly one cell
        /// marked as selected.
        /// </summary>
        void SelectCellByPoint(RectPoint point)
        {
            if (!Core.Cells.ContainsKey(point))
                return;

            _currentCell = Core.Cells[point];
            _currentPoint = point;
            Core.OnCellSelectedInEditor();
            foreach (var keyValuePair in Core.Cells)
            {
                keyValuePair.Value.IsInEditorSelected = false;
            }
            CurrentCell.IsInEditorSelected = true;
        }

        /// <summary>
        /// Core.Puzzle is refreshed from the current board even when onlyUpdate is true; only the
        /// file write is skipped. The file goes to FolderName/name.json under the persistent path.
        /// </summary>
        public void SavePuzzle(bool onlyUpdate = false, string puzzleName = null)
        {
            puzzleName = puzzleName ?? Core.puzzleName;

            var puzzle = GetNewPuzzleJson();
            Core.Puzzle = puzzle;
            if (onlyUpdate)
                return;
            SavePuzzleToPath(puzzle, Singleton<M3Core>.Instance.Control.FolderName + "/" + puzzleName + ".json");
        }

        /// <summary>
        /// Snapshots the board. Width and height come from CellsRectGrid rather than Core.width and
        /// Core.height, every cell and token is serialized through its ToJson, and core mechanics
        /// are appended to the puzzle's own list.
        /// </summary>
        public NewPuzzleJson GetNewPuzzleJson()
        {
            var puzzle = new NewPuzzleJson
            {
                width = Core.CellsRectGrid.Width,
                height = Core.CellsRectGrid.Height,
                maxSteps = Core.maxSteps,
                maxTime = Core.maxTime,
                colors = Core.colors,
                maxRainbowValue = Core.maxRainbowValue,
                targets =
                    Core.targets.Select(pt => pt.ToPuzzleTarget())
                        .ToList(),
                cells = Core.Cells.Select(pair => pair.Value.ToJson()).ToList(),
                tokens = Core.tokens.Select(pair => pair.Value.ToJson()).ToList(),
            };
            puzzle.Mechanics.AddRange(Core.Mechanics);
            return puzzle;
        }

        /// <summary>
        /// Applies Core.width and Core.height to the stored puzzle, keeps only tokens inside the
        /// new bounds and reloads. For example, shrinking the width from 9 to 8 drops tokens with x
        /// = 8; cells are not filtered here.
        /// </summary>
        public void Rebuild()
        {
            Core.Puzzle.width = Core.width;
            Core.Puzzle.height = Core.height;
            Core.Puzzle.tokens.RemoveAllBut(t => t.x < Core.width && t.y < Core.height);
            Core.LoadPuzzle(Core.puzzleName, Core.Puzzle);            
        }

        public static void SavePuzzleToPath<T>(T puzzle, string path)
        {
            SafeWriteToFileToDropbox(puzzle, path);
        }

        /// <summary>
        /// Serializes first, then hands the text to SafeWrite with a path rooted at the persistent
        /// puzzle folder.
        /// </summary>
        public static void SafeWriteToFileToDropbox<T>(T obj, string path)
        {
            var json = FileUtils_M3Core.Serialize(obj);
            FileUtils_M3Core.SafeWrite<T>(GetPuzzlesPersistentDataPath() + "/" + path, json);
        }

        /// <summary>
        /// Only color tokens are scanned for three-in-a-row matches; whatever the scanner finds is
        /// passed to Core.TryPop.
        /// </summary>
        public void TryPop()
        {
            var dictionary = Core.tokens;
            var resultList = dictionary.Values.OfType<AbstractColorToken>()
                .Select(token => (AbstractToken) token).ToList();
            Core.TryPop(Core.Scanner.ScanFor3(resultList));
        }

        /// <summary>
        /// Blocked while a divider is held in the divider buffer. The offset is added to the
        /// current point, and off-grid results are ignored by SelectCellByPoint.
        /// </summary>
        public void MoveSelection(RectPoint value)
        {
            if (CellDividersMechanicNode.IsDividerInBuffer())
                return;
            SelectCellByPoint(_currentPoint + value);
        }

        /// <summary>
        /// Finds the existing target of this type or creates a fresh one. It is added only when its
        /// count is above 0 and allowAddNew is true. The amount is set to the count, or with
        /// canChangeCollectableNumber only raised to it: amount 5 with count 3 stays 5, and amount
        /// 2 with count 3 becomes 3.
        /// </summary>
        public static void UpdateTarget(PuzzleTargetType type, bool allowAddNew = true, bool allowRemove = true, bool canChangeCollectableNumber = false)
        {
            if (allowRemove)
                RemoveEmptyTargets();
            var core = Singleton<M3Core>.Instance;
            var puzzleTargetInst = core.targets.Find(t => t.Type == type) ?? PuzzleTargetInst.GetByType(type);
            var currentTargetNumber = puzzleTargetInst.CountTargets();
            if (!core.targets.Contains(puzzleTargetInst) && currentTargetNumber > 0)
            {
                if (!allowAddNew)
                    return;
                core.targets.Add(puzzleTargetInst);
            }
            if (!canChangeCollectableNumber)
                puzzleTargetInst.amount = currentTargetNumber;
            else if (puzzleTargetInst.amount < currentTargetNumber)
                puzzleTargetInst.amount = currentTargetNumber;
            
            core.UIController.SetTargetText(core.targets, core.PuzzleValues);
        }

        /// <summary>
        /// Targets are collected first and removed afterwards, because removing from a List while
        /// enumerating it with foreach throws.
        /// </summary>
        static void RemoveEmptyTargets()
        {
            var core = Singleton<M3Core>.Instance;
            var targetsToRemove = new List<PuzzleTargetInst>();
            foreach (var target in core.targets)
            {
                var numOfTargets = target.CountTargets();
                if (numOfTargets <= 0)
                {
                    targetsToRemove.Add(target);
                }
            }
            foreach (var target in targetsToRemove)
            {
                core.targets.Remove(target);
            }
            core.UIController.SetTargetText(core.targets, core.PuzzleValues);
        }

        /// <summary>
        /// Flips the blackie on an existing snow token. Otherwise a SnowToken is inserted through
        /// AddToken_TMP, which also makes it the clipboard token, and is then given a blackie and
        /// snow level 1.
        /// </summary>
        public void ToggleBlackie()
        {
            var token = CurrentCell.Token;
            var snowToken = token as SnowToken;
            if (snowToken != null)
            {
                snowToken.HasBlackie = !snowToken.HasBlackie;
                snowToken.UpdateSnowView();
            }
            else
            {
                AddToken_TMP(Singleton<M3Prefabs>.Instance.GetTokenByName("SnowToken"));
                var snowToken2 = (SnowToken) CurrentCell.Token;
                snowToken2.HasBlackie = true;
                var iIntMechanic = snowToken2.GetMechanic("Snow") as IIntMechanic;
                if (iIntMechanic != null)
                    iIntMechanic.IntValue = 1;
            }
            UpdateTarget(PuzzleTargetType.Blackies, true, true, false);
            OnChange();
        }

        public void OnChange()
        {
            Core.UIController.OnChange();
        }

        /// <summary>
        /// Each call peels one layer at the selection: a buffered divider, then the token, then the
        /// cell's mechanics (when there is more than one), then the cell itself. On a hidden cell,
        /// the toggle command is executed instead.
        /// </summary>
        public void Remove()
        {
            StopAllHints();
            if (CellDividersMechanicNode.IsDividerInBuffer())
            {
                CellDividersMechanicNode.Instance.RemoveSelected();
                return;
            }
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            if (token != null)
            {
                CommandManager.ExecuteCmd(new RemoveTokenCommand { _currentPoint = _currentPoint });
            }
            else if (_currentCell.IsVisible)
            {
                if (_currentCell.HasMoreThanOneMechanic)
                    CommandManager.ExecuteCmd(new RemoveCellMechanicsCommand(_currentCell, _currentPoint));
                else
                    CommandManager.ExecuteCmd(new RemoveCellCommand(_currentCell, _currentPoint));
            }
            else
            {
                CommandManager.ExecuteCmd(new ToggleCellCommand(_currentCell, _currentPoint));
            }
          
            OnChange();
            Core.UpdateCells();
            CellDividersMechanicNode.UpdateDividers();
        }

        /// <summary>
        /// Hides the cell in the editor and records its point in HiddenCells so ToggleCell can tell
        /// it apart later.
        /// </summary>
        public void RemoveCell(CellController cell, RectPoint point)
        {
            cell.HideInEditor();
            Core.HiddenCells.Add(point);
            cell.UpdateTargetOnToggle();
        }

        public void RemoveTokenByPoint(RectPoint point)
        {
            AbstractToken tokenToRemove;
            // The token is read before removal so its target can still be updated afterwards.
            Core.tokens.TryGetValue(point, out tokenToRemove);
            Core.RemoveByPoint(point);
            var targetableToken = tokenToRemove as ICanUpdateTarget;
            if (targetableToken != null)
                targetableToken.UpdateTarget();
            OnChange();
        }

        /// <summary>
        /// In the editor, board checks and match-3 resolution are switched off first. The keys are
        /// copied to a list because RemoveByPoint changes the dictionary during the loop.
        /// </summary>
        public void RemoveTokens()
        {
            StopAllHints();
            if (Application.isEditor)
            {
                Core.allowChecks = false;
                Core.allowMatch3 = false;
            }
            var keyList = Core.tokens.Keys.ToList();
            foreach (var rectPoint in keyList)
            {
                Core.RemoveByPoint(rectPoint);
            }
            OnChange();
        }

        /// <summary>
        /// Removes every token first, then clears every cell's contents.
        /// </summary>
        public void RemoveAll()
        {
            RemoveTokens();
            foreach (var rectPoint in Core.Cells.Keys)
            {
                Core.Cells[rectPoint].Clear(false);
            }
        }

        public void TestTreasure()
        {
            Core.TreasureController.RevealTreasure();
        }

        /// <summary>
        /// Inserts a SnowToken directly through AddByPoint when the point is empty, then toggles
        /// its Snow mechanic; no command is recorded.
        /// </summary>
        public void ToggleTokenSnow()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            
            if (token == null)
            {
                token = Core.AddByPoint(_currentPoint, Singleton<M3Prefabs>.Instance.GetTokenByName("SnowToken"));
            }

            var mechanic = token.GetMechanic("Snow");
            mechanic.Toggle();
        }

        /// <summary>
        /// A level-change mechanic on the token wins, then one on the cell. Without either, the
        /// change falls back to ShiftPlus for positive values and to ShiftMinus otherwise,
        /// including 0.
        /// </summary>
        public void ChangeLevel(int value)
        {
            if (CurrentCell != null)
            {
                ICanChangeLevelMechanic changeLevelMechanic;
                if (CurrentCell.Token != null)
                {
                    CurrentCell.Token.TryGetCanChangeLevelMechanic(out changeLevelMechanic);
                    if (changeLevelMechanic != null)
                    {
                        Core.ChangeLevel(changeLevelMechanic, value, CurrentCell.Token);
                        return;
                    }
                }
                CurrentCell.TryGetCanChangeLevelMechanic(out changeLevelMechanic);
                if (changeLevelMechanic != null)
                {
                    Core.ChangeLevel(changeLevelMechanic, value, CurrentCell);
                    return;
                }
            }
            if (value > 0)
                ShiftPlus();
            else
                ShiftMinus();
        }

        /// <summary>
        /// The token handles the shift unless it is a bare GlassBlockToken2 or SimpleToken with no
        /// mechanics; in that case the cell handles it. For example, a plain SimpleToken sends the
        /// shift to the cell.
        /// </summary>
        public void ShiftPlus()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            bool flag = token != null;

            if (flag &&
                (!(token is GlassBlockToken2 || token is SimpleToken) || token.MechanicsCount > 0))
                token.OnShiftPlus();
            else
                _currentCell.OnShiftPlus();

            OnChange();
        }

        public void ShiftMinus()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);
            bool flag = token != null;
            
            if (flag &&
                (!(token is GlassBlockToken2 || token is SimpleToken) || token.MechanicsCount > 0))
                token.OnShiftMinus();
            else
                _currentCell.OnShiftMinus();

            OnChange();
        }
        #region Cell Mechanics

        /// <summary>
        /// Toggles the cell's TileCell mechanic; unlike Minus, no Tiles target update follows.
        /// </summary>
        public void Plus()
        {
            CurrentCell.GetMechanic("TileCell").Toggle();
        }

        /// <summary>
        /// Cycles the TileCell value downward: 0 becomes 2, 2 becomes 1, 1 becomes 0. Values above
        /// 2 are clamped into that range.
        /// </summary>
        public void Minus()
        {
            	int num = _currentCell["TileCell"];
				if(num == 0)
		    {
				num = 2;
			}
			else
			{
				num = Mathf.Clamp(num - 1, 0, 2);
			}
			_currentCell["TileCell"] = num;

            UpdateTarget(PuzzleTargetType.Tiles);
            OnChange();
        }
        #endregion
        
        #region Token Mechanics

        /// <summary>
        /// An IRotatable token rotates itself. Otherwise the cell rotates, and dividers are
        /// refreshed because they depend on cell orientation.
        /// </summary>
        public void Rotate()
        {
            AbstractToken token;
            Core.tokens.TryGetValue(_currentPoint, out token);

            var rotatable = token as IRotatable;
            if (rotatable != null)
            {
                rotatable.Rotate();
                OnChange();
            }
            else
            {
                var cell = Core.Cells[_currentPoint];
                cell.Rotate();
                CellDividersMechanicNode.UpdateDividers();
                OnChange();
            }
        }
        #endregion
        
        /// <summary>
        /// Builds one fresh token from every TokenMaker. When the chooser is already open, it
        /// inserts the token after _selectedToken, closes, and reopens with the new selection
        /// marked. When closed, it opens at the selection's row and fills items whose click closes
        /// the view and inserts that token.
        /// </summary>
        public void ChooseToken()
        {

            var chooseTokenView = Singleton<M3Prefabs>.Instance.ChooseTokenView;
            List<AbstractToken> tokenList = Singleton<M3Prefabs>.Instance.TokenMakers.Values
                .Select(tokenMaker => tokenMaker()).ToList();
            if (chooseTokenView.activeSelf)
            {
                // Wraps around: with 5 tokens and _selectedToken 4, index 0 is inserted.
                AddToken_TMP(tokenList[(_selectedToken + 1) % tokenList.Count]);
                chooseTokenView.SetActive(false);
                // The view is now inactive, so this call takes the opening branch and rebuilds the
                // list around the token just inserted.
                ChooseToken();
                return;
            }
            AbstractToken oldToken;
            Core.tokens.TryGetValue(_currentPoint, out oldToken);
            chooseTokenView.SetActive(true);
            chooseTokenView.transform.SetLocalY(Core.map[_currentPoint].y);
            var itemsBindingGameObject = GameObject.Find("M3/CHOOSE_TOKEN_VIEW/Items");
            var items = itemsBindingGameObject.GetComponent<tk2dItemsBinding>();
            items.Clear();
            for (int i = 0; i < tokenList.Count; i++)
            {
                var addToken = tokenList[i];
                // Marks an item when its prefab name equals the type name of the token now at the
                // selection.
                var isSelected = oldToken != null && oldToken.GetType().Name.Equals(addToken.name);
                if (isSelected)
                    _selectedToken = i;
                var item = items.InsertItem(items.ItemBindings.Count, new TokenViewItem
                {
                    IsSelected = isSelected,
                    OnClick = () =>
                    {
                        chooseTokenView.SetActive(false);
                        AddToken_TMP(addToken);
                    }
                });
                // Each item gets its own preview instance, parented under the item's "Item" child
                // and placed at z = -1.
                var tokenView = UnityEngine.Object.Instantiate(addToken);
                tokenView.transform.parent = item.GameObject.transform.Find("Item");
                tokenView.transform.ResetScale();
                tokenView.transform.SetLocalXYZ(0, 0, -1);
            }
        }
        /// <summary>
        /// Makes the chosen prefab the clipboard token by name, so later repeats insert the same
        /// type.
        /// </summary>
        private void AddToken_TMP(AbstractToken prefab)
        {
            _lastJsonToken = new JsonToken {name = prefab.name};
            RepeatLastToken();
        }

        /// <summary>
        /// save to buffer
        /// </summary>
        public void SaveToBuffer(AbstractToken token = null)
        {
            // Falls back to the selected token; when there is no token, the selected cell's JSON
            // is stored instead.
            token = token != null ? token : GetSelectedToken();
            if (token == null)
            {
                SaveToBuffer(_currentCell.ToJson());
                return;
            }
            SaveToBuffer(token.ToJson());
        }

        /// <summary>
        /// save to buffer
        /// </summary>
        public void SaveToBuffer(object jsonObj, string specialTool = null, GameObject specialToolPrefab = null)
        {
            // Passing an object that is neither a JsonToken nor a NewJsonCell leaves both
            // clipboard fields null, so only the special tool, if any, remains for
            // RepeatLastObject.
            _specialTool = specialTool;
			
			_lastJsonToken = null;
			_lastJsonCell = null;
			
			var jsonToken = jsonObj as JsonToken;
            if (jsonToken != null)
            {
                _lastJsonToken = jsonToken;
            }
			
			var jsonCell = jsonObj as NewJsonCell;
            if (jsonCell != null)
            {
                _lastJsonCell = jsonCell;
            }
			
            if (specialToolPrefab != null)
            {
                Singleton<M3UIController>.Instance.SetToClipboard(specialToolPrefab);
            }
        }

        /// <summary>
        /// Close the token chooser if opened, otherwise remove the selected object
        /// </summary>
        public void OnEsc()
        {
            if (Singleton<M3Prefabs>.Instance.ChooseTokenView.activeSelf)
            {
                Singleton<M3Prefabs>.Instance.ChooseTokenView.SetActive(false);
                return;
            }
            Remove();
        }

        public void CtrlPlus()
        {
            var cell = Core.Cells[_currentPoint];
        }

        public void CtrlMinus()
		{
			// Acts only when the selected cell has a top cover mechanic; otherwise nothing changes
			// and the UI is not notified.
			CellController cell = Core.Cells[_currentPoint];
			TopCoverCellIntMechanic topMech = cell.TryGetMechanicByType<TopCoverCellIntMechanic>();
			if (topMech != null)
			{
				topMech.OnCtrlMinus();
				OnChange();
			}
        }

        public void CtrlUpArrow()
        {
            // The four arrow handlers resize the top cover by one step in height or width through
            // ChangeSizeOfTopCover.
            ChangeSizeOfTopCover(mechanic => mechanic.ChangeHeight(1));
        }

        public void CtrlDownArrow()
        {
            ChangeSizeOfTopCover(mechanic => mechanic.ChangeHeight(-1));
        }

        public void CtrlRightArrow()
        {
            ChangeSizeOfTopCover(mechanic => mechanic.ChangeWidth(1));
        }

        public void CtrlLeftArrow()
        {
            ChangeSizeOfTopCover(mechanic => mechanic.ChangeWidth(-1));
        }

        /// <summary>
        /// Runs the resize only when the selected cell has a top cover, and then refreshes the UI.
        /// </summary>
        void ChangeSizeOfTopCover(Action<TopCoverCellIntMechanic> action)
        {
            var cell = Core.Cells[_currentPoint];
            TopCoverCellIntMechanic topMech = cell.TryGetMechanicByType<TopCoverCellIntMechanic>();
            if (topMech != null)
            {
                action(topMech);
                OnChange();
            }
        }

        public static void InstantFadeOut()
        {
        }

        public static void FadeIn()
        {
        }

        public static void FadeOut()
        {
        }

        private static void Fade(float target, float duration, float baseDelay = -1)
        {
            var core = Singleton<M3Core>.Instance;
            var sequence = DOTween.Sequence();
            foreach (var point in core.Cells.Keys)
            {
                // A negative baseDelay fades every cell at once. Otherwise each row is staggered
                // by 0.075 s: fading in counts from core.height - Y, fading out from Y. For
                // example, with height 9, baseDelay 0.1 and fading in, row 2 waits 0.1 + 0.075 × 7
                // = 0.625 s.
                var delay = baseDelay < 0 ? 0 : baseDelay + 0.075f * (target >= 1 ? (core.height - point.Y): point.Y);

                core.Cells[point].Fade(target, duration, delay);

                AbstractToken token;
                core.tokens.TryGetValue(point, out token);
                if (token != null)
                {
                    token.Fade(target, duration, delay);
                }
            }
        }

        /// <summary>
        /// Removes tokens along the selected row by walking RightCell from x = 0. It then moves
        /// every row above down one step, lowest row first, so each destination is already emptied.
        /// For example, removing y = 2 at height 5 moves rows 3 and 4 to 2 and 3, then shrinks the
        /// height by one.
        /// </summary>
        public void RemoveHorLine()
        {
            var y = CurrentCell.Point.Y;
            var direction = RectPoint.South;
            var cell = Core.Cells[new RectPoint(0, y)];
            while (cell != null)
            {
                Core.RemoveByPoint(cell.Point);
                cell = cell.RightCell;
            }
            for (int i = y + 1; i < Core.height; i++)
            {
                for (int j = 0; j < Core.width; j++)
                {
                    MoveTokenAndCell(j, i, direction);
                }
            }
            Core.UpdateCells();
            Singleton<M3UIController>.Instance.ChangeH(-1);
            UpdateTarget(PuzzleTargetType.Tiles, false, false);
        }

        /// <summary>
        /// The same as RemoveHorLine for columns. It walks UpperCell from y = 0 and moves each
        /// column to the right of the removed one a step west, from the nearest column outward,
        /// then shrinks the width by one.
        /// </summary>
        public void RemoveVertLine()
        {
            var x = CurrentCell.Point.X;
            var direction = RectPoint.West;
            var cell = Core.Cells[new RectPoint(x, 0)];
            while (cell != null)
            {
                Core.RemoveByPoint(cell.Point);
                cell = cell.UpperCell;
            }
            for (int i = x + 1; i < Core.width; i++)
            {
                for (int j = 0; j < Core.height; j++)
                {
                    MoveTokenAndCell(i, j, direction);
                }
            }
            Core.UpdateCells();
            Singleton<M3UIController>.Instance.ChangeW(-1);
            UpdateTarget(PuzzleTargetType.Tiles, false, false);
        }

        /// <summary>
        /// The token is moved before the cell so both land on the same destination point.
        /// </summary>
        void MoveTokenAndCell(int x, int y, RectPoint direction)
        {
            AbstractToken tokenToMove;
            var point = new RectPoint(x, y);
            Core.tokens.TryGetValue(point, out tokenToMove);
            if (tokenToMove != null)
                MoveToken(tokenToMove, direction);

            MoveCell(Core.Cells[point], direction);
        }
        
       /// <summary>
       /// The destination is cleared before the source's args are loaded into it, and the source is
       /// then cleared and hidden. The last row or column moved therefore ends up hidden. When
       /// ToJson returns null, the destination is left cleared.
       /// </summary>
       void MoveCell(CellController cell, RectPoint direction)
        {
            var cellJson = cell.ToJson();
            var directionCell = Core.Cells[cell.Point + direction];
            directionCell.Clear(false);
            if (cellJson != null)
                directionCell.LoadArgs(cellJson.args);
            cell.Clear(false);
            cell.IsVisible = false;
        }

        /// <summary>
        /// Re-keys the token in the model under its new point, then resets its view position to
        /// match.
        /// </summary>
        void MoveToken(AbstractToken token, RectPoint direction)
        {
            Core.RemoveTokenFromModel(token.Point);
            Core.AddTokenToModel(token.Point + direction, token);
            token.ResetTokenPosition();
        }

        public AbstractToken GetTokenByPoint(RectPoint point)
        {
            AbstractToken token;
            Core.tokens.TryGetValue(point, out token);
            return token;
        }

        public void Clear()
        {
            // Empties the command manager's stored commands.
            CommandManager.Clear();
        }

        /// <summary>
        /// With a token present, the token color path runs; otherwise the cell's own page handler
        /// runs. PageDown mirrors this.
        /// </summary>
        public void PageUp()
        {
            if (CurrentCell.Token != null)
                ToggleTokenColorUp();
            else
                CurrentCell.OnPageUp();
        }

        public void PageDown()
        {
            if (CurrentCell.Token != null)
                ToggleTokenColorDown();
            else
                CurrentCell.OnPageDown();
        }
    }
}
