/*
 * Holds the data objects that a WPF view binds to: groups with their student lists and scores,
 * per-question answer results, answer options, materials with their files, and homework entries.
 * Each class implements INotifyPropertyChanged through its own private Notify helper. Most setters
 * compare the new value with the backing field and raise PropertyChanged only on a real change, so
 * a binding refreshes once per change and not on repeated equal writes. CAnswerResultInfo also
 * derives display values: setting a rate rewrites a percent text, a background brush and a bar
 * width, and setting nScore rewrites the signed score text. Auto-properties and public fields
 * raise no notification, so a bound view does not see changes made through them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;


namespace LanvaTo.Classes
{	
    /// <summary>
    /// 小组信息
    /// </summary>
    public class CGroupInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for nH; it starts at 0 because the constructor leaves it untouched.
        /// </summary>
        private int _nH;
        private string _GroupID;
        private string _GroupName;
        /// <summary>
        /// These three backing fields are public, so code that writes them directly skips the
        /// setters and no PropertyChanged is raised for hotCount, hotID or GroupScore.
        /// </summary>
        public string _hotCount;
        public string _hotID;
        public string _groupScore;
        private bool _bAnswer;
        private bool _bHot;
        /// <summary>
        /// Backing field for studentList; the constructor fills it with an empty collection, so it
        /// is non-null until someone assigns null through the setter.
        /// </summary>
        private CStudentCollection _studentList;
        //增加一个自定义小组标记
        public bool bSysGroup {get;set;}

        /// <summary>
        /// Plain auto-properties: changing them raises no PropertyChanged, so a bound view keeps
        /// showing the old value.
        /// </summary>
        public string strAnswer { get; set; }
        public string strAdditionTrack { get; set; }
        public string strAdditionBg { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. The string passed
        /// must match the property name exactly, or WPF bindings ignore the event.
        /// </summary>
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 构造一个对象
        /// </summary>
        public CGroupInfo()
        {
            // Runs through the property setter, but no handler can be attached yet inside the
            // constructor, so Notify does nothing here.
            studentList = new CStudentCollection();
            _bHot = false;
            _bAnswer = false;
            // hotCount is seeded through its field and GroupScore through its property; both start
            // as the text "0", while hotID stays null.
            _hotCount = "0";
            GroupScore = "0";
        }

        /// <summary>
        /// 组号
        /// </summary>
        public string GroupID
        {
            get
            {
                return _GroupID;
            }

            set
            {
                // String != compares text, not references, so assigning an equal string (for
                // example "3" again) raises no event.
                if (value != this._GroupID)
                {
                    this._GroupID = value;
                    Notify("GroupID");
                }
            }
        }

        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName
        {
            get
            {
                return _GroupName;
            }

            set
            {
                if (value != this._GroupName)
                {
                    this._GroupName = value;
                    Notify("GroupName");
                }
            }
        }
        /// <summary>
        /// 是否作答
        /// </summary>
        public bool bAnswer
        {
            get
            {
                return _bAnswer;
            }

            set
            {
                if (value != this._bAnswer)
                {
                    this._bAnswer = value;
                    Notify("bAnswer");
                }
            }
        }
        /// <summary>
        /// 作答需要用的H值
        /// </summary>
        public int nH
        {
            get
            {
                return _nH;
            }

            set
            {
                // Int comparison: writing the same number twice notifies only the first time it
                // differs from the stored value.
                if (value != this._nH)
                {
                    this._nH = value;
                    Notify("nH");
                }
            }
        }
        /// <summary>
        /// 热点攻击数量
        /// </summary>
        public string hotCount { 
            get
            {
                return _hotCount;
            }

            set
            {
                if (value != this._hotCount)
                {
                    this._hotCount = value;
                    Notify("hotCount");
                }
            }
        }
        /// <summary>
        /// 热点攻击，小组编号
        /// </summary>
        public string hotID
        {
            get
            {
                return _hotID;
            }

            set
            {
                if (value != this._hotID)
                {
                    this._hotID = value;
                    Notify("hotID");
                }
            }
        }

        /// <summary>
        /// 小组积分
        /// </summary>
        public string GroupScore { 
            get
            {
                return _groupScore;
            }

            set
            {
                if (value != this._groupScore)
                {
                    this._groupScore = value;
                    Notify("GroupScore");
                }
            }
        }
        /// <summary>
        /// 热点攻击状态显示
        /// </summary>
        public bool bHot
        {
            get
            {
                return _bHot;
            }

            set
            {
                if (value != this._bHot)
                {
                    this._bHot = value ;
                    Notify("bHot");
                }
            }
        }
        /// <summary>
        /// Group members; replacing the whole collection is the only change this setter reports.
        /// </summary>
        public CStudentCollection studentList
        {
            get
            {
                return _studentList;
            }

            set
            {
                // Compares collection references, so only assigning a different instance notifies;
                // adding or removing students in the same collection is not reported by this
                // property.
                if (value != this._studentList)
                {
                    this._studentList = value;
                    Notify("studentList");
                }
            }
        }
    }

    /// <summary>
    /// 练习结果对象
    /// </summary>
    public class CAnswerResultInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Full bar width in pixels; nActWidth is this value scaled by the current rate, e.g. a
        /// rate of 0.5 gives 405.
        /// </summary>
        private const int nConstWidth = 810;

        /// <summary>
        /// Both rates start at -1 so that the first real assignment, even 0, differs from the
        /// stored value and triggers the text, colour and width derivation.
        /// </summary>
        private double _nErrorRate = -1;
        private double _nDisperseRate = -1;
        private string _strErrorRate;
        private string _strDisperseRate;
        private Brush _clrBackground;
        /// <summary>
        /// Score and its text start in agreement as 1 and "+1"; assigning nScore = 1 later
        /// therefore changes nothing and raises no event.
        /// </summary>
        private int _nScore = +1;
        private string _strScore = "+1";
        private int _nActWidth;
        private bool _bShowError;
        private string _strCorrectAnswer;
        private string _strResult;
        /// <summary>
        /// Plain list with no change notification; edits to it are not reported to bindings.
        /// </summary>
        public List<CAnswerResultType> answerTypeList = new List<CAnswerResultType>();

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Auto-properties without notification, unlike the rate and score properties below.
        /// </summary>
        public bool bTrueFalse { get; set; }
        public bool bAddedScored { get; set; }
        public string strIndex { get; set; }
        public int nAnswerMask { get; set; }

        public bool bShowError
        {
            get
            {
                return this._bShowError;
            }

            set
            {
                if (value != this._bShowError)
                {
                    this._bShowError = value ;
                    Notify("bShowError");
                }
            }
        }
        /// <summary>
        /// 错答率
        /// </summary>
        public double nErrorRate
        {
            get
            {
                return _nErrorRate;
            }

            set
            {
                if (value != this._nErrorRate)
                {
                    this._nErrorRate = value;
                    // "{0:P1}" multiplies by 100 and keeps one decimal, so 0.456 shows as 45.6
                    // with the current culture's percent sign, after the resource prefix text.
                    this.strErrorRate = Properties.Resources.strErrorRate + String.Format("{0:P1}", _nErrorRate);

                    //更新颜色
                    if (_nErrorRate > 0.90)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xe8, 0x4c, 0x3d));
                    }
                    else if(_nErrorRate > 0.76)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf3, 0x7c, 0x53));
                    }
                    else if(_nErrorRate > 0.62)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xff, 0x94, 0x0c));
                    }
                    else if(_nErrorRate > 0.49)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf9, 0xb4, 0x00));
                    }
                    else if(_nErrorRate > 0.36)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf1, 0xd4, 0x0f));
                    }
                    else if(_nErrorRate > 0.23)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xba, 0xda, 0x24));
                    }
                    else
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0x27, 0xae, 0x67));
                    }
                    
                    // The cast truncates: 0.456 × 810 = 369.36 becomes 369. There is no clamp
                    // here, so a rate of 1.2 yields 972, wider than nConstWidth.
                    nActWidth = (int)(nConstWidth * _nErrorRate);
                }
            }
        }
        /// <summary>
        /// 分散率
        /// </summary>
        public double nDisperseRate
        {
            get
            {
                return _nDisperseRate;
            }

            set
            {
                // nErrorRate and nDisperseRate both write clrBackground and nActWidth, so
                // whichever rate was set last decides the colour and the bar width.
                if (value != this._nDisperseRate)
                {
                    this._nDisperseRate = value;
                    // Same text rule as the error rate, but with the disperse-rate prefix, e.g.
                    // 0.3 shows as 30.0 percent.
                    this.strDisperseRate = Properties.Resources.strDisperseRate + String.Format("{0:P1}", _nDisperseRate);

                    // Uses the same threshold ladder and colours as nErrorRate, so equal rates
                    // give equal colours.
                    if (_nDisperseRate > 0.90)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xe8, 0x4c, 0x3d));
                    }
                    else if (_nDisperseRate > 0.76)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf3, 0x7c, 0x53));
                    }
                    else if (_nDisperseRate > 0.62)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xff, 0x94, 0x0c));
                    }
                    else if (_nDisperseRate > 0.49)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf9, 0xb4, 0x00));
                    }
                    else if (_nDisperseRate > 0.36)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xf1, 0xd4, 0x0f));
                    }
                    else if (_nDisperseRate > 0.23)
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0xba, 0xda, 0x24));
                    }
                    else
                    {
                        clrBackground = new SolidColorBrush(Color.FromArgb(255, 0x27, 0xae, 0x67));
                    }

                    // Clamps the bar: a rate of 1.5 gives exactly 810 rather than 1215; at or
                    // below 1.0 the width is 810 × rate, truncated.
                    if (_nDisperseRate > 1.0)
                    {
                        nActWidth = nConstWidth;
                    }
                    else
                    {
                        nActWidth = (int)(nConstWidth * _nDisperseRate);
                    }
                }
            }
        }
        /// <summary>
        /// Result text for display; notifies on text change only.
        /// </summary>
        public string strResult
        {
            get
            {
                return _strResult;
            }

            set
            {
                if (value != this._strResult)
                {
                    this._strResult = value;
                    Notify("strResult");
                }
            }
        }
        public string strCorrectAnswer
        {
            get
            {
                return _strCorrectAnswer;
            }

            set
            {
                if (value != this._strCorrectAnswer)
                {
                    this._strCorrectAnswer = value;
                    Notify("strCorrectAnswer");
                }
            }
        }
        /// <summary>
        /// Normally written by the nErrorRate setter; a direct write is not overwritten until the
        /// rate changes again.
        /// </summary>
        public string strErrorRate
        {
            get
            {
                return _strErrorRate;
            }

            set
            {
                if (value != this._strErrorRate)
                {
                    this._strErrorRate = value;
                    Notify("strErrorRate");
                }
            }
        }
        public string strDisperseRate
        {
            get
            {
                return _strDisperseRate;
            }

            set
            {
                if (value != this._strDisperseRate)
                {
                    this._strDisperseRate = value;
                    Notify("strDisperseRate");
                }
            }
        }
        /// <summary>
        /// Normally derived from nScore; setting it directly can leave it out of step with nScore.
        /// </summary>
        public string strScore
        {
            get
            {
                return _strScore;
            }

            set
            {
                if (value != this._strScore)
                {
                    this._strScore = value;
                    Notify("strScore");
                }
            }
        }
        /// <summary>
        /// 分数
        /// </summary>
        public int nScore
        {
            get
            {
                return _nScore;
            }

            // Keeps strScore in step with the number: 3 becomes "+3", 0 becomes "+0" because of >=
            // 0, and -2 becomes "-2" from ToString's own minus sign.
            set
            {
                if (value != this._nScore)
                {
                    this._nScore = value;

                    // Only strScore raises PropertyChanged here; nScore itself never notifies, so
                    // a binding on nScore does not refresh.
                    if (_nScore >= 0)
                    {
                        strScore = "+" + this._nScore.ToString();
                    }
                    else 
                    {
                        strScore =  this._nScore.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// 实际宽度
        /// </summary>
        public int nActWidth
        {
            get
            {
                return _nActWidth;
            }

            set
            {
                // Set by the two rate setters; notifies only when the truncated width actually
                // changes.
                if (value != this._nActWidth)
                {
                    this._nActWidth = value;
                    Notify("nActWidth");
                }
            }
        }
        /// <summary>
        /// 背景色
        /// </summary>
        public Brush clrBackground
        {
            get
            {
                return _clrBackground;
            }

            set
            {
                // Brushes compare by reference, and each rate change creates a new
                // SolidColorBrush, so this notifies even when the colour band stays the same.
                if (value != this._clrBackground)
                {
                    this._clrBackground = value;
                    Notify("clrBackground");
                }
            }
        }
    }
    /// <summary>
    /// 练习结答案对象
    /// </summary>
    public class CAnswerInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for one answer option; _text is only a cache refreshed on every read of
        /// text.
        /// </summary>
        private String _answer;
        private String _ratio;
        private int _nCount;
        private int _nIndex;
        private String _text;
        private String _strMember;
        /// <summary>
        /// Plain list of ints with no change notification; adding entries is not reported to
        /// bindings.
        /// </summary>
        public List<int> stuList = new List<int>();
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 构造一个对象
        /// </summary>
        public CAnswerInfo()
        { }

        /// <summary>
        /// 选项
        /// </summary>
        public String Answer
        {
            get
            {
                return _answer;
            }

            set
            {
                // Reference-free string comparison: an unchanged option text raises nothing. The
                // change also does not raise "text", even though text is built from this field.
                if (value != this._answer)
                {
                    this._answer = value;
                    Notify("Answer");
                }
            }
        }

        /// <summary>
        /// 选项比例
        /// </summary>
        public String Ratio
        {
            get
            {
                return _ratio;
            }

            set
            {
                if (value != this._ratio)
                {
                    // Ratio is stored as preformatted text; nothing here computes it from nCount.
                    this._ratio = value ;
                    Notify("Ratio");
                }
            }
        }
        /// <summary>
        /// 个数
        /// </summary>
        public int nCount
        {
            get
            {
                return _nCount;
            }

            set
            {
                // Count for this option; it is independent of Ratio and of stuList, and nothing
                // here keeps them consistent.
                if (value != this._nCount)
                {
                    this._nCount = value;
                    Notify("nCount");
                }
            }
        }

        /// <summary>
        /// 该选项在列表中的显示索引
        /// </summary>
        public int nIndex
        {
            get
            {
                return _nIndex;
            }

            set
            {
                if (value != this._nIndex)
                {
                    this._nIndex = value;
                    Notify("nIndex");
                }
            }
        }
        /// <summary>
        /// 文字
        /// </summary>
        public String text
        {
            // Rebuilds the text from _answer on every read; concatenating with "" turns a null
            // answer into an empty string, so text never returns null.
            get {
                _text = "" + _answer;
                return _text; }
        }

        public string strMember
        {
            get { return _strMember; }
            // Same change-only notification as the other string setters.
            set {
                if (value != this._strMember)
                {
                    this._strMember = value;
                    Notify("strMember");
                }
                
            }
        }
    }

    /// <summary>
    /// Material record with a cover and a list of files. fileList is not created by this class; it
    /// stays null until a caller assigns it, and replacing it raises no PropertyChanged.
    /// </summary>
    public class CMaterialInfo : INotifyPropertyChanged
    {
        private String _name;
        private String _coverURL;
        private String _coverPath;
        private int _nStatus;
        public ObservableCollection<CMaterialFileInfo> fileList { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public String name
        {
            get
            {
                return _name;
            }

            set
            {
                // Notifies only on a change in the name text.
                if (value != this._name)
                {
                    this._name = value;
                    Notify("name");
                }
            }
        }
        public String coverURL
        {
            get
            {
                return _coverURL;
            }

            set
            {
                // The cover is kept both as a URL and as a path; the two are set separately and
                // nothing here ties one to the other.
                if (value != this._coverURL)
                {
                    this._coverURL = value;
                    Notify("coverURL");
                }
            }
        }
        public String coverPath
        {
            get
            {
                return _coverPath;
            }

            set
            {
                if (value != this._coverPath)
                {
                    this._coverPath = value;
                    Notify("coverPath");
                }
            }
        }

        /// <summary>
        /// Status as an int; this class gives no meaning to its values and only reports changes.
        /// </summary>
        public int nStatus
        {
            get
            { return _nStatus; }
            set
            {
                if (value != this._nStatus)
                {
                    this._nStatus = value;
                    Notify("nStatus");
                }
            }
        }
    }

    /// <summary>
    /// One file of a material: its name, URL, path, numeric status and icon text, each notifying
    /// only when its value changes.
    /// </summary>
    public class CMaterialFileInfo : INotifyPropertyChanged
    {
        private String _name;
        private String _fileURL;
        private String _filePath;
        private int    _nStatus;
        private String _statusIcon;

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public String name
        {
            get
            {
                return _name;
            }

            set
            {
                if (value != this._name)
                {
                    this._name = value;
                    Notify("name");
                }
            }
        }
        public String fileURL
        {
            get
            {
                return _fileURL;
            }

            set
            {
                // As with the cover, URL and local path are independent properties with no link
                // between them.
                if (value != this._fileURL)
                {
                    this._fileURL = value;
                    Notify("fileURL");
                }
            }
        }
        public String filePath
        {
            get
            {
                return _filePath;
            }

            set
            {
                if (value != this._filePath)
                {
                    this._filePath = value;
                    Notify("filePath");
                }
            }
        }
        public int nStatus
        {
            get
            { return _nStatus; }
            set
            {
                // Status code is stored as given; statusIcon is not derived from it here and must
                // be set separately.
                if (value != this._nStatus)
                {
                    this._nStatus = value;
                    Notify("nStatus");
                }
            }
        }
        /// <summary>
        /// Icon is held as a string and is not checked or loaded here.
        /// </summary>
        public String statusIcon
        {
            get
            { return _statusIcon; }
            set
            {
                if (value != this._statusIcon)
                {
                    this._statusIcon = value;
                    Notify("statusIcon");
                }
            }
        }
    }
    /// <summary>
    /// 作业对象
    /// </summary>
    public class CHomeworkInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Only IsbChecked raises PropertyChanged; every other member of this class changes
        /// silently for bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Auto-properties with no notification; the two counts are kept as strings, not numbers.
        /// </summary>
        public string homeworkID { get; set; }
        public string homeworkName { get; set; }
        public string homeworkURL { get; set; }
        public string homeworkSubmitted { get; set; }
        public string homeworkUnsubmitted { get; set; }
        public string type { get; set; }
        public string strDatetime { get; set; }
        /// <summary>
        /// strDatetime and dtHomewrok are separate; nothing here keeps the text and the DateTime in
        /// agreement.
        /// </summary>
        public DateTime dtHomewrok {get;set;}
        public bool bHeader { get; set; }
        public int nBGType { get; set; }
        public int nTag { get; set; }//用于多选批处理
        public int nHeadSelected { get; set; }

        private bool _isChecked;
        /// <summary>
        /// Selection state that a bound check box can follow.
        /// </summary>
        public bool IsbChecked
        {
            get { return _isChecked; }
            set
            { 
                // Early return skips Notify when the value is unchanged, so re-checking an already
                // checked item raises nothing.
                if(_isChecked == value)
                    return;
                _isChecked = value;
                Notify("IsbChecked");
            }
        }

        /// <summary>
        /// Starts unchecked, not a header, background type 0, with an empty student collection.
        /// </summary>
        public CHomeworkInfo()
        {
            // Assigns the public field declared below; field order does not matter because this
            // runs in the constructor.
            studentList = new ObservableCollection<CStudentHomeworkInfo>();
            _isChecked = false;
            bHeader = false;
            nBGType = 0;
        }

        /// <summary>
        /// Public field, not a property: WPF bindings work on properties and do not bind to fields,
        /// and reassigning it raises no notification.
        /// </summary>
        public ObservableCollection<CStudentHomeworkInfo> studentList;


    }
}
