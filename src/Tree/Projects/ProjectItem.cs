/*
 * A list entry that shows a project's name. When its tk2dUIItem is clicked, it closes the projects
 * list and opens the detail view for its project and blackie. The handler is attached in OnEnable
 * and detached in OnDisable, so only enabled items react and re-enabling does not subscribe twice.
 * Init must run before any click, because Click passes on the fields that Init sets.
 */
using Assets.Scripts.LevelsView;
using Items.Common;
using UnityEngine;
using Gamelogic.Extensions;
using TMPro;

namespace Tree.Projects {
  public class ProjectItem : ItemController {
    public tk2dUIItem uiItem;
    public Transform apparelRoot;
    public GameObject lockObject;
    public TextMeshPro lockText;
    public TextMeshPro text;

    private int apparelIndex;
    private ProjectObject _projectObject;
    BlackieInTreeController _blackie;

	  void OnEnable()
	  {
      uiItem.OnClick += Click;
	  }

	  void OnDisable()
	  {
      uiItem.OnClick -= Click;
	  }

	  void Click()
	  {
      // The list is closed before the detail view opens, so the two are not shown together.
      Singleton<TreeView>.Instance.ProjectsView.Close();
      Singleton<TreeView>.Instance.ProjectView.Open(_projectObject, _blackie);
	  }

    public void Init(int i, ProjectObject projectObject, BlackieInTreeController blackie)
    {
      _blackie = blackie;
      _projectObject = projectObject;
      text.text = projectObject.name;
    }
  }
}
