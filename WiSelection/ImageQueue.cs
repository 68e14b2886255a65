/*
 * Downloads images for WPF Image controls on one background thread and caches each decoded bitmap
 * by URL. Queue and SetUrgent add work and signal the thread, which on each pass checks the urgent
 * queue before the normal one, skips URLs already cached, adds each new bitmap to the cache and
 * then raises OnComplete on the target Image's dispatcher. The static constructor starts the
 * thread on first use of the class, and GetElement and CheckCacheExist let callers read the cache
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Net;

namespace WiSelection
{
    public static class ImageQueue 
    {

        class ImageInfo
        {
            public Image image { set; get; }
            public String url { set; get; }
        }


        class ImageSourceInfo
        {
            public BitmapImage bitmap { set; get; }
            public String url { set; get; }
        }
  
     
        public delegate void ComplateDelegate(Image image, String url , BitmapImage bitmap);
        /// <summary>
        /// Raised on the UI thread of the Image passed to Queue or SetUrgent, after the bitmap is
        /// already in the cache.
        /// </summary>
        public static event ComplateDelegate OnComplete;

        /// <summary>
        /// Starts signaled so the first wait passes; Queue and SetUrgent set it, and the worker
        /// blocks on it only when both queues are empty.
        /// </summary>
        private static AutoResetEvent autoEvent;
        private static Queue<ImageInfo> ImageList = new Queue<ImageInfo>();
        private static Queue<ImageInfo> UrgentImageList = new Queue<ImageInfo>();
        /// <summary>
        /// Entries are only added, one per url, and access is guarded by locking this object.
        /// </summary>
        private static ArrayCollection<ImageSourceInfo> ImageCacheList = new ArrayCollection<ImageSourceInfo>();

        static ImageQueue() 
        {
            autoEvent = new AutoResetEvent(true);
            Thread downloader = new Thread(new ThreadStart(DownloadImage));
            downloader.Name = "Download Image";
            downloader.IsBackground = true;
            downloader.Start();
        }


        public static Boolean CheckOnCompleteEvent()
        {
            if  (OnComplete != null)
            {
                OnComplete -= OnComplete;
                OnComplete = null;
                return true;
            }

            return false;
         
        }
        private static void DownloadImage()
        {
            while (true)
            {
                ImageInfo imgInfo = null;
                // Each pass takes one urgent item if any exists and falls back to the normal queue
                // only when the urgent one is empty.
                lock (UrgentImageList)
                {
                    if (UrgentImageList.Count > 0)
                    {
                        imgInfo = UrgentImageList.Dequeue();
                    }
                }


                if (imgInfo == null)
                {
                    lock (ImageList)
                    {
                        if (ImageList.Count > 0)
                        {
                            imgInfo = ImageList.Dequeue();
                        }
                    }
                }
                if (imgInfo != null)
                {
                    // A url already cached is skipped without an event, since
                    // CRandomDataCollection marks such items loaded when it builds its list.
                    if(GetElementIndex(imgInfo.url) < 0 )
                    {
                         BitmapImage img = null;
                         try
                         {
                             var reqUri = new System.Uri(imgInfo.url);
                             if ("http".Equals(reqUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                             {
                                 using (WebClient wc = new WebClient())
                                 using (MemoryStream ms = new MemoryStream(wc.DownloadData(reqUri)))
                                 {
                                     img = new BitmapImage();
                                     img.BeginInit();
                                     // OnLoad decodes the data inside EndInit, so the bitmap stays
                                     // valid after the stream is disposed.
                                     img.CacheOption = BitmapCacheOption.OnLoad;
                                     img.StreamSource = ms;
                                     img.EndInit();
                                 }

                             }
                             if (img != null)
                             {
                                 if (img.CanFreeze)
                                 {
                                     // Freezing makes the bitmap usable from the UI thread even
                                     // though it was created on this worker thread.
                                     img.Freeze();
                                 }

                                 // The cache is filled before the event is raised, so a handler
                                 // calling GetElement finds the bitmap. A null Image in the queued
                                 // item throws on the next step, so the bitmap stays cached but no
                                 // event is raised.
                                 AddImageElement(imgInfo.url, img);

                                 //The WPF Image was bind a url Path , and download image resource by the url path and set the source property.
                                 imgInfo.image.Dispatcher.BeginInvoke(
                                      (Action<ImageInfo, BitmapImage>)delegate(ImageInfo info , BitmapImage imgSource)
                                      {
                                          if (OnComplete != null)
                                              OnComplete(info.image, info.url, imgSource );
                                      },
                                     imgInfo, img
                                 );

                                
                             }
                         }
                         catch (Exception )
                         {
                             // A bad URL, failed download or decode skips the item and never retries it.
                             continue;
                         }
                        
                    }
                  
                }


                // If only urgent items remain, continue loops without waiting; the unlocked counts
                // are checked again on each pass.
                if (ImageList.Count <= 0)
                {
                    if (UrgentImageList.Count <= 0)
                    {
                        autoEvent.WaitOne();
                    }
                    else
                    {
                        continue;
                    }
                }

            }
        }

        public static void Queue(Image img, String url)
        {
            if (String.IsNullOrEmpty(url))
                return;
            lock (ImageList)
            {
                ImageList.Enqueue(new ImageInfo() { url = url , image = img });
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Works like Queue, but the item goes to the urgent queue, which the worker serves first.
        /// </summary>
        public static void SetUrgent(Image img, String url)
        {
            if (String.IsNullOrEmpty(url))
                return;
            lock (UrgentImageList)
            {
                UrgentImageList.Enqueue(new ImageInfo() { url = url, image = img });
                autoEvent.Set();
            }
        }
        
        /// <summary>
        /// Clears pending work in both queues; the cache and any item the worker has already taken
        /// are kept.
        /// </summary>
        public static void ReleaseQueue()
        {
            lock (ImageList)
            {
                ImageList.Clear();
            }
            lock (UrgentImageList)
            {
                UrgentImageList.Clear();
            }
        }
    
        #region Cache
        public static void AddImageElement(string url , BitmapImage bmp)
        {
            if (String.IsNullOrEmpty(url))
                return;

            // Checking and adding under one lock keeps two threads from adding the same url twice;
            // GetElementIndex takes the same lock again, which Monitor allows on the thread that
            // already holds it.
            lock (ImageCacheList)
            {
                if (GetElementIndex(url) < 0)
                {
                    ImageCacheList.AddItem(new ImageSourceInfo { url = url, bitmap = bmp });
                }
            }
        }

        /// <summary>
        /// Returns null for an uncached url; the index is found and then used in two separate
        /// steps, which relies on entries never being removed.
        /// </summary>
        public static BitmapImage GetElement(string url)
        {
            BitmapImage result = null;

            int index = GetElementIndex(url);

            if (index >= 0)
            {
                return ImageCacheList.Collection[index].bitmap;
            }

            return result;
        }


        /// <summary>
        /// Linear scan under the cache lock, so each lookup takes time in proportion to the number
        /// of cached images.
        /// </summary>
        private static int GetElementIndex(string url)
        {
            int result = -1;

            lock (ImageCacheList)
            {
                for (int i = 0; i < ImageCacheList.Collection.Count; ++i)
                {
                    if (ImageCacheList.Collection[i].url == url)
                    {
                        return i;
                    }
                }
            }

            return result;
        }

        public static Boolean CheckCacheExist(string url)
        {
            if (GetElementIndex(url) >= 0)
            {
                return true;
            }
            return false;
        }

        #endregion
}

}
