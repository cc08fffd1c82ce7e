/*
 * Adds no members; Instance finds or loads it under the name MuseumGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Tree5 {
  public class MuseumGoodMechanicNode : AbstractTreeNode<MuseumGoodMechanicNode> {}
}
