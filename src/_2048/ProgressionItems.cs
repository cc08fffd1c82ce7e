/*
 * Items controller for ProgressionItem entries.
 */
using Items.Common;

namespace _2048 {
    public class ProgressionItems : ItemsController<ProgressionItem> {
    }
}
