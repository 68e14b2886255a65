/*
 * Holds the candidates parsed from an XML document and picks each one's picture: a bitmap rendered
 * from the name until ImageQueue has its URL image cached, then the cached image. SetDataSource
 * rebuilds the list, replaces every ImageQueue completion handler with its own and queues each
 * URL. When a download finishes, that handler marks the matching model loaded and, if it is the
 * current one, sets the given Image directly; callers otherwise read the right picture through
 * GetImageSource.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows;

namespace WiSelection
{
     /// <summary>
     /// Setting a non-empty name also renders it to a bitmap right away, which needs a UI thread.
     /// </summary>
     class CRandomDataModel
     {
         /// <summary>
         /// One-based position in the source document as set by SetDataSource, unlike Index on the
         /// collection, which is a zero-based list position.
         /// </summary>
         private int _index = -1;
         private string _stuID = "";
         private string _name = "";
         private string _url = "";
         /// <summary>
         /// Set once ImageQueue's cache holds the image for url; GetImageSource switches from the
         /// name bitmap to the cached one on this flag.
         /// </summary>
         private Boolean _isLoaded = false;
         private BitmapImage _bitmap = null;

         public int index
         {
             get
             {
                 return _index;
             }
             set
             {
                 _index = value;
             }
         }

         public string stuID
         {
             get
             {
                 return _stuID;
             }
             set
             {
                 _stuID = value == null ? "" : value;
             }
         }

         public string name
         {
             get
             {
                 return _name;
             }
             set
             {
                 _name = value == null ? "" : value;

                 // An empty name has no width to render, so it leaves no bitmap.
                 _bitmap = _name == "" ? null : FunUtility.TranslateTexttoImage(_name);
             }
         }

         public string url
         {
             get
             {
                 return _url;
             }
             set
             {
                 // A null value is stored as an empty string, which ImageQueue.Queue ignores, so
                 // such a model keeps its name bitmap.
                 if (_url != value)
                 {
                     _url = value == null ? "" : value;
                 }
             }
         }

         public Boolean isLoaded
         {
             get
             {
                 return _isLoaded;
             }
             set
             {
                 _isLoaded = value;
             }
         }
         public BitmapImage bitmap
         {
             get
             {
                 return _bitmap;
             }
             set
             {
                 _bitmap = value;
             }
         }
     }

     class CRandomDataCollection
     {
         private ArrayCollection<CRandomDataModel> _dataSource;

         public CRandomDataCollection()
         {
             _dataSource = new ArrayCollection<CRandomDataModel>();
         }


         public int length
         {
             get
             {
                 return _dataSource.length;
             }
         }

         public ObservableCollection<CRandomDataModel> dataSource
         {
             get
             {
                 return _dataSource.Collection;
             }
         }

         public CRandomDataModel getAt(int index)
         {
             return _dataSource.Collection[index];
         }

         /// <summary>
         /// Zero-based position of the item shown now; -1 means none, and only a match here lets a
         /// finished download update the Image directly.
         /// </summary>
         private int _currentIndex = -1;
         public int Index
         {
             get
             {
                 return _currentIndex;
             }
             set
             {
                 _currentIndex = value;
             }
         }


         /// <summary>
         /// Marks the first not-yet-loaded model with this url as loaded and returns 1, or returns
         /// -1 when every match is already loaded or none exists. For example, with _currentIndex 2
         /// and the third model holding the url, img.Source becomes the new bitmap; a model at any
         /// other position only gets the flag and is read later through GetImageSource.
         /// </summary>
         private int UpdateURLImageSource(String url , BitmapImage imgSource , Image img = null)
         {
             for (int i = 0; i < _dataSource.Collection.Count; ++i)
             {
                 if (_dataSource.Collection[i].url == url)
                 {
                     if (!_dataSource.Collection[i].isLoaded)
                     {
                         _dataSource.Collection[i].isLoaded = true;
                        
                         if (_currentIndex == i)
                         {
                             if (img != null)
                             {
                                 img.Source = imgSource;
                             }
                         }
                        
                         return 1;
                     }
                     
                 }
             }
             return -1;
         }

         /// <summary>
         /// Loaded items read the bitmap from ImageQueue's cache by url; the rest, including those
         /// with no url, get the bitmap rendered from the name, which is null for an empty name.
         /// </summary>
         public BitmapImage GetImageSource(int index)
         {
             BitmapImage img = null;

             if (dataSource[index].isLoaded)
             {
                 img = ImageQueue.GetElement(dataSource[index].url);
             }
             else
             {
                 img = dataSource[index].bitmap;
             }

            

             return img;
         }


         void  ImageQueue_OnComplete(Image img , string url , BitmapImage bitmap)
         {
             UpdateURLImageSource(url, bitmap, img);
         }

         public void SetDataSource(XDocument doc, Image img = null)
         {
             _dataSource.Collection.Clear();
             _currentIndex = -1;

             // Clearing every ImageQueue handler before subscribing keeps one handler across
             // repeated calls, and also drops handlers added by any other code.
             ImageQueue.CheckOnCompleteEvent();
             ImageQueue.OnComplete += new ImageQueue.ComplateDelegate(ImageQueue_OnComplete);


             // The document must have a root element named root; otherwise Elements is called on
             // null and throws.
             var dataList = doc.Element("root").Elements();
            
             CRandomDataModel model;

             int i = 0;
                 foreach(var item in dataList)
                 {
                     model = new CRandomDataModel();

                     i++;

                     model.index = i;

                     if (item.Element("id") != null)
                     {
                         model.stuID = item.Element("id").Value;
                     }
                     if (item.Element("name") != null)
                     {
                         model.name = item.Element("name").Value;

                         // An empty or missing name falls back to the id, so the rendered bitmap
                         // shows the id; if both are empty the model has no bitmap.
                         if (model.name == "")
                         {
                             model.name = model.stuID;
                         }
                     }
                     else
                     {
                         model.name = model.stuID;
                     }

                     if (item.Element("url") != null)
                     {
                         model.url = item.Element("url").Value;
                     }

                       // A url already in the cache counts as loaded at once and needs no
                       // completion event; the queue worker also skips cached urls.
                       if (ImageQueue.CheckCacheExist(model.url))
                       {
                           model.isLoaded = true;
                       }

                         _dataSource.AddItem(model);

                     
                     if (img != null)
                     {
                         ImageQueue.Queue(img , model.url);
                     }
                 }
            
            
         }
    }
}
