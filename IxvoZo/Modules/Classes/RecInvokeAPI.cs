/*
 * Wraps the native screen-recorder calls of CDllInvokeAPI in static methods that report success as
 * a bool and keep state in two shared static fields. InitializeRec must succeed first; until then,
 * the start, stop, pause, resume and status methods return false without reaching the native
 * layer. Each wrapper counts a negative result, or either of the two named error codes, as
 * failure, and turns any exception into false. A wrapper updates RecState only on success, so a
 * failed call leaves the stored state as it was.
 */
using System.Windows;

namespace IxvoZo.Modules.Classes
{
    class RecInvokeAPI
    {
        //录屏方法封装

        //获取当前录屏状态类型
        public static RecStatus GetRecStatus()
        {
            // Returns the last state set by a successful wrapper call; the native recorder is not
            // asked.
            return RecState;
        }

        //初始化
        public static bool InitializeRec()
        {
            // After one successful call, later calls return true without initializing again.
            if (!RecHasInit)
            {
                try
                {
                    //录屏尚未初始化
                    int initResult = CDllInvokeAPI.InitScreenRec();
                    if (initResult == E_NO_INIT || initResult == E_RECOBJ_INIT || initResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Set only after the native init succeeds, so a failed or throwing init
                        // can be tried again.
                        RecHasInit = true;



                        return true;

                    }
                }
                catch
                {
                    return false;

                }


            }
            else
            {
                return true;
            }
        }

        //关闭录屏
        public static bool UnInitializeRec()
        {
            //如果初始化过则尝试结束录屏
            if (RecHasInit)
            {
                try
                {
                    int uninitResult = CDllInvokeAPI.UnInitScreenRec();

                    //录制尚未初始化
                    if (uninitResult == E_NO_INIT || uninitResult == E_RECOBJ_INIT || uninitResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Cleared so that later wrappers refuse work until InitializeRec succeeds
                        // again.
                        RecHasInit = false;
                    }
                }
                catch
                {
                    return false;

                }
            }

            // Also reached when nothing was initialized, so shutting down a recorder that was
            // never started counts as success.
            return true;
        }

        //开始录屏
        public static bool StartScreenRec(string filePath="")
        {
            if (!RecHasInit)
            {

                return false;
            }
            else
            {
                try
                {
                    // filePath is passed on unchanged.
                    int recResult = CDllInvokeAPI.StartScreenRecording(filePath);

                    if (recResult == E_NO_INIT || recResult == E_RECOBJ_INIT || recResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        // RecState is never checked before a call; for example, Start, Pause,
                        // Resume and Stop in that order leave it Rec_Doing, Rec_Pause, Rec_Doing
                        // and Rec_Normal.
                        RecState = RecStatus.Rec_Doing;

                        return true;
                    }
                }
                catch
                {
                    return false;

                }
            }
        }

        //结束录屏
        public static bool StopScreenRec()
        {
            if (!RecHasInit)
            {

                return false;
            }
            else
            {
                try
                {
                    int recResult = CDllInvokeAPI.StopScreenRecording();

                    if (recResult == E_NO_INIT || recResult == E_RECOBJ_INIT || recResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Stopping returns the state to Rec_Normal, the same value the field
                        // starts with.
                        RecState = RecStatus.Rec_Normal;

                        return true;
                    }
                }
                catch
                {
                    return false;

                }
            }
        }

        //暂停录屏
        public static bool PauseScreenRec()
        {
            if (!RecHasInit)
            {

                return false;
            }
            else
            {
                try
                {
                    int recResult = CDllInvokeAPI.Pause();

                    if (recResult == E_NO_INIT || recResult == E_RECOBJ_INIT || recResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        RecState = RecStatus.Rec_Pause;

                        return true;
                    }
                }
                catch
                {
                    return false;

                }
            }
        }

        //继续录屏
        public static bool ResumeScreenRec()
        {
            if (!RecHasInit)
            {

                return false;
            }
            else
            {
                try
                {
                    int recResult = CDllInvokeAPI.ResumeRec();

                    if (recResult == E_NO_INIT || recResult == E_RECOBJ_INIT || recResult < 0)
                    {
                        return false;
                    }
                    else
                    {
                        RecState = RecStatus.Rec_Doing;

                        return true;
                    }
                }
                catch
                {
                    return false;

                }
            }
        }

        //获取录屏状态码
        public static bool GetScreenRecStatus(int flags)
        {
            if (!RecHasInit)
            {

                return false;
            }
            else
            {
                try
                {
                    // flags chooses what the native call reports, but the returned value is only
                    // checked for failure and then dropped, so callers learn whether the query
                    // succeeded, not its result.
                    int recResult = CDllInvokeAPI.GetScreenRecStatus(flags);

                    if (recResult == E_NO_INIT || recResult == E_RECOBJ_INIT || recResult < 0)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;

                }
            }
            return true;
        }

        /// <summary>
        /// Compared with each native result, together with the negative-value test, to decide
        /// failure.
        /// </summary>
        private static uint E_NO_INIT = 0x80000002;
        private static uint E_RECOBJ_INIT = 0x80000004;
        //查询队列长度
        private static int GET_SCREEN_QUEUE_LEN = 0x00000001;
        private static int GET_AUDIO_QUEUE_LEN = 0x00000002;
        //获取帧率
        private static int GET_ENCODER_FRAMERATE = 0x00000004;
        //获取录制码率
        private static int GET_SCREENRATE = 0x00000008;
        //H264队列数量
        private static int GET_H264_QUEUE_LEN = 0x00000010;

        /// <summary>
        /// Shared gate for all wrappers; it is true between a successful InitializeRec and a
        /// successful UnInitializeRec.
        /// </summary>
        private static bool RecHasInit = false;

        //获取录屏状态
        private static RecStatus RecState = RecStatus.Rec_Normal;

    }
}
