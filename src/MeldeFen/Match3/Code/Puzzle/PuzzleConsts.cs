/*
 * Maps puzzle target types to functions that return the game object used as that target's icon.
 * Each entry reads a mechanic node singleton only when its function is invoked, so building the
 * table touches no scene object.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;

namespace MeldeFen.Match3.Code.Puzzle
{
    /// <summary>
    /// Only a static lookup table; there is no behaviour beyond the dictionary.
    /// </summary>
    public static class PuzzleConsts
    {
        /// <summary>
        /// Holds 16 entries. A type not listed, such as Beetles or Carpet, throws
        /// KeyNotFoundException when read with the indexer, so callers need TryGetValue or the
        /// target's own IconGO. The Crates entry takes element 0 of the node's Crates collection,
        /// and the four bomb types each read their own field on the same classic node.
        /// </summary>
        public static Dictionary<PuzzleTargetType, Func<object>> GOs = new Dictionary<PuzzleTargetType, Func<object>>
            {
                { PuzzleTargetType.Treasures, () => { return AbstractMechanicNode<TreasureMechanicNode>.Instance.SmallIdol; }},
                { PuzzleTargetType.Nuts, () => { return AbstractMechanicNode<NutMechanicNode>.Instance.Token.gameObject; }},
                { PuzzleTargetType.Honey, () => { return AbstractMechanicNode<GooMechanicNode>.Instance.Goo; }},
                { PuzzleTargetType.Butterfly, () => { return AbstractMechanicNode<ButterflyMechanicNode>.Instance.Ballons; }},
                { PuzzleTargetType.CountdownTokens, () => { return AbstractMechanicNode<CountdownMechanicNode>.Instance.Token.gameObject; }},
                { PuzzleTargetType.Cones, () => { return AbstractMechanicNode<ConeMechanicNode>.Instance.Token.gameObject; }},
                { PuzzleTargetType.Eggs, () => { return AbstractMechanicNode<EggMechanicNode>.Instance.Token.gameObject; }},
                { PuzzleTargetType.CollectTokens, () => { return AbstractMechanicNode<CellMechanicNode>.Instance.SimpleToken; }},
                { PuzzleTargetType.Blackies, () => { return AbstractMechanicNode<SnowMechanicNode>.Instance.ItemInSnow.gameObject; }},
                { PuzzleTargetType.Tiles, () => { return AbstractMechanicNode<TileMechanicNode>.Instance.Tile.gameObject; }},
                { PuzzleTargetType.Points, () => { return AbstractMechanicNode<StoneMechanicNode>.Instance.Token.gameObject; }},
                { PuzzleTargetType.Crates, () => { return AbstractMechanicNode<CrateMechanicNode>.Instance.Crates[0].gameObject; }},

                { PuzzleTargetType.BombsMatch4, () => { return AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch4; }},
                { PuzzleTargetType.BombsMatch5, () => { return AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch5; }},
                { PuzzleTargetType.BombsMatch6, () => { return AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch6; }},
                { PuzzleTargetType.BombsMatch7, () => { return AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch7; }},
            };
    }
}
