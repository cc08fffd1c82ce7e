/*
 * Runs the 2048 mini-game's screen chrome: the reward progression strip, the move counter, and the
 * exits that grant a reward and return to the tree scene. It listens to Grid2048's static
 * game-over and move-done events while enabled. Both game over and the close button open a message
 * whose confirm action is GetRewardAndReturnToTree. That method uses ProgressionItem.HighestValue,
 * which Start initialises to 2.
 */
using Analytics;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using Tree;
using TMPro;
using UnityEngine;
using View.MonoView;

namespace _2048
{
    public class ViewHandler2048 : MonoBehaviour
    {
        public tk2dUIItem closeButton;
        public ProgressionItems progressionItems;
        /// <summary>
        /// Indexed by progression value minus one, so it needs at least eight entries for Start.
        /// </summary>
        public Reward2048Object[] rewards;
        public TextMeshPro movesText;

        private void OnEnable()
        {
            closeButton.OnClick += Close;
            Grid2048.GameOverEvent += GameOver;
            Grid2048.MoveDoneEvent += MoveDone;
        }

        private void OnDisable()
        {
            closeButton.OnClick -= Close;
            Grid2048.GameOverEvent -= GameOver;
            Grid2048.MoveDoneEvent -= MoveDone;
        }

        private void MoveDone(int moves)
        {
            movesText.text = moves.ToString();
        }

        /// <summary>
        /// Builds eight progression items with values 1..8, each showing rewards[i]'s amount and a
        /// half-scale copy of its prefab. Only the first two start active.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < 8; i++)
            {
                var progressionItem = progressionItems.AddOne();

                if (i <= 1)
                {
                    progressionItem.SetActive();
                }

                progressionItem.Value = i + 1;

                var reward = rewards[i];
                progressionItem.amountText.text = reward.amount.ToString();
                var prefab = reward.GetPrefabByType();
                var rewardGo = Instantiate(prefab, progressionItem.rewardSprite.transform);
                rewardGo.scale = Vector3.one / 2;
                rewardGo.transform.ResetLocalPosition();
            }

            // Matches the two items activated above, so an immediate exit pays rewards[1].
            ProgressionItem.HighestValue = 2;
        }

        private void GameOver()
        {
            // The single button has no text set and grants the reward. DoButton1OnClose is set on
            // this message.
            MessageViewHandler.Instance.Open(new MessageViewParams
            {
                Text = I2.Loc.LocalizationManager.GetTranslation("Sweets/game_over"),
                Values = new[]
                {
                    new ButtonValues
                    {
                        action = GetRewardAndReturnToTree
                    }
                },
                DoButton1OnClose = true
            });
        }

        /// <summary>
        /// Asks for confirmation. The second button's empty action simply dismisses the message and
        /// leaves the game running.
        /// </summary>
        private void Close()
        {
            MessageViewHandler.Instance.Open(new MessageViewParams
            {
                Text = I2.Loc.LocalizationManager.GetTranslation("Sweets/finish_game"),
                Values = new[]
                {
                    new ButtonValues
                    {
                        action = GetRewardAndReturnToTree
                    },
                    new ButtonValues
                    {
                        text = I2.Loc.LocalizationManager.GetTranslation("no"),
                        action = () => { }
                    }
                }
            });
        }

        /// <summary>
        /// Picks the reward for the highest reached value: HighestValue 5 gives rewards[4]. Coins
        /// go to the save's coin total and any other type goes to hints. After saving and logging
        /// the value to analytics, it plays the resource fly-out and loads the tree scene when that
        /// finishes.
        /// </summary>
        private void GetRewardAndReturnToTree()
        {
            var reward = rewards[ProgressionItem.HighestValue - 1];
            var amount = reward.amount;
            var type = reward.type.ToString();

            // The reward is added and saved before the emit animation, so the grant is stored
            // before the scene load in its callback.
            if (reward.type == RewardType.Coins)
            {
                AbstractLazySingleton<StateHolder>.Instance.Save.coins += amount;
            }
            else
            {
                AbstractLazySingleton<StateHolder>.Instance.Save.AddHints(amount);
            }
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();

            GATracker.Instance.LogEvent("MiniGame", "2048", AbstractLazySingleton<StateHolder>.Instance.Save.GetLevelLabel(), ProgressionItem.HighestValue);

            // Flies the resources from (0, 0) to (800, -400) at depth -10. The scene change waits
            // for the animation callback.
            ResourceEmitterView.Instance.EmitResources(new Vector3(0, 0, -10), new Vector3(800, -400, -10), type, amount, callback: () =>
             {
                 TreeView.LoadScene("TreeScene");
             });
        }

        /// <summary>
        /// Editor-only shortcut: pressing O triggers game over without playing.
        /// </summary>
        private void Update()
        {
            if (Application.isEditor && Input.GetKeyDown(KeyCode.O))
            {
                GameOver();
            }
        }
    }
}
