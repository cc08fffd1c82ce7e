/*
 * Shows a text label over a tk2d UI item while the pointer hovers on it and hides the label on
 * hover out. The label is built on first use from a prefab on the CellMechanicNode instance.
 */
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using TMPro;
using UnityEngine;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class TooltipController : MonoBehaviour {
        public tk2dUIItem uiItem;
        private TextMeshPro text;
        public TextMeshPro Text {
            get {
                // Unity's overloaded null check also rebuilds the label if it was destroyed.
                if (!text) {
                    text = Instantiate(
                        AbstractMechanicNode<CellMechanicNode>.Instance.Text, transform
                    ).GetComponentInChildren<TextMeshPro>();
                    text.transform.SetLocalY(128);
                    var unrusText = transform.parent.GetComponent<tk2dTextMesh>().text;
                    // The parent's tk2dTextMesh text must be a key in rusTexts, because the
                    // dictionary indexer throws otherwise.
                    text.text = M3UIController.rusTexts[unrusText];
                }
                return text;
            }
            set { text = value; }
        }

        void OnEnable() {
            print("on-enable123");
            uiItem.OnHoverOver += HoverOver;
            uiItem.OnHoverOut += HoverOut;
        }

        /// <summary>
        /// Unsubscribing here stops a re-enable from adding the handlers twice.
        /// </summary>
        void OnDisable() {
            uiItem.OnHoverOver -= HoverOver;
            uiItem.OnHoverOut -= HoverOut;
        }

        private void HoverOver() {
            Text.gameObject.SetActive(true);
        }

        private void HoverOut() {
            Text.gameObject.SetActive(false);
        }
    }
}
