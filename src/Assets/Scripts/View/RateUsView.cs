/*
 * Runs the rate-us popup, which shakes into view on open and shrinks to a tenth of its size before
 * hiding. The Yes button goes to the rate-us target, and Close, No and the background all close
 * it. Click handlers are added on each open and removed on each close, so the pair must stay
 * balanced.
 */
using System;
using DG.Tweening;

namespace Assets.Scripts.View
{
    public class RateUsView
    {
        /// <summary>
        /// Serves only as the binding key that the handler's property expression points at.
        /// </summary>
        public static object IsVisible;
    }

    public class RateUsViewHandler : MyViewHandler<RateUsViewHandler>
    {
        [UnityEngine.SerializeField] tk2dUIItem btnClose;
        [UnityEngine.SerializeField] tk2dUIItem btnYes;
        [UnityEngine.SerializeField] tk2dUIItem btnNo;
        [UnityEngine.SerializeField] tk2dUIItem btnBg;
        
        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => RateUsView.IsVisible; }
        }
        
        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder
        {
            // Sits above views that use order 1, such as the pause menu.
            get { return 2; }
        }

        public override void Open()
        {
            // Finishes any running tween with its callbacks, so a pending close runs base.Close
            // before the view is opened again.
            gameObject.transform.DOComplete(true);
            base.Open();

            Constants.ShakeScale(1, gameObject.transform);
            
            btnClose.OnClick += Close;
            btnYes.OnClick += Scripts.LevelsView.LevelsViewControllerHandler.GoToRateUs;
            btnNo.OnClick += Close;
            btnBg.OnClick += Close;
        }

        public override void Close()
        {
            // Handlers are removed before the shrink starts, so clicks during the 0.3 s animation
            // do nothing.
            btnClose.OnClick -= Close;
            btnYes.OnClick -= Scripts.LevelsView.LevelsViewControllerHandler.GoToRateUs;
            btnNo.OnClick -= Close;
            btnBg.OnClick -= Close;

            var transform = gameObject.transform;
            transform.DOScale(new UnityEngine.Vector3(0.1f, 0.1f, 1f), 0.3f).
                OnComplete(() => { base.Close(); });
        }
    }
}
