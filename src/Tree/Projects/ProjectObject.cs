/*
 * Asset type describing a project. It holds a name, required blackies, art and tech, a duration in
 * hours, and coin, hint and experience rewards. It can be created from the editor's Projects asset
 * menu.
 */
using UnityEngine;

namespace Tree.Projects {
  [CreateAssetMenu(fileName = "New Project", menuName = "Projects")]
  public class ProjectObject: ScriptableObject {
    /// <summary>
    /// This field hides the inherited Object.name, so code that reads name through a ProjectObject
    /// reference gets this string, not the asset's name.
    /// </summary>
    public string name;
    public int blackiesRequired;
    public int artRequired;
    public int techRequired;
    public int durationHours;
    public int rewardCoins;
    public int rewardHints;
    public int rewardExp;
  }
}
