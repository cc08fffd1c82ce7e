/*
 * Base grid token with an integer value, its grid point, and a stack of actions to run on arrival.
 * Grid3000 sets point and calls OnArrivedAtPointEvent when a move tween finishes.
 */
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace _3000Packman
{
    public class Token3000 : MonoBehaviour
    {
        public TextMeshPro textMesh;
        int value = 1;
        [System.NonSerialized]
        public RectPoint point;
        /// <summary>
        /// Last in, first out; exactly one action runs per arrival, so queued extras wait for later
        /// moves.
        /// </summary>
        public Stack<Action> actions = new Stack<Action>();

        public event Action ArrivedAtPointEvent;

        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
            }
        }

        void Start()
        {
            UpdateView();
        }

        public void IncValue()
        {
            Value = Value + 1;
            UpdateView();
        }

        private void UpdateView()
        {
        }

        /// <summary>
        /// An arrival with an empty stack does nothing. A popped action may start a new move that
        /// will pop the next one.
        /// </summary>
        public void OnArrivedAtPointEvent()
        {
            if (actions.Count > 0)
            {
                actions.Pop().Invoke();
            }
        }
    }
}
