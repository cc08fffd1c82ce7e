using System;
using System.Collections;
using MeldeFen.TK2DEasyBinding;
using TMPro;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>
    /// Marks a scene object as the target of one binding key. Path holds the key, e.g.
    /// "ShopView.Hints", or a field name inside a list item, e.g. "Text".
    /// </summary>
    public class tk2dBinding : MonoBehaviour
    {
        public string Path;

        private Action _onClick;
        private bool _clickOnce;
        private bool _isHooked;
        private object _value;

        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Shows an item field's value: string as text (or sprite name where there is no text),
        /// bool as visibility, Color as colour, actions as the click, a list as child items, and
        /// anything else as its text.
        /// </summary>
        public void SetValue(object value)
        {
            var items = this as tk2dItemsBinding;
            if (value == null)
                _onClick = null;
            else if (value is Delegate)
            {
                var clickWithBinding = value as Action<tk2dOnClickBinding>;
                SetOnClick(clickWithBinding != null ? () => clickWithBinding(this as tk2dOnClickBinding) : value as Action);
            }
            else if (value is string)
                SetText((string)value);
            else if (value is bool)
                SetVisible((bool)value);
            else if (value is Color)
                SetColor((Color)value);
            else if (items != null && value is IEnumerable)
            {
                items.Clear();
                foreach (var item in (IEnumerable)value)
                    items.InsertItem(items.ItemBindings.Count, item);
            }
            else
                SetText(value.ToString());
        }

        public void SetText(string value)
        {
            _value = value;
            var textMesh = GetComponent<tk2dTextMesh>();
            if (textMesh != null)
            {
                textMesh.text = value;
                return;
            }
            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                textMeshPro.text = value;
                return;
            }
            // A sprite-only object takes the string as its sprite name.
            SetSprite(value);
        }

        public void SetSprite(string spriteName)
        {
            var sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                _value = spriteName;
                sprite.SetSprite(spriteName);
            }
        }

        public void SetColor(Color color)
        {
            _value = color;
            var sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
                sprite.color = color;
            var textMesh = GetComponent<tk2dTextMesh>();
            if (textMesh != null)
                textMesh.color = color;
            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
                textMeshPro.color = color;
        }

        public void SetFloat(float value)
        {
            _value = value;
            var bar = GetComponent<tk2dUIProgressBar>();
            if (bar != null)
                bar.Value = value;
            var slider = GetComponent<SliderTk2D>();
            if (slider != null)
                slider.Progress = value;
        }

        public void SetVisible(bool isVisible)
        {
            _value = isVisible;
            gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Replaces the click action of the tk2dUIItem on this object; null removes it. With once,
        /// the action is dropped after its first click.
        /// </summary>
        public void SetOnClick(Action action, bool once = false)
        {
            _onClick = action;
            _clickOnce = once;
            HookClick();
        }

        protected void HookClick()
        {
            if (_isHooked)
                return;
            var uiItem = GetComponent<tk2dUIItem>();
            if (uiItem == null)
                uiItem = gameObject.AddComponent<tk2dUIItem>();
            uiItem.OnClick += Click;
            _isHooked = true;
        }

        private void Click()
        {
            var action = _onClick;
            if (_clickOnce)
                _onClick = null;
            if (action != null)
                action();
        }
    }
}
