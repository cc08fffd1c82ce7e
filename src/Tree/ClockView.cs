/*
 * Shows a live countdown to a UTC deadline, refreshed every frame while the clock is active.
 */
using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Tree
{
    public class ClockView : MonoBehaviour
    {
        public tk2dTextMesh Text;
        private DateTime _till;

        public void Open(DateTime till)
        {
            _till = till;
            gameObject.SetActive(true);
        }
        
        private void Update()
        {
            // Once the deadline passes, the text stops updating and keeps its last value.
            if (DateTime.UtcNow <= _till)
            {
                Text.text = TimeFormat.Format((int)(_till - DateTime.UtcNow).TotalSeconds);
            }
        }
    }
}
