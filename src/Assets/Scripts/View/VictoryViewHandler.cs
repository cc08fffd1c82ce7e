/*
 * Runs the victory screen: it slides in the bottom bars and plate, and lays out one star per
 * solution variant on an arc, or a single crown once every variant is solved. It then animates the
 * star just won, pays coins and marks the level complete. The behaviour passed to Open supplies
 * the rate-us prompt, the crown sound and the Next action. openSeq ties these steps together: Next
 * kills it, Close completes it, and its kill handler saves locally and to the cloud.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.View
{
	[BindingValue("VictoryView")]
	public class VictoryViewHandler : MyViewHandler<VictoryViewHandler>
	{
		public Transform VictoryBottomStars;
		public ParticleSystem Confetti;
		public tk2dSprite Star;
		public tk2dSprite Crown;
		public Transform Shine;
		public Transform ShineShadow;
		public Transform VictoryPlate;
		public Transform StarsRoot;
		public GameObject MoreSolutionsButton;
		public ParticleSystem CrownExplosion;
		public Transform[] BottomParts;
		public tk2dCameraAnchor UpperCenter;

		private List<tk2dBaseSprite> stars = new List<tk2dBaseSprite>();
		private bool _forceCrown;
		private Sequence openSeq;

		/// <summary>
		/// Stars sit on an arc of this radius, width degrees apart; amount is the slot count, which
		/// PrepareStars may set to 1.
		/// </summary>
		private int radius = 250, width = 26, amount = 2;
		private int currentStar;


	    protected override Expression<Func<object>> propertyExpression
	    {
	        get { return () => VictoryView.IsVisible; }
	    }

	    /// <summary>
	    /// Only returns true; the back button neither closes nor changes this view.
	    /// </summary>
	    public override bool OnBackButton()
		{
		    return true;
		}
		

        public override int ZOrder
        {
            get { return 1; }
        }

		void Start()
		{
			foreach (var part in BottomParts)
			{
				part.parent.GetComponent<tk2dCameraAnchor>().AnchorCamera = Camera.main;
			}

			UpperCenter.AnchorCamera = Camera.main;
		}

        public override void Open()
        {
            // The solution count is clamped to 1..3, so no puzzle gives 1 and five solutions give
            // 3.
            Open(new VictoryViewArgs()
            {
                amount = Mathf.Clamp(puzzle == null ? 0 : puzzle.solutions.Count, 1, 3),
                currentStar = Settings.Instance.solutionVariant

            }, SimpleSingleton<VictoryViewBehaviour.HopOverVictoryViewBehavior>.Instance);
        }

		public void Open(VictoryViewArgs args, VictoryViewBehaviour.IVictoryViewBehavior behaviour)
		{
		    _behaviour = behaviour;
            gameObject.SetActive(true);

		    SimpleSingleton<AdMob>.Instance.HideBanner();

		    behaviour.TryToShowRateUsPrompt();

			amount = args.amount;
			currentStar = args.currentStar;
			_forceCrown = args.forceCrown;

			// Counts the slots after the current one, for example 3 - (0 + 1) = 2. This check and
			// PrepareStars run before CompleteCurrentLevel below, so they see the save from before
			// this win.
			int hiddenStars = amount - (currentStar + 1);
		    bool anyMoreVariants = hiddenStars > 0 &&
		                           !save.completed.ContainsKey(Settings.Instance.GetLevelNameWithVariant(currentStar));

			MoreSolutionsButton.SetActive(anyMoreVariants);
			
			// True means the crown layout, which plays the crown sound instead of the star
			// animation.
			bool halfApplauses = PrepareStars();

			
			this.openSeq = DOTween.Sequence();
			// The bars snap to 0 and slide to Y 354 while the plate drops from 740 to 5; the
			// shines then fade in alongside the star animation.
			foreach (var part in this.BottomParts)
			{
				part.DOComplete();
				part.localPosition = new Vector3(0, 0);
			}
			this.openSeq.Append(this.BottomParts[0].DOLocalMoveY(354, 0.3f));
			this.openSeq.Join(this.BottomParts[1].DOLocalMoveY(354, 0.3f));
			var plate = this.VictoryPlate;
			plate.DOComplete();
			plate.localPosition = new Vector3(0, 740, -11);
			this.openSeq.Join(plate.DOLocalMoveY(5, 0.7f).SetEase(Ease.OutBounce));
			Transform shine = Shine, shineShadow = ShineShadow;
			Constants.DOFadeTransform(shine, 0, 0, 0);
			Constants.DOFadeTransform(shineShadow, 0, 0, 0);
			var fadeTime = 0.7f;
			this.openSeq.Append(Constants.DOFadeTransform(shine, 1, fadeTime));
			this.openSeq.Join(Constants.DOFadeTransform(shineShadow, 0.5625f, fadeTime));
			if (!halfApplauses)
			{
				this.openSeq.Join(MakeStarActvie());
			}
			else
			{
				behaviour.PlayCrownSound();
			}

			PlayConfetti();

			binding.SetOnClick(() => VictoryView.Back, () => Close());
			binding.SetOnClick(() => VictoryView.ClickMoreStars, () => {
				// Another variant is offered only while one exists and the index is below 2, so
				// there are at most three stars.
				if (Settings.Instance.solutionVariant < (puzzle == null ? 0 : puzzle.solutions.Count) - 1
                    && Settings.Instance.solutionVariant < 2)
				{
					Close();
					// The old finish is read before the index advances, so PutNewFinish can move
					// it to the new one before the puzzle reloads without saving.
					RectPoint finishBefore = puzzle.GetSolutionFinishPoint(Settings.Instance.solutionVariant);
					Settings.Instance.solutionVariant++;
					RectPoint finishNow = puzzle.GetSolutionFinishPoint(Settings.Instance.solutionVariant);
					// place new finish point
					InputController.Instance.fxController.PutNewFinish(finishBefore, finishNow, () =>
					{
						Fader.Instance.FadeInOut(
							() => { InputController.Instance.LoadPuzzle(save: false); }
						, 0.2f);

					});

				}
				else
				{
					print("no more stars");
				}
			});
			binding.SetOnClick(() => VictoryView.Click, OnClickNext);

			int[] rewards = Constants.GetRewardsByPack (Settings.Instance.GetPack ());
			// Rewards are indexed by variant plus one, so variant 0 pays rewards[1]; nothing is
			// paid or completed without a puzzle.
			int versionTarget = Settings.Instance.solutionVariant + 1;
			if (puzzle != null)
			{
				InputController.save.CompleteCurrentLevel();
				if (versionTarget < rewards.Length)
				{
					int rewardAmount = rewards [versionTarget];
					binding.SetText(() => VictoryView.Coins, rewardAmount.ToString());
					save.coins += rewardAmount;
					LevelsViewControllerHandler.DrawStars (Settings.Instance.GetPack (), Settings.Instance.GetNumber(),
						this.VictoryBottomStars, puzzle.solutions.Count, Star, Crown);
				}
				
			}

			// Runs when the sequence ends, whether it finishes, Close completes it or OnClickNext
			// kills it.
			this.openSeq.OnKill(() => {
				this.openSeq = null;
				AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
				Platform.Platf.Inst.SaveGameInCloud();
			});
		}

	    private VictoryViewBehaviour.IVictoryViewBehavior _behaviour;

	    /// <summary>
	    /// Killing the opening animation first triggers its save before the behaviour acts.
	    /// </summary>
	    private void OnClickNext()
	    {
	        if (this.openSeq != null)
	            this.openSeq.Kill();
	         
	        _behaviour.OnClickNext();
	    }

	    private void PlayConfetti()
		{
			Confetti.gameObject.SetActive(true);
			Confetti.Play();
		}

		/// <summary>
		/// Returns active stars to the pool and rebuilds the row. If every variant among the first
		/// amount is completed, or a crown is forced, it spawns one crown and returns true.
		/// Otherwise each star is full when its index is below currentStar or its variant is
		/// completed.
		/// </summary>
		private bool PrepareStars()
		{
			tk2dSprite star = Star;

			var pool = PoolManager.Pools["CommonPool"];

			foreach (Transform item in StarsRoot)
			{
				if (item.gameObject.activeSelf)
					pool.Despawn(item);
			}

			stars.Clear();


			var completed = InputController.save.completed;
			var baseLvlName = Settings.Instance.GetBaseLevelName();
			int score = 0;
			for (int i = 0; i < amount; i++)
			{
				if (completed.ContainsKey(baseLvlName + "-" + i))
				{
					score++;
				}
			}

			bool halfApplauses = false;

			if (score == amount || _forceCrown)//Half applauses
			{
				star = Crown;
				amount = 1;
				halfApplauses = true;
			}


			for (int i = 0; i < amount; i++)
			{
				var point = pool.Spawn(star.transform);
				point.SetScaleXYZ(1, 1, 1);
				point.parent = StarsRoot;
				point.transform.localPosition = GetStarLocalPosition(i, amount);

				var st = point.GetComponent<tk2dBaseSprite>();

				if (star != Crown)
				{
					var starState = i < currentStar || save.completed.ContainsKey(Settings.Instance.GetLevelNameWithVariant(i))
					                    ? "IconStarFull"
					                    : "IconStarHollow";

					st.SetSprite(starState);
				}
					

				st.scale = new Vector3(1.6f, 1.6f, 1f);
				st.color = Color.white;

				stars.Add(st);
			}

			return halfApplauses;

		}

		private Vector3 GetStarLocalPosition(int current, int amountArg)
		{
			// The angle is in degrees from straight up, centred on the row: for 3 slots the offset
			// is 3*26/2 - 13 = 26, giving -26, 0 and 26, and slot 1 sits at (0, 250, -1).
			float phi = current * width - (amountArg * width / 2 - width / 2);
			Vector3 center = new Vector3(Mathf.Sin(phi * Mathf.PI / 180) * radius, Mathf.Cos(phi * Mathf.PI / 180) * radius, -1);
			return center;
		}

		/// <summary>
		/// Needs currentStar to index stars. A full star grows over the slot one unit nearer the
		/// camera, then the slot turns full and the overlay hides. After the last slot, all stars
		/// gather at the top centre and shrink, and the overlay returns as a crown.
		/// </summary>
		private Tween MakeStarActvie()
		{
			Vector3 center = GetStarLocalPosition(0, 1);


			var star = this.stars [currentStar];
			var newStar = PoolManager.Pools["CommonPool"].Spawn(Star.transform).GetComponent<tk2dBaseSprite>();
		
			newStar.transform.parent = star.transform.parent;
			newStar.transform.position = star.transform.position;
			newStar.transform.localScale = star.transform.localScale;
			newStar.scale = star.scale;
			newStar.color = Color.white;

			Vector3 pos = newStar.transform.position;
			pos.z -= 1;
			newStar.transform.position = pos;

			newStar.SetSprite ("IconStarFull");


			var seq = DOTween.Sequence();

			var win = newStar.transform;
			win.DOComplete();
			win.SetScaleXYZ(0, 0, 1);
			seq.Append(win.DOScale(new Vector3(1, 1, 1), 0.9F).SetEase(Ease.OutElastic).SetDelay(0.1f).OnStart(
				() =>
				{ 
                    if (puzzle != null)
						AbstractMonoView<BoardViewHandler>.Instance.PlayStar(this.currentStar);
				}
			)
				.OnComplete(
					() =>
					{
						star.SetSprite ("IconStarFull");
						win.SetScaleXYZ(0, 0, 1);
					}
				));

			if (currentStar + 1 == amount)
			{
				var delay = DOTween.Sequence();
				for (int i = 0; i < stars.Count; ++i)
				{
					// move win to center
					var seqIn = DOTween.Sequence();
					seqIn.Append(stars[i].transform.DOLocalMove(center, 0.35f));
					seqIn.Append(stars[i].transform.DOScale(Vector3.zero,  0.2f));

					delay.Join(seqIn);
				}
				seq.Append(delay);
				// The overlay is already at scale 0, so this is a 0.3 second pause whose start
				// swaps in the crown.
				seq.Append(win.DOScale(new Vector3(0, 0, 1), 0.3f).SetEase(Ease.Linear).OnStart(
					() =>
					{ 
						Vector3 start = center + Vector3.back;
						win.localPosition = start;
						
						newStar.SetSprite ("IconCrown");
						CrownExplosion.Play (true);
                        if (puzzle != null)
							AbstractMonoView<BoardViewHandler>.Instance.PlayStar(3);
					}
				));

				seq.Append(win.DOScale(new Vector3(1F, 1f, 1f), 0.8F).SetEase(Ease.OutElastic));
			}
			
			return seq.SetDelay(0.2f);
		}

		public override void Close()
		{
			// Unity reports a destroyed object as null, so a destroyed view does nothing.
			if (this.gameObject == null)
				return;
			
			// Completing the opening animation first puts every part in its final place.
			if (this.openSeq != null && this.openSeq.IsActive())
				this.openSeq.Complete();
			
			var seq = DOTween.Sequence();
			foreach (var part in this.BottomParts)
			{
				part.DOComplete();
				part.DOLocalMoveY(0, 0.4f);
			}
			this.VictoryPlate.DOComplete();
			seq.Join(this.VictoryPlate.DOLocalMoveY(740, 0.7f));

			Transform shine = Shine, shineShadow = ShineShadow;
			var fadeTime = 0.35f;
			seq.Join(Constants.DOFadeTransform(shine, 0, fadeTime));
			seq.Join(Constants.DOFadeTransform(shineShadow, 0, fadeTime));

			// If seq is killed before finishing, for example by DOTween.KillAll, the plate and
			// bars snap to their closed positions; base.Close runs only on completion.
			seq.OnKill(() => 
				{
					if (!seq.IsComplete()) {
						this.VictoryPlate.SetLocalY(740);
						
						foreach (var part in this.BottomParts)
						{
							part.SetLocalY(0);
						}
					}

				});
			seq.OnComplete(() =>
			{
			    base.Close();
			});
		}
	}
}
