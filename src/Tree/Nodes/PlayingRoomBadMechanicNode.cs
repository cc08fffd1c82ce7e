/*
 * Adds no members; Instance finds or loads it under the name PlayingRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class PlayingRoomBadMechanicNode : AbstractTreeNode<PlayingRoomBadMechanicNode> {}
}
