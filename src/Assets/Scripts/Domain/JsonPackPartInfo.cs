/*
 * Computes price, total reward and star count for one part of a puzzle pack. All three come from
 * its counts of one-, two- and three-star levels and the pack's reward table.
 */
using System;

namespace Assets.Scripts.Domain
{
    public class JsonPackPartInfo
    {
        public int packNumber;
        public int packPart;
        public int star1Levels;
        public int star2Levels;
        public int star3Levels;

        public int GetPrice()
        {
            var rewards = Constants.GetRewardsByPack(packNumber);
            var total = GetTotalReward();
            // The price starts at 70% of the total reward, rounded to the nearest whole number;
            // e.g. a total of 100 gives 70.
            total = (int) Math.Round(total*0.7f);
            // Part 0 of pack 1 gets no adjustment. For other packs, part 0 costs four one-star
            // rewards more and part 1 four less.
            var isTutorialPack = (packNumber == 1 && packPart == 0);
            if (!isTutorialPack)
            {
                if (packPart == 0)
                {
                    total += 4 * rewards[0];
                }
                else if (packPart == 1)
                {
                    total -= 4 * rewards[0];
                }
            }
            return RoundToLowerTens(total);
        }

        public int GetTotalReward()
        {
            var rewards = Constants.GetRewardsByPack(packNumber);
            // The rewards table is read at indexes 0, 1 and 2, one per star tier, so it must hold
            // at least three entries.
            var total = star1Levels * rewards[0] + star2Levels * rewards[1] + star3Levels * rewards[2];
            return total;
        }

        public int GetStarsNumber()
        {
            return star1Levels + star2Levels + star3Levels;
        }

        private int RoundToLowerTens(int value)
        {
            // Integer division drops the units digit: 157 becomes 150, and negative values move
            // toward zero.
            var tens = value/10;
            return tens*10;
        }
    }
}
