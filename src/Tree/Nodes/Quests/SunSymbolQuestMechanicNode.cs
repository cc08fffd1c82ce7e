/*
 * Empty subclass that passes its own type as the generic argument of AbstractQuestMechanicNode.
 */
using UnityEngine;

namespace Tree.Nodes.Quests {
  public class SunSymbolQuestMechanicNode : AbstractQuestMechanicNode<SunSymbolQuestMechanicNode> {}
}
