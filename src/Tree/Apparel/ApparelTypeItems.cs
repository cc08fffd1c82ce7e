/*
 * Holds the ApparelTypeItem slots that fill one category page.
 */
using Items.Common;

namespace Tree.Apparel
{
    public class ApparelTypeItems : ItemsController<ApparelTypeItem>
    {
    }
}
