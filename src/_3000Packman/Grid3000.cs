/*
 * Runs a 10×10 editable level for the packman mode. It builds the cells and a screen-centred map
 * from grid points to positions, then places the packman token at (0,0). Swipes slide tokens along
 * the packman's row or column. Token positions live in both the tokens dictionary and each cell's
 * token field, kept in sync by the Add/Remove model helpers. Editor keys place mechanics, zoom,
 * and pan. Save and Load write and read a JSON level in persistent storage.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using MeldeFen.Match3.Utils;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace _3000Packman
{
	public class Grid3000 : Singleton<Grid3000>, IHasRectMap
	{
		const int Side = 10;
		private RectGrid<Cell3000> cells;
		private Dictionary<RectPoint, Token3000> tokens = new Dictionary<RectPoint, Token3000>();

		/// <summary>
		/// Static so StaticMap can be read without the instance. Clear nulls it until LoadGrid
		/// rebuilds it.
		/// </summary>
		static IMap3D<RectPoint> map;
		public IMap3D<RectPoint> Map
		{
			get { return map; }
		}

		public Transform cellPrefab;
		public Token3000 tokenPrefab;
		public Packman packman;
		Cell3000 currentCell;
		Sequence seq;
		public Packman packmanInst;

		public static IMap3D<RectPoint> StaticMap
		{
			get { return map; }
		}

		void Start()
		{
			LoadLevel();
		}

		/// <summary>
		/// Order matters: Clear destroys the old tokens and cells, LoadGrid recreates them, and
		/// Load then applies the saved cell data onto them.
		/// </summary>
		void LoadLevel()
		{
			Clear();
			LoadGrid();
			Load();
		}

		/// <summary>
		/// The packman is in the tokens dictionary, so it is destroyed here too.
		/// </summary>
		void Clear()
		{
			foreach (var token in tokens.Values)
			{
				Destroy(token.gameObject);
			}
			tokens.Clear();

			if (cells != null)
			{
				foreach (var point in cells)
				{
					Destroy(cells[point].gameObject);
				}
			}
			cells = null;
			map = null;
		}

		void LoadGrid()
		{
			// Cells are spaced 115 units times the prefab's x scale, both horizontally and
			// vertically.
			var unit = 115 * cellPrefab.localScale.x;

			//grid init
			cells = RectGrid<Cell3000>.Rectangle(Side, Side);
			map = new RectMap(new Vector2(unit, unit))
				.WithWindow(GeometryUtils.ScreenRect)
				.AlignMiddleCenter(cells)
				.To3DXY();

			foreach (var v in cells)
			{
				var go = Instantiate(cellPrefab, transform);
				go.transform.localPosition = new Vector3(Map[v].x, Map[v].y, 1);
				go.name = v.X + "," + v.Y;
				var mono = go.GetComponent<Cell3000>();
				// New cells start hidden with no mechanics until the saved level or the editor
				// reveals them.
				mono.Clear();
				cells[v] = mono;
				mono.Point = v;
			}

			packmanInst = Instantiate(packman, transform);
			PutOnBoard(new RectPoint(0, 0), packmanInst);
		}

		public void SwipeX(Vector3 diff)
		{
			SwipeByX(RectPoint.East, Math.Sign(diff.x), false);
		}

		public void SwipeY(Vector3 diff)
		{
			SwipeByX(RectPoint.North, Math.Sign(diff.y), true);
		}

		public void Click(RectPoint point)
		{
			print("click " + point);
			Cell3000.OnUnselectEvent();
			cells[point].Select();
			currentCell = cells[point];
		}

		public void RightClick(RectPoint point)
		{
			print("right click " + point);
			cells[point].IsVisible = true;
		}

		/// <summary>
		/// Scans the packman's row (or column when swapXY is set) from the far end toward the
		/// swipe's opposite side. Visible empty cells add to a gap count, and a hidden cell resets
		/// it. A token found after a gap moves by that many cells. Example: east swipe, packman at
		/// x=2, cells 3..9 visible and empty: the scan runs 9..3 (gap 7), then moves the packman to
		/// x=9.
		/// </summary>
		public void SwipeByX(RectPoint vector, int sign, bool swapXY)
		{
			var range = Enumerable.Range(0, Side).ToArray();
			var seq = sign > 0 ? range.Reverse() : range;
			var seqArray = seq as int[] ?? seq.ToArray();
			var shift = vector * sign;

			var pos = packmanInst.point;
			var counter = 0;
			var zeroCounter = 0;
			foreach (var i in seqArray)
			{
				var _vector = swapXY ? new RectPoint(pos.X, i) : new RectPoint(i, pos.Y);
				if (!cells[_vector].IsVisible)
				{
					zeroCounter = 0;
					continue;
				}

				if (cells[_vector].token == null)
				{
					zeroCounter++;
					continue;
				}

				var token = cells[_vector].token;

				if (zeroCounter > 0)
				{
					MoveToken(_vector, shift * zeroCounter, token);
					counter++;
				}
			}
		}

		/// <summary>
		/// Updates the model before animating, so a later scan sees the token at its new point even
		/// mid-tween.
		/// </summary>
		Tween MoveToken(RectPoint point, RectPoint shift, Token3000 token, bool incValue = false)
		{
			RemoveTokenFromModel(point);
			var newPoint = point + shift;
			AddTokenToModel(newPoint, token);
			if (incValue)
			{
				token.IncValue();
			}
			var tween = SetTokenVisualPosition(newPoint, token, true, shift);
			return tween;
		}

		Token3000 CreateToken(int value)
		{
			var tokenInst = Instantiate(tokenPrefab);
			tokenInst.Value = value;
			return tokenInst;
		}

		/// <summary>
		/// Snaps into place with a scale shake and no tween.
		/// </summary>
		void PutOnBoard(RectPoint point, Token3000 token)
		{
			SetTokenVisualPosition(point, token);
			Constants.ShakeScale(2, token.transform);
			AddTokenToModel(point, token);
		}

		/// <summary>
		/// Throws if every grid point holds a token, since the filtered list is then empty.
		/// </summary>
		RectPoint RandomCell()
		{
			var list = this.cells.Where(point => !tokens.ContainsKey(point)).ToList();
			list.Shuffle();
			return list[0];
		}

		Tween SetTokenVisualPosition(RectPoint point, Token3000 token, bool isAnimated = false, RectPoint shift = default(RectPoint))
		{
			if (isAnimated)
			{
				// Duration is 0.05 s scaled by shift.Magnitude(). On completion the token pops one
				// queued action, which is how Corner chains a follow-up swipe.
				return token.transform.DOLocalMove(Map[point] + Vector3.back, 0.05f * shift.Magnitude())
					.OnComplete(token.OnArrivedAtPointEvent);
			}

			token.transform.localPosition = Map[point] + Vector3.back;
			return null;
		}

		private void AddTokenToModel(RectPoint point, Token3000 token)
		{
			tokens[point] = token;
			token.point = point;
			cells[point].token = token;
		}

		private void RemoveTokenFromModel(RectPoint point)
		{
			tokens.Remove(point);
			cells[point].token = null;
		}

		void RemoveTokenFromBoard(RectPoint point)
		{
			Destroy(tokens[point].gameObject);
			RemoveTokenFromModel(point);
		}

		/// <summary>
		/// With a cell selected, Delete clears its mechanics and toggles visibility, and keys 1–4
		/// place needle, fly, coin or corner. Scroll zoom moves in steps of delta/10 within 0.5..5.
		/// Arrow keys pan the grid opposite to the arrow.
		/// </summary>
		void Update()
		{
			if (currentCell != null)
			{
				if (Input.GetKeyDown(KeyCode.Delete))
				{
					currentCell.ClearMechanics();
					currentCell.IsVisible = !currentCell.IsVisible;
				}
				else if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					currentCell.SetNeedle();
				}
				else if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					currentCell.SetFly();
				}
				else if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					currentCell.SetCoin();
				}
				else if (Input.GetKeyDown(KeyCode.Alpha4))
				{
					currentCell.SetCorner();
				}
			}

			//zoom in/out
			if (Input.mouseScrollDelta != Vector2.zero)
			{
				var deltaY = Input.mouseScrollDelta.y;
				print(deltaY);
				tk2dCamera.Instance.ZoomFactor = Mathf.Clamp(tk2dCamera.Instance.ZoomFactor + deltaY / 10f, 0.5f, 5f);
			}

			//move grid by keys
			if (Input.GetKey(KeyCode.UpArrow)) MoveGrid(Vector3.down);
			if (Input.GetKey(KeyCode.DownArrow)) MoveGrid(Vector3.up);
			if (Input.GetKey(KeyCode.LeftArrow)) MoveGrid(Vector3.right);
			if (Input.GetKey(KeyCode.RightArrow)) MoveGrid(Vector3.left);
		}

		public void ReloadLevel()
		{
			LoadLevel();
		}

		/// <summary>
		/// Moves at 1000 units per second, independent of frame rate.
		/// </summary>
		void MoveGrid(Vector3 vector)
		{
			var tr = transform;
			var localPosition = tr.localPosition;
			localPosition = localPosition + vector * Time.deltaTime * 1000;
			tr.localPosition = localPosition;
		}

		public void Save()
		{
			var level = new JsonLevel
			{
				zoomFactor = tk2dCamera.Instance.ZoomFactor,
				cells = cells.Values.Select(cell3000 => cell3000.ToJson()).Where(cell => cell != null).ToList()
			};

			// Only visible or non-empty cells are written, along with the current camera zoom.
			FileUtils_M3Core.SafeWrite(GetPuzzlesPersistentDataPath() + "/" + "grid3000.json", FileUtils_M3Core.Serialize(level));
		}

		/// <summary>
		/// No saved file leaves the fresh hidden grid unchanged. A stored zoom of zero or below
		/// falls back to 1.
		/// </summary>
		public void Load()
		{
			var level = LoadAndDeserializeFromDropbox<JsonLevel>("grid3000.json");
			if (level == null)
			{
				return;
			}
			tk2dCamera.Instance.ZoomFactor = level.zoomFactor <= 0f ? 1 : level.zoomFactor;
			foreach (var jsonCell in level.cells)
			{
				cells[new RectPoint(jsonCell.x, jsonCell.y)].Load(jsonCell);
			}
		}

		public static string GetPuzzlesPersistentDataPath()
		{
			return Application.persistentDataPath;
		}

		/// <summary>
		/// Reads from persistent storage despite its name. It returns default(T) when the file is
		/// absent or an IOException is logged, and lets any other exception propagate.
		/// </summary>
		public static T LoadAndDeserializeFromDropbox<T>(string path)
		{
			var result = default(T);
			try
			{
				var finalPath = GetPuzzlesPersistentDataPath() + "/" + path;
				if (File.Exists(finalPath))
				{
					using (var reader = new StreamReader(finalPath))
					{
						result = FileUtils_M3Core.Deserialize<T>(reader.ReadToEnd());
					}
				}
				return result;
			}
			catch (IOException ioe)
			{
				Debug.LogError(ioe.StackTrace);
			}
			return default(T);
		}
	}

	public class JsonCell
	{
		public int x;
		public int y;
		public bool isVisible;
		public List<string> mechanics;
	}

	public class JsonLevel
	{
		public float zoomFactor;
		public List<JsonCell> cells = new List<JsonCell>();
	}
}
