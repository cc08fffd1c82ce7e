/*
 * Scene singleton holding the cell, card and mark prefabs that GridBuilder instantiates.
 */
using Gamelogic.Extensions;

namespace _1ROYALBLAST {
    public class Prefabs : Singleton<Prefabs> {
        public UnityEngine.Transform cell;
        public Card card;
        public UnityEngine.Transform mark;
    }
}
