/*
 * Shows and hides the in-game pause menu, binding Resume, Levels and Restart on each open, with
 * Levels and Restart sent to an IPauseViewBehaviour. Opening fades in the black background and
 * fans the buttons downward from the resume button. Closing fades the background, slides the
 * buttons back in one joined sequence, and hides the view only when that sequence completes.
 * closeSequence links the two: an open kills a running close so that its completion cannot hide
 * the menu that was just reopened.
 */
using System;
using DG.Tweening;
using View.PauseViewBahaviour;

namespace Assets.Scripts.View
{
    [Assets.Scripts.View.Attribute.BindingValue("PauseView")]
    public class PauseViewHandler : MyViewHandler<PauseViewHandler>
    {
        public UnityEngine.Transform[] Buttons;
        public tk2dCameraAnchor Anchor;

        /// <summary>
        /// Holds the latest close animation, or null after an open has cleared it.
        /// </summary>
        private Sequence closeSequence;
        
        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => PauseView.IsVisible; }
        }

        void Start()
        {
            Anchor.AnchorCamera = UnityEngine.Camera.main;
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder
        {
            get { return 1; }
        }

        public override void Open()
        {
            // The parameterless open uses the shared hop-over behaviour singleton for the Levels
            // and Restart actions.
            Open(Assets.MeldeFen.Common.Utils.SimpleSingleton<HopOverPauseViewBehaviour>.Instance);
        }
        
        public void Open(IPauseViewBehaviour behaviour)
        {
            // When in-game actions are blocked, the whole open is skipped, so the view stays
            // hidden and no bindings change.
            if (!InGameMouseHandler.canDoActions)
            {
                return;
            }

            if (closeSequence != null && closeSequence.IsActive())
            {
                closeSequence.Kill();
            }
            closeSequence = null;

            OpenSelf();
            
            Constants.SetupSoundButtonsBinding();
            Constants.UpdateSoundButtonsView();
                
            binding.SetOnClick(() => PauseView.Resume, Close);
            binding.SetOnClick(() => PauseView.Levels, behaviour.OpenLevelsView);
            binding.SetOnClick(() => PauseView.Restart, behaviour.Restart);

            UnityEngine.Transform bgTransform = gameObject.transform.Find("BlackBG");
            
            // Resets the background fade before the visible fade below, so every open runs the
            // same fade.
            Constants.DOFadeTransform(bgTransform, 0f, 0f, 0f);
            
            Constants.DOFadeTransform(
                bgTransform,
                0.25f, 
                0.3f,
                0f);
            
            var pos = gameObject.transform.Find("UpperLeft/ResumeButton").localPosition;
            // Buttons start stacked on the resume button's position, one unit further along z.
            pos.z++;
            for (var i = 0; i < Buttons.Length; i++)
            {
                Buttons[i].transform.localPosition = pos;
            }

            for (var i = 0; i < Buttons.Length; i++)
            {
                var pos2 = pos;
                // Each button ends (i+1)*250 units below the resume button, so the first lands at
                // 250 and the third at 750, all moving over 0.3 s.
                pos2.y -= (i+1) * 250;
                Buttons[i].DOLocalMove(pos2, 0.3f);
            }
        }

        /// <summary>
        /// Hides at once, skipping the fade and slide that Close plays.
        /// </summary>
        public void CloseNoAnimation() {
            base.Close();
        }

        public override void Close()
        {
            UnityEngine.Transform bgTransform = gameObject.transform.Find("BlackBG");
            Constants.DOFadeTransform(
                bgTransform,
                0f, 
                0.3f,
                0f);

            var sequence = DOTween.Sequence();
            closeSequence = sequence;
            var pos = gameObject.transform.Find("UpperLeft/ResumeButton").localPosition;
            pos.z++;
            for (var i = 0; i < Buttons.Length; i++)
            {
                sequence.Join(Buttons[i].DOLocalMove(pos, 0.3f));
            }
            
            // The view is hidden only after every button has slid back; a reopen before then kills
            // this sequence, so the hide never runs.
            sequence.OnComplete(() => { base.Close(); });
        }
    }
}
