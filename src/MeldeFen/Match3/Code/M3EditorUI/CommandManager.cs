/*
 * Keeps the editor's undo and redo history as two stacks of M3Command. Executing a command pushes
 * it onto the undo stack, and Undo and Redo run the top command and then move it to the other
 * stack. Each change refreshes the undo and redo buttons, so each button shows only while its
 * stack holds a command.
 */
using System.Collections.Generic;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.M3EditorUI {
    public class CommandManager {
        public void ExecuteCmd(M3Command command) {
            // A new command starts a fresh branch of history, so the redo entries are dropped
            // before it runs.
            _redoStack.Clear();
            command.Execute();
            _undoStack.Push(command);

            UpdateUI();
        }

        public void Undo() {
            if (_undoStack.Count <= 0)
                return;

            _undoStack.Peek().Undo();
            _redoStack.Push(_undoStack.Peek());
            _undoStack.Pop();

            UpdateUI();
        }

        public void Redo() {
            if (_redoStack.Count <= 0)
                return;

            _redoStack.Peek().Redo();
            _undoStack.Push(_redoStack.Peek());
            _redoStack.Pop();

            UpdateUI();
        }

        public void UpdateUI() {
            Singleton<M3UIController>.Instance.undo.GameObject.gameObject.SetActive(_undoStack.Count > 0);
            Singleton<M3UIController>.Instance.redo.GameObject.gameObject.SetActive(_redoStack.Count > 0);
        }

        public void Clear() {
            // The count is taken before clearing, so the buttons are refreshed only when something
            // was removed.
            var count = _undoStack.Count + _redoStack.Count;
            _undoStack.Clear();
            _redoStack.Clear();
            if (count > 0)
                UpdateUI();
        }

        private readonly Stack<M3Command> _undoStack = new Stack<M3Command>();
        private readonly Stack<M3Command> _redoStack = new Stack<M3Command>();
        
    }
}
