using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using UnityEngine;

namespace Assets.Scripts.View
{
    /// <summary>
    /// The hop-over board's screen: the level's name and hints, the pause, walkthrough and undo
    /// buttons, the background and soundscape handed over by the level list, and the star sounds
    /// of the victory view.
    /// </summary>
    [BindingValue("BoardView")]
    public class BoardViewHandler : MyViewHandler<BoardViewHandler>
    {
        public AudioClip StarClip;
        public AudioClip CrownClip;
        public tk2dSpriteFromTexture Background;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => BoardView.IsVisible; }
        }

        void Start()
        {
            var state = StateHolder.Instance;
            if (state.HopoverTexture != null)
            {
                Background.texture = state.HopoverTexture;
                Background.ForceBuild();
            }
            AbstractLazySingleton<AudioManager>.Instance.StopAllMusic();
            AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, state.HopoverSounscape);
            Open();
        }

        public override bool OnBackButton()
        {
            Views.Get<PauseViewHandler>().Open();
            return true;
        }

        public override void Open()
        {
            base.Open();
            binding.SetOnClick(() => BoardView.Pause, () => OnBackButton());
            binding.SetOnClick(() => BoardView.Hint, OnHint);
            binding.SetOnClick(() => BoardView.Undo, () => Singleton<InputController>.Instance.Undo());
        }

        /// <summary>
        /// Shows the walkthrough steps bought for the level. Once they are on screen, or when none
        /// is bought, it offers one more, unless every step is bought already.
        /// </summary>
        private void OnHint()
        {
            var inputController = Singleton<InputController>.Instance;
            var allOpened = HasSolutionOnStep(puzzle.solution.Count + inputController.GetNotJumpingMapEntities().Count);
            if (HasSolution && (!inputController.showingSolution || allOpened))
            {
                ShowWalkthrough();
            }
            else
            {
                Views.Get<OneMoreViewHandler>().Open();
            }
        }

        /// <summary>
        /// The sound of star number star (0 to 2), or of the crown for 3.
        /// </summary>
        public void PlayStar(int star)
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(star < 3 ? StarClip : CrownClip);
        }
    }
}
