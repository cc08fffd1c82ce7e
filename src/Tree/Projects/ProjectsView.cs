/*
 * A paged list of projects. InitContent sets the page controller to three pages and initialises
 * it. UpdatePage refills one page GameObject's ProjectItems with four entries. Every entry is
 * bound to the same public projectObject and to the blackie stored by Open.
 */
using Assets.Scripts.LevelsView;
using Items.Common;
using UnityEngine;
using System;
using Gamelogic.Extensions;
using TMPro;
using View;
using View.Challenge;

namespace Tree.Projects {
  public class ProjectsView : AbstractAnimatedView, ICustomItemHandler {
    public NewLevelsViewController controller;

    private int apparelIndex;
    BlackieInTreeController _blackie;
    public ProjectObject projectObject;

    public ProjectsView() : base() {
    }

    public void Open(BlackieInTreeController blackie)
    {
      _blackie = blackie;
      JustOpen();
    }

    protected override void InitContent()
    {
      // The page count is set before UpdatePages and Init, which run afterwards.
      controller.TotalPages = 3;
      controller.UpdatePages();
      controller.currentPageCenter = 0;
      controller.Init();
    }

    protected override void DoWhenClosed()
    {
    }

	  public void UpdatePage(GameObject page, int pageNumber)
	  {
      ProjectItems projectItems = page.GetComponentInChildren<ProjectItems>();

      projectItems.Clear();

      // Page n covers indices n*4 through n*4+3. For example, page 2 gives from = 8 and to = 12,
      // so it adds four items.
      int from = pageNumber*4;

      // The clamp keeps the upper bound from dropping below zero; for any page number of 0 or more
      // it leaves 4 + n*4 unchanged.
      int to = Mathf.Clamp(4 + pageNumber*4, 0, Int32.MaxValue);

      for (int i = from; i < to; i++)
      {
        var item = projectItems.AddOne();

        // Each item gets the same projectObject and blackie; only the index i differs between
        // items.
        item.Init(i, projectObject, _blackie);
      }
	  }
	}
}
