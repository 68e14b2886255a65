/*
 * Abstract base for undoable commands: each subclass implements Undo, Redo and Merge, and keeps
 * the CommandStack it was built with.
 */
namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 명령을 되돌리기 위한 클래스
    /// </summary>
    abstract class CommandItem
    {
        protected CommandStack _commandStack;
        public abstract void Undo();
        public abstract void Redo();
        public abstract bool Merge(CommandItem newitem);

        protected CommandItem(CommandStack commandStack)
        {
            this._commandStack = commandStack;
        }
    }
}
