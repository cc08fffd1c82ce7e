/*
 * A selectable slot holding one card. Clicking a slot clears the highlight on every slot of its
 * CardSlots owner, highlights this slot and makes it the owner's Selected slot. The two-argument
 * Init must run before any click, because Click reads the owner that Init stores.
 */
using Gamelogic.Extensions;
using Items.Common;

namespace _1ROYALBLAST {
    public class CardSlot : ItemController {
        public Card CardRef { get; private set; }

        public tk2dUIItem uiItem;

        public UnityEngine.Transform selection;

        private Card cardObj;

        private CardSlots cardSlots;

        private void OnEnable() {
            uiItem.OnClick += Click;
        }

        private void OnDisable() {
            uiItem.OnClick -= Click;
        }

        private void Click() {
            cardSlots.Items.ForEach(slot => { slot.SetActive(false); });
            SetActive(true);
            cardSlots.Selected = this;
        }

        private void SetActive(bool isActive) {
            selection.gameObject.SetActive(isActive);
        }

        public void Init(CardSlots slots, Card card) {
            cardSlots = slots;
            Init(card);
        }

        /// <summary>
        /// Keeps the given card as CardRef and shows a copy of it under the child named Sprite, at
        /// local origin with z set to -1; Clear later destroys that copy.
        /// </summary>
        public void Init(Card card) {
            CardRef = card;
            cardObj = Instantiate(card, transform.Find("Sprite"));
            cardObj.transform.ResetLocalPosition();
            cardObj.transform.SetLocalZ(-1f);
        }

        public void Clear() {
            SetActive(false);
            CardRef = null;
            Destroy(cardObj.gameObject);
        }
    }
}
