/*
 * Uploads local files on one background thread, using the same two-queue and auto-reset-signal
 * scheme as the download queue. Callers add UploadParam items with Queue or SetUrgent; the worker
 * takes urgent items first and, for http URLs, runs DoUploadAction, which sends the file through
 * WiLearingApi.UpLoadFile and reads the returned root/status XML. A successful upload deletes the
 * local file, and an item with nextParam becomes a two-step send in which the activity id from the
 * first response is added to the second upload's fields. Progress flows from OnComplete through
 * CUpLoadQueue_OnComplete to the UpLoading event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WiLogWriter;

namespace WiDataCache
{
     /// <summary>
     /// One upload request; keyCollection holds the extra form values sent with the file, and it
     /// must be non-null when this object is used as a nextParam, because DoUploadAction writes
     /// activityId into it.
     /// </summary>
     public class UploadParam
    {


        public string url { get; set; }

        public string fileKey { get; set; }

        public string filePath { get; set; }

        public NameValueCollection keyCollection { get; set; }

        /// <summary>
        /// Empty until the first upload of a two-step send succeeds; DoUploadAction then stores the
        /// returned id here.
        /// </summary>
        public string activityID { get; set; }

        /// <summary>
        /// Optional follow-up upload sent after this one, with activityID added as its activityId
        /// field.
        /// </summary>
        public UploadParam nextParam { get; set; }
    }



    /// <summary>
    /// 文件上传器
    /// </summary>
    public static class CUpLoadQueue
    {
        /// <summary>
        /// 上传完成回调
        /// </summary>
        public static event LoadingCallBack OnComplete;

        /// <summary>
        /// 上传线程
        /// </summary>
        private static Thread UpLoadThread;

        private static AutoResetEvent autoEvent;

        /// <summary>
        /// 上传文件队列
        /// </summary>
        private static Queue<UploadParam> FileList;


        private static Queue<UploadParam> UrgentFileList;


        /// <summary>
        /// 加载信息上传进度信息
        /// </summary>
        public static event CLoadingEventHandler<LoadingArg> UpLoading;
        private static void OnUpLoading(LoadingArg args)
        {
            if (UpLoading != null)
                UpLoading(null, new CLoadingEventArgs<LoadingArg>(args));
        }

        /// <summary>
        /// Queues and signal are created before the worker starts because the thread uses them at
        /// once; the signal starts set, so the first idle wait returns immediately and the next one
        /// blocks until work is queued.
        /// </summary>
        static CUpLoadQueue()
        {
            if (FileList == null)
                FileList = new Queue<UploadParam>();


            if (UrgentFileList == null)
                UrgentFileList = new Queue<UploadParam>();


            if (autoEvent == null)
                autoEvent = new AutoResetEvent(true);
            if (UpLoadThread == null)
            {
                UpLoadThread = new Thread(new ThreadStart(ThreadProUpLoad));
                UpLoadThread.Name = "Upload File From Server";
                UpLoadThread.IsBackground = true;
                UpLoadThread.Start();
            }
            //注入
            if (OnComplete == null)
            {
                OnComplete += CUpLoadQueue_OnComplete;
            }
        }

        /// <summary>
        /// 刷新DataGrid进度条
        /// </summary>
        /// <param name="nowbytes"></param>
        /// <param name="totalbytes"></param>
        private static void RaiseDoingEvent(long nowbytes, long totalbytes)
        {
            // keyWords is left unset, so UpLoading handlers see it as null; waitNum counts items
            // still queued in both lists.
            OnUpLoading(new LoadingArg()
            {
                waitNum = FileList.Count + UrgentFileList.Count,
                doingNowBytes = nowbytes,
                doingTotalBytes = totalbytes
            });
        }

        /// <summary>
        /// Only successful progress reports reach UpLoading; other codes are ignored here.
        /// </summary>
        private static void CUpLoadQueue_OnComplete(object obj, long bytes, long totalBytes, string code)
        {
            if (code == CErrorCode.NO_ERROR)
            {
                RaiseDoingEvent(bytes, totalBytes);
            }
        }


        public static string GetUploadResultValue(XElement resultXml)
        {
            string result = "";
            XElement activityEle = resultXml.Element("body").Element("activity");
            if (activityEle != null)
            {
                if (activityEle.Attribute("id") != null)
                {
                    result = activityEle.Attribute("id").Value;
                }
            }
            return result;
        }
        /// <summary>
        /// Two-step example: an item A with nextParam B first uploads A. On status NO_ERROR, A's
        /// file is deleted, the id from the response is stored in A.activityID, and the method
        /// calls itself. The second pass sees the id, uploads B with activityId set, and on success
        /// deletes B's file. A non-success status leaves the files in place, and the item is not
        /// requeued.
        /// </summary>
        private static void DoUploadAction(UploadParam fileInfo)
        {
            if (fileInfo == null)
                return;
            string strResult = "";
            if (fileInfo.nextParam != null && fileInfo.activityID != null && fileInfo.activityID != "")
            {
                UploadParam resend = fileInfo.nextParam;
                resend.keyCollection["activityId"] = fileInfo.activityID;
                strResult = WiLearingApi.UpLoadFile(resend.url, resend.fileKey, resend.filePath, resend.keyCollection, OnComplete);
            }
            else
            {
                strResult = WiLearingApi.UpLoadFile(fileInfo.url, fileInfo.fileKey, fileInfo.filePath, fileInfo.keyCollection, OnComplete);
            }
            // A response that is not XML, or has no root element, throws here and is logged by
            // ThreadProUpLoad.
            XDocument doc = XDocument.Parse(strResult);
            XElement resultStatus = doc.Element("root").Element("status");
            if (resultStatus != null && resultStatus.Value == CErrorCode.NO_ERROR)
            {
                if (File.Exists(fileInfo.filePath))
                {
                    File.Delete(fileInfo.filePath);
                }
                //格式不匹配，进行二次发送
                if (fileInfo.nextParam != null)
                {
                    if (fileInfo.activityID == null || fileInfo.activityID == "")
                    {
                        XElement resultXml = doc.Element("root").Element("content");
                        fileInfo.activityID = GetUploadResultValue(resultXml);
                        DoUploadAction(fileInfo);
                        return;
                    }
                    else
                    {
                        if (File.Exists(fileInfo.nextParam.filePath))
                        {
                            File.Delete(fileInfo.nextParam.filePath);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 上传工作方法
        /// </summary>
        private static void ThreadProUpLoad()
        {
            // Same loop as the download worker: urgent queue first, each lock held only while
            // dequeuing, and an auto-reset wait when both queues are empty; no map is saved here.
            while (true)
            {
                UploadParam item = null;
                bool urgentListLocked = false;
                try
                {
                    //lock queue
                    Monitor.Enter(UrgentFileList, ref urgentListLocked);
                    //get item from queue
                    if (UrgentFileList.Count > 0)
                        item = UrgentFileList.Dequeue();
                }
                finally
                {
                    if (urgentListLocked == true)
                        Monitor.Exit(UrgentFileList);
                }

                if (item == null)
                {
                    bool fileListLocked = false;
                    try
                    {
                        //lock queue
                        Monitor.Enter(FileList, ref fileListLocked);
                        //get item from queue
                        if (FileList.Count > 0)
                            item = FileList.Dequeue();
                    }
                    finally
                    {
                        if (fileListLocked == true)
                            Monitor.Exit(FileList);
                    }
                }

                if (item == null)
                {
                    if (FileList.Count <= 0 && UrgentFileList.Count <= 0)
                        autoEvent.WaitOne();//wait for signal
                    continue;
                }

                try
                {
                    Uri uploadUri = new Uri(item.url);
                    // The scheme must equal http, ignoring case; https and other schemes are
                    // dropped without an upload.
                    if ("http".Equals(uploadUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                    {
                        DoUploadAction(item);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including an invalid URL or an exception in DoUploadAction, is
                    // logged and the item is discarded.
                    WriterLogs.WriteLogToTxt("ThreadProUpLoad", "WiDataCache", "WiLearningApi", 1, ex.Message);
                    continue;
                }

                if (FileList.Count <= 0 && UrgentFileList.Count <= 0)
                {
                    autoEvent.WaitOne();//wait for signal
                }
            }
        }





        #region public method
        #region upload
        /// <summary>
        /// 添加到上传队列
        /// </summary>
        /// <param name="file"></param>
        public static void Queue(UploadParam file)
        {
            // file must not be null; an empty url drops the item without notice.
            if (string.IsNullOrEmpty(file.url))
                return;

            bool fileListLocked = false;
            try
            {
                Monitor.Enter(FileList, ref fileListLocked);
                FileList.Enqueue(file);
                // If the worker is busy, the set stays pending, so its next wait returns at once.
                autoEvent.Set();
            }
            finally
            {
                if (fileListLocked == true)
                    Monitor.Exit(FileList);
            }
        }

        /// <summary>
        /// 添加到急速
        /// </summary>
        /// <param name="file"></param>
        public static void SetUrgent(UploadParam file)
        {
            // Same rules as Queue, but the item goes to the urgent queue and is sent ahead of
            // normal items; the upload in progress is not interrupted.
            if (string.IsNullOrEmpty(file.url))
                return;
            bool urgentListLocked = false;
            try
            {
                Monitor.Enter(UrgentFileList, ref urgentListLocked);
                UrgentFileList.Enqueue(file);
                autoEvent.Set();
            }
            finally
            {
                if (urgentListLocked == true)
                    Monitor.Exit(UrgentFileList);
            }
        }


        /// <summary>
        /// 资源释放掉
        /// </summary>
        public static void ReleaseQueue()
        {
            // Clears both queues, each under its own lock, then detaches the internal progress
            // handler; the worker keeps running, and if no outside subscriber remains, later
            // uploads get a null OnComplete.
            bool fileListLocked = false;

            try
            {
                Monitor.Enter(FileList, ref fileListLocked);
                FileList.Clear();
            }
            finally
            {
                if (fileListLocked == true)
                    Monitor.Exit(FileList);
            }

            bool urgentListLocked = false;

            try
            {
                Monitor.Enter(UrgentFileList, ref urgentListLocked);
                UrgentFileList.Clear();
            }
            finally
            {
                if (urgentListLocked == true)
                    Monitor.Exit(UrgentFileList);
            }
            if (OnComplete != null)
            {
                OnComplete -= CUpLoadQueue_OnComplete;
            }
        }
        #endregion
        #endregion
    }
}
