/*
 * A task list view whose behaviour all comes from ItemsController over TaskView items.
 */
using Items.Common;
using Gamelogic.Extensions;
using Tree.Code.Tasks;
using UnityEngine;

namespace Tree.Tasks
{
	public class TasksView : ItemsController<TaskView>
	{
	}
}
