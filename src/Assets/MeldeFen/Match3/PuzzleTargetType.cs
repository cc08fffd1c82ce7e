/*
 * Kinds of goal a match-three puzzle can set, such as tiles, collectables, bomb matches and
 * points. Values are implicit from 0 in declaration order, so inserting a member renumbers every
 * later one.
 */
namespace Assets.MeldeFen.Match3
{
    public enum PuzzleTargetType
    {
        Tiles,
        Blackies,
        Nuts,
        Eggs,
        CollectTokens,
        Cones,
        Treasures,
        Honey,
        Butterfly,
        Points,
        CountdownTokens,
        Crates,
        BombsMatch4,
        BombsMatch5,
        BombsMatch6,
        BombsMatch7,
        Bugs,
        JamJar,
        SmartRockets,
        Enemies,
        MysterySacks,
        ColorMatch,
        TrayItems,
        Beetles,
        IceCubes,
        Sculptures,
        Bobbers,
        DogBone,
        Coconuts,
        Grass,
        Carpet
    }
}
