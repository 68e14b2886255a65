using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanvaTo.Classes
{
    /// <summary>
    /// One school, grade, class, teacher or subject of the sign-in lists. strXML holds the
    /// entry's child elements for the next list.
    /// </summary>
    public class CSchoolInfo
    {
        public string strID { get; set; }
        public string strName { get; set; }
        public string strCode { get; set; }
        public string strXML { get; set; }
    }

    public class CUploadInfo
    {
        public string strSubject { get; set; }
        public string strTime { get; set; }
        public string strStatus { get; set; }
        public int nStatus { get; set; }
        public bool bCheck { get; set; }
    }

    public class CDisplayInfo
    {
        public string strDisplayName { get; set; }
        public ObservableCollection<string> imageList { get; set; }

        public CDisplayInfo()
        {
            imageList = new ObservableCollection<string>();
        }
    }

    public class CStationInfo
    {
        public string strDeviceInfo { get; set; }
    }

    public class CLaunchInfo
    {
        public string strName { get; set; }
        public string strAppName { get; set; }
        public string strParam { get; set; }
        public string strPackageName { get; set; }
        public bool bParam { get; set; }
    }

    /// <summary>
    /// One score item of a student's day.
    /// </summary>
    public class CQuestionInfo
    {
        public int nQuizType { get; set; }
        public string strQuizTypeName { get; set; }
        public int nScore { get; set; }
        public string strScore { get; set; }
    }

    public class CStudentHomeworkInfo
    {
    }

    public class CQuizInfo
    {
        public bool bSystemGroup { get; set; }
        public int nQuizType { get; set; }
        public bool bNumber { get; set; }
        public int nQuizNumber { get; set; }
    }

    public class CQuizClassMakerInfo
    {
        public int nIndex { get; set; }
        public int nType { get; set; }
        public bool bNumber { get; set; }
        public string correctAnswer { get; set; }
        public string strScore { get; set; }
    }

    /// <summary>
    /// One distinct answer of a question: how many gave it, their ratio and who.
    /// </summary>
    public class CAnswerResultType
    {
        public string strAnswer { get; set; }
        public int nAnswerMask { get; set; }
        public int nAnswerCount { get; set; }
        public string strRatio { get; set; }
        public List<int> stuList = new List<int>();
    }
}
