/*
 * List controller that creates DLCItem rows.
 */
using Items.Common;

namespace Tree.DLC
{
    public class DLCItems : ItemsController<DLCItem>
    {
    }
}
