/*
 * Runs one square of the 3000 level editor. It tracks whether the floor is shown, holds a
 * selection marker, and holds at most one spawned mechanic (needle, fly, coin or corner) under its
 * mechanics object. A static event clears the selection on every enabled cell at once. ToJson and
 * Load convert the cell to and from the JsonCell records Grid3000 saves.
 */
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System;
using System.Linq;
using UnityEngine;

namespace _3000Packman
{
    public class Cell3000 : MonoBehaviour
    {
        public GameObject selection;
        public GameObject cell;
        public GameObject mechanics;
        public GameObject needlePrefab;
        public GameObject flyPrefab;
        public GameObject coinPrefab;
        public GameObject cornerPrefab;

        /// <summary>
        /// Each enabled cell subscribes, so one OnUnselectEvent call hides every selection marker.
        /// </summary>
        public static event Action UnselectEvent;

        [System.NonSerialized]
        public Token3000 token;

        bool _isVisible;
        /// <summary>
        /// Toggles the cell's floor object along with the flag, and ToJson reads the flag.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                cell.SetActive(_isVisible);
            }
        }

        public RectPoint Point { get; set; }

        private void OnEnable()
        {
            UnselectEvent += Unselect;
        }

        private void OnDisable()
        {
            UnselectEvent -= Unselect;
        }

        private void Unselect()
        {
            selection.SetActive(false);
        }

        public void Select()
        {
            selection.SetActive(true);
        }

        public static void OnUnselectEvent()
        {
            UnselectEvent?.Invoke();
        }

        public void Clear()
        {
            IsVisible = false;
            ClearMechanics();
        }

        /// <summary>
        /// Each setter clears first, so a cell keeps one mechanic. The instance takes the prefab's
        /// name because ToJson saves child names and Load matches them.
        /// </summary>
        public void SetNeedle()
        {
            ClearMechanics();
            var go = Instantiate(needlePrefab, mechanics.transform);
            go.name = needlePrefab.name;
        }
        public void SetFly()
        {
            ClearMechanics();
            var go = Instantiate(flyPrefab, mechanics.transform);
            go.name = flyPrefab.name;
            // The fly needs its grid point to start its movement.
            go.GetComponent<Fly>().Init(Point);
        }
        public void SetCoin()
        {
            ClearMechanics();
            var go = Instantiate(coinPrefab, mechanics.transform);
            go.name = coinPrefab.name;
        }
        public void SetCorner()
        {
            ClearMechanics();
            var go = Instantiate(cornerPrefab, mechanics.transform);
            go.name = cornerPrefab.name;
        }

        public void ClearMechanics()
        {
            mechanics.transform.DestroyChildren();
        }

        /// <summary>
        /// Returns null for a hidden cell with no mechanics, which Grid3000.Save filters out of the
        /// file.
        /// </summary>
        public JsonCell ToJson()
        {
            if (!IsVisible && mechanics.transform.childCount == 0)
            {
                return null;
            }

            return new JsonCell
            {
                x = Point.X,
                y = Point.Y,
                isVisible = IsVisible,
                mechanics = mechanics.transform.GetChildren().Select(t => t.name).ToList()
            };
        }

        /// <summary>
        /// Only the names "Needle", "Fly", "Coin" and "Corner" are recognised. Because each setter
        /// clears the previous mechanic, a list holding several ends with the last match in this
        /// order.
        /// </summary>
        public void Load(JsonCell jsonCell)
        {
            IsVisible = jsonCell.isVisible;
            if (jsonCell.mechanics.Contains("Needle")) SetNeedle();
            if (jsonCell.mechanics.Contains("Fly")) SetFly();
            if (jsonCell.mechanics.Contains("Coin")) SetCoin();
            if (jsonCell.mechanics.Contains("Corner")) SetCorner();
        }
    }
}
