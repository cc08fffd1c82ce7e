/*
 * Holds the ApparelItem slots that fill one apparel page.
 */
using Items.Common;

namespace Tree.Apparel
{
    public class ApparelItems : ItemsController<ApparelItem>
    {
    }
}
