using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using IxvoZo.Modules.Classes;

namespace IxvoZo.Modules.Controls
{
    /// <summary>
    /// 板书书写区: an ink canvas with pen/eraser settings and undo/redo
    /// </summary>
    public class CInkArea : InkCanvas
    {
        /// <summary>
        /// Holds one item per gesture. Undo and redo replay the items, which changes Strokes.
        /// </summary>
        private CommandStack _commandStack = new CommandStack();
        /// <summary>
        /// Counts pen-down gestures, so the changes of one gesture undo as one step.
        /// </summary>
        private int _editingOperation = 0;

        public CInkArea()
        {
            // This subscribes once, to the collection present now. Changes to a Strokes collection
            // assigned later are not recorded.
            this.Strokes.StrokesChanged += Strokes_StrokesChanged;
        }

        /// <summary>
        /// 设置画笔/橡皮样式
        /// </summary>
        public void SetInkStyle(ToolParams toolParam)
        {
            // The eraser removes by point, so it can split a stroke. StrokesChanged then reports
            // one removal and the new pieces as additions.
            if (toolParam.selectTool == ToolBarState.ERASER)
            {
                double size = toolParam.penInfo.eraserThickness;
                this.EraserShape = new EllipseStylusShape(size, size);
                this.EditingMode = InkCanvasEditingMode.EraseByPoint;
            }
            else
            {
                // A copy is changed and assigned, so the attributes object in use is not altered
                // in place.
                DrawingAttributes attributes = this.DefaultDrawingAttributes.Clone();
                attributes.Color = toolParam.penInfo.GetCurrentColorValue();
                attributes.Width = toolParam.penInfo.penThickness;
                attributes.Height = toolParam.penInfo.penThickness;
                this.DefaultDrawingAttributes = attributes;
                this.EditingMode = InkCanvasEditingMode.Ink;
            }
        }

        public void Undo()
        {
            _commandStack.Undo();
            OnUnRedoStatus();
        }

        public void Redo()
        {
            _commandStack.Redo();
            OnUnRedoStatus();
        }

        /// <summary>
        /// 清除全部: removes every stroke and the undo/redo history
        /// </summary>
        public void ClearAll()
        {
            // Clear raises StrokesChanged, which records an item. The history is cleared after
            // that, so the clear itself cannot be undone.
            this.Strokes.Clear();
            _commandStack.Clear();
            OnUnRedoStatus();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Incremented before the base handler, so every change this gesture makes carries the
            // new number.
            _editingOperation++;
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewStylusDown(StylusDownEventArgs e)
        {
            _editingOperation++;
            base.OnPreviewStylusDown(e);
        }

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            // Undo and Redo change Strokes too. Without this check, each replay would be recorded
            // as a new edit.
            if (_commandStack.IsReplaying)
            {
                return;
            }
            _commandStack.Enqueue(new StrokesChangedCommandItem(_commandStack, this.Strokes, e.Added, e.Removed, _editingOperation));
            OnUnRedoStatus();
        }

        private void OnUnRedoStatus()
        {
            // Both states are raised after every change, so bound buttons stay in step.
            RaiseEvent(new CustomRoutedEventArgs<bool>(UndoStatusEvent, _commandStack.CanUndo));
            RaiseEvent(new CustomRoutedEventArgs<bool>(RedoStatusEvent, _commandStack.CanRedo));
        }

        #region 暴漏外部事件接口UndoStatus/RedoStatus
        public static readonly RoutedEvent UndoStatusEvent =
            EventManager.RegisterRoutedEvent("UndoStatus", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<bool>), typeof(CInkArea));

        [Description("Can undo")]
        public event CustomEvent.CustomRoutedEventHandler<bool> UndoStatus
        {
            add { AddHandler(UndoStatusEvent, value); }
            remove { RemoveHandler(UndoStatusEvent, value); }
        }

        public static readonly RoutedEvent RedoStatusEvent =
            EventManager.RegisterRoutedEvent("RedoStatus", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<bool>), typeof(CInkArea));

        [Description("Can redo")]
        public event CustomEvent.CustomRoutedEventHandler<bool> RedoStatus
        {
            add { AddHandler(RedoStatusEvent, value); }
            remove { RemoveHandler(RedoStatusEvent, value); }
        }
        #endregion

        /// <summary>
        /// Strokes added and removed by one gesture of the pen or the eraser.
        /// </summary>
        private class StrokesChangedCommandItem : CommandItem
        {
            private StrokeCollection _strokes;
            private StrokeCollection _added;
            private StrokeCollection _removed;
            private int _operation;

            /// <summary>
            /// The changed collections are copied because Merge changes _added and _removed.
            /// </summary>
            public StrokesChangedCommandItem(CommandStack commandStack, StrokeCollection strokes, StrokeCollection added, StrokeCollection removed, int operation)
                : base(commandStack)
            {
                _strokes = strokes;
                _added = new StrokeCollection(added);
                _removed = new StrokeCollection(removed);
                _operation = operation;
            }

            public override void Undo()
            {
                // Undo takes out what was added and puts back what was removed. Redo does the
                // reverse.
                _strokes.Remove(_added);
                _strokes.Add(_removed);
            }

            public override void Redo()
            {
                _strokes.Remove(_removed);
                _strokes.Add(_added);
            }

            /// <summary>
            /// Merges a later change of the same gesture. Example: an erase removes B and adds B1
            /// and B2, then removes B1 and adds B3. The merged item holds removed {B} and added
            /// {B2, B3}, so one undo restores B alone.
            /// </summary>
            public override bool Merge(CommandItem newitem)
            {
                StrokesChangedCommandItem item = newitem as StrokesChangedCommandItem;
                if (item == null || item._operation != _operation)
                {
                    return false;
                }
                // A stroke this gesture added and then erased was never on the board before it.
                foreach (Stroke stroke in item._removed)
                {
                    if (_added.Contains(stroke))
                    {
                        _added.Remove(stroke);
                    }
                    else
                    {
                        _removed.Add(stroke);
                    }
                }
                _added.Add(item._added);
                return true;
            }
        }
    }
}
