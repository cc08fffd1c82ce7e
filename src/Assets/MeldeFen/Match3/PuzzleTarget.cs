/*
 * Holds a puzzle's goals in two forms: PuzzleTarget is the plain serializable record (type,
 * amount, colour, argument list), and PuzzleTargetInst is the runtime object whose subclass
 * carries the type-specific behaviour. GetByJson turns a record into an instance by picking the
 * subclass with GetByType and then copying the record's fields in through LoadArgs. ToPuzzleTarget
 * goes the other way, building a fresh record from the instance. Instances reach the running
 * M3Core singleton through a lazily cached Core property, which GetFromCoreTargets uses to read
 * amounts from the core's own target list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MeldeFen.Match3.Code.Puzzle.PuzzleTargets;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Puzzle;
using Gamelogic.Extensions;

namespace Assets.MeldeFen.Match3
{
    /// <summary>
    /// Plain data form of a target, with public fields so it can be serialized and then turned into
    /// a runtime instance by PuzzleTargetInst.GetByJson.
    /// </summary>
    [Serializable]
    public class PuzzleTarget
    {
        public PuzzleTargetType type;
        public int amount;
        public TokenColor tokenColor;
        public List<JsonTargetArgs> argsList = new List<JsonTargetArgs>();
    }

    public abstract class PuzzleTargetInst
    {
        public int amount;
        public TokenColor tokenColor;
        public abstract PuzzleTargetType Type { get; }
        public abstract Func<object> IconGO { get;}

        public bool IsOneValueTargetType
        {
            // Only Honey and Carpet count as one-value targets; every other type returns false.
            get { return Type == PuzzleTargetType.Honey || Type == PuzzleTargetType.Carpet; }
        }

        public List<JsonTargetArgs> argsList = new List<JsonTargetArgs>();

        /// <summary>
        /// Static and shared by every instance, so the default GetTargetPoints hands out the same
        /// empty list without allocating.
        /// </summary>
        private static readonly List<RectPoint> EmptyList = new List<RectPoint>();

        public abstract int CountTargets();

        public virtual System.Collections.Generic.IEnumerable<RectPoint> GetTargetPoints()
        {
            return EmptyList;
        }

        private M3Core _core;
        protected M3Core Core
        {
            // Looks up the singleton on first use and caches it in _core, so later reads skip the
            // lookup.
            get { return _core ?? (_core = Singleton<M3Core>.Instance); }
        }

        /// <summary>
        /// Maps each enum value to a new instance of its subclass; any value not listed throws
        /// ArgumentOutOfRangeException rather than returning null.
        /// </summary>
        public static PuzzleTargetInst GetByType(PuzzleTargetType targetType)
        {
            switch (targetType)
            {
                case PuzzleTargetType.Blackies:
                    return new BlackiesTarget();
                case PuzzleTargetType.Tiles:
                    return new TilesTarget();
                case PuzzleTargetType.Nuts:
                    return new NutsTarget();
                case PuzzleTargetType.Eggs:
                    return new EggsTarget();
                case PuzzleTargetType.CollectTokens:
                    return new CollectTokensTarget();
                case PuzzleTargetType.Cones:
                    return new ConesTarget();
                case PuzzleTargetType.Treasures:
                    return new TreasuresTarget();
                case PuzzleTargetType.Honey:
                    return new HoneyTarget();
                case PuzzleTargetType.Butterfly:
                    return new ButterflyTarget();
                case PuzzleTargetType.CountdownTokens:
                    return new CountdownTokensTarget();
                case PuzzleTargetType.Crates:
                    return new CratesTarget();

                case PuzzleTargetType.BombsMatch4:
                    return new BombsMatch4Target();
                case PuzzleTargetType.BombsMatch5:
                    return new BombsMatch5Target();
                case PuzzleTargetType.BombsMatch6:
                    return new BombsMatch6Target();
                case PuzzleTargetType.BombsMatch7:
                    return new BombsMatch7Target();

                case PuzzleTargetType.Points:
                    return new PointsTarget();
                case PuzzleTargetType.Bugs:
                    return new BugsTarget();
                case PuzzleTargetType.JamJar:
                    return new JamJarTarget();
                case PuzzleTargetType.SmartRockets:
                    return new SmartRocketsTarget();
                case PuzzleTargetType.MysterySacks:
                    return new MysterySacksTarget();
                case PuzzleTargetType.Enemies:
                    return new EnemiesTarget();
                case PuzzleTargetType.ColorMatch:
                    return new ColorMatchTarget();
                case PuzzleTargetType.TrayItems:
                    return new TrayItemsTarget();

                case PuzzleTargetType.Beetles:
                    return new BeetlesTarget();
                case PuzzleTargetType.IceCubes:
                    return new IceCubeTarget();
                case PuzzleTargetType.Sculptures:
                    return new SculpturesTarget();
                case PuzzleTargetType.Bobbers:
                    return new BobbersTarget();
                case PuzzleTargetType.DogBone:
                    return new DogBoneTarget();
                case PuzzleTargetType.Coconuts:
                    return new CoconutsTarget();
                case PuzzleTargetType.Grass:
                    return new GrassTarget();
                case PuzzleTargetType.Carpet:
                    return new CarpetTarget();

                default:
                    throw new ArgumentOutOfRangeException("targetType");
            }
        }

        protected int GetFromCoreTargets(PuzzleTargetType type)
        {
            // Takes the first core target whose Type matches; if none matches it returns 0, so a
            // missing target reads as a zero amount.
            var target = Core.targets.Find(t => t.Type == type);
            return target == null ? 0 : target.amount;
        }

        public PuzzleTarget ToPuzzleTarget()
        {
            // The argument list comes from GetArgsList, not from the argsList field, so the base
            // class writes out an empty list and only subclasses that override GetArgsList
            // round-trip their arguments.
            return new PuzzleTarget { type = this.Type, amount = this.amount, tokenColor = this.tokenColor, argsList = GetArgsList() };
        }

        public virtual List<JsonTargetArgs> GetArgsList()
        {
            return new List<JsonTargetArgs>();
        }

        public static PuzzleTargetInst GetByJson(PuzzleTarget json)
        {
            // The subclass is chosen before any fields are copied, so an override of LoadArgs can
            // interpret the arguments for its own type.
            var instance = GetByType(json.type);
            instance.LoadArgs(json);
            return instance;
        }

        public virtual void LoadArgs(PuzzleTarget json)
        {
            amount = json.amount;
            tokenColor = json.tokenColor;
            // Copies into a new list, so later edits to this instance's argsList don't change the
            // source record; a null json.argsList makes the List constructor throw.
            argsList = new List<JsonTargetArgs>(json.argsList);
        }
    }
}
