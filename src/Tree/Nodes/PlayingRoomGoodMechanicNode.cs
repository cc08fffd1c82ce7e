/*
 * Adds no members; Instance finds or loads it under the name PlayingRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class PlayingRoomGoodMechanicNode : AbstractTreeNode<PlayingRoomGoodMechanicNode> {}
}
