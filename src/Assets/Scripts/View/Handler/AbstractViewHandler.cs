using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View.Handler
{
    /// <summary>
    /// Base of the view handlers. A handler sits on its view's root object; the view is shown and
    /// hidden through its propertyExpression binding (e.g. ShopView.IsVisible). The back key goes
    /// to the visible handler with the highest ZOrder, the latest opened among equals.
    /// </summary>
    public abstract class AbstractViewHandler<T> : AbstractMonoView<T>, IBackButtonHandler where T : MonoAchetype
    {
        protected static IBinding binding
        {
            get { return EasyBinding.Instance; }
        }

        protected abstract Expression<Func<object>> propertyExpression { get; }

        public bool IsVisible
        {
            get
            {
                var view = binding.GameObject(propertyExpression);
                return view != null && view.activeInHierarchy;
            }
        }

        public virtual int ZOrder
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns true when the back key was used up.
        /// </summary>
        public virtual bool OnBackButton()
        {
            return false;
        }

        protected void OpenSelf()
        {
            binding.Open(propertyExpression);
            BackButtonHandlers.Add(this);
        }

        public virtual void Close()
        {
            binding.Close(propertyExpression);
        }
    }

    internal interface IBackButtonHandler
    {
        bool IsVisible { get; }
        int ZOrder { get; }
        bool OnBackButton();
    }

    /// <summary>
    /// The handlers that were opened, latest last. Listens to the escape key from the first
    /// opening on.
    /// </summary>
    internal static class BackButtonHandlers
    {
        private static readonly List<IBackButtonHandler> Handlers = new List<IBackButtonHandler>();

        public static void Add(IBackButtonHandler handler)
        {
            Handlers.Remove(handler);
            Handlers.Add(handler);
            var keyListener = global::Core.KeyListener.Instance;
            if (keyListener == null)
                return;
            keyListener.EscapeButtonEvent -= OnEscape;
            keyListener.EscapeButtonEvent += OnEscape;
        }

        private static void OnEscape(List<object> used)
        {
            Handlers.RemoveAll(h => (UnityEngine.Object)h == null);
            if (used.Count > 0)
                return;
            var top = Handlers.Where(h => h.IsVisible).Reverse().OrderByDescending(h => h.ZOrder).FirstOrDefault();
            if (top != null && top.OnBackButton())
                used.Add(top);
        }
    }
}
