/*
 * Adds no members; Instance finds or loads it under the name EntranceGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class EntranceGoodMechanicNode : AbstractTreeNode<EntranceGoodMechanicNode> {}
}
