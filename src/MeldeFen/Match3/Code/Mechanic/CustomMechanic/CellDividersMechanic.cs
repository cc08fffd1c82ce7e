/*
 * Keeps up to four dividers on one cell, each identified by an index 0–3 into
 * CellController.BorderDirections. An optional lives count turns a divider into a wooden one that
 * can be worn down. Three structures share the state: _borderIndexes says which dividers exist,
 * _bordersLives holds lives for wooden ones only, and _borders holds the spawned views. Editor
 * input, rotation, loading and pops change the first two, then call UpdateBorders to rebuild the
 * views from them. Saving writes "border_i" and "lifeOf_i" keys under the "CellDividers" entry of
 * mechArgs, and loading reads those keys back from args.ints or mechArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MeldeFen.Match3.Code.Mechanic.CustomMechanic
{
  public class CellDividersMechanic : AbstractCellMechanic, IMechanic
  {
    /// <summary>
    /// Holds the pop context last handled by DecreaseBorderLifeByIndex_OnPop, so one pop wears down
    /// this cell's dividers at most once.
    /// </summary>
    private M3Core.PopContext _lastPopContext;
    /// <summary>
    /// Lives stay within 0..MaxLives and select a prefab from WoodBorders in AddBorderObject.
    /// </summary>
    private const int MaxLives = 2;
    /// <summary>
    /// Holds the indexes 0–3 of the dividers that exist; BorderIndexes returns a new list built
    /// from it.
    /// </summary>
    private HashSet<int> _borderIndexes = new HashSet<int>();
    public List<int> BorderIndexes { get { return _borderIndexes.ToList(); } }

    private readonly Dictionary<int, Transform> _borders = new Dictionary<int, Transform>();
    /// <summary>
    /// A divider with no entry here is plain: it uses the Border prefab and pops do not affect it.
    /// </summary>
    private readonly Dictionary<int, int> _bordersLives = new Dictionary<int, int>();

    public CellDividersMechanic(CellController cell) : base(cell)
    {
      cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
    }

    public void UpdateForToolbarTileView()
    {
      Cell.sprite.gameObject.SetActive(false);
      Cell.transform.SetLocalY(-56f);
    }

    public string MechanicKey { get { return "CellDividers"; } }
    public override string SaveThisMechanicArgsImplicitly()
    {
      return "CellDividers";
    }

    /// <summary>
    /// Acts only on index 0; other sides are reached through Rotate.
    /// </summary>
    public void Toggle()
    {
      ToggleBorder(0);
      CellDividersMechanicNode.UpdateDividers();
      Core.UIController.OnChange();
    }

    public override void ShiftToggle()
    {
      ToggleBorder(0, true);
      CellDividersMechanicNode.UpdateDividers();
      Core.UIController.OnChange();
    }

    /// <summary>
    /// With shift, a newly added divider starts at MaxLives - 1 = 1 life; without shift, any stale
    /// lives entry is dropped so the divider is plain.
    /// </summary>
    private void ToggleBorder(int index, bool withShift = false)
    {
      if (_borderIndexes.Contains(index))
      {
        _borderIndexes.Remove(index);
      }
      else
      {
        _borderIndexes.Add(index);

        if (withShift) _bordersLives[index] = MaxLives - 1;
        else _bordersLives.Remove(index);
      }

      UpdateBorders();
    }

    /// <summary>
    /// Every view is despawned and respawned, so a changed lives value also changes the prefab.
    /// </summary>
    private void UpdateBorders()
    {
      for (var i = 0; i < 4; i++)
      {
        if (!_borders.ContainsKey(i)) continue;

        Core.Pool.Despawn(_borders[i]);
        _borders.Remove(i);
      }

      foreach (var i in _borderIndexes)
      {
        if (_borders.ContainsKey(i)) continue;
        AddBorderObject(i);
      }
    }

    /// <summary>
    /// Applies |valueArg| single steps of +1 or -1. Upward: absent → lives 0 → 1 → 2 → plain, and a
    /// plain divider stays plain. Downward: plain → 2 → 1 → 0 → removed, and an absent divider
    /// stays absent. For example, valueArg = -2 on a divider with 1 life gives 0, then removes it.
    /// </summary>
    public void IncBorderIndex(int borderIndex, int valueArg)
    {
      const int max = MaxLives;

      // Mathf.Sign returns a float ±1; the loop casts it to the per-step delta.
      var sign = Mathf.Sign(valueArg);
      for (var i = 0; i < Math.Abs(valueArg); i++)
      {
        int value = (int) sign;
        if (value > 0)
        {
          if (!_borderIndexes.Contains(borderIndex))
          {
            _borderIndexes.Add(borderIndex);
            _bordersLives[borderIndex] = 0;
          }
          else if (_bordersLives.ContainsKey(borderIndex))
          {
            if (_bordersLives[borderIndex] == max)
            {
              _bordersLives.Remove(borderIndex);
              MonoBehaviour.print("REMOVE");
            }
            else
              _bordersLives[borderIndex] = Mathf.Clamp(_bordersLives[borderIndex] + value, 0, max);
          }
        }
        else
        {
          if (!_borderIndexes.Contains(borderIndex)) continue;

          if (!_bordersLives.ContainsKey(borderIndex)) _bordersLives[borderIndex] = max;
          else if (_bordersLives[borderIndex] == 0)
          {
            _borderIndexes.Remove(borderIndex);
            _bordersLives.Remove(borderIndex);
          }
          else
            _bordersLives[borderIndex] = Mathf.Clamp(_bordersLives[borderIndex] + value, 0, max);
        }
      }
      

      UpdateBorders();
    }

    public void Clear()
    {
      _borderIndexes.Clear();
      _bordersLives.Clear();
      UpdateBorders();
    }

    /// <summary>
    /// Writes nothing when no divider exists, so the mechArgs entry stays absent. Border keys hold
    /// their own index as the value; only the key's presence matters when loading.
    /// </summary>
    public void SetArgs(JsonArgs args)
    {
      if (_borderIndexes.IsEmpty()) return;

      var set = new Dictionary<string, int>();

      foreach (var i in _borderIndexes)
      {
        set.Add("border_" + i, i);
      }

      foreach (var pair in _bordersLives)
      {
        set.Add("lifeOf_" + pair.Key, pair.Value);
      }

      args.mechArgs[MechanicKey] = set;
    }

    /// <summary>
    /// Data in args.ints is applied first, then the mechArgs entry. Both add to the current state
    /// rather than replace it.
    /// </summary>
    public void LoadArgs(JsonArgs args)
    {
      var intsSrc = args.ints;

      if (!intsSrc.IsEmpty()) LoadInts(intsSrc);

      // TryGetValue sets intsSrc to null when the key is missing, so the null check skips loading.
      args.mechArgs.TryGetValue(MechanicKey, out intsSrc);
      if (intsSrc != null) LoadInts(intsSrc);
    }

    private void LoadInts(Dictionary<string, int> intsSrc)
    {
      for (var i = 0; i < 4; i++)
      {
        if (intsSrc.ContainsKey("border_" + i)) _borderIndexes.Add(i);
        var liveKey = "lifeOf_" + i;
        if (intsSrc.ContainsKey(liveKey))
        {
          _bordersLives[i] = intsSrc[liveKey];
        }

        UpdateBorders();
      }
    }

    /// <summary>
    /// Only wooden dividers react. A divider at 0 lives is removed; otherwise it loses one life.
    /// For example, 1 life becomes 0 on one pop and is removed on a later pop.
    /// </summary>
    public void DecreaseBorderLifeByIndex_OnPop(int key, M3Core.PopContext popContext)
    {
      if (!_bordersLives.ContainsKey(key)) return;
      if (_lastPopContext == popContext)
      {
        return;
      }

      if (_bordersLives[key] == 0)
      {
        RemoveByIndex(key);
        CellDividersMechanicNode.UpdateDividers();

      }
      else
        MonoBehaviour.print("new border live value: " +
              (_bordersLives[key] = Mathf.Clamp(_bordersLives[key] - 1, 0, MaxLives)));

      UpdateBorders();
      _lastPopContext = popContext;

    }

    /// <summary>
    /// Changes only divider 0, and only if it is wooden.
    /// </summary>
    public override void OnShiftPlus()
    {
      MonoBehaviour.print("++");
      if (!_bordersLives.ContainsKey(0)) return;
      _bordersLives[0] = Mathf.Clamp(_bordersLives[0] + 1, 0, MaxLives);
      UpdateBorders();
    }

    public override void OnShiftMinus()
    {
      if (!_bordersLives.ContainsKey(0)) return;
      _bordersLives[0] = Mathf.Clamp(_bordersLives[0] - 1, 0, MaxLives);
      UpdateBorders();
    }

    /// <summary>
    /// Array.IndexOf gives -1 when p1 is not one of the four neighbours, and -1 is never in the
    /// set, so the result is false.
    /// </summary>
    public bool HasBorderWith(RectPoint p1)
    {
      var direction = p1 - Cell.Point;
      var index = Array.IndexOf(CellController.BorderDirections, direction);
      return _borderIndexes.Contains(index);
    }

    public int GetBorderWith(RectPoint p1)
    {
      var direction = p1 - Cell.Point;
      var index = Array.IndexOf(CellController.BorderDirections, direction);
      return _borderIndexes.Contains(index) ? index : -1;
    }

    /// <summary>
    /// Returns -1 when there is no divider toward p1, -2 when the divider is plain, and otherwise
    /// its lives.
    /// </summary>
    public int GetBorderLivesWith(RectPoint p1)
    {
      var borderIndex = GetBorderWith(p1);
      if (borderIndex < 0) return -1;
      if (!_bordersLives.ContainsKey(borderIndex)) return -2;
      int ret;
      _bordersLives.TryGetValue(borderIndex, out ret);
      return ret;
    }

    public bool HasBorderWithDirection(RectPoint direction)
    {
      var index = Array.IndexOf(CellController.BorderDirections, direction);
      return _borderIndexes.Contains(index);
    }

    public void RemoveBorder(RectPoint direction)
    {
      var borderIndex = Array.IndexOf(CellController.BorderDirections, direction);
      RemoveByIndex(borderIndex);
    }

    private void RemoveByIndex(int borderIndex)
    {
      MonoBehaviour.print("remove border by Index " +borderIndex);
      _borderIndexes.Remove(borderIndex);
      UpdateBorders();
    }

    /// <summary>
    /// Turns every divider and its lives one step: index i moves to (i+1)%4, so {0, 3} becomes {1,
    /// 0}. Returns false when there is nothing to rotate.
    /// </summary>
    public bool Rotate()
    {
      if (_borderIndexes.IsEmpty()) return false;
      var temp = _borderIndexes.ToList();
      for (int index = 0; index < temp.Count; index++)
      {
        temp[index] = (temp[index] + 1) % 4;
      }
      _borderIndexes = new HashSet<int>(temp);
      var livesDict2 = new Dictionary<int, int>();
      foreach (var pair in _bordersLives)
      {
        livesDict2.Add( (pair.Key + 1) % 4, pair.Value);
      }
      _bordersLives.Clear();
      _bordersLives.AddRange(livesDict2);
      
      UpdateBorders();
      return true;
    }

    /// <summary>
    /// Picks the plain prefab, or the wooden prefab matching the divider's lives. The view is
    /// turned -90° per index, and for indexes 1 and 2 the shadow is flipped (y scale -1) and moved
    /// from y -34 to y 36.
    /// </summary>
    private void AddBorderObject(int i)
    {
      var source = CellDividersMechanicNode.Instance.Border;

      if (_bordersLives.ContainsKey(i))
      {
        source = CellDividersMechanicNode.Instance.WoodBorders[_bordersLives[i]];
      }
      var transform = Core.Pool.Spawn(source);
      transform.parent = Cell.transform;
      transform.ResetScale();
      transform.localPosition = new Vector3(0, 0, -.2f);

      transform.SetRotationZ(-90 * i);

      var dy = -34;
      float dDirY = 1;

      if (i == 1 || i == 2)
      {
        dy = 36;
        dDirY = -1;
      }

      var rotShift = transform.Find("Center/New/Divider").GetComponent<tk2dBaseSprite>();
      var shadowShift = transform.Find("Center/New/Shadow").GetComponent<tk2dBaseSprite>();

     // The shadow copies the divider sprite's scale, with only y replaced by the flip sign.
     var mulScale= rotShift.scale;
     mulScale.y = dDirY;
     shadowShift.scale = mulScale;
     var localPos = shadowShift.transform.localPosition;
    localPos.y = dy;
      shadowShift.transform.localPosition = localPos;

      _borders.Add(i, transform);
    }
  }
}
