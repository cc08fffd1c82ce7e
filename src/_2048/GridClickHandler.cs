/*
 * Forwards each click on a tk2d UI item as the grid cell under the pointer, using the map of a
 * sibling IHasRectMap component that is fetched on the first click.
 */
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.Events;
using _3000Packman;

namespace _2048 {
    public class GridClickHandler : MonoBehaviour {
        public tk2dUIItem uiItem;
        
        public RectPointEvent onGridClick;

        private Vector3 _startDragPosition;
        private Vector3 _endDragPosition;

        private IMap3D<RectPoint> map;

        void OnEnable() {
            uiItem.OnClick += Click;
        }

        private void OnDisable() {
            uiItem.OnClick -= Click;
        }

        private void Click() {
            if (map == null) {
                map = GetComponent<IHasRectMap>().Map;
            }
            Vector3 clickPoint = GetWorldPosition();
            RectPoint cell = map[clickPoint];
            
            // onGridClick is a serializable UnityEvent, so listeners can be wired in the
            // Inspector; the null check covers a field that was never assigned.
            if (onGridClick != null) {
                onGridClick.Invoke(cell);
            }
        }
        
        private Vector3 GetWorldPosition() {
            return GridBuilderUtils.ScreenToWorld(uiItem.gameObject, Input.mousePosition);
        }
    }
}
