/*
 * Drives the tree's task panel. Open shows and shakes the panel, hides the tree UI, and tweens the
 * progress bar to the active room's completion. It fills the task list, sets up a one-time blackie
 * counter icon, and shows the blackie count. If no task could be listed, it may move the save to
 * the next tree and reload the tree scene. Close undoes the button subscriptions that Open adds
 * and gives control back to the tree view. AddBlackie uses the same empty-floor count as the task
 * list to place a new blackie in saved state and in the scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Fx;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using Tree.Code.Tasks;
using Tree.Tasks;
using View.Challenge;

namespace Tree
{
  public class TreeTasksView : SimpleView
  {
    public tk2dUIItem BgButton;
    public tk2dUIItem OkButton;
    public tk2dUIItem CloseButton;
    public TasksView TasksView;
    public tk2dUIProgressBar ProgressBar;
    public tk2dTextMesh ProgressText;
    public tk2dTextMesh BlackiesText;
    public Transform BlackiesCounter;
    public DialogBoxView DialogBox;

    /// <summary>
    /// Created on the first Open and reused afterwards, so reopening the panel does not add another
    /// icon under BlackiesCounter.
    /// </summary>
    private BlackieInTreeController _blkCounterIcon;

    public void Open()
    {
      gameObject.SetActive(true);
      Constants.ShakeScale(1f, transform);
      // Close removes these three handlers, so each Open should be matched by one Close to avoid
      // duplicate handlers.
      BgButton.OnClick += Close;
      OkButton.OnClick += Close;
      CloseButton.OnClick += Close;

      var room = Singleton<TreeView>.Instance.ActiveRoomHanlder;
      DOTween.To(value =>
      {
        ProgressBar.Value = value;
      }, ProgressBar.Value, room.GetCompletePercent(), 1);

      int[] percent = room.GetCompleteValues();
      ProgressText.text = string.Format("{0}/{1}", percent[0], percent[1]);

      var tree = State.StateHolder.Instance.Save.GetCurrentTreeState();
      var openFloorKeys = tree.GetOpenFloorKeys();

      Singleton<TreeView>.Instance.HideUI();

      PopulateTaskList();

      if (_blkCounterIcon == null)
      {
        var newBlk = Instantiate(Singleton<TreeView>.Instance.Blackie, BlackiesCounter, true);
        newBlk.HideUI();
        newBlk.transform.ResetLocal();
        newBlk.Cat.ResetPupils(Vector3.back);
        _blkCounterIcon = newBlk;
        _blkCounterIcon.CanSpeak = false;
        _blkCounterIcon.AllowAnyActions = false;
      }
      // The denominator is open floors plus one, kept between 1 and the tree's floor count: with 2
      // open floors on a 5-floor tree it reads "n/3".
      BlackiesText.text = string.Format("{0}/{1}", tree.Blackies.Count,
        Mathf.Clamp(openFloorKeys.Count + 1, 1, RoomHanlder.CurrentTree.FLOORS.Length));

      // An empty list means no thing to fix, no free floor and no quest. The checks below read
      // CurrentTree before any fade callback runs, so at most one of them matches.
      if (TasksView.Items.Count == 0)
      {
        int readyTrees = TreeController.TreesReadyCount;
        if (State.StateHolder.Instance.Save.CurrentTree == 0 && TreeController.IsReadyToStartTree2() && !TreeController.FROM_OTHER_TREE)
          Fader.Instance.FadeIn(() =>
          {
            // From tree 0 this gives 1; the modulo wraps values back into 0..2.
            State.StateHolder.Instance.Save.CurrentTree = (State.StateHolder.Instance.Save.CurrentTree + 1) % 3;
            StateHolder.Instance.SaveGame();
            UnityEngine.SceneManagement.SceneManager.LoadScene("TreeScene");
            Fader.Instance.FadeOut();
          });

        if (State.StateHolder.Instance.Save.CurrentTree == 1 && TreeController.IsReadyToStartTree3() && !TreeController.FROM_OTHER_TREE)
          Fader.Instance.FadeIn(() =>
          {
            State.StateHolder.Instance.Save.CurrentTree = (State.StateHolder.Instance.Save.CurrentTree + 1) % 3;
            StateHolder.Instance.SaveGame();
            UnityEngine.SceneManagement.SceneManager.LoadScene("TreeScene");
            Fader.Instance.FadeOut();
          });

        if (State.StateHolder.Instance.Save.CurrentTree == 2 && TreeController.IsReadyToStartTree4() && !TreeController.FROM_OTHER_TREE)
          Fader.Instance.FadeIn(() =>
          {
            State.StateHolder.Instance.Save.CurrentTree = State.StateHolder.Instance.Save.CurrentTree + 1;
            StateHolder.Instance.SaveGame();
          UnityEngine.SceneManagement.SceneManager.LoadScene("TreeScene");
            Fader.Instance.FadeOut();
          });

        if (State.StateHolder.Instance.Save.CurrentTree == 3 && TreeController.IsReadyToStartTree5() && !TreeController.FROM_OTHER_TREE)
          Fader.Instance.FadeIn(() =>
          {
            State.StateHolder.Instance.Save.CurrentTree = State.StateHolder.Instance.Save.CurrentTree + 1;
            StateHolder.Instance.SaveGame();
  UnityEngine.SceneManagement.SceneManager.LoadScene("TreeScene");
            Fader.Instance.FadeOut();
          });
      }
    }

    /// <summary>
    /// Each Open rebuilds the list from scratch and keeps at most two entries. The first thing to
    /// fix comes first, then a blackie invitation for the first empty floor, then the first undone
    /// available quest, then the second thing to fix. Each later step runs only while fewer than
    /// two items are listed.
    /// </summary>
    public void PopulateTaskList()
    {
      int roomKey = RoomHanlder.GetActiveIndex();
      var room = Singleton<TreeView>.Instance.ActiveRoomHanlder;
      var tree = State.StateHolder.Instance.Save.GetCurrentTreeState();
      // The number of floors above the active room index, passed to each fix-thing task.
      int blackiesToGo = RoomHanlder.CurrentTree.FLOORS.Length - roomKey;

      var newThings = room.GetNextThingIndex2(); 

      var emptyFloor = GetEmtpyFloors(tree);

      TasksView.Clear();
      if (newThings.Count > 0)
      {
        var item = TasksView.AddOne();
        item.InitFixThing(blackiesToGo, newThings[0]);
      }

      if (TasksView.Items.Count < 2 && emptyFloor > 0)
      {
        TaskView invBlack = TasksView.AddOne();
        invBlack.InitInviteBlackie(tree.GetEmptyFloorKeys()[0]);
      }

      if (TasksView.Items.Count < 2)
      {
        // "NewYear" is added to the known quests, and Union drops it if it is already there. Only
        // the first quest that is not done and is available is added.
        var quests = Tasks.Quests.KnownQuests.Union(new []{ "NewYear"});
        foreach (var knownQuest in quests)
        {
          if(!Tasks.Quests.IsQuestDone(knownQuest) && Tasks.Quests.IsQuestAvailable(knownQuest))
          {
            var task = TasksView.AddOne();
            task.InitQuest(knownQuest);
            break;
          }
        }
      }

      if (newThings.Count > 1 && TasksView.Items.Count < 2)
      {
        var item = TasksView.AddOne();
        item.InitFixThing(blackiesToGo, newThings[1]);
      }

    }

    public void AddBlackie()
    {
      var tree = State.StateHolder.Instance.Save.GetCurrentTreeState();
      int emptyFloor = GetEmtpyFloors(tree);
      print("Empty floors: " + emptyFloor);
      // If there are no empty floors, nothing changes. Otherwise the blackie goes to the first
      // empty floor key, is saved, and is then added to the view.
      if (emptyFloor > 0)
      {
        var key = tree.GetEmptyFloorKeys()[0];
        print("EMPTY " + key);
        var newB = new BlackieInTreeJson
        {
          RoomKey = key,
          PupilsIndex = GetNewPupilsIndex(),
          ApparelIndex = GetNewApparelIndex()
        };
        tree.Blackies.Add(newB);
        StateHolder.Instance.SaveGame();
        Singleton<TreeView>.Instance.AddByJson(newB);
      }
    }

    /// <summary>
    /// Open floors minus (blackies minus one), clamped to 0..(floors minus blackies). Example: 3
    /// open floors, 2 blackies, 5 floors gives 3-1=2, and the cap is 3, so the result is 2.
    /// </summary>
    private static int GetEmtpyFloors(JsonTreeState tree)
    {
      return Mathf.Clamp(tree.GetOpenFloorKeys().Count - (tree.Blackies.Count - 1), 0, RoomHanlder.CurrentTree.FLOORS.Length - tree.Blackies.Count);
    }

    private static int GetNewPupilsIndex()
    {
      // While the view has at most 3 blackies the index is fixed: the count minus one, clamped to
      // the pupils array, so a count of 2 gives 1. Above 3 it is random, with the upper bound
      // excluded.
      var usedCount = Singleton<TreeView>.Instance.Blackies.Count;
      int def = Mathf.Clamp(usedCount - 1, 0, BlackieInTreeController.pupils.Length - 1);
      int pupilsIndex = usedCount <= 3 ? def : UnityEngine.Random.Range(0, BlackieInTreeController.pupils.Length);
      return pupilsIndex;
    }
    

    private static int GetNewApparelIndex()
    {
      return RoomHanlder.CurrentTree.GetNewApparelIndex();
    }

    public override void Close()
    {
      BgButton.OnClick -= Close;
      OkButton.OnClick -= Close;
      CloseButton.OnClick -= Close;

      Constants.ShowCloseAnimation(new List<AnimationBundle>
        {
          new FadeInAnimationBundle {Transform = transform},
          new ScaleAnimationBundle {Transform = transform, Scale = 0.8f}
        },
        () =>
        {
          // The panel is deactivated only after the 0.45-second close animation, while the tree UI
          // and task notification below update at once.
          gameObject.SetActive(false);
        },
        0.45f);

      Singleton<TreeView>.Instance.ShowUI();
      Singleton<TreeView>.Instance.UpdateTaskNotification();

    }
  }
}
