/*
 * Shows one project's name, and on OK either assigns that project to the stored
 * BlackieInTreeController or finishes it. The isDone flag given to Open chooses which. InitContent
 * reads _project, and only Open sets it.
 */
using Assets.Scripts.LevelsView;
using Items.Common;
using UnityEngine;
using Gamelogic.Extensions;
using TMPro;
using Tree.Projects;
using View;
using View.Challenge;

namespace Tree.Profile {
  public class ProjectView : AbstractAnimatedView {
    ProjectObject _project;
    public TextMeshPro projectName;
    BlackieInTreeController _blackie;
    bool _isDone;

    public ProjectView() : base() {
    }

    /// <summary>
    /// isDone defaults to false, so callers that leave it out get the assign path on OK rather than
    /// the finish path.
    /// </summary>
    public void Open(ProjectObject projectObject, BlackieInTreeController blackie, bool isDone = false)
    {
      _blackie = blackie;
      _project = projectObject;
      _isDone = isDone;
      JustOpen();
    }

    protected override void InitContent()
    {
      projectName.text = _project.name;
    }

    protected override void OkButtonClick()
    {
      // The base OK handling runs first, and only then is the project assigned or finished.
      base.OkButtonClick();

      if (!_isDone)
      {
        _blackie.AssignProject(_project);
      }
      else
      {
        _blackie.FinishProject(_project);
      }
    }
  }
}
