/*
 * Defines the NewYear quest as one static QuestDef of ten ordered steps in the guest room. Each
 * step has a title and Russian dialog lines, and nine also name quest objects in ObjectsToAttach.
 * RoomHanlder.InitQuests takes a started quest's PrevStep, looks up the list stored under its own
 * floor key, and attaches it to its Good layer. These lists therefore decide which objects a room
 * shows as the quest advances.
 */
using System.Collections.Generic;
using DG.Tweening;
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
    /// <summary>
    /// No instance state: the quest lives in the static field, built once by the static initializer
    /// and shared by every reader, so any change to it is seen everywhere.
    /// </summary>
    public class NYQuest
    {
        /// <summary>
        /// One key ties the quest together as the alter room, the quest's FloorIndex and the key of
        /// every ObjectsToAttach entry. It must equal the room GameObject's name, because
        /// InitQuests looks the lists up by that name.
        /// </summary>
        private const string roomKey = "GuestRoom";
        /// <summary>
        /// Later lists repeat objects from earlier ones: the toy step lists Tree2 again beside Box,
        /// and Tree3 and then Tree4 take the place of the earlier trees. Each word after a "*" in a
        /// dialog line names an object in the same step's list, such as *Tree1 beside Tree1, while
        /// a bare "*" carries no name. Achievements maps the Tree4 object name to an achievement
        /// id.
        /// </summary>
        public static QuestDef NewYearQuest =
            new QuestDef
            {
                Key = "NewYear",
                NodeType = typeof(NewYearQuestMechanicNode),
                AlterRoomKey = roomKey,
                FloorIndex = roomKey,
				TreeIndex = 0,
                MaxStepPrice = 4,
                Defs = new List<QuestStepDef>
                    {
                        new QuestStepDef
                        {
                            // The opening step sets no ObjectsToAttach, so while it is PrevStep
                            // InitQuests sees a null map and attaches nothing.
                            Title = "Новый год",
                            Dialog =
                                new[]
                                {
                                    "Друзья, совсем скоро новый год! Нам нужно поставить елку и украсить комнату.",
                                    ">>NYBlackie^ Конечно, какой же новый год без новогоднего дерева!"
                                }
                        },
                        new QuestStepDef
                        {
                            Title = "Принести елку",
                            Dialog =
                                new[]
                                {
                                    "Фуух, еле справились, какая большая елка! *Tree1",
                                    ">>NYBlackie^ А как же мы ее установим? *",
                                    "Для этого мы сейчас сделаем подставку."
                                },
                            ObjectsToAttach =
                                new Dictionary<string, string[]>
                                {
                                    { roomKey, new[] { "Tree1" } }
                                }
                        },
                        new QuestStepDef
                        {
                            Title = "Сделать подставку",
                            Dialog =
                                new[]
                                {
							        "Хорошо стоит, устойчиво. *Tree2",
							        ">>NYBlackie^ Кажется, на чердаке были елочные игрушки. Нужно проверить. *"
                                },
                            ObjectsToAttach =
                                new Dictionary<string, string[]>
                                {
                                    { roomKey, new[] { "Tree2" } }
                                }
                        },
                        new QuestStepDef
                        {
                            Title = "Принести игрушки с чердака",
                            Dialog =
                                new[]
                                {
                                    "Игрушки принесли и сразу настроение праздничное," +
                                        " давайте украшать быстрей! *Box"
                                },
                            ObjectsToAttach =
                                new Dictionary<string, string[]>
                                {
                                    { roomKey, new[] { "Tree2", "Box"} }
                                }
                        },
                        new QuestStepDef
                        {
                            Title = "Украсить елку",
                            Dialog =
                                new[]
                                {
                                    "Игрушек не хватило! Те что снизу коробки лежали - разбитые оказались.",
							        ">>NYBlackie^ Да не расстраивайся, сейчас что-нибудь придумаем.",
									"А давайте ягодами украсим? Мне кажется черника с малиной очень красиво на елке будут смотреться.",
									">>NYBlackie^ А я снежинок из бумаги вырежу!",
									"А у меня еще гирлянда есть в чемодане."
                                },
                            ObjectsToAttach =
                                new Dictionary<string, string[]>
                                {
									{ roomKey, new[] { "Tree3"} }
                                }
                        },
                        new QuestStepDef
                        {
                            Title = "Принести ягоды из подвала",
                            Dialog =
                                new[]
                                {
							        "Отлично! *Berries"
                                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { roomKey, new[] { "Tree3", "Berries"} }
							    }
                        },
		                new QuestStepDef
		                {
			                Title = "Нарезать снежинок",
			                Dialog =
				                new[]
				                {
					                "Отлично!! *Snowflakes"
				                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { roomKey, new[] { "Tree3", "Berries", "Snowflakes"} }
							    }
		                },
						new QuestStepDef
						{
							Title = "Достать гирлянду",
							Dialog =
								new[]
								{
									"Отлично!!! *Garland",
									">>NYBlackie^ Ну а теперь осталось только украсить *"
								},
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { roomKey, new[] { "Tree3", "Berries", "Snowflakes", "Garland"} }
							    }
						},
                        new QuestStepDef
                        {
                            Title = "Украсить елку",
                            Dialog =
                                new[]
                                {
							        "Готово! *Tree4",
							        ">>NYBlackie^ А теперь самое время подготовить подарки друг другу! *"
                                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { roomKey, new[] { "Tree4"} }
							    }
                        },
                        new QuestStepDef
                        {
                            Title = "Отметить Новый год!",
                            Dialog =
                                new[]
                                {
							        "Подарки уже под елкой и часы бьют полночь. *Gifts",
									">>NYBlackie^ C Новым Годом всех! Счастья вам и успехов в нашей игре! *"
                                },
							ObjectsToAttach =
							    new Dictionary<string, string[]>
							    {
							        { roomKey, new[] { "Tree4", "Gifts"} }
							    }
                        }
                    },
				QuestCompleteTerm = "Tree/happy_new_year",
				GetBigPrize = true,
				Achievements =
					new Dictionary<string, string>
					{
						{ "Tree4", "ACHIEVEMENT_ID_TREE4" }
					}
			};
    }
}
