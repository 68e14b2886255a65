/*
 * Wraps the native functions exported by DorvoRa Ctrl.dll in static C# methods and puts every call
 * behind one shared flag. Each fl_ declaration binds directly to a DLL export using the cdecl
 * calling convention and Unicode string marshaling. Each ID_ method checks bInitialUPnP, then
 * either passes its arguments unchanged to the matching fl_ call or returns a fixed fallback
 * without touching the library. ID_Initialize is the only method that sets the flag, so until it
 * runs, no wrapper loads the library and every ID_ call returns its fallback. The fallbacks differ
 * from method to method (0, -1, 1, true or IntPtr.Zero), so each result has to be read against its
 * own wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Holds only static members, so the flag and the imported functions are shared by the whole
    /// process. Nothing is instantiated and there is no per-object state. The fl_ declarations are
    /// public too, so a direct call to one of them skips the flag check that the ID_ wrappers make.
    /// </summary>
    class CInvokeDll
    {
        /// <summary>
        /// Gate read by every ID_ wrapper except ID_Initialize, which sets it to true. As a static
        /// bool it starts false, and no code in this class sets it back to false. Once
        /// ID_Initialize has run, the wrappers keep forwarding to the DLL for the rest of the
        /// process. Reads and writes are plain field accesses with no lock around them.
        /// </summary>
        public static bool bInitialUPnP;

        /// <summary>
        /// The DLL is resolved by name the first time any of these externs actually runs, not when
        /// the class loads. A missing file therefore surfaces as DllNotFoundException, and a
        /// missing export as EntryPointNotFoundException, at that first call. Cdecl must match how
        /// the native exports were built, or the stack is left unbalanced after each call. The bool
        /// return uses default marshaling, which reads a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool fl_checkNetworkStatus();

        /// <summary>
        /// Takes and returns nothing, so there is no way to learn here whether setup succeeded. It
        /// is reached only through ID_Initialize, which sets the flag before making this call.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_Initialize();

        /// <summary>
        /// Counterpart of fl_Initialize. It is reached through ID_Uninitialize only while the flag
        /// is true.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_Uninitialize();

        /// <summary>
        /// The window handle crosses as a raw pointer-sized value. Nothing here ties the window's
        /// lifetime to the hook, so the caller owns the handle, and fl_unhookDeviceChange is the
        /// matching call that takes no handle.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_hookDeviceChange(IntPtr hWnd);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_unhookDeviceChange();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_initializeStation();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_uninitializeStation();       

        /// <summary>
        /// With CharSet.Unicode, each LPTStr string crosses as a null-terminated UTF-16 pointer
        /// that is valid only for the duration of the call. bRace is marshaled as a 4-byte BOOL.
        /// Arguments bind purely by position, and nothing at compile time checks them against the
        /// native signature, so their order must match it exactly.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startQuiz(int nQuizType, [MarshalAs(UnmanagedType.LPTStr)] string strParam, int nSize, [MarshalAs(UnmanagedType.LPTStr)] string strPath, bool bRace, int nGroupQuiz, [MarshalAs(UnmanagedType.LPTStr)] string strGroupLeader, int nASMode);

        /// <summary>
        /// Same shape as fl_startQuiz, with a leading count and a subject string inserted after
        /// strPath. Because every parameter is positional, inserting or reordering one on either
        /// side shifts every argument after it.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startMultiQuiz(int nCount, int nQuizType, [MarshalAs(UnmanagedType.LPTStr)] string strParam, int nSize, [MarshalAs(UnmanagedType.LPTStr)] string strPath, [MarshalAs(UnmanagedType.LPTStr)] string strSubject, bool bRaceQuiz, int nGroupQuiz, [MarshalAs(UnmanagedType.LPTStr)] string strGroupLeader, int nASMode);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_cancelQuiz(int nQuizToken);

        /// <summary>
        /// An IntPtr carries no type or ownership information, so the marshaler cannot check where
        /// the pointer passed here came from.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_releaseBuffer(IntPtr pBuf);

        /// <summary>
        /// Returning IntPtr means the result is not marshaled at all. The caller receives the raw
        /// native address and must interpret that memory itself with Marshal methods.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getQuizResult(int nToken, int nItem, int nStudentID);

        /// <summary>
        /// Takes one more int than fl_getQuizResult. It is a separate export with its own parameter
        /// order, which must be matched exactly.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getGroupQuizResult(int nToken, int nItem, int nGroupID, int nGroupQuiz);

        /// <summary>
        /// Takes a single string instead of the separate numeric and string parameters that
        /// fl_startQuiz takes.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startGroupQuiz([MarshalAs(UnmanagedType.LPTStr)] string strQuizXML);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_extraCredit(int nStudentID, int nScore);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_lockDeviceScreen(int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_unlockDeviceScreen(int nStudentID);                

        /// <summary>
        /// Takes and returns nothing, so ID_UPnPCP_Refresh has no result to report to its caller in
        /// either state of the flag.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_UPnPCP_Refresh();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startGroupPrc(int nMaxGroup);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_cancelGroup(int nToken);

        /// <summary>
        /// The two group setters each take one string and return nothing. A string the library does
        /// not accept cannot be detected from this side.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_setSystemGroup([MarshalAs(UnmanagedType.LPTStr)] string sysGroupXML);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_setLocalGroup([MarshalAs(UnmanagedType.LPTStr)] string localGroupXML);

        /// <summary>
        /// These no-argument getters return a raw pointer, whereas fl_getSystemGroupCount returns a
        /// plain int that needs no pointer handling.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getSystemGroup();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getLocalGroup();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_getSystemGroupCount();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_saveQuizByAnswer(int nToken, int nItem, [MarshalAs(UnmanagedType.LPTStr)] string strAnswer, int nScore);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_saveQuizByPerson(int nToken, int nStudentID, int nItem, int nScore, [MarshalAs(UnmanagedType.LPTStr)] string pchFilePath);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_saveGroupQuizByAnswer(int nToken, int nItem, [MarshalAs(UnmanagedType.LPTStr)] string pchCorrectAnswer, int nScore);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_saveGroupQuizByGroup(int nToken, int nGroupID, int nScore);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getStudentList(int id);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getStudentScoreList(int id);

        /// <summary>
        /// The web lookups differ only in parameters. The school list takes weburl alone, the grade
        /// list adds schoolid, the class list adds gradeid, and the teacher and subject lists take
        /// classid. Every one of them passes weburl last.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getSchoolList([MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getGradeList([MarshalAs(UnmanagedType.LPTStr)] string schoolid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getClassList([MarshalAs(UnmanagedType.LPTStr)] string schoolid, [MarshalAs(UnmanagedType.LPTStr)] string gradeid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getTeacherList([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getSubjectList([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string teacherid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        /// <summary>
        /// fl_login and fl_reLogin have identical parameter lists. All six strings, password
        /// included, cross as wide-character pointers that are valid only during the call, and a
        /// null string arrives as a null pointer.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_login([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string teacher, [MarshalAs(UnmanagedType.LPTStr)] string subject, [MarshalAs(UnmanagedType.LPTStr)] string password, [MarshalAs(UnmanagedType.LPTStr)] string uuid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_reLogin([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string teacher, [MarshalAs(UnmanagedType.LPTStr)] string subject, [MarshalAs(UnmanagedType.LPTStr)] string password, [MarshalAs(UnmanagedType.LPTStr)] string uuid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_logout();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startSyncStationScreen();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopSyncStationScreen();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_syncStationScreen();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_freezeStationScreen();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_blackStationScreen();
        
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_ReStartSyncStationScreen();

        /// <summary>
        /// The Devcie spelling must be kept exactly as it is here. No EntryPoint is given, so the
        /// export is looked up from this method name.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startDevcieScreenShare(int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopDevcieScreenShare(int nToken, int nStudentID);

        /// <summary>
        /// interval is passed through untouched. No unit or range is enforced on the managed side,
        /// so 0 or a negative value reaches the library as is.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startDeviceScreenCapture(int interval, int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopDeviceScreenCapture(int nToken, int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startScreen2Devices();

        /// <summary>
        /// nToken is not validated here, so any int reaches the library. bControl crosses as a
        /// 4-byte BOOL.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_setControl(int nToken, bool bControl, int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopScreen2Devices(int nToken);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startCameraSnap(int nStudentID, [MarshalAs(UnmanagedType.LPTStr)] string pchFilePath);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopCameraSnap(int nToken, int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_saveCommentScore(int nStudentID, int nScore, [MarshalAs(UnmanagedType.LPTStr)] string pchFilePath);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_fileTransfer([MarshalAs(UnmanagedType.LPTStr)] string strXML, int nStudentID);

        /// <summary>
        /// The date crosses as a plain string. No format is imposed or checked here, so the caller
        /// must produce whatever text form the library expects.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getStudentScoreByDate([MarshalAs(UnmanagedType.LPTStr)] string date, int nStudentID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_removeStudentScoreByRecord(int nRecordID);      

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_CreateXLS([MarshalAs(UnmanagedType.LPTStr)] string pszFile, int nMode, [MarshalAs(UnmanagedType.LPTStr)] string strTeacherName, [MarshalAs(UnmanagedType.LPTStr)] string strSubject, [MarshalAs(UnmanagedType.LPTStr)] string strClass);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_doEncouragement(int nType, int nLanguage);
        
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getStationIP();
        
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getMaterialList();

        /// <summary>
        /// Of the random-select exports, only this ready call takes an argument: a single string.
        /// The start, stop and close calls take none.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_readyRandomSelect([MarshalAs(UnmanagedType.LPTStr)] string pchAvatarList);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startRandomSelect();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopRandomSelect();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_closeRandomSelect();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_startAnswerRight();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_stopAnswerRight();

        /// <summary>
        /// nType1 and nType2 also appear in fl_getHomeworkList and fl_receiveHomework. All three
        /// pass them as raw ints with no checking.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_sendHomework([MarshalAs(UnmanagedType.LPTStr)] string strTitle, [MarshalAs(UnmanagedType.LPTStr)] string strSubjectID, [MarshalAs(UnmanagedType.LPTStr)] string strFilePath, [MarshalAs(UnmanagedType.LPTStr)] string strStudentXML, int nType1, int nType2);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getHomeworkList(int nType1, int nType2);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_getHomeworkPacket([MarshalAs(UnmanagedType.LPTStr)] string strXML);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_sendCorrectedHWPacket([MarshalAs(UnmanagedType.LPTStr)] string strSubjectID);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_receiveHomework(int nType1, int nType2);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_AddiTeacherPowerSln([MarshalAs(UnmanagedType.LPTStr)] string originSlnGUID, [MarshalAs(UnmanagedType.LPTStr)] string slnName, [MarshalAs(UnmanagedType.LPTStr)] string slnDescription);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_RemoveiTeacherPowerSln();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_ProcessHWFile([MarshalAs(UnmanagedType.LPTStr)] string strTitle, [MarshalAs(UnmanagedType.LPTStr)] string strFilePath);

        /// <summary>
        /// Separate exports from fl_login and fl_reLogin, with the same signature. ID_AnAnAn_login
        /// and ID_login are independent wrappers, so choosing between them is left to the caller.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_AnAnAn_login([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string teacher, [MarshalAs(UnmanagedType.LPTStr)] string subject, [MarshalAs(UnmanagedType.LPTStr)] string password, [MarshalAs(UnmanagedType.LPTStr)] string uuid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_AnAnAn_reLogin([MarshalAs(UnmanagedType.LPTStr)] string classid, [MarshalAs(UnmanagedType.LPTStr)] string teacher, [MarshalAs(UnmanagedType.LPTStr)] string subject, [MarshalAs(UnmanagedType.LPTStr)] string password, [MarshalAs(UnmanagedType.LPTStr)] string uuid, [MarshalAs(UnmanagedType.LPTStr)] string weburl);

        /// <summary>
        /// Takes the first six parameters of fl_startQuiz but not strGroupLeader or nASMode. It has
        /// no wrapper defaults to fill those in.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_ananan_startQuiz(int nQuizType, [MarshalAs(UnmanagedType.LPTStr)] string strParam, int nSize, [MarshalAs(UnmanagedType.LPTStr)] string strPath, bool bRaceQuiz, int nGroupQuiz);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_ananan_cancelQuiz(int nToken);
        
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void fl_AnAnAn_RemoveAllDevice();

        /// <summary>
        /// nMode and nDelay are passed through as raw ints, with no range check on either side of
        /// this declaration.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_Shutdown(int nMode, int nDelay);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_ShowMessage(int nStudentID, int nType, [MarshalAs(UnmanagedType.LPTStr)] string strText);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getStationScreenInfo();

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_uploadMediaToStation([MarshalAs(UnmanagedType.LPTStr)] string strPath);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_updateStationWindowMedia([MarshalAs(UnmanagedType.LPTStr)] string strDeviceName, [MarshalAs(UnmanagedType.LPTStr)] string strOperation);
        

        #region 超网盘
        /// <summary>
        /// Takes one string and returns an int that ID_Upload2Cloud forwards unchanged.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_Upload2Cloud([MarshalAs(UnmanagedType.LPTStr)] string resourceXML);

        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fl_getUploadQuizList([MarshalAs(UnmanagedType.LPTStr)] string paramXML);
        #endregion

        #region APK
        /// <summary>
        /// Three strings in, an int out. ID_launchApp is the only route to it.
        /// </summary>
        [DllImport("DorvoRa Ctrl.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fl_launchApp([MarshalAs(UnmanagedType.LPTStr)] string strApplication, [MarshalAs(UnmanagedType.LPTStr)] string strPackageName, [MarshalAs(UnmanagedType.LPTStr)] string strParameter);
        #endregion

        /// <summary>
        /// Returns true while the flag is false, so before ID_Initialize a caller sees a good
        /// status without the DLL being touched. After initialization, the answer comes from the
        /// library as a marshaled BOOL.
        /// </summary>
        public static bool ID_checkNetworkStatus()
        {
            // Example: at startup bInitialUPnP is false, so this returns true and
            // fl_checkNetworkStatus is never called. A missing DLL therefore goes unnoticed by
            // this check until ID_Initialize has run.
            if (!bInitialUPnP)
                return true;

            return fl_checkNetworkStatus();
        }

        /// <summary>
        /// The only method that sets the flag. It sets the flag before calling fl_Initialize, so if
        /// that call throws (for example because the DLL cannot be found), the flag stays true.
        /// Every later wrapper will then call into the library as well. Nothing prevents a second
        /// call, which runs fl_Initialize again.
        /// </summary>
        public static void ID_Initialize()
        {
            bInitialUPnP = true;

            fl_Initialize();
        }

        /// <summary>
        /// Calls fl_Uninitialize only while the flag is true and leaves the flag unchanged.
        /// Wrappers called after this still forward to the library.
        /// </summary>
        public static void ID_Uninitialize()
        {
            if (!bInitialUPnP)
                return;

            fl_Uninitialize();
        }

        /// <summary>
        /// Returns 0 without hooking when the flag is false. hWnd is not compared with IntPtr.Zero
        /// before it is forwarded.
        /// </summary>
        public static int ID_hookDeviceChange(IntPtr hWnd)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_hookDeviceChange(hWnd);
        }

        /// <summary>
        /// When the flag is false this returns silently. No hook was installed through
        /// ID_hookDeviceChange in that state, since that wrapper also skipped the library.
        /// </summary>
        public static void ID_unhookDeviceChange()
        {
            if (!bInitialUPnP)
                return;

            fl_unhookDeviceChange();
        }

        /// <summary>
        /// Falls back to 0, the same value ID_uninitializeStation uses. A 0 from either one does
        /// not by itself show whether the library ran.
        /// </summary>
        public static int ID_initializeStation()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_initializeStation();
        }

        public static int ID_uninitializeStation()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_uninitializeStation();
        }

        /// <summary>
        /// When omitted, strGroupLeader defaults to an empty string (not null) and nASMode to 0.
        /// Callers that leave them out still send a real empty wide string rather than a null
        /// pointer. The wrapper returns 0 when the flag is false.
        /// </summary>
        public static int ID_startQuiz(int nQuizType, string strParam, int nSize, string strPath, bool bRace, int nGroupQuiz, 
            string strGroupLeader = "", int nASMode = 0)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_startQuiz(nQuizType, strParam, nSize, strPath, bRace, nGroupQuiz, strGroupLeader, nASMode);
        }

        /// <summary>
        /// Uses the same defaults and the same 0 fallback as ID_startQuiz, whereas
        /// ID_ananan_startQuiz falls back to -1 instead.
        /// </summary>
        public static int ID_startMultiQuiz(int nCount, int nQuizType, string strParam, int nSize, string strPath, string strSubject, bool bRaceQuiz, int nGroupQuiz, 
            string strGroupLeader = "", int nASMode = 0)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_startMultiQuiz(nCount, nQuizType, strParam, nSize, strPath, strSubject, bRaceQuiz, nGroupQuiz, strGroupLeader, nASMode);
        }

        /// <summary>
        /// Falls back to -1, unlike ID_startQuiz's 0. A caller comparing results from the two
        /// against a single fallback value will misread one of them before initialization.
        /// </summary>
        public static int ID_cancelQuiz(int nQuizToken)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_cancelQuiz(nQuizToken);
        }        

        /// <summary>
        /// Does nothing when the flag is false. Every IntPtr wrapper returns IntPtr.Zero in that
        /// state, so no library pointer can have been handed out by the wrappers then.
        /// </summary>
        public static void ID_releaseBuffer(IntPtr pBuf)
        {
            if (!bInitialUPnP)
                return;

            fl_releaseBuffer(pBuf);
        }

        /// <summary>
        /// Returns IntPtr.Zero when the flag is false. Callers must test for IntPtr.Zero before
        /// reading through the returned pointer.
        /// </summary>
        public static IntPtr ID_getQuizResult(int nToken, int nItem, int nStudentID)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getQuizResult(nToken, nItem, nStudentID);
        }

        /// <summary>
        /// Forwards all four ints in the same order as the export. The fallback matches
        /// ID_getQuizResult.
        /// </summary>
        public static IntPtr ID_getGroupQuizResult(int nToken, int nItem, int nGroupID, int nGroupQuiz)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getGroupQuizResult(nToken, nItem, nGroupID, nGroupQuiz);
        }

        /// <summary>
        /// Lock and unlock both fall back to 0 and pass nStudentID through unchanged.
        /// </summary>
        public static int ID_lockDeviceScreen(int nStudentID)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_lockDeviceScreen(nStudentID);
        }

        public static int ID_unlockDeviceScreen(int nStudentID)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_unlockDeviceScreen(nStudentID);
        }
             
        /// <summary>
        /// Void, so when the flag is false the refresh is skipped with no signal to the caller.
        /// </summary>
        public static void ID_UPnPCP_Refresh()
        {
            if (!bInitialUPnP)
                return;

            fl_UPnPCP_Refresh();
        }

        /// <summary>
        /// ID_startGroupPrc and ID_cancelGroup both fall back to -1, unlike the 0 used by the group
        /// count wrapper below.
        /// </summary>
        public static int ID_startGroupPrc(int nMaxGroup)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_startGroupPrc(nMaxGroup);
        }

        public static int ID_cancelGroup(int nToken)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_cancelGroup(nToken);
        }

        /// <summary>
        /// A void wrapper: when the flag is false the XML is dropped silently, and the caller
        /// cannot tell that nothing was set. ID_setLocalGroup behaves the same way.
        /// </summary>
        public static void ID_setSystemGroup(string sysGroupXML)
        {
            if (!bInitialUPnP)
                return;

            fl_setSystemGroup(sysGroupXML);
        }

        public static void ID_setLocalGroup(string localGroupXML)
        {
            if (!bInitialUPnP)
                return;

            fl_setLocalGroup(localGroupXML);
        }

        /// <summary>
        /// Both group getters return IntPtr.Zero before initialization, so any parsing of their
        /// result has to handle a zero pointer first.
        /// </summary>
        public static IntPtr ID_getSystemGroup()
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getSystemGroup();
        }

        public static IntPtr ID_getLocalGroup()
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getLocalGroup();
        }

        /// <summary>
        /// Falls back to 0, so before initialization a caller sees a count of 0 rather than an
        /// error. A loop driven by this count then runs zero times.
        /// </summary>
        public static int ID_getSystemGroupCount()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_getSystemGroupCount();
        }
               
        /// <summary>
        /// All four save wrappers are void and skip the library when the flag is false. In that
        /// state no score reaches the library, and there is no return value to say so.
        /// </summary>
        public static void ID_saveQuizByAnswer(int nToken, int nItem, string strAnswer, int nScore)
        {
            if (!bInitialUPnP)
                return;

            fl_saveQuizByAnswer(nToken, nItem, strAnswer, nScore);
        }

        /// <summary>
        /// Parameter order differs from ID_saveQuizByAnswer (nStudentID comes second). It is
        /// forwarded to the export in exactly this order.
        /// </summary>
        public static void ID_saveQuizByPerson(int nToken, int nStudentID, int nItem, int nScore, string pchFilePath)
        {
            if (!bInitialUPnP)
                return;

            fl_saveQuizByPerson(nToken, nStudentID, nItem, nScore, pchFilePath);
        }

        public static void ID_saveGroupQuizByAnswer(int nToken, int nItem, string pchCorrectAnswer, int nScore)
        {
            if (!bInitialUPnP)
                return;

            fl_saveGroupQuizByAnswer(nToken, nItem, pchCorrectAnswer, nScore);
        }

        public static void ID_saveGroupQuizByGroup(int nToken, int nGroupID, int nScore)
        {
            if (!bInitialUPnP)
                return;

            fl_saveGroupQuizByGroup(nToken, nGroupID, nScore);
        }

        /// <summary>
        /// Returns IntPtr.Zero while the flag is false. id is forwarded unchanged, with no range
        /// check.
        /// </summary>
        public static IntPtr ID_getStudentList(int id)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getStudentList(id);
        }

        public static IntPtr ID_getStudentScoreList(int id)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getStudentScoreList(id);
        }
                
        /// <summary>
        /// Example: ID_getSchoolList with any weburl before ID_Initialize returns IntPtr.Zero at
        /// once and performs no lookup. The grade, class, teacher and subject list wrappers below
        /// behave the same way.
        /// </summary>
        public static IntPtr ID_getSchoolList(string weburl)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getSchoolList(weburl);
        }

        public static IntPtr ID_getGradeList(string schoolid, string weburl)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getGradeList(schoolid, weburl);
        }

        public static IntPtr ID_getClassList(string schoolid, string gradeid, string weburl)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getClassList(schoolid, gradeid, weburl);
        }

        public static IntPtr ID_getTeacherList(string classid, string weburl)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getTeacherList(classid, weburl);
        }

        public static IntPtr ID_getSubjectList(string classid, string teacherid, string weburl)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getSubjectList(classid, teacherid, weburl);
        }

        /// <summary>
        /// Falls back to 1, not 0. ID_logout falls back to 0, so before initialization a login and
        /// a logout return different fixed values without any library activity.
        /// </summary>
        public static int ID_login(string classid, string teacher, string subject, string password, string uuid, string weburl)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_login(classid, teacher, subject, password, uuid, weburl);
        }

        /// <summary>
        /// Shares the 1 fallback and the exact argument order of ID_login.
        /// </summary>
        public static int ID_reLogin(string classid, string teacher, string subject, string password, string uuid, string weburl)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_reLogin(classid, teacher, subject, password, uuid, weburl);
        }

        public static int ID_logout()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_logout();
        }
                
        /// <summary>
        /// Every station-screen wrapper from here through ID_ReStartSyncStationScreen falls back to
        /// 0 and takes no arguments.
        /// </summary>
        public static int ID_startSyncStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_startSyncStationScreen();
        }

        public static int ID_stopSyncStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_stopSyncStationScreen();
        }

        public static int ID_syncStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_syncStationScreen();
        }

        public static int ID_freezeStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_freezeStationScreen();
        }

        public static int ID_blackStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_blackStationScreen();
        }

        public static int ID_ReStartSyncStationScreen()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_ReStartSyncStationScreen();
        }

        /// <summary>
        /// From here through ID_saveCommentScore, every wrapper falls back to -1.
        /// </summary>
        public static int ID_startDevcieScreenShare(int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_startDevcieScreenShare(nStudentID);
        }

        public static int ID_stopDevcieScreenShare(int nToken, int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_stopDevcieScreenShare(nToken, nStudentID);
        }                

        public static int ID_startDeviceScreenCapture(int interval, int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_startDeviceScreenCapture(interval, nStudentID);
        }

        /// <summary>
        /// Takes the token first and the student id second, the same order as
        /// ID_stopDevcieScreenShare and ID_stopCameraSnap.
        /// </summary>
        public static int ID_stopDeviceScreenCapture(int nToken, int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_stopDeviceScreenCapture(nToken, nStudentID);
        }

        public static int ID_startScreen2Devices()
        {
            if (!bInitialUPnP)
                return -1;

            return fl_startScreen2Devices();
        }

        /// <summary>
        /// bControl is forwarded as given. With the flag false, -1 comes back whatever its value.
        /// </summary>
        public static int ID_setControl(int nToken, bool bControl, int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_setControl(nToken, bControl, nStudentID);
        }

        public static int ID_stopScreen2Devices(int nToken)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_stopScreen2Devices(nToken);
        }

        /// <summary>
        /// The caller's strPath is passed to the export's pchFilePath parameter unchanged. A null
        /// string reaches the library as a null pointer.
        /// </summary>
        public static int ID_startCameraSnap(int nStudentID, string strPath)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_startCameraSnap(nStudentID, strPath);
        }

        public static int ID_stopCameraSnap(int nToken, int nStudentID)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_stopCameraSnap(nToken, nStudentID);
        }
                
        public static int ID_saveCommentScore(int nStudentID, int nScore, string pchFilePath)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_saveCommentScore(nStudentID, nScore, pchFilePath);
        }

        /// <summary>
        /// Falls back to 1, ending the run of -1 fallbacks just above it.
        /// </summary>
        public static int ID_fileTransfer(string strXML, int nStudentID)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_fileTransfer(strXML, nStudentID);
        }

        /// <summary>
        /// date is forwarded as given. IntPtr.Zero comes back before initialization, as with the
        /// other pointer-returning wrappers.
        /// </summary>
        public static IntPtr ID_getStudentScoreByDate(string date, int nStudentID)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getStudentScoreByDate(date, nStudentID);
        }

        /// <summary>
        /// Falls back to 0. nRecordID is not range-checked.
        /// </summary>
        public static int ID_removeStudentScoreByRecord(int nRecordID)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_removeStudentScoreByRecord(nRecordID);
        }
                
        /// <summary>
        /// Falls back to 1. pszFile is passed as given, with no check on the path before the call.
        /// </summary>
        public static int ID_CreateXLS(string pszFile, int nMode, string strTeacherName, string strSubject, string strClass)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_CreateXLS(pszFile, nMode, strTeacherName, strSubject, strClass);
        }
        
        /// <summary>
        /// Falls back to 1. Both ints go through unchanged.
        /// </summary>
        public static int ID_doEncouragement(int nType, int nLanguage)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_doEncouragement(nType, nLanguage);
        }          

        /// <summary>
        /// Returns IntPtr.Zero before initialization, so code reading the station address has to
        /// handle a zero pointer.
        /// </summary>
        public static IntPtr ID_getStationIP()
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getStationIP();
        }

        public static IntPtr ID_getMaterialList()
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getMaterialList();
        }

        /// <summary>
        /// The random-select wrappers all fall back to 0. This ready call is the only one in the
        /// group that forwards an argument.
        /// </summary>
        public static int ID_readyRandomSelect(string pchAvatarList)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_readyRandomSelect(pchAvatarList);
        }

        public static int ID_startRandomSelect()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_startRandomSelect();
        }

        public static int ID_stopRandomSelect()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_stopRandomSelect();
        }

        public static int ID_closeRandomSelect()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_closeRandomSelect();
        }

        /// <summary>
        /// Both answer-right wrappers take no arguments and fall back to 0.
        /// </summary>
        public static int ID_startAnswerRight()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_startAnswerRight();
        }

        public static int ID_stopAnswerRight()
        {
            if (!bInitialUPnP)
                return 0;

            return fl_stopAnswerRight();
        }

        /// <summary>
        /// The homework wrappers that return int all fall back to 0, while ID_getHomeworkList falls
        /// back to IntPtr.Zero.
        /// </summary>
        public static int ID_sendHomework(string strTitle, string strSubjectID, string strFilePath, string strStudentXML, int nType1, int nType2)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_sendHomework(strTitle, strSubjectID, strFilePath, strStudentXML, nType1, nType2);
        }

        public static IntPtr ID_getHomeworkList(int nType1, int nType2)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getHomeworkList(nType1, nType2);
        }

        public static int ID_getHomeworkPacket(string strXML)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_getHomeworkPacket(strXML);
        }

        public static int ID_sendCorrectedHWPacket(string strSubjectID)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_sendCorrectedHWPacket(strSubjectID);
        }

        public static int ID_receiveHomework(int nType1, int nType2)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_receiveHomework(nType1, nType2);
        }

        /// <summary>
        /// The three strings are forwarded in the order originSlnGUID, slnName, slnDescription.
        /// IntPtr.Zero comes back while the flag is false.
        /// </summary>
        public static IntPtr ID_AddiTeacherPowerSln(string originSlnGUID, string slnName, string slnDescription)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_AddiTeacherPowerSln(originSlnGUID, slnName, slnDescription);
        }

        /// <summary>
        /// Void: when the flag is false the removal is skipped without any indication.
        /// </summary>
        public static void ID_RemoveiTeacherPowerSln()
        {
            if (!bInitialUPnP)
                return;

            fl_RemoveiTeacherPowerSln();
        }

        /// <summary>
        /// Returns IntPtr.Zero before initialization. strTitle and strFilePath pass through
        /// unchanged.
        /// </summary>
        public static IntPtr ID_ProcessHWFile(string strTitle, string strFilePath)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_ProcessHWFile(strTitle, strFilePath);
        }

        /// <summary>
        /// Falls back to 1, like ID_login and ID_reLogin. The AnAnAn relogin wrapper below does the
        /// same.
        /// </summary>
        public static int ID_AnAnAn_login(string classid, string teacher, string subject, string password, string uuid, string weburl)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_AnAnAn_login(classid, teacher, subject, password, uuid, weburl);
        }

        public static int ID_AnAnAn_reLogin(string classid, string teacher, string subject, string password, string uuid, string weburl)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_AnAnAn_reLogin(classid, teacher, subject, password, uuid, weburl);
        }

        /// <summary>
        /// Falls back to -1, whereas ID_startQuiz falls back to 0. It forwards six arguments and
        /// has no group leader or mode parameters.
        /// </summary>
        public static int ID_ananan_startQuiz(int nQuizType, string strParam, int nSize, string strPath, bool bRaceQuiz, int nGroupQuiz)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_ananan_startQuiz(nQuizType, strParam, nSize, strPath, bRaceQuiz, nGroupQuiz);
        }

        /// <summary>
        /// Falls back to -1, the same as ID_cancelQuiz.
        /// </summary>
        public static int ID_ananan_cancelQuiz(int nToken)
        {
            if (!bInitialUPnP)
                return -1;

            return fl_ananan_cancelQuiz(nToken);
        }        

        /// <summary>
        /// Void: skipped silently while the flag is false.
        /// </summary>
        public static void ID_AnAnAn_RemoveAllDevice()
        {
            if (!bInitialUPnP)
                return;

            fl_AnAnAn_RemoveAllDevice();
        }

        /// <summary>
        /// Falls back to 1 and forwards nMode and nDelay unchanged.
        /// </summary>
        public static int ID_Shutdown(int nMode, int nDelay)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_Shutdown(nMode, nDelay);
        }        

        /// <summary>
        /// Falls back to 1. strText may be null, which reaches the library as a null pointer.
        /// </summary>
        public static int ID_ShowMessage(int nStudentID, int nType, string strText)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_ShowMessage(nStudentID, nType, strText);
        }

        public static IntPtr ID_getStationScreenInfo()
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getStationScreenInfo();
        }

        /// <summary>
        /// strPath is forwarded unchanged, and IntPtr.Zero comes back while the flag is false.
        /// </summary>
        public static IntPtr ID_uploadMediaToStation(string strPath)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_uploadMediaToStation(strPath);
        }

        /// <summary>
        /// Falls back to 1. Both strings are forwarded as given.
        /// </summary>
        public static int ID_updateStationWindowMedia(string strDeviceName, string strOperation)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_updateStationWindowMedia(strDeviceName, strOperation);
        }        
        
        /// <summary>
        /// Void wrapper defined near the end, although its export is declared near the top. Its
        /// position in the class has no effect on binding.
        /// </summary>
        public static void ID_extraCredit(int nStudentID, int nScore)
        {
            if (!bInitialUPnP)
                return;

            fl_extraCredit(nStudentID, nScore);
        }

        /// <summary>
        /// Falls back to 1, unlike ID_startQuiz and ID_startMultiQuiz, which fall back to 0.
        /// </summary>
        public static int ID_startGroupQuiz(string strQuizXML)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_startGroupQuiz(strQuizXML);
        }

        /// <summary>
        /// Falls back to 1, and resourceXML goes through unchanged.
        /// </summary>
        public static int ID_Upload2Cloud(string resourceXML)
        {
            if (!bInitialUPnP)
                return 1;

            return fl_Upload2Cloud(resourceXML);
        }

        /// <summary>
        /// Returns IntPtr.Zero before initialization. paramXML goes through unchanged.
        /// </summary>
        public static IntPtr ID_getUploadQuizList(string paramXML)
        {
            if (!bInitialUPnP)
                return IntPtr.Zero;

            return fl_getUploadQuizList(paramXML);
        }

        /// <summary>
        /// Falls back to 0 and passes all three strings through in the order the export declares.
        /// </summary>
        public static int ID_launchApp(string strApplication, string strPackageName, string strParameter)
        {
            if (!bInitialUPnP)
                return 0;

            return fl_launchApp(strApplication, strPackageName, strParameter);
        }        
    }
}
