using System.Runtime.InteropServices;

namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 录屏库导入 (the native screen recorder, ScreenRec.dll)
    /// </summary>
    class CDllInvokeAPI
    {
        private const string RecDll = "ScreenRec.dll";

        /// <summary>
        /// Every import is declared Cdecl. A convention that differs from the native exports would
        /// leave the stack unbalanced on return.
        /// </summary>
        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitScreenRec();

        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInitScreenRec();

        /// <summary>
        /// mp4Path is passed as an ANSI string, the DllImport default, because no CharSet is given.
        /// </summary>
        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartScreenRecording(string mp4Path);

        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StopScreenRecording();

        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pause();

        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResumeRec();

        [DllImport(RecDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetScreenRecStatus(int flags);
    }
}
