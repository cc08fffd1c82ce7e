/*
 * Holds a list of prefab transforms and looks one up by exact name match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tree.Nodes.Quests {
  public class AbstractQuestNode : MonoBehaviour {
    public List<Transform> Prefabs;

    /// <summary>
    /// Returns the first Transform whose name matches exactly. Enumerable.First throws
    /// InvalidOperationException when no Transform's name matches.
    /// </summary>
    public Transform FindByName(string prefabName) {
      return Prefabs.First(tr => tr.name.Equals(prefabName));
    }
  }
}
