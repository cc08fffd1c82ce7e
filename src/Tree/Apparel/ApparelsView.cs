/*
 * The concrete apparel picker, whose list and close action are given by Set before each Open.
 */
using UnityEngine;

namespace Tree.Apparel
{
    public class ApparelsView : AbstractApparelsView
    {
        private GameObject[] _apparels;

        protected override GameObject[] InstanceApparels
        {
            get { return _apparels; }
        }

        /// <summary>
        /// The callback runs in DoWhenClosed with the character and the picked name.
        /// </summary>
        public void Set(GameObject[] objects, System.Action<BlackieInTreeController, string> doWhenClosed)
        {
            _apparels = objects;
            _doWhenClosed = doWhenClosed;
        }
    }
}
