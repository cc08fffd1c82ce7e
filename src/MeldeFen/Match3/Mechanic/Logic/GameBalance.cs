using MeldeFen.M3Line.Code;
using UnityEngine;

namespace MeldeFen.Match3.Mechanic.Logic
{
    /// <summary>
    /// The numbers of the line mode's heroes by level.
    /// </summary>
    public class GameBalance
    {
        /// <summary>
        /// Pieces a level 1 hero needs for its bonus; each level needs one fewer, down to
        /// MinBonusCost.
        /// </summary>
        private const int BaseBonusCost = 15;
        private const int MinBonusCost = 5;

        /// <summary>
        /// The bonus gains a level every LevelsPerBonusLevel hero levels.
        /// </summary>
        private const int LevelsPerBonusLevel = 5;

        /// <summary>
        /// A hero at the given level that no save holds, for the editor and tests.
        /// </summary>
        public HeroData GetMockHeroByLevel(string hero, int level)
        {
            level = Mathf.Max(level, 1);
            return new HeroData
            {
                Hero = hero,
                Level = level,
                BonusCost = Mathf.Max(MinBonusCost, BaseBonusCost - (level - 1)),
                BonusLevel = 1 + (level - 1) / LevelsPerBonusLevel
            };
        }
    }
}
