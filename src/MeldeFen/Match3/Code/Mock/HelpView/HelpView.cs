/*
 * Opens a help panel for a cell or token described by JSON. A pooled copy of the matching prefab
 * is spawned, loaded with the JSON args and asked for its help title and entries. It is then
 * stripped of game scripts and placed on the clipboard as a preview. The item list is cleared on
 * each Open, and the clipboard's previous children are destroyed before each new preview is built.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace MeldeFen.Match3.Code.Mock.HelpView
{
public class HelpView : View.Challenge.AbstractAnimatedView
{
    [FormerlySerializedAs("Clipboard")] public Transform clipboard;
    public HelpItems items;
    public TextMeshPro title;

    protected override void InitContent()
    {
    }

    public void Open(NewJsonCell jsonCell, JsonToken jsonToken)
    {
        items.Clear();

        // A cell takes precedence when both are given; when both are null, the panel opens with an
        // empty list but keeps the previous title and preview.
        if (jsonCell != null) SetToClipboard(jsonCell);
        else if (jsonToken != null) SetToClipboard(jsonToken);
        JustOpen();
    }

    public void SetToClipboard(NewJsonCell jsonCell)
    {
        clipboard.DestroyChildren();

        var spawn = Singleton<M3Core>.Instance.Pool.Spawn(CellMechanicNode.Instance.Cell.transform);

        var cellController = spawn.GetComponent<CellController>();

        print("Load args: " + Assets.MeldeFen.Common.Utils.FileUtils_M3Core.Serialize(jsonCell));

        cellController.IsForToolbarOnly = true;
        cellController.LoadArgs(jsonCell.args);
        cellController.IsInEditorSelected = false;
        AddHelpItems(cellController);

        M3UIController.StripAllGameScripts(spawn.gameObject);

        spawn.SetParent(clipboard);
        spawn.ResetLocal();
        spawn.localPosition = new Vector3(0, 0, -5);
    }

    void AddHelpItems(AbstractMechanicsHodler cell)
    {
        var helpData = new HelpData();
        cell.FillHelpList(helpData);

        // Each dictionary entry becomes one HelpItem row, in the dictionary's enumeration order.
        foreach (var pair in helpData.dictionary) items.AddOne().Init(pair);

        title.text = helpData.title;
    }

    public void SetToClipboard(JsonToken jsonToken)
    {
        clipboard.DestroyChildren();

        var spawn = Singleton<M3Core>.Instance.Pool.Spawn(Singleton<M3Prefabs>.Instance.GetTokenByName(jsonToken.name)
                                                                              .transform);

        var cellController = spawn.GetComponent<AbstractToken>();
        var bomb = cellController as AbstractBomb;
        // Stops bomb tweens so the preview does not keep animating.
        if (bomb != null)
            bomb.StopTweens();

        print("Load args: " + Assets.MeldeFen.Common.Utils.FileUtils_M3Core.Serialize(jsonToken));

        cellController.LoadArgs(jsonToken.args);
        // The token gets point (99, 99) and an immediate visual position update; ResetLocal and
        // the fixed offset below then set its final placement under the clipboard.
        cellController.Point = new Gamelogic.Grids.RectPoint(99, 99);
        cellController.OnVisualPositionChangedEvent(true);
        AddHelpItems(cellController);

        M3UIController.StripAllGameScripts(spawn.gameObject);

        spawn.SetParent(clipboard);
        spawn.ResetLocal();
        spawn.localPosition = new Vector3(0, 0, -5);
    }
}
}
