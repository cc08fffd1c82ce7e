/*
 * Static object fields of M3UIView act as names that binding path expressions point at, as in ()
 * => M3UIView.Enemies. The other classes are plain item models pairing a title with callbacks for
 * plus/minus rows, buttons, mechanics with a removable value list, and less/more steppers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

public class M3UIView
{
  public static object PlusW;
  public static object MinusW;
  public static object PlusH;
  public static object MinusH;
  public static object Items;
  public static object TopItems;
  public static object RightItems;
  public static object UpItems;
  public static object BoardItems; 
  public static object Mechanics;
  public static object IsSaveVisible;
  public static object Save;
  public static object Restart;
  public static object Exit;
  public static object Zen;
  public static object ToggleSound;
  public static object ToggleEast;
  public static object SoundText;
  public static object Targets;
  public static object Enemies;
}

/// <summary>
/// UsedImplicitly tells JetBrains analyzers these members are used without direct references, so
/// they are not flagged as unused.
/// </summary>
[UsedImplicitly]
public class M3UIViewItem
{
  [UsedImplicitly]
  public string Title;
  [UsedImplicitly]
  public Action OnPlus;
  [UsedImplicitly]
  public Action OnMinus;
}

[UsedImplicitly]
public class M3UIButtonViewItem
{
  [UsedImplicitly]
  public string Title;
  [UsedImplicitly]
  public Action OnClick;
}

[UsedImplicitly]
public class M3UIMechanicViewItem
{
  public string Title;
  public string Sprite;
  public List<M3UIValueItem> Items;
  public Action Remove;
}

public class M3UIValueItem
{
  public string Title;
  public int Value;
  public Action OnLess;
  public Action OnMore;
}
