/*
 * On Click, opens the shared project view for the project held by the projects view, with isDone
 * set to true so that OK finishes it for the linked blackie.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace Tree.Projects {
  public class ProjectIsFinishedController : MonoBehaviour {
    public BlackieInTreeController blackie;

    public void Click()
    {
      Singleton<TreeView>.Instance.ProjectView.Open(Singleton<TreeView>.Instance.ProjectsView.projectObject, blackie, true);  
    }
  }
}
