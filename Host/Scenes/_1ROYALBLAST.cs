// Scene "_1ROYALBLAST", the card mini-game: GridBuilder's 9x9 board over the screen-wide input, four card
// slots below it. Tap a slot, then the board, to place that card there; tap the board with no slot picked to trace a
// path from there to the top-right corner around the cells earlier paths went through.
using _1ROYALBLAST;
using MeldeFen.Match3;
using UnityEngine;
using RoyalPrefabs = _1ROYALBLAST.Prefabs;

namespace Host.Scenes
{
    public static class _1ROYALBLAST
    {
        public static void Build()
        {
            MiniGames.Stage();
            var prefabs = new GameObject("Prefabs").AddComponent<RoyalPrefabs>();
            prefabs.cell = MiniGames.Prefab<Transform>("Royal/Cell", go => go.AddComponent<CellController>().sprite = MiniGames.Sprite(go, "Cell"));
            prefabs.mark = MiniGames.Prefab<Transform>("Royal/Mark", go => MiniGames.Sprite(go, "Mark"));
            prefabs.card = MiniGames.Prefab<Card>("Royal/Card", go =>
            {
                var card = go.AddComponent<Card>();
                MiniGames.Sprite(go, "Card");
                foreach (var at in new[] { new Vector3(0, 40), new Vector3(40, 0), new Vector3(0, -40), new Vector3(-40, 0) })
                    card.dots.Add(MiniGames.Sprite(go.transform, "Dot", "Dot", at + Vector3.back * 0.1f).transform);
            });

            var builder = new GameObject("GridBuilder").AddComponent<GridBuilder>();
            MiniGames.ScreenInput(builder.gameObject);
            builder.cardSlots = ViewBuilder.Child(builder.transform, "CardSlots").AddComponent<CardSlots>();
            builder.cardSlots.transform.localPosition = new Vector3(0, -700, -5);
            builder.cardSlots.Spacing = 150;
            builder.cardSlots.Alignment = Items.Common.ItemsAlignment.Center;
            builder.cardSlots.Prefab = MiniGames.Prefab<CardSlot>("Royal/CardSlot", go =>
            {
                var slot = go.AddComponent<CardSlot>();
                MiniGames.Sprite(go, "Slot");
                slot.uiItem = go.AddComponent<tk2dUIItem>();
                go.AddComponent<BoxCollider2D>().size = new Vector2(130, 130);
                ViewBuilder.Child(go.transform, "Sprite");
                slot.selection = MiniGames.Sprite(go.transform, "selection", "Selection", Vector3.back * 2).transform;
                slot.selection.gameObject.SetActive(false);
            });
        }
    }
}
