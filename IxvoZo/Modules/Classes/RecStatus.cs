namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 录屏状态: 0 idle, 1 recording, 2 paused; idle is also "nothing to stop".
    /// </summary>
    public enum RecStatus
    {
        Rec_Normal = 0,
        Rec_Doing = 1,
        Rec_Pause = 2,
        Rec_NoRecord = Rec_Normal
    }
}
