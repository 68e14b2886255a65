/*
 * Provides UI-side helpers: loading a bitmap from a file, rendering text into a bitmap,
 * crypto-seeded random numbers and colors, and a background downloader. The downloader keeps a
 * queue, an auto-reset event and one worker thread in static fields; CreateDownLoadThread must run
 * before Queue or ReleaseQueue, since both lock the queue it creates. Queue adds a control and URL
 * and signals the worker, which fetches the bytes and raises OnDownLoadComplete on that control's
 * dispatcher.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System.Threading;

namespace WiSelection
{
    class FunUtility
    {
        private static AutoResetEvent DownloadSign = null;
        private static Thread downloadThread = null;
        private static Queue<CMediaInfo> MediaList = null;

        class CMediaInfo
        {
          public  FrameworkElement control { set; get; }
          public  String url { set; get; }
          public MemoryStream mStream { set; get; }
        }

        public delegate void OnDownLoadCompleteDelegate(FrameworkElement control, MemoryStream result);
        public static event OnDownLoadCompleteDelegate OnDownLoadComplete;

     
        /// <summary>
        /// Reads the whole file into memory and closes the reader, so the returned image holds no
        /// file handle; FileShare.ReadWrite lets the read succeed while another process has the
        /// file open for writing. Any failure, such as a missing file or undecodable data, returns
        /// null.
        /// </summary>
        public static BitmapImage getImageBitmap(String path)
        {
            try
            {
                BinaryReader binReader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                FileInfo fileInfo = new FileInfo(path);
                Byte[] bytes = binReader.ReadBytes((int)fileInfo.Length);
                binReader.Close();
                binReader.Dispose();

                BitmapImage bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.StreamSource = new MemoryStream(bytes);
                bimg.EndInit();

                return bimg;

              
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Builds a grid holding the styled text, lets layout size it, renders that size at 96 DPI,
        /// then passes the pixels through BMP encoding into a BitmapImage. It creates WPF elements,
        /// so it must run on a UI thread.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage TranslateTexttoImage(String text)
        {
            // Create a grid, textblock and image object.  
            Grid grid = new Grid { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center , Background = new SolidColorBrush(Color.FromArgb(255, 0x2E, 0xBD, 0xC6)) };

            var effect = new System.Windows.Media.Effects.DropShadowEffect();
            effect.BlurRadius = 2;
            effect.ShadowDepth = 2;
            effect.Color = Colors.Black;


            TextBlock textBlock = new TextBlock
            {
                Text = text,
                FontFamily = new FontFamily("Verdana"),
                FontSize = 72,
                TextAlignment = TextAlignment.Center,
                RenderTransformOrigin = new Point(0.5, 0.5),
                LayoutTransform = new System.Windows.Media.RotateTransform(0),
                Effect = effect
            };

            textBlock.Foreground = new System.Windows.Media.SolidColorBrush(Colors.White);
                     

            grid.Children.Add(textBlock);
            // Measuring with infinite space yields the text's natural size, and arranging at that
            // size sets the ActualWidth and ActualHeight the bounds below depend on.
            grid.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            grid.Arrange(new Rect(0, 0, grid.DesiredSize.Width, grid.DesiredSize.Height));
            System.Windows.Media.GeneralTransform transform = textBlock.TransformToVisual(grid);
            Rect bounds = transform.TransformBounds(new Rect(0, 0, textBlock.ActualWidth, textBlock.ActualHeight));
            // Width and height are truncated to whole pixels; an empty string has no width, which
            // is why callers skip rendering it.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96,
            PixelFormats.Pbgra32);
            renderTargetBitmap.Render(grid);

            BitmapImage bi = new BitmapImage();

            // Create a BmpBitmapEncoder to encode the RenderTargetBitmap to bitmap format.  
            BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
            bmpEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

            using (MemoryStream stream = new MemoryStream())
            {
                bmpEncoder.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);

                bi.BeginInit();
                // OnLoad decodes everything during EndInit, so the stream can be disposed when the
                // using block ends and the image stays usable.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = stream;
                bi.EndInit();
            }


            return bi;
        }

     
        /// <summary>
        /// Four cryptographic random bytes become one Int32, which can be any value, negative ones
        /// included.
        /// </summary>
        public static int GetRandomSeed()
        {
            byte[] bytes = new Byte[4];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            rng.Dispose();
            return BitConverter.ToInt32(bytes, 0);
        }
        
        public static SolidColorBrush getRandomColorBrush()
        {
            return new SolidColorBrush(Color.FromRgb(Convert.ToByte(FunUtility.getRandomNumber(0,255)), Convert.ToByte(FunUtility.getRandomNumber(0, 255)), Convert.ToByte(FunUtility.getRandomNumber(0, 255))));
        }
        
        /// <summary>
        /// A fresh Random seeded from GetRandomSeed on each call keeps calls made close together
        /// from sharing a time-based seed. max is exclusive, so getRandomColorBrush's channels
        /// range from 0 to 254.
        /// </summary>
        public static int getRandomNumber( int min , int max)
        {
            Random ran = new Random(GetRandomSeed());

            return ran.Next(min, max);
        }


    #region Media DownLoader

        /// <summary>
        /// Creates each piece only while it is null, so repeated calls keep one queue, one event
        /// and one worker. The event starts signaled, so the worker's first wait returns at once.
        /// </summary>
        public static void CreateDownLoadThread()
        {
            if (MediaList == null)
            {
                MediaList = new Queue<CMediaInfo>();
            }

            if (DownloadSign == null)
            {
                DownloadSign = new AutoResetEvent(true);

            }

            if (downloadThread == null)
            {
                downloadThread = new Thread(new ThreadStart(DownLoadMedia));
                downloadThread.Name = "Download Image";
                downloadThread.IsBackground = true;
                downloadThread.Start();
                
            }
        }

        /// <summary>
        /// Detaches every subscriber at once and reports whether there were any, so a caller can
        /// subscribe afterwards as the only handler.
        /// </summary>
        public static Boolean CheckOnCompleteEvent()
        {
            if  (OnDownLoadComplete != null)
            {
                OnDownLoadComplete -= OnDownLoadComplete;
                OnDownLoadComplete = null;
                return true;
            }

            return false;
         
        }
        private static void DownLoadMedia()
        {
            while (true)
            {
                CMediaInfo mediaInfo = null;
               
                if (mediaInfo == null)
                {
                    lock (MediaList)
                    {
                        if (MediaList.Count > 0)
                        {
                            mediaInfo = MediaList.Dequeue();
                        }
                    }
                }
                if (mediaInfo != null)
                {                  
                         try
                         {
                             var reqUri = new System.Uri(mediaInfo.url);
                             // Only URIs whose scheme is http are fetched; other schemes leave
                             // mStream null, so the item is dropped without an event.
                             if ("http".Equals(reqUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                             {
                                 using (WebClient wc = new WebClient())
                                 using (MemoryStream ms = new MemoryStream(wc.DownloadData(reqUri)))
                                 {
                                     // The bytes are copied into a new stream because the
                                     // downloaded one is disposed when the using block ends.
                                     mediaInfo.mStream =new MemoryStream(ms.ToArray());
                                 }

                             }
                          

                             // Raising through the control's dispatcher runs the subscribers on
                             // that control's thread rather than on this worker.
                             if (mediaInfo.mStream != null)
                             {
                                 //The WPF Image was bind a url Path , and download image resource by the url path and set the source property.
                                  mediaInfo.control.Dispatcher.BeginInvoke(
                                      (Action<CMediaInfo, MemoryStream>)delegate(CMediaInfo info, MemoryStream theStream)
                                      {
                                          if (OnDownLoadComplete != null)
                                              OnDownLoadComplete(info.control, theStream);
                                      },
                                     mediaInfo, mediaInfo.mStream
                                 );
                                

                                
                             }
                         }
                         catch (Exception )
                         {
                             // A bad URL or failed download skips the item, and continue also
                             // skips the wait below, so the loop goes straight to the next item.
                             continue;
                         }
                        
                    }
                  
                 

                // The count is read outside the lock; because the event auto-resets, a Set from
                // Queue made while the worker was busy still lets the next WaitOne pass, so no
                // item is left waiting.
                if (MediaList.Count <= 0)
                {
                         DownloadSign.WaitOne();
                }

            }
        }

        /// <summary>
        /// Null or empty URLs are ignored. Enqueue and Set happen under one lock, so the item is in
        /// the queue before the worker is woken.
        /// </summary>
        public static void Queue(FrameworkElement control, String url)
        {
            if (String.IsNullOrEmpty(url))
                return;
            lock (MediaList)
            {
                MediaList.Enqueue(new CMediaInfo() { url = url, control = control });
                DownloadSign.Set();
            }
        }
        
        /// <summary>
        /// Drops pending items only; an item the worker has already taken still completes.
        /// </summary>
        public static void ReleaseQueue()
        {
            lock (MediaList)
            {
                MediaList.Clear();
            }
 
        }

    #endregion
}

}
