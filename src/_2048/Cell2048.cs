/*
 * A 2048 board cell that stores its grid point and the token on it, or null when the cell is
 * empty.
 */
using System;
using System.Collections.Generic;
using _3000Packman;
using Gamelogic.Grids;
using UnityEngine;

namespace _2048 {
    public class Cell2048 : MonoBehaviour {
        [NonSerialized]
        public Token2048 token;

        [NonSerialized]
        public RectPoint point;

        /// <summary>
        /// Returns only the orthogonal neighbours that exist in the grid, so edge cells get three
        /// and corner cells two; for example, (0, 0) yields (1, 0) and (0, 1).
        /// </summary>
        public List<Cell2048> GetNeighbours(Grid2048 grid2048) {
            List<Cell2048> result = new List<Cell2048>();
            foreach (RectPoint direction in RectPoint.MainDirections) {
                RectPoint otherpoint = point + direction;
                Cell2048 otherCell2048 = null;
                if (grid2048.cells.Contains(otherpoint)) {
                    otherCell2048 = grid2048.cells[otherpoint];
                    result.Add(otherCell2048);
                }
            }
            return result;
        }
    }
}
