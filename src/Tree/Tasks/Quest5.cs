/*
 * Defines the four-step bedroom quest as static data: titles, dialog lines and achievement IDs for
 * SprayCan and Woodpecker. No step lists objects to attach and no prefab texts are given. Saved
 * states 0 to 3 pick a step, and 4 marks the quest done.
 */
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
	public class Quest5
	{
		/// <summary>
		/// AttachQuestObject unlocks an achievement through TryUnlockPrefabAchievement when a
		/// prefab name matches a key here. Woodpecker appears in the dialog only as a speaker, and
		/// SprayCan only as a *SprayCan marker.
		/// </summary>
		public static QuestDef VerminsQuest = new QuestDef
		{
			AlterRoomKey = "Bedroom",
			FloorIndex = "Bedroom",
			NodeType = typeof(VerminsQuestMechanicNode),
			Key = "Vermins",
			Defs = new System.Collections.Generic.List<QuestStepDef>
			{
				new QuestStepDef {
					// This is index 0, so its localized title term is Quests1/Vermins_1_title.
					Title = "Поговорить с чернушкой",
					Dialog = new []{"Чернушка выглядит очень усталой и невыспавшейся. Говорит, что ночью слышит какой-то стук.",
									"Что же это может быть?"}
				},
				new QuestStepDef {
					Title = "Дождаться ночи",
					Dialog = new []{
						">>Woodpecker Тук-тук-тук-тук...",
					    "Извините, вообще-то сейчас ночь! Почему вы стучите?",
					    ">>Woodpecker У вас завелись жучки в коре. Нехорошо. Нужно их убрать. Тук-тук.",
					    "Хм... Похоже, у нас проблема."}
				},
				new QuestStepDef {
					Title = "Заказать средство от насекомых",
					Dialog = new []{"Нам нужно средство от вредителей, одна упаковка... Заказать.",
					                "Готово. Доставка должна быть голубиной почтой в течение недели.",
					                "Интересно, какого же размера у них голуби..."}
				},
				new QuestStepDef {
					Title = "Обработать кору дерева",
					Dialog = new []{"Отлично, у нас есть все, что нужно. *SprayCan",
									"Обработаем здесь и тут. *",
									">>Woodpecker Хорошая работа! Но если будут проблемы, я снова прилечу к вам.",
									"Отлично, наконец-то можно будет спать спокойно."}
				}
			},
			Achievements = new System.Collections.Generic.Dictionary<string, string>
			{
				{"SprayCan", "YOUR_ACHIEVEMENT_ID_SPRAY_CAN"},
				{"Woodpecker", "YOUR_ACHIEVEMENT_ID_WOODPECKER"}
			}
		};
	}
}
