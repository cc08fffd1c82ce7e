/*
 * An editor palette tile that shows a token or a cell as an icon. Init parks the object,
 * serialises it and strips its game scripts, so only the picture remains. A click moves the single
 * highlight, kept in the static Current, to this tile, puts the saved JSON and the special tool
 * into the editor buffer, runs OnClickCallback, clears the mechanic tools and raises
 * SelectedInToolbarEvent.
 */
using System;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock._2018
{
    public class ToolbarTile : ItemController
    {
        public event Action SelectedInToolbarEvent;

        public tk2dUIItem UIItem;
        public GameObject Selection;

        public static ToolbarTile Current;
        public string specialToolName;
        public GameObject specialToolPrefab;

        private object _json;

        private void Start()
        {
            Selection.SetActive(false);
        }

        private void OnEnable()
        {
            UIItem.OnClick += OnClick;
            UIItem.OnHoverOver += OnHoverOver;
            UIItem.OnHoverOut += OnHoverOut;
        }

        private void OnHoverOver()
        {
        }

        private void OnHoverOut()
        {
        }

        private void OnDisable()
        {
            UIItem.OnClick -= OnClick;
        }

        private void OnClick()
        {
            // Only the previously selected tile is unhighlighted, which keeps a single selection
            // across all tiles.
            if (Current != null)
            {
                Current.Selection.SetActive(false);
            }
            Selection.SetActive(true);
            Current = this;

            M3Core.Instance.EditorUtils.SaveToBuffer(_json, specialToolName, specialToolPrefab);

            if (OnClickCallback != null)
                OnClickCallback();

            M3UIController.Instance.MechanicTools.Clear();

            OnSelectedInToolbarEvent();
        }

        public void Init(AbstractToken obj)
        {
            obj.Point = new Gamelogic.Grids.RectPoint(99, 99);
            obj.transform.SetParent(transform.Find("Item"));
            _json = obj.ToJson();
            obj.OnUpdateForToolbarTileViewEvent();
            obj.OnVisualPositionChangedEvent(true, false, null);

            // The token is told when this tile is selected, through OnSelectedInToolbar.
            SelectedInToolbarEvent += obj.OnSelectedInToolbar;
            M3UIController.StripAllGameScripts(obj.gameObject);
            obj.transform.ResetScale();
            obj.transform.SetLocalXYZ(0, 0, -1);
        }

        public static tk2dTextMesh TextMesh;

        public void Init(CellController obj)
        {
            obj.transform.SetParent(transform.Find("Item"));
            obj.transform.ResetScale();
            obj.transform.SetLocalXYZ(0, 0, -1);
            obj.OnUpdateForToolbarTileViewEvent();
            // For cells, the JSON is taken after the toolbar view update, unlike the token
            // overload.
            _json = obj.ToJson();
            M3UIController.StripAllGameScripts(obj.gameObject);
        }

	    public Action OnClickCallback;

	    protected virtual void OnSelectedInToolbarEvent()
        {
            var handler = SelectedInToolbarEvent;
            if (handler != null)
                handler();
        }
    }

    public class ToolbarTiles: ItemsController<ToolbarTile>
	{
		
	}
}
