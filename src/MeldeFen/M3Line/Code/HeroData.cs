namespace MeldeFen.M3Line.Code
{
    /// <summary>
    /// A hero's strength at its level, as the game balance sets it.
    /// </summary>
    public class HeroData
    {
        public string Hero;
        public int Level;

        /// <summary>
        /// Pieces of the hero's colour that charge its bonus once.
        /// </summary>
        public int BonusCost;

        public int BonusLevel;

        public int GetBonusLevel()
        {
            return BonusLevel;
        }
    }
}
