/*
 * Defines the BlackiesCulture quest as one static QuestDef of nine steps, most in the room keyed
 * "Attick" and two in "Greenhouse". Every step has ObjectsToAttach, so each stage, once it is a
 * started quest's PrevStep, tells the matching rooms which quest objects to show. Five steps also
 * focus one object, and the quest has no PrefabTexts. Achievements maps six object names, each of
 * which appears in some attach list, to achievement ids.
 */
using System.Collections.Generic;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;

namespace Tree.Tasks
{
    /// <summary>
    /// No instance state; BlackiesCultureQuest is built once by the static initializer and shared
    /// by every reader.
    /// </summary>
    public class Quest3
    {
        /// <summary>
        /// "Attick" is a room key that must equal the room GameObject's name exactly, since
        /// InitQuests finds lists with a case-sensitive dictionary lookup on that name. The sixth
        /// step lists only Greenhouse, so the attic gets a null list from TryGetValue and
        /// InitQuests skips it. The seventh step gives both rooms empty arrays, so each gets a
        /// non-null, empty list.
        /// </summary>
        public static QuestDef BlackiesCultureQuest =
            new QuestDef
            {
                Key = "BlackiesCulture",
                NodeType = typeof(BlackiesCultureQuestMechanicNode),
                AlterRoomKey = "Attick",
                Defs = new List<QuestStepDef>
                    {
                         new QuestStepDef
                            {
                                // The first step focuses Teapot under key 0 with an empty array
                                // under key 1, a pattern every focusing step repeats. The attic
                                // lists keep Teapot through the water step, name Teapot alone at
                                // the brewing step, and end with Artefact and then ArtefactPinned.
                                Title = "Убраться на чердаке",
                                Dialog =
                                    new []
                                    {
                                        "Ну вот, уборка закончена... Только что это? Мы нашли чайник странной формы...",
                                        "Интересно, что это за чайник?",
                                        "Нужно сходить в лесную библиотеку и узнать все о нем."
                                    },
                                FloorIndex = "Attick",
                                ObjectsToFocus =
                                    new Dictionary<int, string[]>
                                    {
                                        { 0, new[] { "Teapot" }},
                                        { 1, new string[] { }}
                                    },
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new []
                                            {
                                                "Teapot"
                                            }
                                        }
                                    }
                            },
                         new QuestStepDef
                             {
                                 Title = "Сходить в лесную библиотеку",
                                 Dialog =
                                     new []
                                     {
                                        "Оказывается это особый ритуальный чайник, в котором заваривают смесь из лесных цветов.",
                                        "Сразу захотелось выпить чаю по старинному рецепту."
                                     },
                                 FloorIndex = "Attick",
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new []
                                            {
                                                "Teapot"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Собрать цветы",
                                 Dialog =
                                     new []
                                     {
                                        "Отлично!",
                                        "Но чего-то еще не хватает..."
                                     },
                                 FloorIndex = "Attick",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Flowers" }},
                                         { 1, new string[] { }}
                                     },
                                   ObjectsToAttach =
                                        new Dictionary<string, string[]>
                                        {
                                            {
                                                "Attick", new []
                                                {
                                                    "Teapot",
                                                    "Flowers"
                                                }
                                            }
                                        }
                             },
                         new QuestStepDef
                             {
                                 Title = "Набрать воды",
                                 Dialog =
                                     new []
                                     {
                                        "Отлично!",
                                        "Теперь можно заварить чай."
                                     },
                                 FloorIndex = "Attick",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "BucketOfWater" }},
                                         { 1, new string[] { }}
                                     },
                               ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new []
                                            {
                                                "Teapot",
                                                "Flowers",
                                                "BucketOfWater"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Заварить чай",
                                 Dialog =
                                     new []
                                     {
                                        "Готово!",
                                        "Теперь надо дать ему настояться."
                                     },
                                 FloorIndex = "Attick",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "Teapot" }},
                                         { 1, new string[] { }}
                                     },
                              ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new []
                                            {
                                                "Teapot"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Выпить чаю",
                                 Dialog =
                                     new []
                                     {
                                        "Теперь можно попробовать!",
                                        "Ммм... Какой необычный вкус!",
                                        "О... что это? Словно бы чернушка держит в руках какую-то книгу."
                                     },
                                 FloorIndex = "Greenhouse",
                                 ObjectsToFocus =
                                     new Dictionary<int, string[]>
                                     {
                                         { 0, new[] { "CupOfTea" }},
                                         { 1, new string[] { }}
                                     },
                                 ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Greenhouse", new []
                                            {
                                                "CupOfTea",
                                                "Professor"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Узнать о книге",
                                 Dialog =
                                     new []
                                     {
                                        "Это книга про культуру чернушек, которая почти исчезла, когда чернушки начали перенимать культуру людей.",
                                        "А давайте сделаем старинное украшение из этой книги!",
                                        "Так мы немного поможем сохранению культуры чернушек."
                                     },
                                 FloorIndex = "Greenhouse",
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new string[]
                                            {
                                            }
                                        },
                                        {
                                            "Greenhouse", new string[]
                                            {
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Сделать украшение",
                                 Dialog =
                                     new []
                                     {
                                        "Отлично!"
                                     },
                                 FloorIndex = "Attick",
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new string[]
                                            {
                                                "Artefact"
                                            }
                                        }
                                    }
                             },
                         new QuestStepDef
                             {
                                 Title = "Прикрепить украшение",
                                 Dialog =
                                     new []
                                     {
                                        "Вот тут для него будет самое место."
                                     },
                                 FloorIndex = "Attick",
                                ObjectsToAttach =
                                    new Dictionary<string, string[]>
                                    {
                                        {
                                            "Attick", new string[]
                                            {
                                                "ArtefactPinned"
                                            }
                                        }
                                    }
                             }
                    },
				Achievements = new Dictionary<string, string> {
					{ "Teapot", "ACHIEVEMENT_ID_TEAPOT" },
					{ "Flowers", "ACHIEVEMENT_ID_FLOWERS" },
					{ "BucketOfWater", "ACHIEVEMENT_ID_BUCKET_OF_WATER" },
					{ "CupOfTea", "ACHIEVEMENT_ID_CUP_OF_TEA" },
					{ "Professor", "ACHIEVEMENT_ID_PROFESSOR" },
					{ "Artefact", "ACHIEVEMENT_ID_ARTEFACT" }
				}
            };
    }
}
