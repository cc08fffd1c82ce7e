/*
 * Holds the level editor's keyboard bindings and the plain serializable classes that puzzles are
 * stored in. HotKeysMapping keeps three lists of KeyCommand, for plain, Shift and Ctrl presses.
 * Each entry pairs a KeyCode with an action, and most actions forward to the editor utilities
 * reached through M3Core. The same key can appear in several lists with different actions; C, for
 * example, repeats the last object when pressed alone but saves to the buffer with Shift or Ctrl.
 * The JSON classes describe cells, tokens, mechanic values and argument bags. The cell and token
 * classes add small checks that run before an object is placed into a grid cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Loader;
using MeldeFen.Match3.Code.Mock._2018;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic;
using MeldeFen.Match3.Mechanic.Logic;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using Object = UnityEngine.Object;


namespace MeldeFen.Match3.Code {
  public class HotKeysMapping {
    /// <summary>
    /// Returns the selected cell's token. If the cell is empty, an EmptyToken is first added at
    /// that cell's point, so a token-level mechanic such as Crate can be toggled on an empty cell.
    /// </summary>
    private static AbstractToken CurrentTokenOrEmpty() {
      return Utils.CurrentCell.Token ??
             M3Core.Instance.AddByPoint(Utils.CurrentCell.Point, M3Prefabs.Instance.GetTokenByName("EmptyToken"));
    }

    /// <summary>
    /// Looked up again on every access, so the lambdas below reach whichever EditorUtils the core
    /// holds at the moment of the key press.
    /// </summary>
    private static M3EditorUtils Utils {
      get { return M3Core.Instance.EditorUtils; }
    }


    /// <summary>
    /// Maps the arrow keys to unit grid directions. Down is South and Up is North.
    /// </summary>
    public static Dictionary<KeyCode, RectPoint> Directions = new Dictionary<KeyCode, RectPoint> {
      {KeyCode.DownArrow, RectPoint.South},
      {KeyCode.UpArrow, RectPoint.North},
      {KeyCode.LeftArrow, RectPoint.West},
      {KeyCode.RightArrow, RectPoint.East},
    };

    /// <summary>
    /// Bindings for key presses with no modifier. Several keys share one action: Plus and
    /// RightBracket both call Plus, and Minus and LeftBracket both call Minus.
    /// </summary>
    public static List<KeyCommand> KeyCommands = new List<KeyCommand> {
      new KeyCommand() {
        KeyCode = KeyCode.Delete,
        Command = () => Utils.Remove()
      },
      new KeyCommand() {
        KeyCode = KeyCode.C,
        Command = () => Utils.RepeatLastObject()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Space,
        Command = () => {
          // Runs one gravity step and then OnChange, so the editor picks up the board change made
          // by the step.
          M3Core.Instance.Gravity.NextSimulationStep();
          Utils.OnChange();
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.Return,
        Command = () => {
          // Pops matches if possible, then reports the change, in the same way as the Space
          // binding.
          Utils.TryPop();
          Utils.OnChange();
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.N,
        Command = () => Utils.LoadNext()
      },
      new KeyCommand() {
        KeyCode = KeyCode.B,
        Command = () => Utils.LoadPrev()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Q,
        Command = () => Utils.LoadPuzzle(M3Core.Instance.puzzleName)
      },
      new KeyCommand() {
        KeyCode = KeyCode.R,
        Command = () => Utils.Rotate()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha1,
        Command = () => Utils.ChooseToken()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha2,
        Command = () => {
          // Clicks the toolbar tile whose specialToolName is "eraseAll" by sending it the OnClick
          // message. First throws if no tile has that name.
          var m3HUDController = M3Core.Instance.UIController as M3UIController;
          ToolbarTile bombTile =
            m3HUDController.ToolbarTiles.Items.First(tile => tile.specialToolName == "eraseAll");
          bombTile.SendMessage("OnClick");
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha3,
        Command = () => {
          Utils.ToggleBlackie();
        }
      },

      new KeyCommand() {
        KeyCode = KeyCode.Alpha4, Command = () => {
          // Toggles the Fixator mechanic on the cell's token. Alpha0 and Alpha7 do the same for
          // Flasher and Ice, and so does Alpha6 for Crate, which first makes sure a token exists.
          // Most of the other digit and letter keys toggle mechanics on the cell itself.
          Utils.CurrentCell.Token.GetMechanic("Fixator").Toggle();
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha5, Command = () => {
          Utils.CurrentCell.GetMechanic("ProductiveCell").Toggle();
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.I, Command = () =>
          Utils.CurrentCell.GetMechanic("TeleportEntry").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.O, Command = () =>
          Utils.CurrentCell.GetMechanic("TeleportExit").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.E, Command = () =>
          Utils.CurrentCell.GetMechanic("EggExit").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.M, Command = () =>
          Utils.CurrentCell.GetMechanic("ArrowCell").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.L, Command = () =>
          Utils.CurrentCell.GetMechanic("TreasureCell").Toggle()
      },

      new KeyCommand() {
        KeyCode = KeyCode.H, Command = () => { Utils.TestTreasure(); }
      },
      new KeyCommand() {
        KeyCode = KeyCode.F, Command = () =>
          Utils.CurrentCell.GetMechanic("FixedColorCell").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Z, Command = () => {
          
          SimpleSingleton<GameBalance>.Instance.GetMockHeroByLevel(M3Launcher.Instance.TestHero, M3Launcher.Instance.TestLevel);
        }
      },

      new KeyCommand() {
        KeyCode = KeyCode.Alpha6, Command = () =>
          CurrentTokenOrEmpty().GetMechanic("Crate").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha7, Command = () =>
          Utils.CurrentCell.Token.GetMechanic("Ice").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha8, Command = () =>
          Utils.ToggleTokenSnow()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Alpha9, Command = () =>
          Utils.CurrentCell.GetMechanic("CellDividers").Toggle()
      },

      new KeyCommand() {
        KeyCode = KeyCode.Alpha0, Command = () =>
          Utils.CurrentCell.Token.GetMechanic("Flasher").Toggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Plus, Command = () => Utils.Plus()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Minus, Command = () => Utils.Minus()
      },

      new KeyCommand() {
        KeyCode = KeyCode.RightBracket, Command = () => Utils.Plus()
      },
      new KeyCommand() {
        KeyCode = KeyCode.LeftBracket, Command = () => Utils.Minus()
      },
      new KeyCommand() {KeyCode = KeyCode.PageDown, Command = () => Utils.PageDown()},
      new KeyCommand() {KeyCode = KeyCode.PageUp, Command = () => Utils.PageUp()},

      new KeyCommand() {
        KeyCode = KeyCode.T, Command = () => { M3Core.Instance.FastDetonations(); }
      },
      new KeyCommand() {
        KeyCode = KeyCode.K, Command = () => {
          
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.U, Command = () => {
          // Refreshes the token borders, cells, water and goo one after another.
          M3Core.Instance.UpdateVisualBordersOfTokens();
          M3Core.Instance.UpdateCells();
          M3Core.Instance.UpdateWater();
          M3Core.Instance.UpdateGoo();
        }
      },
    };

    /// <summary>
    /// Bindings used while Shift is held. Plus and Minus here change the level by one step up or
    /// down instead of calling Plus or Minus.
    /// </summary>
    public static List<KeyCommand> KeyShiftCommands = new List<KeyCommand>() {
      new KeyCommand() {
        KeyCode = KeyCode.Alpha9, Command = () =>
          Utils.CurrentCell.GetMechanic("CellDividers").ShiftToggle()
      },
      new KeyCommand() {
        KeyCode = KeyCode.Plus, Command = () => Utils.ChangeLevel(1)
      },
      new KeyCommand() {
        KeyCode = KeyCode.Minus, Command = () => Utils.ChangeLevel(-1)
      },
      new KeyCommand() {
        KeyCode = KeyCode.RightBracket, Command = () => Utils.ShiftPlus()
      },
      new KeyCommand() {
        KeyCode = KeyCode.LeftBracket, Command = () => Utils.ShiftMinus()
      },
      new KeyCommand() {
        KeyCode = KeyCode.D,
        Command = () => Utils.RemoveTokens()
      },
      new KeyCommand() {
        KeyCode = KeyCode.C, Command = () => Utils.SaveToBuffer(null)
      },
      new KeyCommand() {
        KeyCode = KeyCode.A, Command = () => Utils.RemoveAll()
      },

      new KeyCommand() {
        KeyCode = KeyCode.O, Command = () => {
          // Opens the puzzle dialog and then moves focus to its input field.
          EasyBinding.Instance.Open(() => PuzzleDialog.IsVisible);
          M3UIController.Instance.FocusOnInput();
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.V,
        Command = () => Utils.RepeatLastObject()
      },
      new KeyCommand() {
        KeyCode = KeyCode.N, Command = () => {
          var core = M3Core.Instance;
          var puzzleName = core.EditorUtils.GetNextNewName();
          // Saves an empty puzzle under the next new name in the puzzle folder as a .json file.
          // Only after that does it load the puzzle by name, so the file already exists when it is
          // loaded.
          M3EditorUtils.SavePuzzleToPath(core.Control.CreateEmptyPuzzle(), core.Control.FolderName + "/" + puzzleName + ".json");
          
          FxUtils.ShowFloatingText("Cоздан новый уровень:\n" + puzzleName);
  
          core.EditorUtils.LoadPuzzle(puzzleName);
          }
      },
      new KeyCommand() {
        KeyCode = KeyCode.S, Command = () => {
          // Saves the current puzzle and reports the puzzle name in floating text.
          Utils.SavePuzzle(false, null);
          FxUtils.ShowFloatingText("Saved in " + M3Core.Instance.puzzleName);
        }
      },
      new KeyCommand() {
        KeyCode = KeyCode.T, Command = () => {
          Debug.Log("Puzzles found");
          Debug.Log("********************************************");
          var puzzleName = "set-";
          // Loads the puzzle files "set-1" to "set-43" in turn. For each one it reads the
          // ConeToken mechanic's tFreq value, if that mechanic is present.
          for (int i = 1; i <= 43; i++) {
            string puzzlePath = puzzleName + i;
            var puzzleJson = M3EditorUtils.LoadPuzzleFile(puzzlePath);

            int hypnoCount = 0;

            JsonMechanic customMechanic;
            puzzleJson.Mechanics.TryGetValue("ConeToken", out customMechanic);
            if (customMechanic != null) {
              hypnoCount = customMechanic.Values["tFreq"];
            }
          
            foreach (var jsonToken in puzzleJson.tokens) {
            }
          }

        }
      },

    };

    /// <summary>
    /// Bindings used while Ctrl is held. The arrow entries are method groups, so each delegate is
    /// bound to the EditorUtils instance present when this list is first built. The lambda entries
    /// look up Utils on every press instead.
    /// </summary>
    public static readonly List<KeyCommand> KeyCtrlCommands = new List<KeyCommand>() {
      new KeyCommand() {KeyCode = KeyCode.RightBracket, Command = () => Utils.CtrlPlus()},
      new KeyCommand() {KeyCode = KeyCode.LeftBracket, Command = () => Utils.CtrlMinus()},
      new KeyCommand() {KeyCode = KeyCode.Plus, Command = () => Utils.CtrlPlus()},
      new KeyCommand() {KeyCode = KeyCode.Minus, Command = () => Utils.CtrlMinus()},
      new KeyCommand() {KeyCode = KeyCode.UpArrow, Command = Utils.CtrlUpArrow},
      new KeyCommand() {KeyCode = KeyCode.DownArrow, Command = Utils.CtrlDownArrow},
      new KeyCommand() {KeyCode = KeyCode.RightArrow, Command = Utils.CtrlRightArrow},
      new KeyCommand() {KeyCode = KeyCode.LeftArrow, Command = Utils.CtrlLeftArrow},
      new KeyCommand() {KeyCode = KeyCode.C, Command = () => Utils.SaveToBuffer(null)},
      new KeyCommand() {KeyCode = KeyCode.V, Command = () => Utils.RepeatLastObject()},
    };
  }

  /// <summary>
  /// One binding: the key, and the action to run when it is pressed.
  /// </summary>
  public class KeyCommand {
    public KeyCode KeyCode;
    public Action Command;
  }
}

namespace Assets.Scripts.Json {
  [Serializable]
  public class JsonArgs {

    /// <summary>
    /// For backward compatibility
    /// </summary>
    [Obsolete]
    public List<string> mechanics = new List<string>();

    /// <summary>
    /// Argument values for each mechanic, keyed by mechanic name and then by value name.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> mechArgs = new Dictionary<string, Dictionary<string, int>>();
    public Dictionary<string, bool> flags = new Dictionary<string, bool>();
    public Dictionary<string, int> ints = new Dictionary<string, int>();

    public JsonArgs() {
    }

    /// <summary>
    /// Starts the args with values for a single mechanic.
    /// </summary>
    public JsonArgs(string mechanic, Dictionary<string, int> args) {
      mechArgs.Add(mechanic, args);
    }

    /// <summary>
    /// Checks only flags, ints and mechArgs; the obsolete mechanics list is left out here.
    /// </summary>
    public bool IsEmpty() {
      return flags.IsEmpty() && ints.IsEmpty() && mechArgs.IsEmpty();
    }

    /// <summary>
    /// Counts as totally empty only when IsEmpty holds and the obsolete mechanics list is also
    /// empty.
    /// </summary>
    public bool IsTotallyEmpty() {
      return IsEmpty() && mechanics.IsEmpty();
    }
  }


  [Serializable]
  public class JsonCell {
    public int x;
    public int y;

    /// <summary>
    /// Older cell layout with fixed fields per feature. NewJsonCell keeps its features in a
    /// JsonArgs bag instead.
    /// </summary>
    public List<int> indexes = new List<int>();

    public int tiles;

    public int teleportNumber;

    public int arrowDirection;

    public int coverLevel;

    public int treasureLevel;
  }

  [Serializable]
  public class NewJsonCell {
    public int x;
    public int y;
    public JsonArgs args;

    /// <summary>
    /// A cell with HollowCell arguments may be inserted whether or not the target is visible. Any
    /// other cell can be inserted only into a visible target.
    /// </summary>
    public bool CanBeInsertedHere(bool isVisible) {
      if (args.mechArgs.ContainsKey("HollowCell")) { // a exception
        return true;
      }
      else {
        return isVisible;
      }
    }
  }

  [Serializable]
  public class JsonToken {
    public int x;
    public int y;
    /// <summary>
    /// -1, or any negative value, means the token has no color.
    /// </summary>
    public int color = -1;
    public string name;
    public JsonArgs args;

    /// <summary>
    /// Returns null for a negative color. Otherwise the number is cast to TokenColor, so 2 becomes
    /// (TokenColor)2.
    /// </summary>
    public TokenColor? GetColorObj() {
      return color < 0 ? default(TokenColor?) : (TokenColor) color;
    }

    /// <summary>
    /// A GlassBlockToken is refused when the cell already holds a GlassBlockToken2. Every other
    /// token name is always accepted.
    /// </summary>
    public bool CanBeInsertedHere(CellController currentCell) {
      if (name.Equals("GlassBlockToken")) {
        return !(currentCell.Token is GlassBlockToken2);
      }
      return true;
    }

    public void PrepareForInsert(CellController currentCell) {
      // Before a GlassBlockToken is placed, the cell's ArrowCell value is set to 1 if it is 0. A
      // non-zero value is left as it is.
      if (name.Equals("GlassBlockToken") && currentCell["ArrowCell"] == 0 ) {
        currentCell["ArrowCell"] = 1;
      }
    }
  }
}

namespace MeldeFen.Match3.Code.Json {
  [Serializable]
  public class JsonMechanic {
    /// <summary>
    /// Named integer settings of the mechanic. The editor's Shift+T action reads "tFreq" from here.
    /// </summary>
    public Dictionary<string, int> Values = new Dictionary<string, int>();

    /// <summary>
    /// Does nothing here; subclasses can override it to react when the mechanic is removed.
    /// </summary>
    public virtual void OnRemove() {
    }
  }
}

namespace Assets.Scripts.Json {
  /// <summary>
  /// Bag of named integer and string values, kept apart from JsonArgs.
  /// </summary>
  public class JsonTargetArgs {
    public Dictionary<string, int> ints = new Dictionary<string, int>();
    public Dictionary<string, string> strings = new Dictionary<string, string>();
  }
}
