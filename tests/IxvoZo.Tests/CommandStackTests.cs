/*
 * Checks CommandStack's undo, redo and merging with a test step over a list of ints: a Step adds
 * its value when built, Undo removes its values and Redo adds them back. The Enqueue inside Undo
 * lets the CanUndo checks show whether the stack records changes made while it replays.
 */
using System.Collections.Generic;
using IxvoZo.Modules.Classes;
using Xunit;

namespace IxvoZo.Tests
{
    public class CommandStackTests
    {
        // Adds its value to a list; merges a later step of the same gesture.
        private class Step : CommandItem
        {
            private readonly List<int> _board;
            private readonly List<int> _values = new List<int>();
            /// <summary>
            /// Zero never merges; any other value merges a later step that has the same value.
            /// </summary>
            private readonly int _gesture;

            /// <summary>
            /// The change is applied here, so the stack is handed steps that are already done.
            /// </summary>
            public Step(CommandStack stack, List<int> board, int value, int gesture = 0) : base(stack)
            {
                _board = board;
                _gesture = gesture;
                _values.Add(value);
                _board.Add(value);
            }

            public override void Undo()
            {
                _values.ForEach(v => _board.Remove(v));
                // Changes made by a replay must not be recorded as a new step.
                _commandStack.Enqueue(new Step(_commandStack, new List<int>(), 99));
            }

            public override void Redo()
            {
                _board.AddRange(_values);
            }

            public override bool Merge(CommandItem newitem)
            {
                Step step = newitem as Step;
                if (_gesture == 0 || step._gesture != _gesture)
                {
                    return false;
                }
                _values.AddRange(step._values);
                return true;
            }
        }

        [Fact]
        public void UndoRedo_ReplayInOrder()
        {
            var stack = new CommandStack();
            var board = new List<int>();
            stack.Enqueue(new Step(stack, board, 1));
            stack.Enqueue(new Step(stack, board, 2));

            stack.Undo();
            Assert.Equal(new[] { 1 }, board);
            Assert.True(stack.CanRedo);
            // The board went from [1,2] to [1]; this Undo empties it and the next finds nothing
            // left. CanUndo is false only if the 99 steps queued by both undos were not kept.
            stack.Undo();
            stack.Undo();
            Assert.Empty(board);
            Assert.False(stack.CanUndo);

            stack.Redo();
            Assert.Equal(new[] { 1 }, board);
            Assert.True(stack.CanUndo);
            Assert.True(stack.CanRedo);
        }

        [Fact]
        public void NewStep_EndsRedo_AndOneGestureUndoesAsOne()
        {
            var stack = new CommandStack();
            var board = new List<int>();
            stack.Enqueue(new Step(stack, board, 1));
            stack.Undo();
            stack.Enqueue(new Step(stack, board, 2, 7));
            Assert.False(stack.CanRedo);

            // Gesture 7 again, so this folds into step 2, and one Undo removes both 2 and 3.
            // Nothing remains to undo because the new step dropped the undone step 1.
            stack.Enqueue(new Step(stack, board, 3, 7));
            stack.Undo();
            Assert.Empty(board);
            Assert.False(stack.CanUndo);
        }
    }
}
