namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 工具栏状态
    /// </summary>
    public enum ToolBarState
    {
        UNDO,
        REDO,
        PEN,
        ERASER,
        CLEARALL,
        SPOTLIGHT,
        COVERBOARD
    }

    /// <summary>
    /// 工具参数: the selected tool and the pen or eraser settings sent with it
    /// </summary>
    public struct ToolParams
    {
        public ToolBarState selectTool;
        public ToolPenInfo penInfo;
    }
}
