/*
 * Defines the six-step basement quest as static data, with the objects each step wants shown in
 * Basement and an achievement for HeaterOn. AttachQuestObjects removes any child that is not named
 * in the list it is given. Each step therefore repeats every object that should stay, which is why
 * CupOfTea is listed in steps two to five.
 */
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
	public class Quest6
	{
		/// <summary>
		/// Saved states 0 to 5 pick the step, and IsQuestDone becomes true at 6, the Defs count.
		/// </summary>
		public static QuestDef WinterQuest = new QuestDef
		{
			AlterRoomKey = "Basement",
			FloorIndex = "Basement",
			NodeType = typeof(WinterQuestMechanicNode),
			Key = "Winter",
			Defs = new System.Collections.Generic.List<QuestStepDef>
			{
				new QuestStepDef {
					// Tracing the last two steps: the list moves from {CupOfTea, HeaterOff} to
					// {HeaterOn}. Neither existing child's name starts with HeaterOn, so both fade
					// out and are destroyed. One HeaterOn is then instantiated, which unlocks its
					// achievement.
					Title = "Поговорить с чернушкой",
					Dialog = new []{"Чернушка выглядит не очень, надо узнать в чем дело.",
									">>ColdBlackie^ Тут очень холодно! Боюсь, что могу заболеть. Бррр",
									"Посмотрим, что можно сделать."}
				},
				new QuestStepDef {
					Title = "Приготовить чай",
					Dialog = new []{
						"Горячий чай с лимоном, вот что поможет улучшить иммунитет! *CupOfTea",
					    ">>ColdBlackie^ Ммм... Спасибо! Очень вкусно. *",
					    "Но этого недостаточно. Нужно подумать, как решить проблему холода."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Basement", new [] { "CupOfTea" } } }
				},
				new QuestStepDef {
					Title = "Подумать о других мерах",
					Dialog = new []{"Определенно, нам нужен обогреватель. Так, один масляный обогреватель, оплатить... Угу",
					                "Готово. Доставка должна быть голубиной почтой в течение недели.",
					                "Голубиной, серьезно? Наверное ошиблись на сайте..."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Basement", new [] { "CupOfTea" } } }
				},
				new QuestStepDef {
					Title = "Включить обогреватель",
					Dialog = new []{"Отлично, новенький обогреватель! *HeaterOff",
					                "Теперь нужно понять, как его включить. *",
					                "А инструкции с ним нет..."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Basement", new [] { "CupOfTea", "HeaterOff" } } }
				},
				new QuestStepDef {
					Title = "Обратиться в службу поддержки",
					Dialog = new []{"Здравствуйте, да, мы получили обогреватель, но там нет инструкции... *Phone",
					                "Ага, хорошо, я записываю. Спасибо!",
					                "Нужно сделать несколько движений руками и все заработает! *"},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Basement", new [] { "CupOfTea", "HeaterOff" } } }
				},
				new QuestStepDef {
					Title = "Выполнить инструкции",
					Dialog = new []{"Итак, 3 2 1 готово! *HeaterOn",
					                "Обогреватель горячий, как огонь. Теперь никто не замерзнет! *"},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Basement", new [] { "HeaterOn" } } }
				}
			},
			Achievements = new System.Collections.Generic.Dictionary<string, string>
			{
				{ "HeaterOn", "YOUR_ACHIEVEMENT_ID_HEATER_ON" }
			}
		};
	}
}
