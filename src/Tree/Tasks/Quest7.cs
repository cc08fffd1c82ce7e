/*
 * Defines the five-step gym quest as static data and sets GetBigPrize to true. Sneakers is listed
 * from step two onward so that it stays attached, and Medal joins it in the last step. Both names
 * map to achievements.
 */
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using Tree.Nodes.Quests;
using UnityEngine;

namespace Tree.Tasks
{
	public class Quest7
	{		
		/// <summary>
		/// The Note entry under PrefabTexts matches the *Note marker in step two. When a prefab
		/// with a TextMeshPro is attached to the center, its text comes from the term
		/// Quests1/Runner_Note, not from this dictionary.
		/// </summary>
		public static QuestDef RunnerQuest = new QuestDef
		{
			AlterRoomKey = "Gym",
			FloorIndex = "Gym",
			NodeType = typeof(RunnerQuestMechanicNode),
			Key = "Runner",			
			GetBigPrize = true,
			Defs = new System.Collections.Generic.List<QuestStepDef>
			{
				new QuestStepDef {
					// In the last step, the existing Sneakers copy is kept because its name, with
					// Unity's (Clone) suffix, still starts with Sneakers. Only Medal is
					// instantiated.
					Title = "Проверить почту",
					Dialog = new []{"Тут пишут, что скоро пройдет большой лесной марафон.",
					                "Мы точно должны в нем поучаствовать!",
					                "Для начала нужно заказать кроссовки."}
				},
				new QuestStepDef {
					Title = "Получить посылку",
					Dialog = new []{"В почтовом ящике посылка.",
					                "А в ней пара кроссовок... *Sneakers",
					                "...И записка *Note"},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Gym", new [] { "Sneakers" } } }
				},
				new QuestStepDef {
					Title = "Пойти на пробежку",
					Dialog = new []{"Отлично! В этих кроссовках действительно очень удобно бежать.",
					                "Ноги почти не устают, а от скорости захватывает дух."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Gym", new [] { "Sneakers" } } }
				},
				new QuestStepDef {
					Title = "Подготовиться к марафону",
					Dialog = new []{"Сегодня я пробежал километр всего за 5 минут!",
						"А марафон уже послезавтра. Один день нужно отдохнуть."},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Gym", new [] { "Sneakers" } } }
				},
				new QuestStepDef {
					Title = "Пробежать марафон",
					Dialog = new []{"Как только я вышел на трассу, все с восхищением смотрели на мои кроссовки.",
					                "Как только я начал бежать, я сразу же оторвался и ушел далеко вперед.",
					                "Но я бежал так быстро, что... сбился с пути... и заблудился.",
						"Но мне все равно дали приз! За самый быстрый старт! :) *Medal"},
					ObjectsToAttach = new System.Collections.Generic.Dictionary<string, string[]> { { "Gym", new [] { "Sneakers", "Medal" } } }
				}
			},
			PrefabTexts = new System.Collections.Generic.Dictionary<string, string>
			{
				{ "Note", "Эти кроссовки могут сделать вас самыми быстрыми в лесу. Попробуйте и не пожалеете!" }
			},
			Achievements = new System.Collections.Generic.Dictionary<string, string>
			{
				{ "Sneakers", "YOUR_ACHIEVEMENT_ID_SNEAKERS" },
				{ "Medal", "YOUR_ACHIEVEMENT_ID_MEDAL" }
			}
		};
	}
}
