using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Hands the back key (Escape) to the listeners of EscapeButtonEvent, the latest subscriber
    /// first. A listener takes the press by adding itself to the list it gets; the listeners after
    /// it are then not called.
    /// </summary>
    public class KeyListener : MonoBehaviour
    {
        private static KeyListener _instance;

        public event Action<List<object>> EscapeButtonEvent;

        /// <summary>
        /// Created on first use, on its own object.
        /// </summary>
        public static KeyListener Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("KeyListener").AddComponent<KeyListener>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Keeps the listener across scene loads.
        /// </summary>
        public void Setup()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape) || EscapeButtonEvent == null)
            {
                return;
            }
            var takenBy = new List<object>();
            var handlers = EscapeButtonEvent.GetInvocationList();
            for (int i = handlers.Length - 1; i >= 0 && takenBy.Count == 0; i--)
            {
                ((Action<List<object>>) handlers[i])(takenBy);
            }
        }
    }
}
