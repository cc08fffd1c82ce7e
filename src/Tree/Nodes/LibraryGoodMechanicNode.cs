/*
 * Adds no members; Instance finds or loads it under the name LibraryGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class LibraryGoodMechanicNode : AbstractTreeNode<LibraryGoodMechanicNode> {}
}
