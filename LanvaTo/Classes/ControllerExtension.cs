using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.Windows.Media.Imaging;

namespace LanvaTo.Classes
{
    public static class ImageDecoder
    {
        /// <summary>
        /// Attached string property that starts a load when set: every change of value passes the
        /// Image and the new value to ImageQueue.Queue through OnSourceWithSourceChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached("Source", typeof(string), typeof(ImageDecoder), new PropertyMetadata(OnSourceWithSourceChanged));
        public static string GetSource(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("Image");
            return (string)image.GetValue(SourceProperty);
        }

        public static void SetSource(Image image, string value)
        {
            if (image == null)
                throw new ArgumentNullException("Image");

            image.SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Subscribes to the queue's completion event when ImageDecoder's static members are first
        /// used, which is before any Source value can be set.
        /// </summary>
        static ImageDecoder()
        {
            ImageQueue.OnComplate+=new ImageQueue.ComplateDelegate(ImageQueue_OnComplate);
        }
        /// <summary>
        /// Runs on the Image's dispatcher thread because the queue raises the event through
        /// BeginInvoke. A null bitmap means the load failed, so only the first TextBlock in the
        /// parent Grid gets the load-failure text.
        /// </summary>
        static void ImageQueue_OnComplate(Image image, string url, BitmapImage bitmap)
        {
            if (bitmap == null)
            {
                if (image.Parent is Grid)
                {
                    Grid grid = image.Parent as Grid;
                    foreach (var item in grid.Children)
                    {
                        if (item is TextBlock && item != null)
                        {
                            (item as TextBlock).Text = Properties.Resources.strLoadFail;
                            break;
                        }
                    }

                }
                return; 
            }
            //加载成功!!!
            string source = GetSource(image);
            // The Source may have been changed while the download ran. The bitmap is applied only
            // if it still matches the url that was loaded, so an older result never replaces a
            // newer one.
            if (source == url)
            { 
                image.Source=bitmap;
                if (image.Parent is Grid)
                {
                    bool visible = true;
                    Grid grid = image.Parent as Grid;
                    // Walks the Grid's children in order. It collapses only the first Image child
                    // it meets and stops at the first TextBlock, which it also collapses. If a
                    // TextBlock comes before any Image, no Image is collapsed.
                    foreach (var item in grid.Children)
                    {
                        if (item is Image && item != null)
                        {
                            if (visible) (item as Image).Visibility = System.Windows.Visibility.Collapsed;
                            visible = false;
                        }
                        if (item is TextBlock && item != null)
                        {
                            (item as TextBlock).Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    }
                } 
            }

        }

        private static void OnSourceWithSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ImageQueue.Queue((Image)o, (string)e.NewValue);
        }

    }

    /// <summary>
    /// 图片异步加载
    /// </summary>
    public static class ImageQueue
    {
        /// <summary>
        /// The bitmap argument is null when loading failed.
        /// </summary>
        public delegate void ComplateDelegate(Image image, string url, BitmapImage bitmap);
        public static event ComplateDelegate OnComplate;
        class ImageQueueInfo
        {
            public Image image { set; get; }
            public string url { set; get; }
        }
        /// <summary>
        /// Shared by the callers of Queue and the download thread. Enqueue, dequeue and the search
        /// for duplicates all lock on this object.
        /// </summary>
        static Queue<ImageQueueInfo> PendingImages = new Queue<ImageQueueInfo>();
         
        /// <summary>
        /// 队列事件
        /// </summary>
        private static AutoResetEvent autoEvent = new AutoResetEvent(true);
        /// <summary>
        /// Starts exactly one worker thread the first time ImageQueue is used. As a background
        /// thread it does not keep the process alive.
        /// </summary>
        static ImageQueue()
        {
            Thread td = new Thread(new ThreadStart(DownloadImage));
            td.Name = "下载图片";
            td.IsBackground=true;
            td.Start();
        }

