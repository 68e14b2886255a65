/*
 * Downloads remote files on one background thread and keeps a persistent map from each URL to the
 * local path it was saved to. The static constructor reloads the map from DataCache\datacache.db,
 * creates two queues and a signal, and starts the worker; callers add DCFileBase items with Queue
 * or SetUrgent, which wake the worker. The worker drains the urgent queue before the normal one,
 * hands each http item to WiLearingApi.DownLoadFile with the OnComplete callback, records
 * successes in the map, and saves the map after it next wakes from an idle wait. Progress flows
 * from OnComplete through CLoadingQueue_OnComplete to the DownLoading event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WiLogWriter;

namespace WiDataCache
{
    /// <summary>
    ///  下载加载状态
    /// </summary>
    public class LoadingArg
    {
        /// <summary>
        /// 当前下载文件的关键字
        /// </summary>
        public string keyWords { get; set; }

        /// <summary>
        /// 当前下载个数
        /// </summary>
        public int waitNum { get; set; }

        /// <summary>
        /// 总下载字节数
        /// </summary>
        public long AllTotalBytes { get; set; }

        /// <summary>
        /// 当前正在下载的字节数
        /// </summary>
        public long doingNowBytes { get; set; }

        /// <summary>
        /// 当前正在下载的文件总字节数
        /// </summary>
        public long doingTotalBytes { get; set; }
    }

    /// <summary>
    /// One entry of the URL-to-path map; SaveLocalFileUrlMap writes it as a File element with
    /// filepath and fileurl attributes, and ParseXmlToList reads it back.
    /// </summary>
    public class FileUrlMap
    {
        /// <summary>
        /// 文件在本地的路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 文件的远程URL
        /// </summary>
        public string FileUrl { get; set; }
    }

    // The generic event args.

    public class CLoadingEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The type parameter only labels the event; the payload is kept as object, so DownLoading
        /// and UpLoading handlers cast param back to LoadingArg.
        /// </summary>
        private readonly Object _Param;
        public Object param
        {
            get
            {
                return _Param;
            }
        }
        public CLoadingEventArgs(Object parameter)
        {
            _Param = parameter;
        }
    }

    /// <summary>
    /// Progress and completion of one transfer: bytes sent or received so far, the total, and a CErrorCode.
    /// </summary>
    public delegate void LoadingCallBack(object obj, long bytes, long totalBytes, string code);

    public delegate void CLoadingEventHandler<T>(object sender, CLoadingEventArgs<T> e);

    /// <summary>
    /// DCFileBase.FileStatus: 0 queued, 1 downloading, 2 done, 3 failed.
    /// </summary>
    public enum FileStatusEnum
    {
        Queued = 0,
        Downloading = 1,
        /// <summary>
        /// Set by the worker after DownLoadFile returns NO_ERROR; Error follows a failed result
        /// code or an exception.
        /// </summary>
        Initialized = 2,
        Error = 3
    }

    /// <summary>
    /// 文件下载器
    /// </summary>
    public static class CDownLoadQueue
    {
        /// <summary>
        /// 下载完成回调
        /// </summary>
        public static event LoadingCallBack OnComplete;


        static string LocalFileDatabase = "datacache.db";

        private static string GetFileMapPath()
        {
            // Built from the application base directory; the same path is used for loading at
            // startup and for every save.
            return AppDomain.CurrentDomain.BaseDirectory + "DataCache\\" + LocalFileDatabase;
        }

        /// <summary>
        /// Order matters: the map is loaded, and both queues and the signal exist, before the
        /// worker starts, because the thread uses them at once. The signal starts set, so the
        /// worker's first idle WaitOne returns immediately, SaveLocalFileUrlMap runs (and returns
        /// if the map is empty), and the next loop blocks until Queue or SetUrgent sets it.
        /// </summary>
        static CDownLoadQueue()
        {
            //load DataCache/datacache.db;
            LoadLocalFile();

            if (FileList == null)
                FileList = new Queue<DCFileBase>();


            if (UrgentFileList == null)
                UrgentFileList = new Queue<DCFileBase>();


            if (autoEvent == null)
                autoEvent = new AutoResetEvent(true);
            if (DownLoadThread == null)
            {
                DownLoadThread = new Thread(new ThreadStart(ThreadProDownLoad));
                DownLoadThread.Name = "Download File From Server";
                DownLoadThread.IsBackground = true;
                DownLoadThread.Start();
            }
            //注入
            if (OnComplete == null)
            {
                // The internal handler is attached so each progress report passed to DownLoadFile
                // through OnComplete becomes a DownLoading event; outside subscribers add to the
                // same delegate.
                OnComplete += CLoadingQueue_OnComplete;
            }
        }

        /// <summary>
        /// In-memory URL map; the worker thread appends to it after each successful download and
        /// SaveLocalFileUrlMap writes it out.
        /// </summary>
        static ObservableCollection<FileUrlMap> LocalFileList;
        private static void LoadLocalFile()
        {
            if (LocalFileList == null)
                LocalFileList = new ObservableCollection<FileUrlMap>();
            ParseXmlToList(GetFileMapPath());
        }
        /// <summary>
        /// 读取本地已经下载的文件列表
        /// </summary>
        /// <param name="filePath"></param>
        private static void ParseXmlToList(string filePath)
        {
            // A missing map file leaves the list empty, as on a first run.
            if (!File.Exists(filePath))
                return;

            try
            {
                XDocument xdoc = XDocument.Load(filePath);
                XElement resultXml = xdoc.Root;
                foreach (XElement child in resultXml.Elements())
                {
                    FileUrlMap file = new FileUrlMap();
                    if (child.Attribute("fileurl") != null)
                        file.FileUrl = child.Attribute("fileurl").Value;
                    if (child.Attribute("filepath") != null)
                    {
                        // An entry with an empty or absent fileurl cannot be found by URL, so the
                        // file it names is deleted; the entry is still added below, without a
                        // FilePath. Example: <File filepath="a.jpg" fileurl=""/> deletes a.jpg if
                        // present and adds an entry whose FileUrl is empty.
                        if (file.FileUrl == null || file.FileUrl == "")
                        {
                            string noMapPath = child.Attribute("filepath").Value;
                            if (File.Exists(noMapPath))
                                try
                                {
                                    File.Delete(noMapPath);
                                }
                                catch (Exception ex)
                                {
                                    WriterLogs.WriteLogToTxt("ParseXmlToList", "WiDataCache", "DeleteLocalFileNoMap", 1, ex.Message);
                                }
                        }
                        else
                            file.FilePath = child.Attribute("filepath").Value;
                    }

                    LocalFileList.Add(file);
                }
            }
            catch (Exception ex)
            {
                // A malformed document is logged and loading stops; entries added before the
                // failure stay in the list.
                WriterLogs.WriteLogToTxt("ParseXmlToList", "WiDataCache", "LoadLocalFile", 1, ex.Message);
            }
        }

        /// <summary>
        /// Linear scan returning the FilePath of the first entry whose FileUrl matches exactly
        /// (case-sensitive), or an empty string when none does; duplicates are not removed, so the
        /// earliest mapping wins.
        /// </summary>
        public static string GetUrlLocalPath(string fileUrl)
        {
            string filePath = "";
            for (int x = 0; x < LocalFileList.Count; x++)
            {
                if (LocalFileList[x].FileUrl == fileUrl)
                {
                    filePath = LocalFileList[x].FilePath;
                    break;
                }
            }
            return filePath;
        }

        /// <summary>
        /// Called by the worker only after a successful download; it does not look for an existing
        /// entry with the same URL.
        /// </summary>
        private static void AddLocalFileMap(string filePath, string fileUrl)
        {
            if (LocalFileList != null)
            {
                FileUrlMap file = new FileUrlMap();
                file.FilePath = filePath;
                file.FileUrl = fileUrl;
                LocalFileList.Add(file);
            }
        }

        /// <summary>
        /// 保存映射数据到xml文件
        /// </summary>
        public static void SaveLocalFileUrlMap()
        {
            // Nothing is written for an empty map, so an existing file on disk is left as it was.
            if (LocalFileList == null || LocalFileList.Count == 0)
                return;
            // Null fields are stored as empty attributes, which ParseXmlToList treats as unmapped
            // on the next start.
            XElement resultXml =
                new XElement("root",
                             from fileMap in LocalFileList
                             select
                                 new XElement("File",
                                              new XAttribute("filepath", fileMap.FilePath ?? ""), new XAttribute("fileurl", fileMap.FileUrl ?? "")));

            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), resultXml);
            doc.Save(GetFileMapPath());
        }

        /// <summary>
        /// 加载信息下载进度信息
        /// </summary>
        public static event CLoadingEventHandler<LoadingArg> DownLoading;
        private static void OnDownLoading(LoadingArg args)
        {
            if (DownLoading != null)
                DownLoading(null, new CLoadingEventArgs<LoadingArg>(args));
        }

        /// <summary>
        /// 下载线程
        /// </summary>
        private static Thread DownLoadThread;

        /// <summary>
        /// Auto-reset signal: Queue and SetUrgent set it, and each WaitOne in the worker consumes
        /// one set, so several enqueues before a wait wake the worker only once; it then keeps
        /// dequeuing until both queues are empty.
        /// </summary>
        private static AutoResetEvent autoEvent;

        /// <summary>
        /// 下载文件队列
        /// </summary>
        private static Queue<DCFileBase> FileList;


        /// <summary>
        /// Items here are taken before any in FileList, so SetUrgent moves work ahead without
        /// interrupting the download in progress.
        /// </summary>
        private static Queue<DCFileBase> UrgentFileList;

        /// <summary>
        /// 刷新DataGrid进度条
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="nowbytes"></param>
        /// <param name="totalbytes"></param>
        private static void RaiseDoingEvent(string keywords, long nowbytes, long totalbytes)
        {
            // waitNum counts items still queued in both lists, excluding the one being
            // transferred; keyWords carries the local file path.
            OnDownLoading(new LoadingArg()
                              {
                                  keyWords = keywords,
                                  waitNum = FileList.Count + UrgentFileList.Count,
                                  doingNowBytes = nowbytes,
                                  doingTotalBytes = totalbytes
                              });
        }


        /// <summary>
        /// Only NO_ERROR reports are forwarded; the byte counts are copied onto the DCFileBase so
        /// its own progress fields follow the transfer.
        /// </summary>
        private static void CLoadingQueue_OnComplete(object obj, long bytes, long totalBytes, string code)
        {
            if (code == CErrorCode.NO_ERROR)
            {
                if (obj != null)
                {
                    (obj as DCFileBase).NowBytes = bytes;
                    (obj as DCFileBase).TotalBytes = totalBytes;
                }
                RaiseDoingEvent((obj as DCFileBase).FilePath, bytes, totalBytes);
            }
        }
        /// <summary>
        /// 下载工作方法
        /// </summary>
        private static void ThreadProDownLoad()
        {
            // Each pass takes one item, urgent queue first, and holds each queue's lock only while
            // dequeuing; Monitor.Enter with a ref flag lets finally release only a lock that was
            // actually taken.
            while (true)
            {
                DCFileBase item = null;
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
                    // Both queues were empty at dequeue time. The map is saved only after the wait
                    // returns, that is when a later Queue or SetUrgent call wakes the thread, just
                    // before the new item is handled.
                    if (FileList.Count <= 0 && UrgentFileList.Count <= 0)
                    {
                        autoEvent.WaitOne();//wait for signal
                        //保存映射关系到本地
                        SaveLocalFileUrlMap();
                    }
                    continue;
                }

                try
                {
                    Uri fileUri = new Uri(item.FileUrl);

                    // The scheme must equal http, ignoring case, so https and other schemes are
                    // skipped without changing FileStatus.
                    if ("http".Equals(fileUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                    {
                        item.FileStatus = (int)FileStatusEnum.Downloading;

                        // OnComplete is passed through so progress reports reach
                        // CLoadingQueue_OnComplete and any outside subscribers; the returned code
                        // decides the final status.
                        string downloadResult = WiLearingApi.DownLoadFile(item.FileUrl, item.FilePath, item, OnComplete);

                        // Only on success is the file entered into the URL map.
                        if (downloadResult == CErrorCode.NO_ERROR)
                        {
                            item.FileStatus = (int)FileStatusEnum.Initialized;
                            AddLocalFileMap(item.FilePath, item.FileUrl);
                        }
                        else
                            item.FileStatus = (int)FileStatusEnum.Error;
                    }
                }
                catch (Exception ex)
                {
                    // A malformed URL or a failure inside the download marks the item Error and
                    // returns to the top of the loop, where empty queues lead to the same
                    // wait-then-save.
                    WriterLogs.WriteLogToTxt("ThreadProDownLoad", "WiDataCache", "WiLearningApi", 1, ex.Message);
                    item.FileStatus = (int)FileStatusEnum.Error;
                    continue;
                }

                if (FileList.Count <= 0 && UrgentFileList.Count <= 0)
                {
                    autoEvent.WaitOne();//wait for signal
                    //保存映射关系到本地
                    SaveLocalFileUrlMap();
                }
            }
        }





        #region public method
        #region download
        /// <summary>
        /// 添加到下载队列
        /// </summary>
        /// <param name="file"></param>
        public static void Queue(DCFileBase file)
        {
            // file must not be null; an item with an empty FileUrl is dropped without notice and
            // its FileStatus is untouched.
            if (string.IsNullOrEmpty(file.FileUrl))
                return;

            bool fileListLocked = false;
            try
            {
                Monitor.Enter(FileList, ref fileListLocked);
                FileList.Enqueue(file);
                // If the worker is busy, the set stays pending, so its next WaitOne returns at
                // once and the new item is picked up.
                autoEvent.Set();
            }
            finally
            {
                if (fileListLocked == true)
                    Monitor.Exit(FileList);
            }
        }

        /// <summary>
        /// Same rules as Queue, but the item goes to the urgent queue and is downloaded before any
        /// normal item still waiting.
        /// </summary>
        public static void SetUrgent(DCFileBase file)
        {
            if (string.IsNullOrEmpty(file.FileUrl))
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
        /// Disable
        /// </summary>
        public static void ReleaseQueue()
        {
            // Clears pending work and detaches the internal progress handler; the worker keeps
            // running and finishes any current download, and if no outside subscriber remains,
            // later downloads get a null OnComplete.
            ClearDownloadList();
            if (OnComplete != null)
            {
                OnComplete -= CLoadingQueue_OnComplete;
            }
        }

        /// <summary>
        /// ClearDownloadList
        /// </summary>
        public static void ClearDownloadList()
        {
            // Each queue is cleared under its own lock; removed items keep their current
            // FileStatus, normally Queued.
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
        }
        #endregion
        #endregion
    }
}
