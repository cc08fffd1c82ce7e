// Editor, the match-3 level editor's own scene: M3Launcher wires the board to M3UIController, whose toolbar,
// buttons and the core's hot keys edit the level; the only start where Application.isEditor is true (Program.Start).
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Loader;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Mock._2018;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    public static class Editor
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            ToolbarTile.Current = null; // no tile picked yet (Unity's play starts with fresh statics)
            M3Pieces.Register();
            var m3 = M3Pieces.Board();

            // A list row of the editor's panels: every key its items bind (titles, buttons, values, sprites).
            // The row itself is its button (OnClick), so `click <its title>` presses it.
            Driver.RegisterPrefab("EditorItem", go =>
            {
                go.AddComponent<tk2dOnClickBinding>().Path = "OnClick";
                go.AddComponent<SelectableUIItem>(); // a goal or value row the editor selects: its highlight on "0,0"
                ViewBuilder.Child(go.transform, "0,0").AddComponent<MeshRenderer>().enabled = false;
                foreach (var key in new[] { "Title", "Text", "OnPlus", "OnMinus", "Value", "OnLess", "OnMore", "Remove", "IsChecked" })
                    ViewBuilder.Key(go.transform, key);
                ViewBuilder.Child(go.transform, "Sprite");
            });
            // The toolbar's tile (its piece under "Item", a selection mark) and a mechanic's tool button.
            Driver.RegisterPrefab("ToolbarTile", go =>
            {
                var tile = go.AddComponent<ToolbarTile>();
                tile.UIItem = go.AddComponent<tk2dUIItem>();
                go.AddComponent<BoxCollider2D>().size = new Vector2(50, 50); // a tap on it picks it
                tile.Selection = ViewBuilder.Child(go.transform, "Selection");
                ViewBuilder.Child(go.transform, "Item");
            });
            Driver.RegisterPrefab("MechanicTool", go =>
            {
                var tool = go.AddComponent<MechanicTool>();
                tool.UIItem = go.AddComponent<tk2dUIItem>();
                tool.Title = go.AddComponent<tk2dTextMesh>();
            });
            var item = Driver.Prefab("EditorItem");
            var lists = new[] { "Items", "TopItems", "RightItems", "UpItems", "BoardItems", "Mechanics", "Targets", "Enemies" };
            var ui = ViewBuilder.View<M3UIController>(typeof(M3UIView), true, lists: System.Array.ConvertAll(lists, l => (l, item)));
            Object.DestroyImmediate(ui.SelectedUIItem.gameObject); // nothing is selected at start
            ui.SelectedUIItem = null;
            // The toolbar is a row of 50-pixel tiles under the board, from its left: tile i at (-500 + 50 i, -500), on screen (40 + 50 i, 460).
            ui.ToolbarTiles.transform.localPosition = new Vector3(-500, -500, 0);
            ui.ToolbarTiles.Spacing = 50;
            ui.ToolbarTiles.Prefab = Driver.Prefab("ToolbarTile").GetComponent<ToolbarTile>();
            ui.MechanicTools.Prefab = Driver.Prefab("MechanicTool").GetComponent<MechanicTool>();
            ViewBuilder.View<PuzzleDialogView>(typeof(PuzzleDialog), false);

            var launcher = new GameObject("M3Launcher").AddComponent<M3Launcher>();
            launcher.BoardUIItem = m3.transform.Find("M3_BoardUIItem").GetComponent<tk2dUIItem>();
            launcher.BoardRoot = m3.transform;
            launcher.SoundController = m3.GetComponentInChildren<M3SoundController>();
            launcher.PiggyBank = ViewBuilder.Child(m3.transform, "PiggyBank").AddComponent<PiggyBankController>();
            ViewBuilder.Fill(launcher.PiggyBank);
            launcher.PiggyBank.gameObject.SetActive(false);
            launcher.gameObject.AddComponent<ToolbarWithoutMissingTokens>();
        }


        // The moves-addition and rocket-basket tokens' classes are not in the port, so their nodes hold no token: the
        // toolbar (built in M3UIController.Start) leaves them out. Runs after M3Launcher.Awake has set the core's Control.
        private class ToolbarWithoutMissingTokens : MonoBehaviour
        {
            private void Awake()
            {
                M3Prefabs.Instance.TokenMakers.Remove("MovesAdditionToken");
                M3Prefabs.Instance.TokenMakers.Remove("RocketBasket");
            }
        }

        // The puzzle dialog's root has no behaviour of its own: this empty one carries the binding.
        private class PuzzleDialogView : MonoBehaviour
        {
        }
    }
}
