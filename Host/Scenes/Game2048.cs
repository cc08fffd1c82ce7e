// Scene "2048", the tile-merging mini-game: Grid2048's 4x4 board swiped on the background, the rules view,
// the moves, the reward track and the message view for game over; and the title's launcher button (AddLauncher).
using _2048;
using Assets.Scripts.View;
using Fx;
using PathologicalGames;
using TMPro;
using UnityEngine;
using View.Challenge;
using View.MonoView;

namespace Host.Scenes
{
    /// <summary>
    /// Builds the 2048 mini-game scene in code. MiniGames.Stage sets the stage first, then prefabs
    /// for cells, tokens and reward-track items are registered and handed to Grid2048 and
    /// ViewHandler2048. A background object's SwipeHandler passes swipes to the grid, so the host's
    /// swipe command moves the tiles. On each view the fields set by hand come before
    /// ViewBuilder.Fill, and the sprites that need Fill's children come after it. AddLauncher is
    /// separate: the title scene calls it to make the launcher button.
    /// </summary>
    public static class Game2048
    {
        /// <summary>
        /// Program.Start registers the scene under this constant instead of the class name.
        /// </summary>
        public const string Name = "2048";

        // The reward for each value reached, 1 to 8.
        static readonly int[] RewardHints = { 1, 2, 3, 4, 5, 6, 8, 10 };

        public static void Build()
        {
            MiniGames.Stage();
            // Each prefab is registered under its path and its component is returned, ready to be
            // used as a template.
            var cell = MiniGames.Prefab<Transform>("2048/Cell", go => MiniGames.Sprite(go.AddComponent<Cell2048>().gameObject, "Cell"));
            var token = MiniGames.Prefab<Token2048>("2048/Token", go =>
            {
                var t = go.AddComponent<Token2048>();
                t.sprite = MiniGames.Sprite(go, "1");
                t.textMesh = ViewBuilder.Child(go.transform, "Text").AddComponent<TextMeshPro>();
            });
            var item = MiniGames.Prefab<ProgressionItem>("2048/ProgressionItem", go =>
            {
                var p = go.AddComponent<ProgressionItem>();
                // Fill must run first: the next three lines read p.sprite, p.fg and p.fairyDust
                // from it.
                ViewBuilder.Fill(p);
                MiniGames.Sprite(p.sprite.gameObject, "1");
                MiniGames.Sprite(p.fg, "Lock");
                MiniGames.Sprite(p.fairyDust.gameObject, "FairyDust").gameObject.SetActive(false);
            });

            var grid = new GameObject("Grid2048").AddComponent<Grid2048>();
            // Both prefabs are set before Fill, so Fill has no need to make them.
            grid.cellPrefab = cell;
            grid.tokenPrefab = token;
            ViewBuilder.Fill(grid);

            var background = new GameObject("Background");
            background.transform.localPosition = new Vector3(0, 0, 10);
            var swipes = background.AddComponent<SwipeHandler>();
            // The background's touch item is what receives the drag, so swipes anywhere on screen
            // reach the grid.
            swipes.uiItem = MiniGames.ScreenInput(background);
            (swipes.onSwipeX = new VectorEvent()).AddListener(grid.SwipeX);
            (swipes.onSwipeY = new VectorEvent()).AddListener(grid.SwipeY);

            var view = new GameObject("View2048").AddComponent<ViewHandler2048>();
            view.progressionItems = ViewBuilder.Child(view.transform, "progressionItems").AddComponent<ProgressionItems>();
            view.progressionItems.Prefab = item;
            view.progressionItems.Spacing = 120;
            view.progressionItems.transform.localPosition = new Vector3(-420, 600, 0);
            view.rewards = new Reward2048Object[RewardHints.Length];
            // Value i+1 gives RewardHints[i] hints: for example, i = 6 makes "Reward7", worth 8
            // hints.
            for (int i = 0; i < RewardHints.Length; i++)
                view.rewards[i] = new Reward2048Object { type = RewardType.Hints, amount = RewardHints[i], name = "Reward" + (i + 1) };
            ViewBuilder.Fill(view);
            // The close button comes from Fill, so its sprite can only be set after it.
            MiniGames.Sprite(view.closeButton.gameObject, "Close");

            var rules = new GameObject("Rules2048View").AddComponent<Rules2048View>();
            ViewBuilder.Fill(rules);
            ViewBuilder.Child(rules.transform, "Text").AddComponent<TextMeshPro>().text =
                "Swipe to slide the tiles; two equal tiles join into the next one. Every swipe costs a move.";

            // The resource emitter with its icons and the shared pool its flying icons come from.
            var emitter = new GameObject("ResourceEmitterView").AddComponent<ResourceEmitterView>();
            emitter.CoinSprite = MiniGames.Prefab<tk2dSprite>("2048/Coins", go => MiniGames.Sprite(go, "Coins"));
            emitter.HintSprite = MiniGames.Prefab<tk2dSprite>("2048/Hints", go => MiniGames.Sprite(go, "Hints"));
            ViewBuilder.Fill(emitter);
            // The flying icons are spawned from this pool.
            new GameObject("SharedPool").AddComponent<SharedPool>().Pool = new GameObject("Pool").AddComponent<SpawnPool>();
            Driver.RegisterPrefab("FloatingText", go => go.AddComponent<tk2dTextMesh>());

            // Built hidden; the game shows it at game over.
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
        }

        // The title's launcher (TreeScene): it adds its button to the challenge row when the 2048 rules hold.
        public static void AddLauncher()
        {
            new GameObject("Launcher2048").AddComponent<Launcher2048>().button = MiniGames.Prefab<ChallengeButton>("2048/Button2048", go =>
            {
                var button = go.AddComponent<ChallengeButton>();
                button.uiItem = go.AddComponent<tk2dUIItem>();
                MiniGames.Sprite(go, "Button2048");
                go.AddComponent<tk2dTextMesh>().text = "2048";
            });
        }
    }
}
