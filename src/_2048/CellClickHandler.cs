/*
 * Turns a press and release on a tk2d UI item into a grid click. The world position is stored on
 * press, and on release onGridClick fires with the cell under the pointer only if the pointer
 * moved less than 5 world units, so drags are not reported.
 */
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.Events;
using _3000Packman;

namespace _2048 {
    public class CellClickHandler : MonoBehaviour {
        public tk2dUIItem uiItem;
        
        public RectPointEvent onGridClick;

        private Vector3 _downPoint;

        private IMap3D<RectPoint> _map;

        void OnEnable() {
            uiItem.OnDown += Down;
            uiItem.OnRelease += Release;
        }

        private void OnDisable() {
            uiItem.OnDown -= Down;
            uiItem.OnRelease -= Release;
        }
        
        private void Down() {
            _downPoint = GetWorldPosition();
        }

        private void Release() {
            // The map comes from a sibling IHasRectMap component and is fetched on the first
            // release, then cached.
            if (_map == null) {
                _map = GetComponent<IHasRectMap>().Map;
            }
            
            Vector3 releasePoint = GetWorldPosition();
            // A 3-unit move between press and release counts as a click; a 5-unit move does not.
            if (Mathf.Abs((_downPoint - releasePoint).magnitude) < 5) {
                if (onGridClick != null) {
                    onGridClick.Invoke(_map[releasePoint]);
                }
            }
        }
        
        private Vector3 GetWorldPosition() {
            return GridBuilderUtils.ScreenToWorld(uiItem.gameObject, Input.mousePosition);
        }
    }
}
