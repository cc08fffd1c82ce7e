/*
 * Makes a UI item selectable in the editor, with at most one selected at a time through
 * M3UIController.SelectedUIItem. Selecting shows the MeshRenderer under the child "0,0" as a
 * highlight, and unselecting hides it and clears the shared slot. The item also unselects itself
 * whenever the core raises CellSelectedInEditor, so picking a board cell drops the UI selection.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{

    //used for editor
    public class SelectableUIItem : MonoBehaviour
    {

        /// <summary>
        /// Set from outside by the code that selects this item, which assigns the action that
        /// should apply a new value.
        /// </summary>
        public Action<int> ChangeValue;

        private void OnEnable()
        {
            M3Core.Instance.CellSelectedInEditor += UnSelect;
        }

        private void OnDisable()
        {
            // Skips unsubscribing when no M3Core object can be found in the scene.
            var core = FindObjectOfType(typeof(M3Core)) as M3Core;
            if (core == null) return;
            M3Core.Instance.CellSelectedInEditor -= UnSelect;
        }

        public void Select()
        {
            if (M3UIController.Instance.SelectedUIItem != null)
            {
                bool isSame = M3UIController.Instance.SelectedUIItem == this;
                M3UIController.Instance.SelectedUIItem.UnSelect();
                // Clicking the item that is already selected only unselects it, so a second click
                // toggles it off.
                if (isSame) return;
            }
            var tf = transform.Find("0,0");
            // Passing true also searches inactive children, so the renderer is found even if its
            // object is inactive.
            tf.GetComponentInChildren<MeshRenderer>(true).enabled = true;
            M3UIController.Instance.SelectedUIItem = this;
        }

        public void UnSelect()
        {
            var tf = transform.Find("0,0");
            tf.GetComponentInChildren<MeshRenderer>(true).enabled = false;
            M3UIController.Instance.SelectedUIItem = null;
        }

    }
}
