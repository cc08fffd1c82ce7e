/*
 * Drives a single dialog with a text field, a confirm button and a close button. Open stores a
 * callback, shows the "Body" child and fills the text. The confirm button runs that callback and
 * then hides the body, while the close button only hides it. Visibility is the body's active
 * state, not the state of this component's object.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class SimpleDialog : Singleton<SimpleDialog>
    {
        public tk2dUITextInput TextInput;
        public tk2dUIItem Button;
        public tk2dUIItem ButtonClose;

        public bool IsVisible
        {
            get { return _body.gameObject.activeSelf; }
        }

        private Transform _body;
        private Action _onClick;

        private void Awake()
        {
            // Caches the "Body" child once; Open, Close and IsVisible all depend on it.
            _body = transform.Find("Body");
        }

        private void OnEnable()
        {
            // Subscribed on enable and removed on disable, so toggling the object never attaches a
            // handler twice.
            Button.OnClick += OnClick;
            ButtonClose.OnClick += Close;
        }

        private void OnDisable()
        {
            Button.OnClick -= OnClick;
            ButtonClose.OnClick -= Close;
        }

        private void OnClick()
        {
            if (_onClick != null)
                _onClick();
            // Runs the callback first, then hides; the callback stays stored until the next Open
            // replaces it.
            Close();
        }

        public void Open(string text, Action onClick)
        {
            _onClick = onClick;
            _body.gameObject.SetActive(true);
            TextInput.Text = text;
        }

        private void Close()
        {
            _body.gameObject.SetActive(false);
        }
    }
}
