/*
 * Declares list layout, alignment and direction options, and the contract for an item that is set
 * up with a click callback and later refreshed.
 */
using System;
using UnityEngine;

namespace Items.Common {
    public enum ItemsLayout {
        Horizontal,
        Vertical
    };

    public enum ItemsAlignment {
        Left,
        Center
    }

    public enum ItemsDirection {
        Default,
        Inverse
    }

    public interface WrappedItem {
        void Init(string value, Action<string> OnClick, bool isChecked);
        void UpdateItem(string value, bool isChecked);
    }
}
