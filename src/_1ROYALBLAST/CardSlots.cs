/*
 * Holds the card slots and whichever slot the player clicked last.
 */
using Items.Common;

namespace _1ROYALBLAST {
    public class CardSlots : ItemsController<CardSlot> {
        public CardSlot Selected { get; set; }
    }
}
