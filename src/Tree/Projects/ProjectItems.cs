/*
 * Specialises ItemsController so that its items are ProjectItem components; it adds no members.
 */
using Items.Common;

namespace Tree.Projects {
  public class ProjectItems: ItemsController<ProjectItem> {}
}
