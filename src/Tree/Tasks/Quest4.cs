/*
 * Defines the five-step boiler room quest as static data. It holds each step's title and dialog,
 * the objects to show in BoilerRoom, texts for the note prefabs and achievement IDs keyed by
 * object name. Saved states 0 to 4 select the current step, and 5, the Defs count, marks the quest
 * done.
 */
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
	public class Quest4
	{
		/// <summary>
		/// AlterRoomKey must be among the tree's open floor keys for Quests.IsQuestAvailable to be
		/// true. Key also prefixes this quest's localization terms, for example
		/// Quests1/SunSymbol_Note.
		/// </summary>
		public static QuestDef SunSymbolQuest = new QuestDef
		{
			AlterRoomKey = "BoilerRoom",			
			FloorIndex = "BoilerRoom",
			NodeType = typeof(SunSymbolQuestMechanicNode),
			Key = "SunSymbol",
			Defs = new System.Collections.Generic.List<QuestStepDef>
			{
				new QuestStepDef {
					// The last step lists SunSymbol without Ghost, so AttachQuestObjects fades out
					// the Ghost attached in step two and instantiates the symbol. Attaching either
					// name unlocks the achievement mapped to it.
					Title = "Прибраться в бойлерной",
					Dialog = new []{"Ну вот, уборка закончена... Только что это? Какая-то записка... *Note",
									"Звучит жутковато. Надо дождаться ночи и выяснить в чем дело. *"}
				},
				new QuestStepDef {
					Title = "Дождаться ночи",
					Dialog = new []{"Мрачновато тут... *Ghost",
									">>Ghost Ууууу!!! Я сплю здесь уже тысячу лет, а вы потревожили мой сон. *",
									">>Ghost Теперь я буду мешать спать вам и вы не сможете выспаться! Ха-ха-ха!",
									"Хмм... Надо что-то с этим делать."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "BoilerRoom", new [] { "Ghost" } } }
				},
				new QuestStepDef {
					Title = "Написать письмо шаману",
					Dialog = new []{"Нужно написать письмо лесному шаману. *Letter",
									"Он наверняка знает, что нужно делать в таких ситуациях. *"}
				},
				new QuestStepDef {
					Title = "Получить ответ",
					Dialog = new []{
						"Отлично! Пришел ответ от шамана.",
						"Похоже, нам нужно кое-что добавить в эту комнату. *LetterAnswer"}
				},
				new QuestStepDef {
					Title = "Повесить символ солнца",
					Dialog = new [] { "Вот тут для него будет самое место. *SunSymbol",
									">>Ghost Ваш дом освещает солнце. Значит я не смогу здесь больше оставаться... *",
									"Кажется, он ушел. Задача выполнена!"},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "BoilerRoom", new [] { "SunSymbol" } } }
				}
			},
			PrefabTexts = new System.Collections.Generic.Dictionary<string, string>
			{
				{"LetterAnswer", "Чтобы дух зверя успокоился и ушел нужно повесить символ солнца."},
				{"Note", "... После того как мы выяснили, что на этом месте было кладбище, стали говорить, что место проклято и по ночам сюда является..."}
			},
			Achievements = new System.Collections.Generic.Dictionary<string, string>
			{
				{"Ghost", "YOUR_ACHIEVEMENT_ID_GHOST"},
				{"SunSymbol", "YOUR_ACHIEVEMENT_ID_SUN_SYMBOL"}
			}
		};
	}
}
