/*
 * Adds no members; Instance finds or loads it under the name LibraryBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class LibraryBadMechanicNode : AbstractTreeNode<LibraryBadMechanicNode> {}
}
