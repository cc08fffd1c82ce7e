/*
 * Game-over panel for the match-three mode with three variants (plain, balloon flew away, bombs
 * blew), one visible at a time. Open shows the plain variant, fills the level title, hides the
 * board's top panel and wires Back and Click. The two variant openers call Open first and then
 * swap the flags. Close unbinds the click handlers before animating out.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;

namespace Assets.Scripts.View
{
    [BindingValue("M3TryAgainView")]
    public class M3TryAgainViewHandler : MyViewHandler<M3TryAgainViewHandler>
    {
        #region reference properties

        public TMPro.TextMeshPro levelTitle;

        #endregion

        protected override Expression<System.Func<object>> propertyExpression
        {
            get
            {
                return () => M3TryAgainView.IsVisible;
            }
        }

        public override bool OnBackButton()
        {
            // Drops tracked click handlers so no further taps reach this view while the scene
            // changes.
            UnbindAll();
            global::Fx.Fader.Instance.LoadScene("TreeScene", Singleton<M3Core>.Instance.Clear);
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        public void OpenWithBalloon()
        {
            Open();
            binding.SetVisible(() => M3TryAgainView.IsBombsBlew, false);
            binding.SetVisible(() => M3TryAgainView.IsSimple, false);
            binding.SetVisible(() => M3TryAgainView.IsBallonFlewAway, true);
        }

        public void OpenWithBombs()
        {
            Open();
            binding.SetVisible(() => M3TryAgainView.IsBallonFlewAway, false);
            binding.SetVisible(() => M3TryAgainView.IsSimple, false);
            binding.SetVisible(() => M3TryAgainView.IsBombsBlew, true);
        }

        public override void Open()
        {
            base.Open();

            Constants.ShakeScale(1, this.gameObject.transform);
            // Takes the part after the first '-' in the puzzle name, e.g. "tree-12" gives "12"; a
            // name without '-' makes the index throw.
            levelTitle.text = State.StateHolder.GetTranslation("level") + " " + Singleton<M3Core>.Instance.puzzleName.Split(new char[1] { '-' })[1];
            Views.Get<M3BoardViewHandler>().HideTopPanel();
            binding.SetVisible(() => M3TryAgainView.IsBallonFlewAway, false);
            binding.SetVisible(() => M3TryAgainView.IsBombsBlew, false);
            binding.SetVisible(() => M3TryAgainView.IsSimple, true);

            // SetOnClick records these bindings so UnbindAll can remove them later.
            SetOnClick(() => M3TryAgainView.Back, () =>
            {
                OnBackButton();
            });
            SetOnClick(() => M3TryAgainView.Click, () =>
            {
                Singleton<M3Core>.Instance.Clear();
                // The start view opens only after the close animation completes.
                Close().OnComplete(Views.Get<M3StartViewHandler>().Open);
                var value = State.StateHolder.Instance.GetConfigIntegerValue(Constants.RemoteKeys.IINTERSTITIAL_INTERVAL_M3.ToString());
                // With an interval of 3 the ad shows after games 3, 6 and 9; dev builds show it
                // every time; an interval of 0 throws on the modulo.
                if (save.playedM3Games % value == 0 || Platform.Platf.Inst.IsDev)
                {
                    Ads.AdMob.Instance.ShowInterstitial();
                }
            });
        }

        public Sequence Close()
        {
            // Handlers are removed first, so taps during the 0.45 s animation do nothing.
            UnbindAll();
            return Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
                new FadeInAnimationBundle
                {
                    Transform = this.transform
                },
                new ScaleAnimationBundle
                {
                    Transform = this.transform,
                    Scale = .8f
                }
            }, () =>
            {
                base.Close();
            }, .45f);
        }
    }
}