        /***
         * 下载图片的线程
         * ***/
        private static void DownloadImage()
        {
            // Takes at most one entry per pass under the lock. It downloads and decodes outside
            // the lock, so calls to Queue are not blocked during slow loads.
            while (true)
            {
                ImageQueueInfo info = null;

                lock (PendingImages)
                {
                    if (PendingImages.Count > 0)
                    {
                        info = PendingImages.Dequeue();
                    }
                }
                if (info != null)
                {
                    BitmapImage bitmap = null;
                    try
                    {

                        Uri uri = new Uri(info.url);
                          // Only the "http" and "file" schemes are handled. With any other scheme,
                          // such as https, bitmap stays null and no completion event is raised for
                          // that entry.
                          if ("http".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                          {
                              using (WebClient client = new WebClient())
                              using (var stream = new MemoryStream(client.DownloadData(uri)))
                              {
                                  bitmap = new BitmapImage();
                                  bitmap.BeginInit();
                                  // OnLoad decodes the whole image during EndInit. This lets the
                                  // MemoryStream be disposed when the using block ends without
                                  // losing the pixels.
                                  bitmap.CacheOption=BitmapCacheOption.OnLoad;
                                  bitmap.StreamSource = stream;
                                  bitmap.EndInit();
                              }

                          }
                          else if ("file".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                          {
                              //直接通过BitmapImage加载文件的话，该文件会被锁住，所以先要通过代码先读出来再放内存
                              using (var fs = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read))
                              {
                                  byte[] bts = new byte[fs.Length];
                                  fs.Read(bts, 0, bts.Length);
                                  fs.Close();
                                  MemoryStream stream = new MemoryStream(bts);
                                  stream.Seek(0, SeekOrigin.Begin);
                                  bitmap = new BitmapImage();
                                  bitmap.BeginInit();
                                   bitmap.CacheOption=BitmapCacheOption.OnLoad;
                                  bitmap.StreamSource = stream;
                                  bitmap.EndInit();
                                  stream.Close();
                              }

                          }
                        
                        if (bitmap != null)
                        {
                            // The bitmap was created on the worker thread. Freezing it lets the UI
                            // thread read it, because an unfrozen WPF object is bound to the
                            // thread that created it.
                            if (bitmap.CanFreeze)
                            {
                                bitmap.Freeze();
                            }
                            // Raises OnComplate on the Image's own dispatcher, so handlers may
                            // touch the Image and its parent Grid directly.
                            info.image.Dispatcher.BeginInvoke(
                              new Action<ImageQueueInfo, BitmapImage>
                              ((i, bmp) =>
                              {
                                  if (OnComplate != null)
                                  {
                                      OnComplate(i.image, i.url, bmp);
                                  }
                              }), info, bitmap
                             );
                        }

                    }
                    catch (System.Exception)
                    {
                        info.image.Dispatcher.BeginInvoke(
                             new Action<ImageQueueInfo, BitmapImage>
                             ((i, bmp) =>
                             {
                                 if (OnComplate != null)
                                 {
                                     OnComplate(i.image, i.url, null);
                                 }
                             }), info, bitmap
                            );
                        continue;
                    }

                }

                // Waits only when the queue looks empty. Because the event is auto-reset, a Set
                // that came in while an image was loading leaves it signaled, and WaitOne then
                // returns at once.
                if (PendingImages.Count <= 0)
                {
                    autoEvent.WaitOne();
                }
            }
        }
         /***
         * 将图片的url加到异步加载的队列中
         * ***/
        public static void Queue(Image img, string url )
        { 
            // A null or empty url queues nothing. Instead it makes the first Image child in the
            // Grid visible and clears the first TextBlock's text.
            if (string.IsNullOrEmpty(url))
            { 
                if (img.Parent is Grid)
                {
                    bool visible = true;
                    Grid grid = img.Parent as Grid;
                    foreach (var item in grid.Children)
                    {
                        if (item is Image && item != null)
                        {
                            if (visible) (item as Image).Visibility = System.Windows.Visibility.Visible;
                            visible = false;
                        }
                        if (item is TextBlock && item != null)
                        {
                            (item as TextBlock).Text = "";
                            break;
                        }
                    }

                    
                }
                return; 
            } 
            int dot = url.LastIndexOf(".");
            string ext = dot >= 0 ? url.Substring(dot, url.Length - dot) : "";

            string trimmedExt = ext.Trim();
            // string.Compare is case-sensitive here, so ".PNG" does not match ".png" and goes to
            // the else branch.
            if (string.Compare(trimmedExt, ".jpg")==0 || string.Compare(trimmedExt, ".jpeg")==0 || string.Compare(trimmedExt, ".png")==0
                || string.Compare(trimmedExt, ".bmp") ==0 ||string.Compare(trimmedExt, ".gif")==0)
                {
                lock (PendingImages)
                {
                    // If this Image already has a pending entry, its url is overwritten instead of
                    // a second entry being added. Only the latest URL is then loaded, and no Set
                    // is needed because the entry is already waiting.
                    bool found = false;
                    foreach (var item in PendingImages)
                    {
                        if (item.image.Equals(img))
                        {
                            item.url = url;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        PendingImages.Enqueue(new ImageQueueInfo { image = img, url = url});
                        autoEvent.Set();
                    }
                }
            }
            else
            {
                // A URL with no recognised extension is never loaded. The first Image child of the
                // Grid is made visible, and no completion event follows.
                if (img.Parent is Grid)  //如果不是图片则显示默认的图片。。。
                {
                    Grid grid = img.Parent as Grid;
                    foreach (var item in grid.Children)
                    {
                        if (item is Image && item != null)
                        {
                             (item as Image).Visibility = System.Windows.Visibility.Visible;
                            break; 
                        }
                         

                    }


                }
            }
        }
    }
}
