/*
 * Adds no members; Instance finds or loads it under the name ArtistRoomGoodMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ArtistRoomGoodMechanicNode : AbstractTreeNode<ArtistRoomGoodMechanicNode> {}
}
