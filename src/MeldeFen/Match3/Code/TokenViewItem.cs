/*
 * Holds a token view's selection flag and click callback.
 */
using System;

namespace MeldeFen.Match3.Code
{
    public class TokenViewItem
    {
        public bool IsSelected;

        public Action OnClick;
    }
}
