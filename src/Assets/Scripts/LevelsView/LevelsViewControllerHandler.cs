/*
 * Drives the paged level-select screen, where each page holds 20 levels of one pack and a top and
 * a bottom lock gate levels 1-8 and 9-20. UpdatePage reads the save's opened keys and completed
 * keys to set the lock overlays, lock prices, each level's locked flag and its star or crown
 * icons, using IsLevelOpen and DrawStars. SetUpPageLock wires each lock button so that buying it
 * adds a key to the save, refreshes the page and grants a hint. UpdateTitle reacts to paging by
 * setting the pack title, soundscape, background crossfade and arrow buttons. It also records the
 * page whose soundscape OpenLevel hands on when it loads the level scene.
 */
using System;
using System.Collections.Generic;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.LevelsView
{
	public class LevelsViewControllerHandler : Gamelogic.Extensions.Singleton<LevelsViewControllerHandler>, ILevelsViewControllerHandler
	{
		/// <summary>
		/// Save key suffix for a page's bottom lock, so key "3-9" marks the part of pack 3 holding
		/// levels 9-20 as bought.
		/// </summary>
		public const string bottomLockKeyPostfix = "-9";

		/// <summary>
		/// Suffix for the top lock, which covers levels 1-8; the top part of pack 1 counts as open
		/// without it.
		/// </summary>
		public const string topLockKeyPostfix = "-1";

		public tk2dSpriteFromTexture boardSprite;

		public tk2dSpriteFromTexture levelsSprite;

		public tk2dSprite starPrefab;

		public tk2dSprite crownPrefab;

		/// <summary>
		/// Temporary copy of the old background, kept behind the new one during ChangeBg's
		/// crossfade; tween is that fade, and it is completed early if another change starts.
		/// </summary>
		private Transform clone;

		private global::DG.Tweening.Tween tween;

		/// <summary>
		/// Page last switched to in UpdateTitle; OpenLevel uses it to pick the soundscape for the
		/// next scene, and it stays 0 until the first page change.
		/// </summary>
		private int _currentPage;

		public void Init()
		{
		}

		/// <summary>
		/// Copies the chosen level, the current background texture and the page's soundscape into
		/// the state singletons first, and only then starts the scene load.
		/// </summary>
		public void OpenLevel(int levelNumber)
		{
			AbstractLazySingleton<Settings>.Instance.levelNumber = levelNumber;
			AbstractLazySingleton<State.StateHolder>.Instance.HopoverLevelNumber = levelNumber;
			AbstractLazySingleton<State.StateHolder>.Instance.HopoverTexture = levelsSprite.texture;
			AbstractLazySingleton<State.StateHolder>.Instance.HopoverSounscape = AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.Soundscapes[_currentPage];
			global::Fx.Fader.Instance.LoadScene("HopoverScene");
		}

		/// <summary>
		/// Instance shortcut that fills in this component's star and crown prefabs.
		/// </summary>
		private void DrawStarsOnLevels(int pack, int number, Transform parentTr, int solutionsOnLevel, bool convertToCrown = true, bool incStars = false)
		{
			DrawStars(pack, number, parentTr, solutionsOnLevel, starPrefab, crownPrefab, convertToCrown, incStars);
		}

		/// <summary>
		/// Replaces the icons under parentTr with one icon per solution of level pack-number,
		/// clamped to 1..3, and a star is full when the save has the completed key "pack-number-i".
		/// When every slot is completed and convertToCrown is set, a single crown replaces the
		/// stars.
		/// </summary>
		public static void DrawStars(int pack, int number, Transform parentTr, int solutionsOnLevel, tk2dSprite starPrefabArg, tk2dSprite crownPrefabArg, bool convertToCrown = true, bool incStars = false)
		{
			SpawnPool pool = PoolManager.Pools["CommonPool"];
			// Clears the previous icons first so repeated calls don't stack them; inactive
			// children are left alone.
			foreach (Transform item in parentTr)
			{
				if (item.gameObject.activeSelf)
				{
					pool.Despawn(item);
				}
			}
			Dictionary<string, object> completed = InputController.save.completed;
			// A level reporting 0 solutions still gets one star, and anything above 3 is capped at
			// 3.
			int starsCount = Mathf.Clamp(solutionsOnLevel, 1, 3);
			string levelKey = pack + "-" + number;
			var sprite = starPrefabArg;
			int completedCount = 0;
			for (int i = 0; i < starsCount; i++)
			{
				if (completed.ContainsKey(levelKey + "-" + i))
				{
					completedCount++;
				}
			}
			if (completedCount == starsCount && convertToCrown)
			{
				sprite = crownPrefabArg;
				starsCount = 1;
			}
			for (int j = 0; j < starsCount; j++)
			{
				Transform star = pool.Spawn(sprite.transform);
				star.SetScaleXYZ(1f, 1f, 1f);
				star.GetComponent<tk2dBaseSprite>().color = Color.white;
				star.GetComponent<tk2dBaseSprite>().scale = Vector3.one;
				star.parent = parentTr;
				// Spreads the icons 35 degrees apart around the top. With 3 icons, starsCount*35/2
				// is 52 by integer division, giving -35, 0 and 35; with 2 icons the angles are -18
				// and 17; with 1 icon or the crown the angle is 0.
				int angle = j * 35 - (starsCount * 35 / 2 - 17);
				// Places the icon on a circle of radius 110 around the parent, with angle 0
				// straight above and z set to -1.
				star.localPosition = new Vector3(Mathf.Sin(angle * Mathf.PI / 180f) * 110f, Mathf.Cos(angle * Mathf.PI / 180f) * 110f, -1f);
				if (sprite != crownPrefabArg)
				{
					int starIndex = j;
					// With incStars, star j checks completion index j-1, floored at 0, so stars 0
					// and 1 both show solution 0 and star 2 shows solution 1.
					if (incStars)
					{
						starIndex = Mathf.Clamp(starIndex - 1, 0, 3);
					}
					bool isFull = completed.ContainsKey(levelKey + "-" + starIndex);
					star.GetComponent<tk2dBaseSprite>().SetSprite(isFull ? "IconStarFull" : "IconStarHollow");
				}
			}
		}

		/// <summary>
		/// Refreshes one page from the save; the page number comes from the items binding's Path,
		/// which must parse as an int.
		/// </summary>
		public void UpdatePage(GameObject page)
		{
			Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding itemsBinding = page.GetComponentInChildren<Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding>(true);
			// Re-enables every sibling first so each overlay starts visible before the checks
			// below hide what doesn't apply.
			foreach (Transform item in itemsBinding.transform.parent)
			{
				item.gameObject.SetActive(true);
			}
			Transform upLock = itemsBinding.transform.parent.Find("UpLock");
			Transform bottomLock = itemsBinding.transform.parent.Find("BottomLock");
			Transform lastPage = itemsBinding.transform.parent.Find("LastPage");
			int pageNumber = int.Parse(itemsBinding.Path);
			Scripts.Domain.JsonIndex index = AbstractLazySingleton<State.StateHolder>.Instance.Index;
			// Rounds up to whole 20-level pages: 45 puzzles give 2 + 1 = 3 pages, so page 4 is the
			// closing page and shows only LastPage.
			var pagesCount = index.totalPuzzles / 20 + ((index.totalPuzzles % 20 > 0) ? 1 : 0);
			var isLast = pageNumber > pagesCount;
			upLock.gameObject.SetActive(!isLast);
			bottomLock.gameObject.SetActive(!isLast);
			itemsBinding.gameObject.SetActive(!isLast);
			lastPage.gameObject.SetActive(isLast);
			if (isLast)
			{
				return;
			}
			// A page number of 0 or below keeps both locks showing and leaves its levels
			// untouched.
			if (pageNumber <= 0)
			{
				return;
			}
			HashSet<string> opened = InputController.save.opened;
			// The top lock never shows on page 1; otherwise a lock hides once the save holds
			// "page-1" for the top or "page-9" for the bottom.
			bool isTopOpen = pageNumber == 1 || opened.Contains(pageNumber + topLockKeyPostfix);
			bool isBottomOpen = opened.Contains(pageNumber + bottomLockKeyPostfix);
			upLock.gameObject.SetActive(!isTopOpen);
			bottomLock.gameObject.SetActive(!isBottomOpen);
			// Each lock's price comes from the part before it, so on page 3 the top lock reads
			// part "2-1" and the bottom lock reads part "3-0".
			Scripts.Domain.JsonPackPartInfo topPartInfo = index.packPartInfos[GetPrevPartKey(pageNumber, 0)];
			Scripts.Domain.JsonPackPartInfo bottomPartInfo = index.packPartInfos[GetPrevPartKey(pageNumber, 1)];
			upLock.GetComponent<Scripts.Input.LockController>().buttonText.text = topPartInfo.GetPrice().ToString();
			bottomLock.GetComponent<Scripts.Input.LockController>().buttonText.text = bottomPartInfo.GetPrice().ToString();
			for (int i = 0; i < 20; i++)
			{
				Assets.TK2DEasyBinding.Bindings.tk2dItemBinding itemBinding = itemsBinding.ItemBindings[i];
				global::LevelItemView levelItemView = itemBinding.Item as global::LevelItemView;
				var levelNumber = i + 1;
				bool isLocked = !IsLevelOpen(pageNumber, levelNumber);
				levelItemView.IsLocked = isLocked;
				global::Assets.TK2DEasyBinding.Core.EasyBinding.SetItem<global::LevelItemView>(itemBinding, levelItemView);
				Transform ticks = itemBinding.GameObject.transform.Find("Body/Ticks");
				SpawnPool pool = PoolManager.Pools["CommonPool"];
				foreach (Transform tick in ticks)
				{
					if (tick.gameObject.activeSelf)
					{
						pool.Despawn(tick);
					}
				}
				// Converts to a global level number, so page 3, level 5 is 45. Slots past
				// totalPuzzles on the final page get no icons, and solutionsOnLevels is keyed by
				// this number as a string.
				int globalLevelNumber = (pageNumber - 1) * 20 + levelNumber;
				if (globalLevelNumber <= index.totalPuzzles && !isLocked)
				{
					DrawStarsOnLevels(pageNumber, levelNumber, ticks, index.solutionsOnLevels[globalLevelNumber.ToString()]);
				}
			}
		}

		/// <summary>
		/// Maps a lock (integerKey 0 for top, 1 for bottom, as SetUpLocks passes) to the pack part
		/// whose price it charges. For example, (3, 0) gives "2-1" and (3, 1) gives "3-0", while
		/// (1, 0) has no predecessor and returns "1-0".
		/// </summary>
		public static string GetPrevPartKey(int packNumber, int integerKey)
		{
			if (packNumber == 1 && integerKey == 0)
			{
				return "1-0";
			}
			if (integerKey == 0)
			{
				integerKey = 1;
				// Pack numbers of 0 or below are kept as they are rather than decremented.
				packNumber = ((packNumber > 0) ? (packNumber - 1) : packNumber);
			}
			else
			{
				integerKey = 0;
			}
			return packNumber + "-" + integerKey;
		}

		/// <summary>
		/// A level is open in three cases: its predecessor is completed and its part's lock is
		/// bought, the level itself is completed, or its own "pack-number" key is in the opened
		/// set. For example, (2, 1) needs level 1-20 completed and "2-1" opened, and (2, 9) needs
		/// level 2-8 completed and "2-9" opened.
		/// </summary>
		public bool IsLevelOpen(int pack, int number)
		{
			if (pack == 1 && number == 1)
			{
				return true;
			}
			int[] prevLevel = GetPrevLevel(pack, number);
			HashSet<string> opened = InputController.save.opened;
			Dictionary<string, object> completed = InputController.save.completed;
			string lockKeyPrefixByNumber = GetLockKeyPrefixByNumber(number);
			// Levels 1-8 depend on the top lock and levels 9-20 on the bottom lock; the top part
			// of pack 1 is open for free.
			bool isPartOpen = (lockKeyPrefixByNumber.Equals(topLockKeyPostfix) && pack == 1) || opened.Contains(pack + lockKeyPrefixByNumber);
			if (IsLevelCompleted(prevLevel[0], prevLevel[1]) && isPartOpen)
			{
				return true;
			}
			string key = pack + "-" + number;
			if (completed.ContainsKey(key + "-0"))
			{
				return true;
			}
			if (opened.Contains(key))
			{
				return true;
			}
			return false;
		}

		private string GetLockKeyPrefixByNumber(int number)
		{
			return (number > 8) ? bottomLockKeyPostfix : topLockKeyPostfix;
		}

		/// <summary>
		/// A level counts as completed once its first solution key "pack-number-0" is saved.
		/// </summary>
		public bool IsLevelCompleted(int pack, int number)
		{
			Dictionary<string, object> completed = InputController.save.completed;
			string key = pack + "-" + number;
			string key2 = key + "-0";
			return completed.ContainsKey(key2);
		}

		/// <summary>
		/// Returns {pack, number} of the level before. Level 1 steps back to level 20 of the
		/// previous pack, and 1-1 returns itself.
		/// </summary>
		private int[] GetPrevLevel(int pack, int number)
		{
			if (pack == 1 && number == 1)
			{
				return new int[2] { 1, 1 };
			}
			if (number == 1)
			{
				return new int[2] { pack - 1, 20 };
			}
			return new int[2] { pack, number - 1 };
		}

		/// <summary>
		/// Binds a lock button so that a click tries to buy that lock. The key is the page number
		/// from binding.Path plus keyPostfix, the price comes from GetPrevPartKey with integerKey,
		/// and clicks on an already opened key do nothing.
		/// </summary>
		public void SetUpPageLock(GameObject page, Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding binding, string buttonPath, string keyPostfix, int integerKey)
		{
			Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding buttonBinding = page.transform.Find(buttonPath).GetComponent<Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding>();
			buttonBinding.Init();
			Action action = delegate
			{
				string keyLevel = binding.Path + keyPostfix;
				if (!InputController.save.opened.Contains(keyLevel))
				{
					string prevPartKey = GetPrevPartKey(int.Parse(binding.Path), integerKey);
					Scripts.Domain.JsonIndex index = AbstractLazySingleton<State.StateHolder>.Instance.Index;
					Scripts.Domain.JsonPackPartInfo jsonPackPartInfo = index.packPartInfos[prevPartKey];
					int price = jsonPackPartInfo.GetPrice();
					print("price: " + price);
					// Every step of the unlock (saving the key, effects, refresh and hint gift)
					// sits inside the callback handed to TrySpendCoins, so nothing changes here
					// unless that callback runs.
					InputController.save.TrySpendCoins(price, delegate
					{
						InputController.save.opened.Add(keyLevel);
						AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
						AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.PlayConfetti();
						AbstractLazySingleton<global::MeldeFen.TK2DEasyBinding.MonoView.AudioManager>.Instance.PlayOneShot(AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.GetCoinClip);
						// A copy of the lock is detached to the scene root at the same world
						// position and faded out, while UpdatePage re-evaluates the page's locks.
						Transform clone = GLMonoBehaviour.Instantiate(buttonBinding.transform.parent);
						clone.parent = null;
						clone.transform.position = buttonBinding.transform.parent.position;
						Constants.DOFadeTransform(clone, 0f, 1f).OnComplete(delegate
						{
							UnityEngine.Object.Destroy(clone.gameObject);
						});
						UpdatePage(page);
						Constants.UpdateResourcesView();
						AddHintsGift(buttonBinding);
					});
				}
			};
			buttonBinding.Set(action);
		}

		/// <summary>
		/// Grants one hint as a reward for an unlock. The counter animation starts from the old
		/// value, so it runs before AddHints; then the save is written and a hint icon flies from
		/// the button to the hints label.
		/// </summary>
		private static void AddHintsGift(Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding onClickBinding)
		{
			Scripts.Domain.JsonSave save = InputController.save;
			Scripts.View.ShopViewHandler.RunNumbers(save.hints, save.hints + 1, Assets.TK2DEasyBinding.Core.EasySingleton<Assets.TK2DEasyBinding.Core.EasyBinding>.Instance.bindings.Get("LevelsView.Hints").GetComponent<tk2dTextMesh>());
			save.AddHints(1);
			AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
			AbstractMonoView<global::View.MonoView.ResourceEmitterView>.Instance.EmitResources(onClickBinding.transform.position, Assets.TK2DEasyBinding.Core.EasySingleton<Assets.TK2DEasyBinding.Core.EasyBinding>.Instance.bindings.Get("LevelsView.Hints").transform.position, "Hints", 1, true, false, delegate
			{
			});
		}

		/// <summary>
		/// Crossfades the background. A copy of bg keeps the old look one unit further along z
		/// while sprite takes the new texture and fades in, and the copy is destroyed when that
		/// fade ends.
		/// </summary>
		private void ChangeBg(tk2dSpriteFromTexture sprite, Transform bg, Texture2D texture)
		{
			// A change during a running fade first completes that fade with its callbacks, which
			// destroys the earlier copy before a new one is made.
			if (clone != null)
			{
				tween.Complete(true);
			}
			clone = GLMonoBehaviour.Instantiate(bg);
			UnityEngine.Object.Destroy(clone.GetComponent<global::Tree.BackgroundScaleOptimizer>());
			Constants.DOFadeTransform(sprite.transform, 0f, 0f, 0f);
			sprite.texture = texture;
			sprite.ForceBuild();
			Vector3 localPosition = clone.localPosition;
			localPosition.z += 1f;
			clone.localPosition = localPosition;
			tween = Constants.DOFadeTransform(sprite.transform, 1f, 0.6f, 0f).OnComplete(delegate
			{
				UnityEngine.Object.Destroy(clone.gameObject);
			});
		}

		/// <summary>
		/// Called on paging with the controller's centred page. The title shows a 1-based number,
		/// so centre 0 with a translation reads "1. " plus the name, and an empty translation
		/// clears the title. Centres past the pack name list are ignored entirely.
		/// </summary>
		public void UpdateTitle(LevelsViewController c, int prevPage, int curPage)
		{
			if (c.currentPageCenter >= Constants.PackNames.Length)
			{
				return;
			}
			string translation = State.StateHolder.GetTranslation(Constants.PackNames[c.currentPageCenter]);
			string newText = (string.IsNullOrEmpty(translation) ? string.Empty : (c.currentPageCenter + 1 + ". " + translation));
			Assets.TK2DEasyBinding.Core.EasySingleton<Assets.TK2DEasyBinding.Core.EasyBinding>.Instance.SetText(() => Scripts.View.LevelsView.PackName, newText);
			Transform background = transform.Find("Sprite0");
			// Soundscape and background change only when the page actually changes, and the
			// texture swap is skipped for pages beyond the Textures array.
			if (curPage != prevPage)
			{
				_currentPage = curPage;
				AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.PlaySoundscape(curPage);
				if (curPage < AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.Textures.Length)
				{
					ChangeBg(levelsSprite, background, AbstractMonoView<Scripts.View.LevelsViewHandler>.Instance.Textures[curPage]);
				}
			}
			float time = 0.2f;
			// The previous arrow fades out on the first page and the next arrow fades out on the
			// last page (totalPages - 1); otherwise both fade in.
			if (c.currentPageCenter == 0)
			{
				Constants.DOFadeTransform(c.prevButton.transform, 0f, time, 0f);
			}
			else
			{
				Constants.DOFadeTransform(c.prevButton.transform, 1f, time, 0f);
			}
			if (c.currentPageCenter >= c.scrollableArea.totalPages - 1)
			{
				Constants.DOFadeTransform(c.nextButton.transform, 0f, time, 0f);
			}
			else
			{
				Constants.DOFadeTransform(c.nextButton.transform, 1f, time, 0f);
			}
		}

		/// <summary>
		/// The top lock uses integerKey 0 with the "-1" suffix and the bottom lock uses 1 with
		/// "-9"; these pairs line up with what GetPrevPartKey and UpdatePage read.
		/// </summary>
		public void SetUpLocks(GameObject page, Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding binding)
		{
			SetUpPageLock(page, binding, "BottomLock/Button", bottomLockKeyPostfix, 1);
			SetUpPageLock(page, binding, "UpLock/Button", topLockKeyPostfix, 0);
		}

		/// <summary>
		/// Binds the closing page's two buttons: one opens a store page, and the other runs
		/// GoToRateUs.
		/// </summary>
		public void SetUpLastPage(Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding binding)
		{
			SetUpLastPageButton(binding, "LastPage/PlayNowButton", GoToConnectIt);
			SetUpLastPageButton(binding, "LastPage/RateUsButton", GoToRateUs);
		}

		private void SetUpLastPageButton(Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding binding, string path, Action action)
		{
			Transform buttonTransform = binding.transform.parent.Find(path);
			Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding component = buttonTransform.GetComponent<Assets.TK2DEasyBinding.Bindings.tk2dOnClickBinding>();
			component.Init();
			component.Set(action);
		}

		private void GoToConnectIt()
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.meldefen.connect");
		}

		/// <summary>
		/// Marks the rate prompt as answered and saves before sending the event and opening the
		/// store page.
		/// </summary>
		public static void GoToRateUs()
		{
			InputController.save.dontAskRateUs = true;
			AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
			AbstractLazySingleton<State.StateHolder>.Instance.SendFirebaseEvent("rate_us_clicked");
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + "com.meldefen.blackies".ToLower());
		}
	}
}
