/*
 * Adds no members; Instance finds or loads it under the name MuseumBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MuseumBadMechanicNode : AbstractTreeNode<MuseumBadMechanicNode> {}
}
