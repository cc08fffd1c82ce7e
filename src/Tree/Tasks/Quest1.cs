/*
 * Defines the ForestDay quest as one static QuestDef of six steps, all set in the kitchen. The
 * last four steps carry Actions keyed 0 and 1, whose callbacks receive the quest. They move
 * objects to the center or attach them to a room, and the last step also plays the tree view's
 * confetti. PrefabTexts supplies text for the Recipe and Banner objects, and Achievements maps
 * three object names to achievement ids.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
    /// <summary>
    /// Static holder only; ForestDayQuest is built once by the static initializer and shared by
    /// every reader.
    /// </summary>
    public class Quest1
    {
        /// <summary>
        /// FloorIndex is set per step rather than on the quest, and every step uses "Kitchen". That
        /// is the same string as AlterRoomKey and the ObjectsToAttach keys, and it must match the
        /// room's GameObject name for InitQuests to find the lists.
        /// </summary>
        public static QuestDef ForestDayQuest =
            new QuestDef
            {
                Key = "ForestDay",
                NodeType = typeof(ForestDayQuestMechanicNode),
                Defs = new List<QuestStepDef>
                    {
                        new QuestStepDef
                        {
                            // The first two steps have no Actions or ObjectsToAttach, so
                            // InitQuests attaches nothing for them; the *Recipe marker in the
                            // second step's dialog matches the Recipe key of PrefabTexts.
                            Title = "Посмотреть на календарь",
                            Dialog =
                                new[]
                                {
                                    "Хм... Похоже, что скоро праздник.",
                                    "Каждый год мы празднуем День леса." +
                                    " Мы должны успеть приготовить праздничный пирог!",
                                    "Только где же рецепт? Кажется он был где-то на кухне..."
                                },
                            FloorIndex = "Kitchen"
                        },
                        new QuestStepDef
                        {
                            Title = "Поискать на кухне",
                            Dialog =
                                new[]
                                {
                                    "А вот и он! Рецепт найден. *Recipe",
                                    "Так, теперь нужно собрать необходимые ингредиенты. *"
                                },
                            FloorIndex = "Kitchen"
                        },
                        new QuestStepDef
                        {
                            Title = "Найти муку и яйца",
                            Dialog =
                                new[]
                                {
                                    "Отлично!",
                                    "Но чего-то еще не хватает..."
                                },
                            FloorIndex = "Kitchen",
                            Actions =
                                new Dictionary<int, Action<QuestDef>>
                                {
                                    { 0, q =>
                                    {
                                        // Key 0 calls the overload taking a float and object
                                        // names, here 0.25 and Item1, and key 1 calls the overload
                                        // with no arguments; each later step repeats this pair
                                        // with its own object.
                                        q.AttachQuestObjectsToCenter(0.25f, "Item1");
                                    }
                                    },
                                    { 1, q =>
                                    {
                                        q.AttachQuestObjectsToCenter();
                                    }
                                    }
                                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { "Kitchen", new[] { "Item1" } }
							    }
                        },
                        new QuestStepDef
                        {
                            Title = "Найти сахар и шишки",
                            Dialog =
                                new[]
                                {
                                    "Отлично!",
                                    "Теперь у нас есть, все что нужно. Можно начинать готовить!"
								},
							FloorIndex = "Kitchen",
                            Actions =
                                new Dictionary<int, Action<QuestDef>>
                                {
                                    { 0, q =>
                                    {
                                        q.AttachQuestObjectsToCenter(0.25f, "Item2");
                                    }},
                                    { 1, q =>
                                    {
                                        q.AttachQuestObjectsToCenter();
                                    }}
                                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { "Kitchen", new[] { "Item1", "Item2" } }
							    }
                        },
		                new QuestStepDef
		                {
			                Title = "Приготовить пирог",
			                Dialog =
				                new[]
				                {
					                "Пирог получился просто отличный!",
									"Теперь мы можем достойно провести день леса."
				                },
			                FloorIndex = "Kitchen",
			                Actions =
				                new Dictionary<int, Action<QuestDef>>
				                {
					                { 0, q =>
						                {
											q.AttachQuestObjectsToCenter(0.25f, "Pie");
											// Besides centering the Pie, key 0 finds the Kitchen
											// room through TreeView.RoomKeyToIndexMap and attaches
											// quest objects to its GoodRoot. The map indexer
											// throws if Kitchen is absent, and GoodRoot stays null
											// until that room's Init has loaded its Good layer.
											var upperRoom = Singleton<TreeView>.Instance.
												GetByIndex(TreeView.RoomKeyToIndexMap["Kitchen"]);
											q.AttachQuestObjects(upperRoom.GetGoodRoot());
						                }},
					                { 1, q =>
						                {
											q.AttachQuestObjectsToCenter();
						                }}
				                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { "Kitchen", new[] { "Pie" } }
							    }
						},
						new QuestStepDef
						{
							Title = "Отметить праздник",
							Dialog =
								new[]
								{
									"Ура!",
									"Духи леса будут счастливы, что мы не забыли о них сегодня."
								},
							FloorIndex = "Kitchen",
							Actions =
								new Dictionary<int, Action<QuestDef>>
								{
									{ 0, q =>
										{
											// The call's result takes AppendCallback, as a DOTween
											// Sequence does, so Confetti.Play is queued after what
											// the call put in the sequence. Banner is not in this
											// step's ObjectsToAttach, which lists only Pie, so
											// InitQuests re-attaches the Pie alone.
											q.AttachQuestObjectsToCenter(0.25f, "Banner")
												.AppendCallback(() =>
												{
													Singleton<TreeView>.Instance.Confetti.Play();
												});
										}},
									{ 1, q =>
										{
											q.AttachQuestObjectsToCenter();
										}}
								},
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { "Kitchen", new[] { "Pie" } }
							    }
						}
                    },
                AlterRoomKey = "Kitchen",
                PrefabTexts = new Dictionary<string, string>
                {
                    { "Recipe", "Замесить тесто, добавить шишек, поставить в духовку" },
                    { "Banner", "День леса!" }
                },
				Achievements = new Dictionary<string, string> {
					{ "Item1", "ACHIEVEMENT_ID_ITEM1" },
					{ "Item2", "ACHIEVEMENT_ID_ITEM2" },
					{ "Pie", "ACHIEVEMENT_ID_PIE" }
				}
            };
    }
}
