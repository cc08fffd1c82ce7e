/*
 * Each frame, invokes the action of the first binding whose key went down; the break limits this
 * to one binding per frame, with earlier entries taking priority.
 */
using System.Collections.Generic;
using State;
using UnityEngine;
using UnityEngine.Events;

namespace _2048 {
    public class HotKeysHandler : MonoBehaviour {
        public List<HotKeyBinding> bindings = new List<HotKeyBinding>();

    
        void Update() {
            foreach (HotKeyBinding binding in bindings) {
                if (Input.GetKeyDown(binding.keyCode)) {
                    binding.action.Invoke();
                    break;
                }   
            }
        }
    }

    [System.Serializable]
    public class HotKeyBinding {
        public KeyCode keyCode;
        public UnityEvent action;
    }
}
