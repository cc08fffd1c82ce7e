/*
 * Defines the WarmReminder quest as one static QuestDef of seven steps that move between the guest
 * room and the entrance. Each step names its own floor; five also have ObjectsToFocus and six have
 * ObjectsToAttach. An attach map can name several floors, and each room takes only the entry whose
 * key equals its own GameObject name. PrefabTexts gives text for the Note and Map objects, and
 * Achievements maps the Crowbar, Chest and Medal object names to achievement ids.
 */
using System.Collections.Generic;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;

namespace Tree.Tasks
{
    /// <summary>
    /// No instance state; WarmReminderQuest is created once by the static initializer, and every
    /// reader shares that same object.
    /// </summary>
    public class Quest2
    {
        /// <summary>
        /// The quest sets AlterRoomKey but no quest-level FloorIndex, QuestCompleteTerm or
        /// GetBigPrize; each step carries its own FloorIndex. An ObjectsToAttach entry need not
        /// match the step's floor: the first step happens in GuestRoom but lists Plank under
        /// Entrance. The last two steps give Entrance an empty array, so InitQuests receives a
        /// non-null, empty list for that room. A step with no Entrance key makes TryGetValue return
        /// null there, and nothing is attached.
        /// </summary>
        public static QuestDef WarmReminderQuest =
            new QuestDef
            {
                Key = "WarmReminder",
                NodeType = typeof(WarmReminderQuestMechanicNode),
                AlterRoomKey = "GuestRoom",
                Defs = new List<QuestStepDef>
                    {
                         new QuestStepDef
                            {
                                // Every focus map here puts the step's object under key 0 and an
                                // empty array under key 1. Note and Map are focused and are the
                                // PrefabTexts keys, but neither appears in any ObjectsToAttach
                                // list. Crowbar, Chest and Medal are both focused and attached,
                                // and they are the Achievements keys.
                                Title = "Прибраться в гостиной",
                                Dialog =
                                    new []
                                    {
                                        "Ну вот, уборка закончена... Только что это? Из под картины выпала какая-то записка...",
                                        "Интересно, что все это значит?"
                                    },
                                FloorIndex = "GuestRoom",
                                ObjectsToFocus =
                                    new Dictionary<int, string[]>
                                    {
                                        { 0, new[] { "Note" }},
                                        { 1, new string[] { }}
                                    },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Entrance", new []
                                            {
                                                "Plank"
                                            }
                                        }
                                    }
                            },
                         new QuestStepDef
                             {
                                 Title = "Посмотреть за доской",
                                 Dialog =
                                     new []
                                     {
                                        "Эта доска прибита очень крепко.",
                                        "Нужно поискать, чем ее можно будет оторвать."
                                     },
                                 FloorIndex = "Entrance"
                             },
                         new QuestStepDef
                             {
                                 Title = "Поискать лом в кладовке",
                                 Dialog =
                                     new []
                                     {
                                        "Отлично, это штуковина подойдет.",
                                        "Теперь нужно узнать, что там под доской."
                                     },
                                 FloorIndex = "Entrance",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Crowbar" }},
                                         { 1, new string[] { }}
                                     },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Entrance", new []
                                            {
                                                "Crowbar",
                                                "Plank"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Оторвать доску",
                                 Dialog =
                                     new []
                                     {
                                        "Под доской была карта c надписью.",
                                        "Интересно, что там."
                                     },
                                 FloorIndex = "Entrance",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Map" }},
                                         { 1, new string[] { }}
                                     },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Entrance", new []
                                            {
                                                "Crowbar"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Следовать указаниям карты",
                                 Dialog =
                                     new []
                                     {
                                        "Под дубом мы нашли старый сундук, вот он.",
                                        "На нем огромный замок, кажется лом снова пригодится."
                                     },
                                 FloorIndex = "GuestRoom",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Chest" }},
                                         { 1, new string[] { }}
                                     },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "GuestRoom",
                                            new []
                                            {
                                                "Chest"
                                            }
                                        },
                                        {
                                            "Entrance",
                                            new []
                                            {
                                                "Crowbar"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Открыть сундук ломом",
                                 Dialog =
                                     new []
                                     {
                                        "Сундук открыт! Внутри обнаружился золотой орден и записка с таким текстом:",
                                        "\"Я всегда любил тебя моя дорогая. Если ты найдешь этот орден - то пускай он является для тебя теплым напоминанием обо мне.\"",
                                        "Интересно. Видимо, это послание от прошлого хозяина этого дома."
                                     },
                                 FloorIndex = "GuestRoom",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Medal" }},
                                         { 1, new string[] { }}
                                     },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "GuestRoom", new []
                                            {
                                                "Medal"
                                            }
                                        },
                                        {
                                            "Entrance", new string[]
                                            {
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Прикрепить орден в гостиной",
                                 Dialog =
                                     new []
                                     {
                                        "На картине ордену будет самое место."
                                     },
                                 FloorIndex = "GuestRoom",
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "GuestRoom", new []
                                            {
                                                "MedalOnPicture"
                                            }
                                        },
                                        {
                                            "Entrance", new string[]
                                            {
                                            }
                                        }
                                   }
                             }
                    },
                PrefabTexts = new Dictionary<string, string>
                {
                    { "Note", "Генрих К. III (ищи за доской у входа)" },
                    { "Map", "три шага на восток от столетнего дуба" }
                },
				Achievements = new Dictionary<string, string> {
					{ "Crowbar", "ACHIEVEMENT_ID_CROWBAR" },
					{ "Chest", "ACHIEVEMENT_ID_CHEST" },
					{ "Medal", "ACHIEVEMENT_ID_MEDAL" }
				}
            };
    }
}
