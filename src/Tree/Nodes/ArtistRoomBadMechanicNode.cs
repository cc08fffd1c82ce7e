/*
 * Adds no members; Instance finds or loads it under the name ArtistRoomBadMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes {
  public class ArtistRoomBadMechanicNode : AbstractTreeNode<ArtistRoomBadMechanicNode> {}
}
