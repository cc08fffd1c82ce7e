/*
 * Builds a search tree of puzzle states, where each Node keeps the move that led to it, its
 * parent, its children, its map entities and its win data. Print and ToSolution walk the parent
 * links back to the root, which carries no move.
 */
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Gamelogic.Grids;
using UnityEngine;

/**
 * Node data class for input puzzle model
 */

namespace Assets.Scripts.Nodes
{
    public class Node
    {
        public MoveAction moveAction;
        public Node parent;
        public List<Node> children = new List<Node>();
        public List<JsonMapEntity> mapEntities;
        public int depth;
        public bool isWin;
        public RectPoint winPoint;

        public void AddChild(Node node)
        {
            children.Add(node);
        }

        /// <summary>
        /// Logs the win point and the move chain in root-first order, built by prepending each move
        /// while climbing.
        /// </summary>
        public void Print()
        {
            var moveStar = string.Empty;
            var current = this;
            while (current.parent != null)
            {
                moveStar = current.moveAction + "," + moveStar;
                current = current.parent;
            }
            Debug.Log("winpoint: " + winPoint+" " + moveStar);
        }

        /// <summary>
        /// Returns the moves root-first as {x1, y1, x2, y2} arrays; inserting at index 0 reverses
        /// the leaf-to-root walk, and the root itself yields an empty list.
        /// </summary>
        public List<int[]> ToSolution()
        {
            var current = this;
            var sol = new List<int[]>();
            while (current.parent != null)
            {
                var m = current.moveAction;
                var act = new[] {m.point1.X, m.point1.Y, m.point2.X, m.point2.Y};
                sol.Insert(0, act);
                current = current.parent;
            }
            return sol;
        }

        public override string ToString()
        {
            return moveAction == null ? string.Empty : moveAction.ToString();
        }

        /// <summary>
        /// Nodes compare by the text of their last move only, not by path or entities.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
