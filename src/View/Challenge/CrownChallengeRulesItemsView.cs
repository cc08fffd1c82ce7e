/*
 * Item list that creates and clears the crown rules entries.
 */
using Items.Common;

namespace View.Challenge
{
    public class CrownChallengeRulesItemsView : ItemsController<CrownChallengeRulesItemView>{}
}
