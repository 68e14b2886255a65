using System.Collections.ObjectModel;

namespace LanvaTo.Classes
{
    public class CStudentCollection : ObservableCollection<CStudentInfo> { }
    public class CGroupCollection : ObservableCollection<CGroupInfo> { }
    public class CMaterialCollection : ObservableCollection<CMaterialInfo> { }
    public class CHomeworkCollection : ObservableCollection<CHomeworkInfo> { }
    public class CChatCollection : ObservableCollection<CChatInfo> { }
    public class CUploadCollection : ObservableCollection<CUploadInfo> { }
    public class CDisplayCollection : ObservableCollection<CDisplayInfo> { }
    public class CLaunchCollection : ObservableCollection<CLaunchInfo> { }
    public class CQuestionCollection : ObservableCollection<CQuestionInfo> { }
    public class CStationCollection : ObservableCollection<CStationInfo> { }

    /// <summary>
    /// Schools, grades, classes, teachers or subjects; nError keeps the server's status when it
    /// is not 0.
    /// </summary>
    public class CSchoolCollection : ObservableCollection<CSchoolInfo>
    {
        public int nError { get; set; }
    }

    /// <summary>
    /// The quiz loaded from a class maker answer file.
    /// </summary>
    public class CQuizClassMakerCollection : ObservableCollection<CQuizClassMakerInfo>
    {
        public int nCurIndex { get; set; }
        public string strQuizFile { get; set; }
        public int nQuizNumber { get; set; }
    }
}
