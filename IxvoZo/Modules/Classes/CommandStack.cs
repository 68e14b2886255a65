using System.Collections.Generic;

namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 撤销/重做栈: keeps the CommandItems of one ink area
    /// </summary>
    class CommandStack
    {
        private Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private Stack<CommandItem> _redoStack = new Stack<CommandItem>();

        /// <summary>
        /// True while an undo or redo replays a command, so its changes are not recorded again.
        /// </summary>
        public bool IsReplaying { get; private set; }

        public bool CanUndo { get { return _undoStack.Count > 0; } }
        public bool CanRedo { get { return _redoStack.Count > 0; } }

        /// <summary>
        /// Records a new command; it joins the last one when that merges it. A new command ends the redo history.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (IsReplaying)
            {
                return;
            }
            if (_undoStack.Count == 0 || !_undoStack.Peek().Merge(item))
            {
                _undoStack.Push(item);
            }
            _redoStack.Clear();
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            CommandItem item = _undoStack.Pop();
            Replay(item.Undo);
            _redoStack.Push(item);
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            CommandItem item = _redoStack.Pop();
            Replay(item.Redo);
            _undoStack.Push(item);
        }

        public void Clear()
        {
            _undoStack.Clear();
            _redoStack.Clear();
        }

        private void Replay(System.Action action)
        {
            IsReplaying = true;
            try
            {
                action();
            }
            finally
            {
                IsReplaying = false;
            }
        }
    }
}
