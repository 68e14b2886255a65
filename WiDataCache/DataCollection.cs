/*
 * Defines bindable data objects for a school hierarchy and related records, each implementing
 * INotifyPropertyChanged so a view refreshes when a value changes. DCSchoolInfo holds grades, each
 * grade holds classes, each class holds teachers and each teacher holds subjects, all in
 * ObservableCollection children created by the constructors. DCDataInfo nests its own type to form
 * a tree, DCPupilInfo carries a list of scores and DCMaterialInfo carries a list of files. Every
 * scalar setter compares the new value with the stored one and raises PropertyChanged only on a
 * change, so reassigning an equal value is silent. The four collection classes add nothing to
 * ObservableCollection beyond a named type.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;

namespace WiDataCache
{
    //课程资料基本信息
    public class DCSubjectInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Leaves every field at its default: Index is 0 and both strings are null, so setting
        /// Index to 0 or a string to null on a fresh object raises no event.
        /// </summary>
        public DCSubjectInfo()
        {

        }

        /// <summary>
        /// Raised by each setter after its field changes, with the property's name as the argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes PropertyChanged only when at least one handler is subscribed, so an object
        /// nobody listens to never builds event arguments. The name passed must match the public
        /// property name exactly, because binding listeners match on that string.
        /// </summary>
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int _Index;
        /// <summary>
        /// Backs TeacherID, and _SubjectName backs TeacherName, so here the field names and
        /// property names differ.
        /// </summary>
        string _SubjectID;
        string _SubjectName;

        /// <summary>
        /// Index is a plain int with no range check, and negative values are stored as given.
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set
            {
                // Example: with Index already 5, assigning 5 returns without notifying, while
                // assigning 6 stores it and raises Index once.
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// Reads and writes _SubjectID and reports the change under the name TeacherID.
        /// </summary>
        public string TeacherID
        {
            get { return _SubjectID; }
            set
            {
                // String != compares contents, so assigning a different string instance with the
                // same characters counts as no change.
                if (value != _SubjectID)
                {
                    _SubjectID = value;
                    Notify("TeacherID");
                }
            }
        }

        public string TeacherName
        {
            get { return _SubjectName; }
            set
            {
                if (value != _SubjectName)
                {
                    _SubjectName = value;
                    Notify("TeacherName");
                }
            }
        }
        #endregion

        /// <summary>
        /// Formats from the backing fields: TeacherID "T01" with TeacherName "Math" gives "No:T01,
        /// Name:Math", and null fields format as empty text, giving "No:, Name:".
        /// </summary>
        public override string ToString()
        {
            return String.Format("No:{0}, Name:{1}", _SubjectID, _SubjectName);
        }
    }

    /// <summary>
    /// Teacher node in the school tree, one level above subjects: its SubjectList holds
    /// DCSubjectInfo items, and it sits in a DCClassInfo's TeacherList.
    /// </summary>
    public class DCTeacherInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// The field has no initializer, so this check always finds null and every teacher starts
        /// with an empty subject list rather than null.
        /// </summary>
        public DCTeacherInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCSubjectInfo>();
            }
        }

        /// <summary>
        /// Covers only the scalar properties; adding or removing subjects is reported by the
        /// SubjectList collection's own CollectionChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int _Index;
        string _TeacherID;
        string _TeacherName;
        /// <summary>
        /// Created once by the constructor and never replaced afterwards, so a reference taken from
        /// SubjectList stays the live list.
        /// </summary>
        ObservableCollection<DCSubjectInfo> _Children;
        bool _IsSelected;
        bool _IsExpanded;

        public int Index
        {
            get { return _Index; }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// Raises TeacherID only when the text actually changes, like the other string setters.
        /// </summary>
        public string TeacherID
        {
            get { return _TeacherID; }
            set
            {
                if (value != _TeacherID)
                {
                    _TeacherID = value;
                    Notify("TeacherID");
                }
            }
        }

        public string TeacherName
        {
            get { return _TeacherName; }
            set
            {
                if (value != _TeacherName)
                {
                    _TeacherName = value;
                    Notify("TeacherName");
                }
            }
        }

        /// <summary>
        /// The getter returns the constructor's collection. The setter ignores its value and only
        /// fills a null field, which the constructor already prevents, so callers change the list
        /// with Add, Remove or Clear rather than by assignment, and no SubjectList notification is
        /// raised.
        /// </summary>
        public ObservableCollection<DCSubjectInfo> SubjectList
        {
            get { return _Children; }
            set
            {
                if (_Children == null)
                {
                    _Children = new ObservableCollection<DCSubjectInfo>();
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }

    //班级基本信息
    public class DCClassInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Starts each class with an empty TeacherList, so callers can add teachers at once without
        /// a null check.
        /// </summary>
        public DCClassInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCTeacherInfo>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int _Index;
        string _ClassID;
        string _ClassName;
        /// <summary>
        /// Teacher children of this class, fixed for the object's life in the same way as
        /// SubjectList on DCTeacherInfo.
        /// </summary>
        ObservableCollection<DCTeacherInfo> _Children;
        bool _IsSelected;
        bool _IsExpanded;

        /// <summary>
        /// Defaults to 0; only a differing value is stored and announced.
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// ClassID and ClassName notify separately, so setting both raises two PropertyChanged
        /// events in the order they are assigned.
        /// </summary>
        public string ClassID
        {
            get { return _ClassID; }
            set
            {
                if (value != _ClassID)
                {
                    _ClassID = value;
                    Notify("ClassID");
                }
            }
        }

        public string ClassName
        {
            get { return _ClassName; }
            set
            {
                if (value != _ClassName)
                {
                    _ClassName = value;
                    Notify("ClassName");
                }
            }
        }

        /// <summary>
        /// Assignment has no effect after construction; fill the list in place, for example with
        /// TeacherList.Add(teacher).
        /// </summary>
        public ObservableCollection<DCTeacherInfo> TeacherList
        {
            get { return _Children; }
            set
            {
                if (_Children == null)
                {
                    _Children = new ObservableCollection<DCTeacherInfo>();
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }

    //年级基本信息
    public class DCGradeInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Grade level of the tree: its ClassList holds DCClassInfo items, and a school's GradeList
        /// holds the grades.
        /// </summary>
        public DCGradeInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCClassInfo>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int _Index;
        string _GradeID;
        string _GradeName;
        /// <summary>
        /// Created in the constructor and kept for the object's whole life.
        /// </summary>
        ObservableCollection<DCClassInfo> _Children;
        bool _IsSelected;
        bool _IsExpanded;

        public int Index
        {
            get { return _Index; }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// Setting GradeID to null on a new object stores nothing and raises nothing, since the
        /// field is already null.
        /// </summary>
        public string GradeID
        {
            get { return _GradeID; }
            set
            {
                if (value != _GradeID)
                {
                    _GradeID = value;
                    Notify("GradeID");
                }
            }
        }

        public string GradeName
        {
            get { return _GradeName; }
            set
            {
                if (value != _GradeName)
                {
                    _GradeName = value;
                    Notify("GradeName");
                }
            }
        }

        /// <summary>
        /// Works like the other child-list properties: the getter gives the constructor's
        /// collection, and assignment leaves that collection in place.
        /// </summary>
        public ObservableCollection<DCClassInfo> ClassList
        {
            get { return _Children; }
            set
            {
                if (_Children == null)
                {
                    _Children = new ObservableCollection<DCClassInfo>();
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }

    //学校基本信息
    public class DCSchoolInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Root of the school tree. A full path is built by adding a grade to GradeList, a class to
        /// that grade's ClassList, a teacher to the class's TeacherList and a subject to the
        /// teacher's SubjectList.
        /// </summary>
        public DCSchoolInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCGradeInfo>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int _Index;
        string _SchoolID;
        string _SchoolName;
        /// <summary>
        /// Holds the grade children, and every call to the getter returns this same instance.
        /// </summary>
        ObservableCollection<DCGradeInfo> _Children;
        bool _IsSelected;
        bool _IsExpanded;

        public int Index
        {
            get { return _Index; }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// The identifier string is compared by content before it is stored.
        /// </summary>
        public string SchoolID
        {
            get { return _SchoolID; }
            set
            {
                if (value != _SchoolID)
                {
                    _SchoolID = value;
                    Notify("SchoolID");
                }
            }
        }

        public string SchoolName
        {
            get { return _SchoolName; }
            set
            {
                if (value != _SchoolName)
                {
                    _SchoolName = value;
                    Notify("SchoolName");
                }
            }
        }

        /// <summary>
        /// Read this property and change the collection it returns; assigning a new collection
        /// leaves the old one in place.
        /// </summary>
        public ObservableCollection<DCGradeInfo> GradeList
        {
            get { return _Children; }
            set
            {
                if (_Children == null)
                {
                    _Children = new ObservableCollection<DCGradeInfo>();
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }

    //资料基本信息
    public class DCDataInfo : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Node of a recursive tree of data records whose depth is limited only by what callers
        /// add. Each node gets an empty Children list, so a leaf is a node whose list is empty
        /// rather than null.
        /// </summary>
        public DCDataInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCDataInfo>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Defaults to 0, like the other int fields.
        /// </summary>
        int _Index;
        string _DataID;
        string _ShowName;
        /// <summary>
        /// Stored and compared as text; its format is not checked.
        /// </summary>
        string _DataCode;
        string _TermID;
        /// <summary>
        /// Unlike the school-tree lists, this list can be replaced through the Children setter.
        /// </summary>
        ObservableCollection<DCDataInfo> _Children;

        #region
        public int Index
        {
            get { return _Index; }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// Raises DataID only when the identifier text changes.
        /// </summary>
        public string DataID
        {
            get { return _DataID; }
            set
            {
                if (value != _DataID)
                {
                    _DataID = value;
                    Notify("DataID");
                }
            }
        }

        public string ShowName
        {
            get { return _ShowName; }
            set
            {
                if (value != _ShowName)
                {
                    _ShowName = value;
                    Notify("ShowName");
                }
            }
        }

        public string DataCode
        {
            get { return _DataCode; }
            set
            {
                if (value != _DataCode)
                {
                    _DataCode = value;
                    Notify("DataCode");
                }
            }
        }

        /// <summary>
        /// Plain text like the other identifiers; no lookup or validation happens here.
        /// </summary>
        public string TermID
        {
            get { return _TermID; }
            set
            {
                if (value != _TermID)
                {
                    _TermID = value;
                    Notify("TermID");
                }
            }
        }
        #endregion
        /// <summary>
        /// Traced: the guard fills the field only if it is null. After that, any value that is a
        /// different reference, including null, replaces the field and raises Children. Assigning
        /// the current collection raises nothing, and assigning null leaves the getter returning
        /// null.
        /// </summary>
        public ObservableCollection<DCDataInfo> Children
        {
            get { return _Children; }
            set
            {
                if (_Children == null)
                {
                    _Children = new ObservableCollection<DCDataInfo>();
                }
                // This is a reference comparison, so a different collection holding the same items
                // still counts as a change.
                if (value != _Children)
                {
                    _Children = value;
                    Notify("Children");
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// A named ObservableCollection of DCDataInfo with no added members; it raises
    /// CollectionChanged on Add, Remove and Clear like its base.
    /// </summary>
    public class DCDataCollection : ObservableCollection<DCDataInfo>
    {
        public DCDataCollection()
        {
        }
    }

    //需要上传的文件列表
    public class DCPostFile : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// Sets no defaults, so KeyName, FilePath and FileType all start null.
        /// </summary>
        public DCPostFile()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Three text fields describing one file entry; none is checked against the file system.
        /// </summary>
        string _KeyName;
        string _FilePath;
        string _FileType;

        /// <summary>
        /// Raises KeyName only when the value changes.
        /// </summary>
        public string KeyName
        {
            get { return _KeyName; }
            set
            {
                if (value != _KeyName)
                {
                    _KeyName = value;
                    Notify("KeyName");
                }
            }
        }

        /// <summary>
        /// The path is stored as given with no normalization, so the same file written two
        /// different ways counts as a change.
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                if (value != _FilePath)
                {
                    _FilePath = value;
                    Notify("FilePath");
                }
            }
        }

        /// <summary>
        /// Free text: any string, including an empty one, is accepted.
        /// </summary>
        public string FileType
        {
            get { return _FileType; }
            set
            {
                if (value != _FileType)
                {
                    _FileType = value;
                    Notify("FileType");
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }
    /// <summary>
    /// A named collection of DCPostFile entries with no added members.
    /// </summary>
    public class DCPostFileCollection : ObservableCollection<DCPostFile>
    {
        public DCPostFileCollection()
        {
        }
    }

    //我的成绩
    public class DCScoreBase : INotifyPropertyChanged
    {
        #region 构造/属性
        /// <summary>
        /// All four values start at their defaults: the strings are null, and Source and Score are
        /// 0.
        /// </summary>
        public DCScoreBase()
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _SignCode;
        /// <summary>
        /// An int with no mapping defined here; callers give its values their meaning.
        /// </summary>
        int _Source;
        string _DateTime;
        int _Score;


        public string SignCode
        {
            get { return _SignCode; }
            set
            {
                if (value != _SignCode)
                {
                    _SignCode = value;
                    Notify("SignCode");
                }
            }
        }

        public int Source
        {
            get { return _Source; }
            set
            {
                if (value != _Source)
                {
                    _Source = value;
                    Notify("Source");
                }
            }
        }

        /// <summary>
        /// Inside this class the simple name DateTime resolves to this string property, so the
        /// System.DateTime type must be written with its namespace here. The value is kept as text
        /// and never parsed.
        /// </summary>
        public string DateTime
        {
            get { return _DateTime; }
            set
            {
                if (value != _DateTime)
                {
                    _DateTime = value;
                    Notify("DateTime");
                }
            }
        }

        /// <summary>
        /// An int with no range check. Example: changing it from 0 to 85 raises Score once, and
        /// assigning 85 again raises nothing.
        /// </summary>
        public int Score
        {
            get { return _Score; }
            set
            {
                if (value != _Score)
                {
                    _Score = value;
                    Notify("Score");
                }
            }
        }
        #endregion

        #region 方法
        #endregion
    }

    //学生基本数据
    public class DCPupilInfo : INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Creates only the score list; all other fields start at null or 0.
        /// </summary>
        public DCPupilInfo()
        {
            if (_ScoreList == null)
            {
                _ScoreList = new ObservableCollection<DCScoreBase>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _Account;
        string _StudentName;
        string _SeatNo;
        string _UserID;
        /// <summary>
        /// Kept separately from the ScoreList entries; no code here sums the list into this value.
        /// </summary>
        int _Score;
        /// <summary>
        /// An int with no range check.
        /// </summary>
        int _Group;
        /// <summary>
        /// _AvatarUrl and _AvatarPath are independent strings, so setting one neither fills nor
        /// clears the other.
        /// </summary>
        string _AvatarUrl;
        string _AvatarPath;
        ObservableCollection<DCScoreBase> _ScoreList;

        public string Account
        {
            get { return _Account; }
            set
            {
                if (value != _Account)
                {
                    _Account = value;
                    Notify("Account");
                }
            }
        }

        public string StudentName
        {
            get { return _StudentName; }
            set
            {
                if (value != _StudentName)
                {
                    _StudentName = value;
                    Notify("StudentName");
                }
            }
        }

        /// <summary>
        /// SeatNo is a string, so "02" and "2" are different values, and switching between them
        /// raises a change.
        /// </summary>
        public string SeatNo
        {
            get { return _SeatNo; }
            set
            {
                if (value != _SeatNo)
                {
                    _SeatNo = value;
                    Notify("SeatNo");
                }
            }
        }

        public string UserID
        {
            get { return _UserID; }
            set
            {
                if (value != _UserID)
                {
                    _UserID = value;
                    Notify("UserID");
                }
            }
        }

        public int Score
        {
            get { return _Score; }
            set
            {
                if (value != _Score)
                {
                    _Score = value;
                    Notify("Score");
                }
            }
        }

        public int Group
        {
            get { return _Group; }
            set
            {
                if (value != _Group)
                {
                    _Group = value;
                    Notify("Group");
                }
            }
        }

        public string AvatarUrl
        {
            get { return _AvatarUrl; }
            set
            {
                if (value != _AvatarUrl)
                {
                    _AvatarUrl = value;
                    Notify("AvatarUrl");
                }
            }
        }

        public string AvatarPath
        {
            get { return _AvatarPath; }
            set
            {
                if (value != _AvatarPath)
                {
                    _AvatarPath = value;
                    Notify("AvatarPath");
                }
            }
        }

        /// <summary>
        /// Uses the same setter logic as DCDataInfo.Children: a different reference, including
        /// null, replaces the list and raises ScoreList, while the same reference raises nothing. A
        /// listener bound to the old list learns of the replacement through that ScoreList
        /// notification.
        /// </summary>
        public ObservableCollection<DCScoreBase> ScoreList
        {
            get { return _ScoreList; }
            set
            {
                if (_ScoreList == null)
                {
                    _ScoreList = new ObservableCollection<DCScoreBase>();
                }
                if (value != _ScoreList)
                {
                    _ScoreList = value;
                    Notify("ScoreList");
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// A named collection of DCPupilInfo with no added members.
    /// </summary>
    public class DCPupilCollection : ObservableCollection<DCPupilInfo>
    {
        public DCPupilCollection()
        {

        }
    }

    //教学资源
    public class DCFileBase : INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Starts with null strings and zero numbers: FileStatus, NowBytes and TotalBytes are all
        /// 0.
        /// </summary>
        public DCFileBase()
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _FileID;
        string _FileName;
        string _FileUrl;
        string _FilePath;
        int _FileStatus;
        /// <summary>
        /// NowBytes and TotalBytes are long, so file sizes beyond the int range are held without
        /// overflow.
        /// </summary>
        long _NowBytes;
        long _TotalBytes;

        public string FileID
        {
            get { return _FileID; }
            set
            {
                if (value != _FileID)
                {
                    _FileID = value;
                    Notify("FileID");
                }
            }
        }

        public string FileName
        {
            get { return _FileName; }
            set
            {
                if (value != _FileName)
                {
                    _FileName = value;
                    Notify("FileName");
                }
            }
        }

        public string FileUrl
        {
            get { return _FileUrl; }
            set
            {
                if (value != _FileUrl)
                {
                    _FileUrl = value;
                    Notify("FileUrl");
                }
            }
        }

        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                if (value != _FilePath)
                {
                    _FilePath = value;
                    Notify("FilePath");
                }
            }
        }

        /// <summary>
        /// An int whose values are not defined in this class.
        /// </summary>
        public int FileStatus
        {
            get { return _FileStatus; }
            set
            {
                if (value != _FileStatus)
                {
                    _FileStatus = value;
                    Notify("FileStatus");
                }
            }
        }

        /// <summary>
        /// NowBytes and TotalBytes each notify on their own, so updating both yields two events;
        /// this class computes nothing from them.
        /// </summary>
        public long NowBytes
        {
            get { return _NowBytes; }
            set
            {
                if (value != _NowBytes)
                {
                    _NowBytes = value;
                    Notify("NowBytes");
                }
            }
        }

        public long TotalBytes
        {
            get { return _TotalBytes; }
            set
            {
                if (value != _TotalBytes)
                {
                    _TotalBytes = value;
                    Notify("TotalBytes");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Material entry that holds its file list: Children contains DCFileBase items, and a
    /// DCMaterialCollection holds the materials.
    /// </summary>
    public class DCMaterialInfo : INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Creates an empty file list, so Children is non-null until a caller assigns something
        /// else.
        /// </summary>
        public DCMaterialInfo()
        {
            if (_Children == null)
            {
                _Children = new ObservableCollection<DCFileBase>();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _SubjectID;
        string _SubjectName;
        string _MaterialCode;
        string _MaterialName;
        string _MaterialType;
        string _MaterialContentURL;
        string _MaterialCoverUrl;
        string _MaterialCoverPath;
        /// <summary>
        /// An int whose values are not defined here.
        /// </summary>
        int _MaterialStatus;
        ObservableCollection<DCFileBase> _Children;

        public string SubjectID
        {
            get { return _SubjectID; }
            set
            {
                if (value != _SubjectID)
                {
                    _SubjectID = value;
                    Notify("SubjectID");
                }
            }
        }

        public string SubjectName
        {
            get { return _SubjectName; }
            set
            {
                if (value != _SubjectName)
                {
                    _SubjectName = value;
                    Notify("SubjectName");
                }
            }
        }

        public string MaterialCode
        {
            get { return _MaterialCode; }
            set
            {
                if (value != _MaterialCode)
                {
                    _MaterialCode = value;
                    Notify("MaterialCode");
                }
            }
        }

        public string MaterialName
        {
            get { return _MaterialName; }
            set
            {
                if (value != _MaterialName)
                {
                    _MaterialName = value;
                    Notify("MaterialName");
                }
            }
        }

        /// <summary>
        /// Compares against the MaterialType getter rather than the field. The getter returns the
        /// field, so the result matches the other setters.
        /// </summary>
        public string MaterialType
        {
            get { return _MaterialType; }
            set
            {
                if (value != MaterialType)
                {
                    _MaterialType = value;
                    Notify("MaterialType");
                }
            }
        }

        public string MaterialContentURL
        {
            get { return _MaterialContentURL; }
            set
            {
                if (value != _MaterialContentURL)
                {
                    _MaterialContentURL = value;
                    Notify("MaterialContentURL");
                }
            }
        }

        /// <summary>
        /// MaterialCoverUrl and MaterialCoverPath are separate values, and neither is derived from
        /// the other.
        /// </summary>
        public string MaterialCoverUrl
        {
            get { return _MaterialCoverUrl; }
            set
            {
                if (value != _MaterialCoverUrl)
                {
                    _MaterialCoverUrl = value;
                    Notify("MaterialCoverUrl");
                }
            }
        }

        public string MaterialCoverPath
        {
            get { return _MaterialCoverPath; }
            set
            {
                if (value != _MaterialCoverPath)
                {
                    _MaterialCoverPath = value;
                    Notify("MaterialCoverPath");
                }
            }
        }

        public int MaterialStatus
        {
            get { return _MaterialStatus; }
            set
            {
                if (value != _MaterialStatus)
                {
                    _MaterialStatus = value;
                    Notify("MaterialStatus");
                }
            }
        }

        /// <summary>
        /// Has no null guard: assigning null replaces the list and raises Children, after which the
        /// getter returns null. Any different reference replaces the list, and the same reference
        /// raises nothing.
        /// </summary>
        public ObservableCollection<DCFileBase> Children
        {
            get { return _Children; }
            set
            {
                if (value != _Children)
                {
                    _Children = value;
                    Notify("Children");
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// A named collection of DCMaterialInfo with no added members.
    /// </summary>
    public class DCMaterialCollection : ObservableCollection<DCMaterialInfo>
    {
        public DCMaterialCollection()
        {

        }
    }
}
