/*
 * Base for undoable editor commands. Its utils property fetches the editor utilities from the
 * M3Core instance on every access instead of caching them.
 */
using MeldeFen.Match3;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public abstract class M3Command {
        public abstract void Execute();
        public abstract void Undo();
        public abstract void Redo();

        public M3EditorUtils utils {
            get { return M3Core.Instance.EditorUtils; }
        }
    }
}
