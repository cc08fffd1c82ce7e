using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.View;

namespace View.Challenge
{
    /// <summary>
    /// A popup that fills its content on opening, pops in, and fades and shrinks out on closing.
    /// OkButton runs OkButtonClick (which closes); CloseButton and BgButton close. DoWhenClosed
    /// runs once the close animation is over and the view is inactive.
    /// </summary>
    public abstract class AbstractAnimatedView : SimpleView
    {
        public tk2dUIItem OkButton;
        public tk2dUIItem CloseButton;
        public tk2dUIItem BgButton;

        public override void Open()
        {
            JustOpen();
        }

        protected void JustOpen()
        {
            gameObject.SetActive(true);
            InitContent();
            // Removed first, so reopening never subscribes twice.
            Unsubscribe();
            if (OkButton != null)
                OkButton.OnClick += OkButtonClick;
            if (CloseButton != null)
                CloseButton.OnClick += Close;
            if (BgButton != null)
                BgButton.OnClick += Close;
            Constants.ShakeScale(1f, transform);
        }

        protected virtual void InitContent()
        {
        }

        protected virtual void OkButtonClick()
        {
            Close();
        }

        protected virtual void DoWhenClosed()
        {
        }

        public override void Close()
        {
            Unsubscribe();
            Constants.ShowCloseAnimation(new List<AnimationBundle>
                {
                    new FadeInAnimationBundle {Transform = transform},
                    new ScaleAnimationBundle {Transform = transform, Scale = 0.8f}
                },
                () =>
                {
                    gameObject.SetActive(false);
                    DoWhenClosed();
                },
                0.45f);
        }

        private void Unsubscribe()
        {
            if (OkButton != null)
                OkButton.OnClick -= OkButtonClick;
            if (CloseButton != null)
                CloseButton.OnClick -= Close;
            if (BgButton != null)
                BgButton.OnClick -= Close;
        }
    }
}
