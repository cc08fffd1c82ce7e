/*
 * Reports right-mouse input as grid clicks. Pressing the button fires onGridClick with the cell
 * under the pointer. While the button stays held, it fires again whenever the cell under the
 * pointer differs from the last one reported, so a drag reports each new cell it lands on.
 */
using Gamelogic.Grids;
using UnityEngine;
using _3000Packman;

namespace _2048 {
    public class RightCellClickHandler : MonoBehaviour {
        
        public RectPointEvent onGridClick;

        private IMap3D<RectPoint> _map;
        
        private RectPoint _lastMouseButton1DragPoint;
        
        void Update() {
            if (Input.GetMouseButtonDown(1)) {
                // The map is fetched on the first right-button press; the held-button branch below
                // also reads _map and depends on this.
                if (_map == null) {
                    _map = GetComponent<IHasRectMap>().Map;
                }

                RectPoint clickWorldPosition = _map[GetWorldPosition()];
                _lastMouseButton1DragPoint = clickWorldPosition;
                if (onGridClick != null) {
                    onGridClick.Invoke(clickWorldPosition);
                }
            }
            if (Input.GetMouseButton(1)) {
                RectPoint dragWorldPosition = _map[GetWorldPosition()];
                if (dragWorldPosition != _lastMouseButton1DragPoint) {
                    _lastMouseButton1DragPoint = _map[GetWorldPosition()];
                    if (onGridClick != null) {
                        onGridClick.Invoke(_map[GetWorldPosition()]);
                    }
                }
            }
        }
        
        private Vector3 GetWorldPosition() {
            return GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
        }
    }
}
