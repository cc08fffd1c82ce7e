/*
 * Item list of HelpItem rows that HelpView fills from HelpData entries.
 */
using Items.Common;

namespace MeldeFen.Match3.Code.Mock.HelpView
{
public class HelpItems : ItemsController<HelpItem>
{
}
}
