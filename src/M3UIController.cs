/*
 * Drives the match-3 level editor's interface. Start wires scene buttons and EasyBinding view
 * slots to editor actions on the M3Core singleton, and CreateToolbar fills the tile palette with
 * token, mechanic and eraser tools. The Change* methods edit puzzle size, colors, moves, time and
 * targets, and most of them end in OnChange, which reveals the save control; Save and OnLoad hide
 * it again. The class also answers the core's IM3UIController callbacks (win, out of moves,
 * booster views, piggy bank, sound pitch), several of them by showing floating text or invoking
 * the callback at once. State shared across calls is the M3Core singleton, five responsive readout
 * items and the Clipboard transform, which holds one preview object at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Mock._2018;
using MeldeFen.Match3.Code.Mock.HelpView;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;
using tk2dRuntime;

// ReSharper disable once CheckNamespace

public class M3UIController : Singleton<M3UIController>, IM3UIController
{
	private readonly bool _isRestart;

	/// <summary>
	/// Each wrapped item owns one responsive readout. OnLoad, ChangeW, ChangeH, UpdateSteps,
	/// SetRainbowValue and UpdateColorsText push new values into them. The moves and rainbow items
	/// also return the transforms that GetStepsTarget and GetRainbowUIItem hand back to the core.
	/// </summary>
	private readonly ResponsiveMovesWrappedItem _responsiveMovesItem = new ResponsiveMovesWrappedItem();
	private readonly ResponsiveRainbowWrappedItem _responsiveRainbowItem = new ResponsiveRainbowWrappedItem();
	private readonly ResponsiveColorsWrappedItem _responsiveColorsItem = new ResponsiveColorsWrappedItem();
	private readonly ResponsiveWidthWrappedItem _responsiveWidthItem = new ResponsiveWidthWrappedItem();
	private readonly ResponsiveHeightWrappedItem _responsiveHeightItem = new ResponsiveHeightWrappedItem();

	public tk2dTextMesh stepsText;
	public tk2dTextMesh timeText;
	public tk2dUIItem nextButton;
	public tk2dTextMesh levelText;
	public tk2dTextMesh colorsText;
	public tk2dTextMesh coneText;
	public tk2dUITextInput textInput;
	public tk2dTextMesh EstPointsText;

	/// <summary>
	/// Backing value for EstPoints; the setter rewrites the EST label on every assignment, and
	/// OnLoad sets it back to 0.
	/// </summary>
	private int _estPoints;

	public tk2dUIItem CreateEnemiesButton;
	public tk2dUIItem ClearEnemiesButton;
	public tk2dUIItem WOFxButton;

	public GameObject popView;
	public GameObject gloveView;
	public GameObject EastPanel;

	public Transform Clipboard;
	public GameObject pickaxeShining;
	public GameObject gloveShining;
	public ChooseCellView chooseCellView;
	public tk2dUIItem pickaxeButton;

	public MechanicTools MechanicTools;
	public ToolbarTiles ToolbarTiles;
	public SelectableUIItem SelectedUIItem;

	public GameObject PuzzleDialog;
	public GameObject SimpleDialog;
	public tk2dUIItem gloveButton;
	public tk2dUIItem helpButton;
	public HelpView helpView;
	public tk2dItemBinding undo;
	public tk2dItemBinding redo;

	/// <summary>
	/// Loaded lazily by OnLoad on its first call and then reused; it is indexed by level number
	/// minus one.
	/// </summary>
	private PuzzleStats[] puzzleStats;

	/// <summary>
	/// Resolved through the singleton on every access, so it always reflects the current M3Core
	/// instance.
	/// </summary>
	public M3Core Core
	{
		get { return Singleton<M3Core>.Instance; }
	}

	/// <summary>
	/// Unity calls this once; the toolbar is built first, then the view bindings, then the
	/// undo/redo items and the pickaxe, glove and help buttons.
	/// </summary>
	private void Start()
	{
		// Loads the next puzzle and hides the button again; OnWin is what makes it visible.
		nextButton.OnClick += () =>
		{
			Singleton<M3Core>.Instance.EditorUtils.LoadNext();
			HideNextButton();
		};

		CreateEnemiesButton.OnClick += () =>
		{
			// Null arguments here; ClearEnemies and WOFx reach the same call through
			// RegenerateEnemies.
			AbstractMonoView<LineControl>.Instance.ToggleEnemies_Points(null);
		};
		ClearEnemiesButton.OnClick += ClearEnemies;
		WOFxButton.OnClick += WOFx;

		var easyBinding = EasySingleton<EasyBinding>.Instance;
		CreateToolbar();
		EasySingleton<EasyBinding>.Instance.SetOnClick(() => M3UIView.Restart, Restart);
		EasySingleton<EasyBinding>.Instance.SetOnClick(() => M3UIView.Exit, Application.Quit);
		EasySingleton<EasyBinding>.Instance.SetOnClick(() => M3UIView.ToggleSound, ToggleSound);
		// Zen mode can only be bound when running inside the editor.
		if (Application.isEditor)
		{
			EasySingleton<EasyBinding>.Instance.SetOnClick(() => M3UIView.Zen, ToggleZenMode);
		}

		Core.Control.AddMockupUIItems();

		// Drops focus from the text input before hiding the dialog.
		easyBinding.SetOnClick(() => global::PuzzleDialog.Close, () =>
		{
			textInput.SetFocus(false);
			easyBinding.Close(() => global::PuzzleDialog.IsVisible);
		});
		// The dialog is hidden first, then the puzzle named by the typed text is loaded.
		easyBinding.SetOnClick(() => global::PuzzleDialog.Open, () =>
		{
			easyBinding.Close(() => global::PuzzleDialog.IsVisible);
			Core.EditorUtils.LoadPuzzle(textInput.Text);
		});

		// The save control starts hidden; OnChange shows it once something is edited.
		easyBinding.Close(() => M3UIView.IsSaveVisible);
		// Saves with false, clears any selected UI item and hides the save control until the next
		// OnChange.
		easyBinding.SetOnClick(() => M3UIView.Save, () =>
		{
			print("hello!123");
			Core.EditorUtils.SavePuzzle(false);
			if (SelectedUIItem != null)
			{
				SelectedUIItem.UnSelect();
			}
			easyBinding.Close(() => M3UIView.IsSaveVisible);
		});

		easyBinding.SetOnClick(() => M3UIView.ToggleEast, () =>
		{
			// A panel left of 0 slides to 0, otherwise it slides to -750; for example x 0 goes to
			// -750 and x -750 comes back to 0. DOKill stops a running slide so two quick clicks do
			// not run competing tweens.
			int num = (EastPanel.transform.localPosition.x < 0f ? 0 : -750);
			EastPanel.transform.DOKill(false);
			EastPanel.transform.DOLocalMoveX(num, 0.5f, false);
		});

		undo = easyBinding.AddItem(() => M3UIView.RightItems, new M3UIButtonViewItem
		{
			Title = "<-",
			OnClick = () => Core.EditorUtils.CommandManager.Undo()
		});

		redo = easyBinding.AddItem(() => M3UIView.RightItems, new M3UIButtonViewItem
		{
			Title = "->",
			OnClick = () => Core.EditorUtils.CommandManager.Redo()
		});

		// Called only after both the undo and redo items have been added to the right-hand column.
		Core.EditorUtils.CommandManager.UpdateUI();

		SetUpPickaxeButton();
		SetUpGloveButton();

		// Opens help for the JSON cell and token that EditorUtils last recorded.
		helpButton.OnClick += () =>
		{
			helpView.Open(Core.EditorUtils.LastJsonCell, Core.EditorUtils.LastJsonToken);
		};
	}

	/// <summary>
	/// In the editor the file is read from disk first. If that yields null, or outside the editor,
	/// it is loaded as a Resources TextAsset with ".json" stripped, because resource names carry no
	/// extension: "Analytics - ChartData.json" becomes "Analytics - ChartData".
	/// </summary>
	public static T DeserializeFile<T>(string fileName)
	{
		T result = default(T);

		if (Application.isEditor)
		{
			result = FileUtils_M3Core.LoadAndDeserialize<T>(fileName);
		}
		if (result == null)
		{
			result = FileUtils_M3Core.LoadAndDeserializeFromAsset<T>(Resources.Load<TextAsset>(fileName.Replace(".json", string.Empty)));
		}
		return result;
	}

	private void SetUpGloveButton()
	{
		gloveButton.OnClick += OpenGloveView;
	}

	/// <summary>
	/// Works as a toggle. When the view is already open it asks a ClassicM3Control to finish the
	/// glove with true and returns; any other control type gets no call. Otherwise it clears
	/// selection, stops hint timing and animation, shows the view and its shine, and opens the cell
	/// chooser with the visible cells selected.
	/// </summary>
	private void OpenGloveView()
	{
		if (IsGloveViewOpen)
		{
			var c = Core.Control as ClassicM3Control;
			if (c != null)
			{
				c.OnGloveComplete(true);
			}
			return;
		}

		Core.ClearSelection();
		Core.Control.StopHintAnimation();
		Core.Control.StopWaitingForHint();
		gloveShining.gameObject.SetActive(true);
		gloveView.gameObject.SetActive(true);
		chooseCellView.Open();
		chooseCellView.SelectVisibleCells();
	}

	/// <summary>
	/// Reached through OnGlovePopComplete once the glove pop has finished.
	/// </summary>
	private void CloseGloveView()
	{
		gloveShining.gameObject.SetActive(false);
		gloveView.gameObject.SetActive(false);
		chooseCellView.Close();
	}

	private void SetUpPickaxeButton()
	{
		pickaxeButton.OnClick += OpenPopView;
	}

	/// <summary>
	/// Builds a fresh puzzle JSON, finds the cells reachable in it and removes the plain tokens on
	/// them, then sets ZenMode to true on every call and stops hints.
	/// </summary>
	private void ToggleZenMode()
	{
		var puzzle = Core.EditorUtils.GetNewPuzzleJson();
		HashSet<RectPoint> accessibleCells = NewPuzzleJsonAlgorithms.FindAccessibleCells(puzzle, false, Core.tokens);
		foreach (KeyValuePair<RectPoint, CellController> c in from pair in Core.Cells
			where accessibleCells.Contains(pair.Key)
			select pair)
		{
			// Only a SimpleToken with no mechanics, on a cell whose FixedColorCell value is 0 or
			// less, is removed.
			if (c.Value.Token is SimpleToken && c.Value.Token.MechanicsCount == 0 && c.Value["FixedColorCell"] <= 0)
			{
				Core.RemoveByPoint(c.Key);
			}
		}

		Core.ZenMode = true;

		Core.Control.StopWaitingForHint();
		Core.Control.StopHintAnimation();
		OnChange();
	}

	/// <summary>
	/// Creates one instance from every token maker to inspect its type, drops EmptyToken and
	/// GlassBlockToken2, clears the palette and then adds tiles in the sequence below. The list
	/// must contain a GrassToken, a SnowToken and a GlassBlockToken, since each is read with [0].
	/// </summary>
	public void CreateToolbar()
	{
		List<AbstractToken> abstractTokens = M3Prefabs.Instance.TokenMakers.Values.Select(
			tokenMaker =>
			{
				AbstractToken token = tokenMaker();
				return token;
			}).Where(t => !(t is EmptyToken) && !(t is GlassBlockToken2)).ToList();
		ToolbarTiles toolbarTiles = ToolbarTiles;
		toolbarTiles.Clear();

		for (int i = 0; i < abstractTokens.Count; i++)
		{
			// Each snow-family entry adds tiles built from the first token of its kind: grass gets
			// one tile with Snow 1 and no blackie, snow gets two tiles, without and with a
			// blackie.
			if (abstractTokens[i] is AbstractSnowToken)
			{
				if (abstractTokens[i] is GrassToken)
				{
					AddToken(abstractTokens.OfType<GrassToken>().ToList()[0], delegate(GrassToken snow)
					{
						snow["Snow"] = 1;
						snow.HasBlackie = false;
					});
				}
				else
				{
					AddToken(abstractTokens.OfType<SnowToken>().ToList()[0], delegate(SnowToken snow)
					{
						snow["Snow"] = 1;
						snow.HasBlackie = false;
					});
					AddToken(abstractTokens.OfType<SnowToken>().ToList()[0], delegate(SnowToken snow)
					{
						snow["Snow"] = 1;
						snow.HasBlackie = true;
					});
				}
			}
			else
			{
				// Any other token is copied unchanged into its own tile.
				AbstractToken prefab = abstractTokens[i];
				ToolbarTile toolbarTile = ToolbarTiles.AddOne();
				toolbarTile.Init(GLMonoBehaviour.Instantiate(prefab));
			}
		}

		// After the token tiles come a glass block with a bobber, mechanics placed on an
		// EmptyToken, mechanics placed on a cell, and the two eraser tools.
		AddToken(abstractTokens.OfType<GlassBlockToken>().ToList()[0], delegate(GlassBlockToken t) { t.AddBobber(); });
		AddMechOnToken("Crate");
		AddColoredCrate();
		AddMechOnToken("Ice");
		AddMechOnToken("Fixator");
		AddMechOnToken("Snow");
		AddMechOnToken("Flasher");
		AddMechOnToken("Beetle");
		AddMechOnToken("Dirt");
		AddMechOnCell("TeleportEntry");
		AddMechOnCell("TeleportExit");
		AddMechOnCell("TileCell");
		// The second TileCell tile toggles its mechanic once more after AddMechOnCell's own
		// toggle, so it starts in the other state.
		AddMechOnCell("TileCell", delegate(IMechanic mech) { mech.Toggle(); });
		AddMechOnCell("ArrowCell");
		AddMechOnCell("TreasureCell");
		AddMechOnCell("RocketTreasureCell");
		AddMechOnCell("CoverCell");
		AddMechOnCell("PathCell");
		AddMechOnCell("FixedColorCell");
		AddMechOnCell("EggExit");
		AddMechOnCell("ProductiveCell");
		// Both CellDividers tiles set the static InitBorderValue when clicked, to -1 here and to 1
		// for the second tile, which also toggles again and advances border index 0 twice.
		AddMechOnCell("CellDividers").OnClickCallback = delegate { CellDividersMechanicNode.InitBorderValue = -1; };
		AddMechOnCell("CellDividers", delegate(IMechanic mech)
		{
			CellDividersMechanic cellDividersMechanic = (CellDividersMechanic) mech;
			mech.Toggle();
			cellDividersMechanic.IncBorderIndex(0, 1);
			cellDividersMechanic.IncBorderIndex(0, 1);
		}).OnClickCallback = delegate { CellDividersMechanicNode.InitBorderValue = 1; };
		AddMechOnCell("HollowCell");
		// Unsubscribes the palette sample's ColorTokenPopped handler from the core, so this
		// toolbar cell is not called when color tokens pop.
		AddMechOnCell("TopCoverCell", delegate(IMechanic mechanic)
		{
			Core.ColorTokenPoppedEvent -=
				((TopCoverCellIntMechanic) mechanic).ColorTokenPopped;
		});
		AddMechOnCell("Carpet");
		AddMechOnCell("Generator");
		// eraseAll gets a text label; eraseTokens shows the Eraser prefab instead.
		AddEraseAllTool("eraseAll", "Удал.кл.");
		AddEraseAllTool("eraseTokens", "Очист.кл.", EditorMechanicNode.Instance.Eraser);
	}

	/// <summary>
	/// The initializer edits the instantiated copy, never the source token, and runs before Init so
	/// the tile receives the configured token.
	/// </summary>
	private void AddToken<T>(T tokenPrefab, Action<T> mechInitializer = null) where T : AbstractToken
	{
		ToolbarTile toolbarTile = ToolbarTiles.AddOne();
		T val = GLMonoBehaviour.Instantiate(tokenPrefab);
		if (mechInitializer != null)
		{
			mechInitializer(val);
		}

		toolbarTile.Init(val);
	}

	/// <summary>
	/// The tile keeps its tool name and prefab. Without a prefab it shows the text node with the
	/// given label at 10x scale; either child is placed under the tile's "Item" child, reset, and
	/// moved to z -1.
	/// </summary>
	private void AddEraseAllTool(string specialToolName, string rusName, GameObject prefab = null)
	{
		ToolbarTile toolbarTile = ToolbarTiles.AddOne();
		toolbarTile.specialToolName = specialToolName;
		toolbarTile.specialToolPrefab = prefab;
		if (prefab == null)
		{
			var gameObject = UnityEngine.Object.Instantiate(CellMechanicNode.Instance.Text, toolbarTile.transform.Find("Item"));
			gameObject.transform.ResetLocal();
			gameObject.transform.SetLocalZ(-1f);
			var textMeshPro = gameObject.GetComponentInChildren<TextMeshPro>();
			textMeshPro.text = rusName;
			textMeshPro.transform.localScale = new Vector3(10, 10, 1);
		}
		else
		{
			var gameObject = UnityEngine.Object.Instantiate(prefab, toolbarTile.transform.Find("Item"));
			gameObject.transform.ResetLocal();
			gameObject.transform.SetLocalZ(-1f);
		}
	}

	/// <summary>
	/// An EmptyToken copy with the named mechanic set to 1 stands for that mechanic in the palette.
	/// </summary>
	private void AddMechOnToken(string mechKey)
	{
		ToolbarTile one = ToolbarTiles.AddOne();
		AbstractToken abstractToken = GLMonoBehaviour.Instantiate(M3Prefabs.Instance.GetTokenByName("EmptyToken"));
		abstractToken[mechKey] = 1;
		one.Init(abstractToken);
	}

	/// <summary>
	/// Spawns a cell from the pool, clears it, marks it toolbar-only and unselected, toggles the
	/// named mechanic and runs the initializer. The mechanic hears when its tile is selected, and
	/// the tile is returned so callers can set OnClickCallback.
	/// </summary>
	private ToolbarTile AddMechOnCell(string mechKey, Action<IMechanic> mechInitializer = null, Action<IMechanic> beforeToggleInitializer = null)
	{
		ToolbarTile one = ToolbarTiles.AddOne();
		Transform transform = Singleton<M3Core>.Instance.Pool.Spawn(CellMechanicNode.Instance.Cell);
		transform.ResetLocal();
		CellController component = transform.GetComponent<CellController>();
		component.Clear();
		component.IsInEditorSelected = false;
		component.IsForToolbarOnly = true;
		IMechanic mechanic = component.GetMechanic(mechKey);
		mechanic.Toggle();
		if (mechInitializer != null)
		{
			mechInitializer(mechanic);
		}
		one.SelectedInToolbarEvent += ((AbstractMechanic) mechanic).OnSelectedInToolbar;
		one.Init(component);
		return one;
	}

	/// <summary>
	/// Same as the Crate tile but with a random color, so the palette color can differ on every
	/// CreateToolbar run.
	/// </summary>
	private void AddColoredCrate()
	{
		ToolbarTile one = ToolbarTiles.AddOne();

		AbstractToken abstractToken = GLMonoBehaviour.Instantiate(M3Prefabs.Instance.GetTokenByName("EmptyToken"));
		abstractToken["Crate"] = 1;

		abstractToken.GetMechanic<CrateIntMechanic>().Color = AbstractColorToken.RandomColor();

		one.Init(abstractToken);
	}

	/// <summary>
	/// With a points target present its argument list is emptied; otherwise enemies are regenerated
	/// without extra arguments.
	/// </summary>
	private void ClearEnemies()
	{
		PuzzleTargetInst puzzleTargetInst = AbstractMonoView<LineControl>.Instance.FindPointsTarget();
		if (puzzleTargetInst != null)
		{
			puzzleTargetInst.argsList.Clear();
		}
		else
		{
			RegenerateEnemies();
		}
	}

	/// <summary>
	/// Same branch as ClearEnemies, but regeneration passes WOFx set to 1.
	/// </summary>
	private void WOFx()
	{
		PuzzleTargetInst puzzleTargetInst = AbstractMonoView<LineControl>.Instance.FindPointsTarget();
		if (puzzleTargetInst != null)
		{
			puzzleTargetInst.argsList.Clear();
		}
		else
		{
			RegenerateEnemies(new Dictionary<string, int> { { "WOFx", 1 } });
		}
	}

	/// <summary>
	/// Does nothing without an enemies target. Otherwise it toggles once with null, empties the
	/// points target's arguments, then toggles again with the given arguments.
	/// </summary>
	private void RegenerateEnemies(Dictionary<string, int> args = null)
	{
		var target = AbstractMonoView<LineControl>.Instance.FindEnemiesTarget();
		if (target == null)
		{
			return;
		}
		AbstractMonoView<LineControl>.Instance.ToggleEnemies_Points(null);
		var target2 = AbstractMonoView<LineControl>.Instance.FindPointsTarget();
		target2.argsList.Clear();
		AbstractMonoView<LineControl>.Instance.ToggleEnemies_Points(args);
	}

	/// <summary>
	/// Slides to x 0, the same position ToggleEast picks when the panel sits left of 0.
	/// </summary>
	public void CloseEastPanel()
	{
		EastPanel.transform.DOKill(false);
		EastPanel.transform.DOLocalMoveX(0f, 0.5f, false);
	}

	private void ToggleSound()
	{
		// Any volume below 1 becomes 1, otherwise 0; the label follows the new volume, so 1 turns
		// into 0 and the label ends in "Выкл".
		AudioListener.volume = ((AudioListener.volume < 1f) ? 1f : 0f);
		EasySingleton<EasyBinding>.Instance.SetText(() => M3UIView.SoundText, "Звук: " + ((AudioListener.volume < 1f) ? "Выкл" : "Вкл"));
	}

	/// <summary>
	/// Rebuilds the mechanic list from scratch. Each entry gets a title from GetRusText, one row
	/// per value whose plus and minus call ChangeValue, a remove action and a picture. ChangeValue
	/// rebuilds this list after every click.
	/// </summary>
	public void UpdateMechanicsView()
	{
		var easyBinding = EasySingleton<EasyBinding>.Instance;
		easyBinding.Clear(() => M3UIView.Mechanics);
		foreach (var kvp in Core.Mechanics)
		{
			// The value rows and remove action capture this per-iteration copy.
			var pair = kvp;
			var item = easyBinding.AddItem(() => M3UIView.Mechanics, new M3UIMechanicViewItem
			{
				Title = GetRusText(kvp.Key),
				Items = kvp.Value.Values.Select(pair1 => new M3UIValueItem
				{
					Title = pair1.Key, Value = pair1.Value,
					OnMore = () => { ChangeValue(pair.Key, pair.Value, pair1.Key, 1); },
					OnLess = () => { ChangeValue(pair.Key, pair.Value, pair1.Key, -1); }
				}).ToList(), Remove = () =>
				{
					// Removes the mechanic, recomputes token weights, lets the mechanic react,
					// then rebuilds the list and marks the puzzle changed.
					Core.Mechanics.Remove(pair.Key);
					M3Gravity.UpdateTokenWeights();
					pair.Value.OnRemove();
					UpdateMechanicsView();
					OnChange();
				}
			});
			// The picture is the prefab named like the mechanic key at scale 0.6; no prefab means
			// no picture.
			SetPrettyPicture(item.GameObject.gameObject, M3Prefabs.Instance.GetGOByName(kvp.Key), 0.6f);
		}
	}

	/// <summary>
	/// A "Generator" suffix is removed and replaced by a trailing "*", so "ConeTokenGenerator"
	/// becomes "Шишки*". Unknown keys are returned as they are, plus the suffix.
	/// </summary>
	private string GetRusText(string key)
	{
		string suffix = String.Empty;
		if (key.EndsWith("Generator"))
		{
			key = key.Replace("Generator", String.Empty);
			suffix = "*";
		}
		return (rusTexts.ContainsKey(key) ? rusTexts[key] : key) + suffix;
	}

	/// <summary>
	/// Short Russian labels per target type and, below, per token color.
	/// </summary>
	private static readonly Dictionary<PuzzleTargetType, string> _translations = new Dictionary<PuzzleTargetType, string>
	{
		{ PuzzleTargetType.Blackies, "Чернушки" },
		{ PuzzleTargetType.Tiles, "Злт" },
		{ PuzzleTargetType.Nuts, "Рубн" },
		{ PuzzleTargetType.Eggs, "Яиц" },
		{ PuzzleTargetType.Cones, "Шишк" },
		{ PuzzleTargetType.CollectTokens, "Собр" },
		{ PuzzleTargetType.Treasures, "Сокр." },
		{ PuzzleTargetType.Honey, "Мёд" },
		{ PuzzleTargetType.Butterfly, "Шар" },
		{ PuzzleTargetType.Points, "Урон" },
		{ PuzzleTargetType.CountdownTokens, "Бомб" },
		{ PuzzleTargetType.Crates, "Коробк" },
	};

	private static readonly Dictionary<TokenColor, string> _tokenTranslations = new Dictionary<TokenColor, string>
	{
		{TokenColor.Blue, "Син"},
		{TokenColor.Yellow, "Желт"},
		{TokenColor.Green, "Зел"},
		{TokenColor.Red, "Красн"},
		{TokenColor.Purple, "Фиолет"},
		{TokenColor.Orange, "Оранж"},
	};

	/// <summary>
	/// One entry of the stats file; OnLoad reads Difficulty by position in the array.
	/// </summary>
	public class PuzzleStats
	{
		public int Number;
		public float Difficulty;
	}

	/// <summary>
	/// Looked up by GetRusText after any "Generator" suffix is stripped.
	/// </summary>
	public static Dictionary<string, string> rusTexts = new Dictionary<string, string>
	{
		{"maxOnField", "Максимальное количество на поле"},
		{"tFreq", "Частота выпадения"},
		{"freq", "Частота выпадения"},
		{"allowEmpty", "Разрешить поглощать пустые клетки"},
		{"Bobbers", "Поплавки"},
		{"ConeToken", "Шишки"},
		{"DogTreatToken", "Вкусняшки"},
		{"Dirt", "Грязные фрукты"},
		{"BombMatch4", "Бомба 1"},
		{"BombMatch5", "Бомба 2"}
	};

	/// <summary>
	/// Copies the prefab under the item's "Sprite" child, strips its scripts and destroys its 2D
	/// colliders, then resets position and rotation, sets z -1 and scales X and Y. A null prefab
	/// adds nothing.
	/// </summary>
	public static void SetPrettyPicture(GameObject item, GameObject prefab, float scale = 0.6f)
	{
		if (prefab == null)
		{
			return;
		}
		Transform transform = item.transform.Find("Sprite");
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab);
		StripAllGameScripts(gameObject);
		BoxCollider2D[] componentsInChildren = gameObject.GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D collider in componentsInChildren)
		{
			UnityEngine.Object.Destroy(collider);
		}
		gameObject.transform.parent = transform;
		gameObject.transform.ResetLocalPosition();
		gameObject.transform.SetLocalZ(-1f);
		gameObject.transform.ResetLocalRotation();
		gameObject.transform.SetScaleXY(scale, scale);
	}

	/// <summary>
	/// Every MonoBehaviour is destroyed except sprite-collection builders, tk2dSpriteFromTexture
	/// and TextMeshPro, so the copy still renders. Object.Destroy takes effect at the end of the
	/// frame.
	/// </summary>
	public static void StripAllGameScripts(GameObject inst)
	{
		List<MonoBehaviour> list = new List<MonoBehaviour>();
		list.AddRange(from b in inst.GetComponentsInChildren<MonoBehaviour>()
			where !(b is ISpriteCollectionForceBuild || b is tk2dSpriteFromTexture || b is TextMeshPro)
			select b);
		foreach (MonoBehaviour monoBehaviour in list)
		{
			UnityEngine.Object.Destroy(monoBehaviour);
		}
	}

	/// <summary>
	/// The delta is added without any limit. Only a tFreq change recomputes token weights; the view
	/// is then rebuilt, the core notified and the puzzle marked changed.
	/// </summary>
	private void ChangeValue(string key, JsonMechanic mechanic, string valueKey, int delta)
	{
		mechanic.Values[valueKey] += delta;
		if (valueKey.Equals("tFreq")) 
		{
			M3Gravity.UpdateTokenWeights();
		}
		UpdateMechanicsView();
		Core.OnMechanicChanged(key, mechanic);
		OnChange();
	}

	/// <summary>
	/// OpenPopView uses this as its toggle state.
	/// </summary>
	public bool IsPopViewOpen
	{
		get { return popView.activeSelf; }
	}

	/// <summary>
	/// OpenGloveView uses this as its toggle state.
	/// </summary>
	public bool IsGloveViewOpen
	{
		get { return gloveView.activeSelf; }
	}

	public int EstPoints
	{
		get { return _estPoints; }
		set
		{
			_estPoints = value;
			EstPointsText.text = "EST: " + _estPoints;
		}
	}

	public void SetLevelText(string puzzleName)
	{
		levelText.text = puzzleName;
	}

	public void FocusOnInput()
	{
		// Focus is set half a second later through a DOTween sequence delay.
		DOTween.Sequence().SetDelay(0.5f).AppendCallback(delegate { textInput.SetFocus(); });
	}

	/// <summary>
	/// The clipboard holds one preview, so its old children are destroyed first. Bomb tweens are
	/// stopped, args and the fixed point (99, 99) are applied and the position event fired while
	/// scripts still exist; only then are scripts stripped. z -5 places it in front.
	/// </summary>
	public void SetToClipboard(JsonToken jsonToken)
	{
		Clipboard.DestroyChildren();
		Transform tokenTransform = Core.Pool.Spawn(M3Prefabs.Instance.GetTokenByName(jsonToken.name).transform);
		AbstractToken token = tokenTransform.GetComponent<AbstractToken>();
		AbstractBomb bomb = token as AbstractBomb;
		if (bomb != null)
		{
			bomb.StopTweens();
		}
		print("Load args: " + FileUtils_M3Core.Serialize(jsonToken));
		token.LoadArgs(jsonToken.args);
		token.Point = new RectPoint(99, 99);
		token.OnVisualPositionChangedEvent(true, false, null);
		StripAllGameScripts(tokenTransform.gameObject);
		tokenTransform.SetParent(Clipboard);
		tokenTransform.ResetLocal();
		tokenTransform.localPosition = new Vector3(0f, 0f, -5f);
	}

	public void SetToClipboard(GameObject prefab)
	{
		Clipboard.DestroyChildren();
		// Spawns the prefab from the pool, strips its scripts and shows it in front at z -5.
		Transform prefabTransform = Core.Pool.Spawn(prefab.transform);
		StripAllGameScripts(prefabTransform.gameObject);
		prefabTransform.SetParent(Clipboard);
		prefabTransform.ResetLocal();
		prefabTransform.localPosition = new Vector3(0f, 0f, -5f);
	}

	public void SetToClipboard(NewJsonCell jsonCell)
	{
		Clipboard.DestroyChildren();
		Transform cellTransform = Core.Pool.Spawn(CellMechanicNode.Instance.Cell.transform);
		CellController cell = cellTransform.GetComponent<CellController>();
		print("Load args: " + FileUtils_M3Core.Serialize(jsonCell));
		// The cell is flagged toolbar-only before its args are loaded.
		cell.IsForToolbarOnly = true;
		cell.LoadArgs(jsonCell.args);
		cell.IsInEditorSelected = false;
		StripAllGameScripts(cellTransform.gameObject);
		cellTransform.SetParent(Clipboard);
		cellTransform.ResetLocal();
		cellTransform.localPosition = new Vector3(0f, 0f, -5f);
	}

	public void HideNextButton()
	{
		nextButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// The volume is set on the shared source, so it also applies to later sounds. Pitch shifts add
	/// up until ResetPitch: starting at 1, two calls with +0.1 leave it at 1.2.
	/// </summary>
	public void PlayOneShot(AudioClip clip, float scale, float pitchChange)
	{
		Core.SoundController.Source.volume = scale;
		Core.SoundController.Source.PlayOneShot(clip);
		ChangePitch(pitchChange);
	}

	public void ChangePitch(float pitchChange = 0)
	{
		// Changes smaller than 0.0001 in either direction count as zero and leave the pitch alone.
		if (Math.Abs(pitchChange) < 0.0001f)
		{
			return;
		}
		Core.SoundController.Source.pitch = Core.SoundController.Source.pitch + pitchChange;
	}

	public void ResetPitch()
	{
		Core.SoundController.Source.pitch = 1;
	}

	public void OnButterflyGone()
	{
		FxUtils.ShowFloatingText("Шарик улетел, конец игры...");
	}

	public void OnBombsReady()
	{
	}

	public void OnBombsBlow()
	{
		FxUtils.ShowFloatingText("Все взорвалось, конец игры...");
	}

	private static void Restart()
	{
		// Reloads the current puzzle by its stored name.
		Singleton<M3Core>.Instance.EditorUtils.LoadPuzzle(Singleton<M3Core>.Instance.puzzleName);
	}

	public void OnChange()
	{
		EasySingleton<EasyBinding>.Instance.Open(() => M3UIView.IsSaveVisible);
	}

	public void OnBack()
	{
		EasySingleton<EasyBinding>.Instance.Close(() => global::PuzzleDialog.IsVisible);
	}

	/// <summary>
	/// Hides the save control, refreshes colors, height and width, lets the control rebuild its
	/// mockup UI and resets EST to 0. For names starting with "puzzle-", level 5 reads stats index
	/// 4; only the upper bound is checked.
	/// </summary>
	public void OnLoad()
	{
		EasySingleton<EasyBinding>.Instance.Close(() => M3UIView.IsSaveVisible);
		UpdateColorsText();
		_responsiveHeightItem.UpdateValue();
		_responsiveWidthItem.UpdateValue();
		Singleton<M3Core>.Instance.Control.OnLoadUIMockup();
		EstPoints = 0;

		if (puzzleStats == null)
		{
			puzzleStats = DeserializeFile<PuzzleStats[]>("Analytics - ChartData.json");
		}
		if (Singleton<M3Core>.Instance.puzzleName.StartsWith("puzzle-"))
		{
			int number = Singleton<M3Core>.Instance.GetLevelNumber() - 1;
			if (number < puzzleStats.Length)
			{
				print("puzzle difficulty: " + puzzleStats[number].Difficulty);
			}
		}
	}

	public void Clear()
	{
		Core.UITargets.Clear();
	}

	public void OnWin()
	{
		Core.SoundController.Play(EditorMechanicNode.Instance.OnWin, 1f);
		FxUtils.ShowFloatingText("Victory!", Vector3.zero);
		nextButton.gameObject.SetActive(true);
	}

	public void OnOutOfMoves()
	{
		// A positive time limit selects the time-out message, otherwise the out-of-moves one.
		string text = Core.maxTime > 0 ? "Закончилось время" : "Закончились ходы";
		FxUtils.ShowFloatingText(text + " :(");
	}

	/// <summary>
	/// Works as a toggle: an open view is closed, a closed one is shown with its shine.
	/// </summary>
	public void OpenPopView()
	{
		if (IsPopViewOpen)
		{
			ClosePopView();
			return;
		}

		pickaxeShining.gameObject.SetActive(true);
		popView.gameObject.SetActive(true);
	}

	private void ClosePopView()
	{
		pickaxeShining.gameObject.SetActive(false);
		popView.gameObject.SetActive(false);
	}

	public void OnPopComplete()
	{
		ClosePopView();
	}

	/// <summary>
	/// Invokes the callback at once; nothing is popped here.
	/// </summary>
	public void PopByPickaxe(RectPoint point, Action callback)
	{
		callback();
	}

	public void OnPrepareToKillTwins()
	{
	}

	public void ChangeW(int value)
	{
		// The puzzle is saved with true before the rebuild. Width stays within 1 to 9, so 9 plus 1
		// remains 9.
		Core.EditorUtils.SavePuzzle(true);
		Core.width = Mathf.Clamp(Core.width + value, 1, 9);
		Core.EditorUtils.Rebuild();
		_responsiveWidthItem.UpdateValue();
		OnChange();
	}

	public void ChangeH(int value)
	{
		Core.EditorUtils.SavePuzzle(true);
		// Height stays within 1 to 11.
		Core.height = Mathf.Clamp(Core.height + value, 1, 11);
		Core.EditorUtils.Rebuild();
		_responsiveHeightItem.UpdateValue();
		OnChange();
	}

	public void ChangeColors(int value)
	{
		// Colors stay between 1 and the number of available colors.
		Core.colors = Mathf.Clamp(Core.colors + value, 1, AbstractColorToken.ColorList.Count);
		Core.OnChangedNumbersOfColorsInEditor();
		UpdateColorsText();
		OnChange();
	}

	public void ChangeSteps(int value)
	{
		// Moves stay within 1 to 999; SetSteps refreshes both the text and the responsive item.
		Core.maxSteps = Mathf.Clamp(Core.maxSteps + value, 1, 999);
		SetSteps(Core.currentStep, Core.maxSteps);
		OnChange();
	}

	public void ChangeEggs(int value)
	{
		// Reuses the existing eggs target or creates one, adds it if new, applies the delta and
		// removes it once the amount drops to 0 or below.
		PuzzleTargetInst puzzleTargetInst = Core.targets.Find((t) => t.Type == PuzzleTargetType.Eggs) ?? PuzzleTargetInst.GetByType(PuzzleTargetType.Eggs);
		if (!Core.targets.Contains(puzzleTargetInst))
		{
			Core.targets.Add(puzzleTargetInst);
		}
		puzzleTargetInst.amount += value;
		if (puzzleTargetInst.amount <= 0)
		{
			Core.targets.Remove(puzzleTargetInst);
		}
		Core.UpdateTargetsView();
		OnChange();
	}

	public void ChangeUIItem(int value)
	{
		// Forwards only when an item is selected and has a ChangeValue delegate; no OnChange is
		// raised here.
		if (SelectedUIItem == null || SelectedUIItem.ChangeValue == null)
		{
			return;
		}
		SelectedUIItem.ChangeValue(value);
	}

	public void ChangeCollectableNumber(int value)
	{
		CellController currentCell = Core.EditorUtils.CurrentCell;
		var topCover = currentCell.TryGetMechanicByType<TopCoverCellIntMechanic>();
		// A top cover on the current cell takes priority: a positive value calls OnShiftPlus, a
		// negative one OnShiftMinus, and 0 only marks the change.
		if (topCover != null && topCover.IntValue > 0)
		{
			if (value > 0)
			{
				topCover.OnShiftPlus();
			}
			if (value < 0)
			{
				topCover.OnShiftMinus();
			}
			OnChange();
			return;
		}
		AbstractToken abstractToken = Core.EditorUtils.GetSelectedToken();
		ICollectableMechanic iCollectableMechanic = abstractToken as ICollectableMechanic;
		ChangeCollectableValue(iCollectableMechanic, value);
	}

	/// <summary>
	/// Returns at once for null.
	/// </summary>
	public void ChangeCollectableValue(ICollectableMechanic collectable, int value)
	{
		if (collectable == null)
		{
			return;
		}

		var token = collectable as AbstractToken;
		// When the token is not free, the collectable mechanic attached to it is used instead,
		// falling back to the token itself if there is none.
		if (token != null && !token.IsFree)
		{
			var old = collectable;
			token.TryGetCollectableMechanic(out collectable);
			if (collectable == null)
			{
				collectable = old;
			}
		}

		// A target matches when its type is equal and, for collectables that can fit, FitWith
		// accepts it.
		PuzzleTargetInst puzzleTargetInst = Core.targets.Find(delegate(PuzzleTargetInst t)
		{
			if (t.Type != collectable.PuzzleTargetType)
			{
				return false;
			}
			ICanFit canFit = collectable as ICanFit;
			return canFit == null || canFit.FitWith(t);
		});

		if (puzzleTargetInst == null)
		{
			//пытаемся что-то удалить
			if (value <= 0)
			{
				return;
			}

			//Создаем новый тип цели
			puzzleTargetInst = PuzzleTargetInst.GetByType(collectable.PuzzleTargetType);

			//Запсаем новую цель в токен
			ICanFit canFit = collectable as ICanFit;
			if (canFit != null)
			{
				canFit.SetUpTarget(puzzleTargetInst);
			}

			//Добавляем новую цель в список целей
			Core.targets.Add(puzzleTargetInst);
		}

		//Если токен сам знает когда обновить цель
		var canSelfUpdate = collectable as ICanUpdateTarget;
		// Self-updating collectables that block number changes drop the target on a negative value
		// and then refresh their own target.
		if (canSelfUpdate != null && !canSelfUpdate.CanChangeCollectableNumber)
		{
			if (value < 0)
			{
				Core.targets.Remove(puzzleTargetInst);
			}
			canSelfUpdate.UpdateTarget();
		}
		else //цель обновляем мы
		{
			//Обновляем цель
			var iClampedCollectable = collectable as IClampedCollectable;
			// Only positive changes are clamped: with range [1, 3] and amount 3, +1 keeps 3 while
			// -1 gives 2. An amount of 0 or less removes the target.
			if (iClampedCollectable == null || value < 0)
			{
				puzzleTargetInst.amount += value;
			}
			else  //clampable
			{
				int[] clampRange = iClampedCollectable.GetClampRange();
				puzzleTargetInst.amount = Mathf.Clamp(puzzleTargetInst.amount + value, clampRange[0], clampRange[1]);
			}

			//Если новое количество цели равно нулю - удаляем ее
			if (puzzleTargetInst.amount <= 0)
			{
				Core.targets.Remove(puzzleTargetInst);
			}
		}

		Core.UpdateTargetsView();
		OnChange();
	}

	public void AddTime(int value)
	{
		// The limit never goes below 0, and the running timer is stopped before the view is
		// refreshed.
		Core.maxTime = Mathf.Clamp(Core.maxTime + value, 0, int.MaxValue);
		Core.StopTime();
		UpdateTimeView();
		OnChange();
	}

	public void ChangeColorBonus(int value)
	{
		// The rainbow maximum stays within 1 to 99.
		Core.maxRainbowValue = Mathf.Clamp(Core.maxRainbowValue + value, 1, 99);
		UpdateColorBonusText();
		OnChange();
	}


	public void SetSteps(int steps, int maxSteps)
	{
		// The same "current/max" text goes to the label and the moves readout.
		string text = steps + "/" + maxSteps;
		stepsText.text = "Ходы: " + text;
		UpdateSteps(text);
	}

	public void UpdateTimeView()
	{
		// Without a time limit the label is cleared.
		if (Core.maxTime <= 0)
		{
			timeText.text = string.Empty;
			return;
		}
		DateTime dateTime = new DateTime();
		float seconds = Core.maxTime - Core.currentTime;
		// Once the time runs out the label keeps its last text.
		if (seconds < 0)
		{
			return;
		}
		// Formatted as mm:ss through DateTime, so 75 seconds shows "01:15" and hours are not
		// shown: 3700 seconds shows "01:40".
		dateTime = dateTime.AddSeconds(seconds);
		timeText.text = "Время: " + dateTime.ToString("mm:ss");
	}

	public void SetRainbowValue(int value, int maxValue)
	{
		_responsiveRainbowItem.UpdateValue(value + "/" + maxValue);
	}

	public Transform GetRainbowUIItem()
	{
		return _responsiveRainbowItem.GetGOByPuzzleTargetType("RainbowToken");
	}

	public Transform GetStepsTarget()
	{
		return _responsiveMovesItem.GetGOByPuzzleTargetType("Moves");
	}

	public void OnGlovePopComplete()
	{
		CloseGloveView();
	}

	public void PiggyBankShow(PiggyBankController piggyBankController)
	{
		// The bank is reset to 0 before it is shown.
		piggyBankController.Value = 0;
		piggyBankController.gameObject.SetActive(true);
	}

	public void FinalizePiggy(PiggyBankController piggyBankController, int hintsAmount)
	{
		// Goes straight to OnWin through the core's UIController.
		Singleton<M3Core>.Instance.UIController.OnWin();
	}

	public void PiggyIncrement(PiggyBankController piggyBankController, Vector3 startPos, int amount, Action finalCallback)
	{
		// Invokes the final callback at once, if one is given.
		if (finalCallback != null)
		{
			finalCallback();
		}
	}

	public void SpendByKey(string boosterKey)
	{
		print("SpendByKey: " + boosterKey);
	}

	public void UpdateSteps(string textValue)
	{
		_responsiveMovesItem.UpdateValue(textValue);
	}

	public void SetTargetText(List<PuzzleTargetInst> targets, PuzzleValues values)
	{
		// Only the target list is passed on to the target view.
		Core.UITargets.UpdateItems(targets);
	}

	public void UpdateColorsText()
	{
		_responsiveColorsItem.UpdateValue(Core.colors.ToString());
	}

	public void UpdateColorBonusText()
	{
		// Shows the core's current and maximum rainbow values as "current/max".
		SetRainbowValue(Core.currentRainbowValue, Core.maxRainbowValue);
	}
}
