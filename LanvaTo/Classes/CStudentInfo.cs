/*
 * Bindable models for chat lines (CChatInfo) and for one student (CStudentInfo), covering
 * identity, online and lock state, group ids, scores and achievement counts. Most setters raise
 * PropertyChanged through Notify only when the value actually changes. A few cascade: turning
 * bOnline off clears HeadURL, and both HeadURL and nLockStatus re-derive bShowLock. Scores are
 * kept as strings, and the two static methods parse them and split the total into diamond, gold,
 * sun, moon and star counts; the today variant also derives a completion rate and a color, so
 * callers set Score, or TodayScore and TodayAllotteScore, before calling them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Only bShowDelete raises a change notification here, so later writes to bEditable or
    /// strContent don't notify bindings.
    /// </summary>
    public class CChatInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool bEditable { get; set; }
        public string strContent { get; set; }
        private bool _bShowDelete;
        public bool bShowDelete
        {
            get
            {
                return _bShowDelete;
            }
            set
            {
                if (value != _bShowDelete)
                {
                    _bShowDelete = value;
                    Notify("bShowDelete");
                }
            }
        }
    }
    /// <summary>
    /// 记录个人信息的类
    /// </summary>
    public class CStudentInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The identity and seat properties and their numeric counterparts are plain
        /// auto-properties with no notification, and nothing here keeps studentID and nStudentID,
        /// or seatID and nSeatID, in step.
        /// </summary>
        public string studentID { get; set; }
        public int nStudentID { get; set; }
        public string seatID { get; set; }
        public int nSeatID { get; set; }
        private string _id;
        public string id { get { return _id; } set { if (value != _id) { _id = value; Notify("id"); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (value != _Name) { _Name = value; Notify("Name"); } } }
        private string _HeadURL = "";
        /// <summary>
        /// Unlike most setters here, this one notifies on every assignment, even of an unchanged
        /// value, and re-derives bShowLock from the lock status each time; bOnline going false
        /// routes through it by assigning an empty string.
        /// </summary>
        public string HeadURL
        {
            get
            {
                return _HeadURL;
            }
            set
            {
                _HeadURL = value;
                if (_nLockStatus == 1)
                {
                    bShowLock = true;
                }
                else
                {
                    bShowLock = false;
                }
                Notify("HeadURL");
            }
        }
        private string _AnswerURL = "";
        public string AnswerURL
        {
            get
            {
                return _AnswerURL;
            }
            set
            {
                _AnswerURL = value;
                Notify("AnswerURL");
            }
        }
        private string _strAnswerPath;
        public string strAnswerPath
        {
            get
            {
                return _strAnswerPath;
            }
            set
            {
                if (value != _strAnswerPath)
                {
                    _strAnswerPath = value;
                    Notify("strAnswerPath");
                }
            }
        }
        /// <summary>
        /// Scores are held as strings; the static achievement methods parse Score, TodayScore and
        /// TodayAllotteScore with Convert.ToInt32, so a null string counts as 0 and a non-numeric
        /// one throws FormatException.
        /// </summary>
        private string _Score;
        public string Score { get { return _Score; } set { if (value != _Score) { _Score = value; Notify("Score"); } } }
        public int nScore { get; set; }
        public int nAddScore { get; set; }
        public int nNewScore { get; set; }
        private string _curScore;
        public string curScore { get { return _curScore; } set { if (value != _curScore) { _curScore = value; Notify("curScore"); } } }
        private string _AllotteScore;
        public string AllotteScore { get { return _AllotteScore; } set { if (value != _AllotteScore) { _AllotteScore = value; Notify("AllotteScore"); } } }
        private string _TodayScore;//当日现有学分
        public string TodayScore { get { return _TodayScore; } set { if (value != _TodayScore) { _TodayScore = value; Notify("TodayScore"); } } }
        private string _TodayAllotteScore;//当日目标学分
        public string TodayAllotteScore { get { return _TodayAllotteScore; } set { if (value != _TodayAllotteScore) { _TodayAllotteScore = value; Notify("TodayAllotteScore"); } } }
        public int nTodayScore { get; set; }
        private Color _scoreColor;
        private double _fScoreRate;
        private double _fTodayScoreRate;
        private string _SysGroup = "-1";
        public string SysGroup { get { return _SysGroup; } set { if (value != _SysGroup) { _SysGroup = value; Notify("SysGroup"); } } }
        private string _TempGroup = "-1";
        public string TempGroup { get { return _TempGroup; } set { if (value != _TempGroup) { _TempGroup = value; Notify("TempGroup"); } } }
        public string strPinyin { get; set; }

        public CChatCollection chatList { get; set; }

        private string _strNewChat;
        public string strNewChat { get { return _strNewChat; } set { if (value != _strNewChat) { _strNewChat = value; Notify("strNewChat"); } } }
        private bool _bOnline;
        private bool _bAnswer;
        private bool _bLeader;
        private bool _bShowLock;
        
        private int _nLockStatus;
        private int _nUpgrade;
        public string strAdditionTrack { get; set; }
        public string strAdditionBg { get; set; }

        /// <summary>
        /// These backing fields are public; writing them directly, as the constructor does for
        /// _bHot, skips the matching property and raises no notification.
        /// </summary>
        public bool _bHot;
        public bool _bShowChat;
        public bool _bEditMode;
        public bool _canSaveChat;

        public string setStar {
            get { return _setStar; }
            set { if (value != _setStar) { _setStar = value; Notify("setStar"); } }
        }
        string _starCount = "0";
        public string starCount {
            get { return _starCount; }
            set { if (value != _starCount) { _starCount = value; Notify("starCount"); } }
        }
        public string strMonitURL = "";
        private string _moonCount;
        private string _sunCount;
        private string _goldCount;
        private string _diamondCount;
        private string _setStar;
        public string moonCount
        {
            get { return _moonCount; }
            set { if (value != _moonCount) { _moonCount = value; Notify("moonCount"); } }
        }
        public string sunCount {
            get { return _sunCount; }
            set { if (value != _sunCount) { _sunCount = value; Notify("sunCount"); } }
        }
        public string goldCount
        {
            get { return _goldCount; }
            set { if (value != _goldCount) { _goldCount = value; Notify("goldCount"); } }
        }
        public string diamondCount
        {
            get { return _diamondCount; }
            set { if (value != _diamondCount) { _diamondCount = value; Notify("diamondCount"); } }
        }

        public bool bShowChat { get { return _bShowChat; } set { if (value != _bShowChat) { _bShowChat = value; Notify("bShowChat"); } } }

        public bool bEditMode { get { return _bEditMode; } set { if (value != _bEditMode) { _bEditMode = value; Notify("bEditMode"); } } }

        public bool canSaveChat { get { return _canSaveChat; } set { if (value != _canSaveChat) { _canSaveChat = value; Notify("canSaveChat"); } } }

        public bool bLeader { get { return _bLeader; } set { if (value != _bLeader) { _bLeader = value; Notify("bLeader"); } } }
        /// <summary>
        /// Going offline clears HeadURL, whose setter raises HeadURL and recomputes bShowLock
        /// before bOnline itself is raised; going online leaves HeadURL for the caller to set.
        /// </summary>
        public bool bOnline
        {
            get
            {
                return _bOnline;
            }
            set
            {
                if (value != _bOnline)
                {
                    _bOnline = value;
                    if (!_bOnline)
                    {
                        HeadURL = "";
                    }
                    Notify("bOnline");
                }
            }
        }
        /// <summary>
        /// Only the value 1 shows the lock; every other status, including 0 and negatives, clears
        /// bShowLock, and that notification fires before nLockStatus's own.
        /// </summary>
        public int nLockStatus
        {
            get {
                return _nLockStatus;
            }
            set {
                if (value != _nLockStatus)
                {
                    _nLockStatus = value;
                    if (_nLockStatus == 1)
                    {
                        bShowLock = true;
                    }
                    else
                    {
                        bShowLock = false;
                    }
                    Notify("nLockStatus");
                }
            }
        }
        public int nUpgrade { get { return _nUpgrade; } set { if (value != _nUpgrade) { _nUpgrade = value; Notify("nUpgrade"); } } }
        /// <summary>
        /// Derived from nLockStatus by its setter and by the HeadURL setter, but also publicly
        /// settable, so a direct write holds only until either of those setters runs again.
        /// </summary>
        public bool bShowLock { get { return _bShowLock; } set { if (value != _bShowLock) { _bShowLock = value; Notify("bShowLock"); } } }
        public bool bAnswer { get { return _bAnswer; } set { if (value != _bAnswer) { _bAnswer = value; Notify("bAnswer"); } } }

        public string hotCount { get { return _hotCount; } set { if (value != _hotCount) { _hotCount = value; Notify("hotCount"); } } }
        public string hotID { get { return _hotID; } set { if (value != _hotID) { _hotID = value; Notify("hotID"); } } }
        public Color scoreColor { get { return _scoreColor; } set { if (value != _scoreColor) { _scoreColor = value; Notify("scoreColor"); } } }
        /// <summary>
        /// Written by GetAchievementFromTodayScore as today's score over today's target.
        /// </summary>
        public double fScoreRate { get { return _fScoreRate; } set { if (value != _fScoreRate) { _fScoreRate = value; Notify("fScoreRate"); } } }
        public double fTodayScoreRate { get { return _fTodayScoreRate; } set { if (value != _fTodayScoreRate) { _fTodayScoreRate = value; Notify("fTodayScoreRate"); } } }
        public bool bHot { get { return _bHot; } set { if (value != _bHot) { _bHot = value; Notify("bHot"); } } }
        public string _hotID;
        public string _hotCount;

        /// <summary>
        /// Initializes through backing fields, so no notifications fire; setStar and every tier
        /// count except starCount (which starts at "0") stay null until an achievement method runs.
        /// </summary>
        public CStudentInfo() 
        {
            _bAnswer = false;
            _bHot = false;
            _hotCount = "0";

        }
        //获取头像的统计信息
        public static void GetAchievementFromScore(CStudentInfo si)
        {
            // Splits Score greedily into tiers worth 2500, 500, 100, 20 and 4 points, largest
            // first; e.g. 2637 gives 1 diamond, 0 gold, 1 sun, 1 moon and 4 stars, and the
            // leftover 1 point is dropped. A positive score below 8 shows one star, and zero or
            // negative clears every count.
            int nScore = Convert.ToInt32(si.Score);
            if (nScore > 0)
            {
                si.starCount = "0";
                si.moonCount = "0";
                si.sunCount = "0";
                si.goldCount = "0";
                si.diamondCount = "0";
                // With this cutoff, 8 is the first score to reach two stars through the division
                // below; 4 to 7 would give one star either way, and 1 to 3 would give none without
                // the else branch.
                if (nScore >= 8)
                {
                    int _nDiamond = nScore / 2500;
                    si.diamondCount = _nDiamond.ToString();
                    nScore = nScore - _nDiamond * 2500;
                    int _nGold = nScore / 500;
                    si.goldCount = _nGold.ToString();
                    nScore = nScore - _nGold * 500;
                    int _nSun = nScore / 100;
                    si.sunCount = _nSun.ToString();
                    nScore = nScore - _nSun * 100;
                    int _nMoon = nScore / 20;
                    si.moonCount = _nMoon.ToString();
                    nScore = nScore - _nMoon * 20;
                    int _nStar = nScore / 4;
                    si.starCount = _nStar.ToString();
                }
                else
                {
                    si.starCount = "1";
                }
            }
            else
            {
                si.starCount = "0";
                si.moonCount = "0";
                si.sunCount = "0";
                si.goldCount = "0";
                si.diamondCount = "0";
            }

            // setStar is incremented on every call, starting from 0 when null, so it changes and
            // raises setStar each time even when the counts stay the same; a non-numeric setStar
            // would throw here.
            int nSet = Convert.ToInt32(si.setStar);
            nSet++;
            si.setStar = nSet.ToString();
        }
        /// <summary>
        /// Uses the same tier split as GetAchievementFromScore but driven by TodayScore, and leaves
        /// setStar alone; it then copies TodayScore into curScore and sets fScoreRate and
        /// scoreColor from today's score against TodayAllotteScore.
        /// </summary>
        public static void GetAchievementFromTodayScore(CStudentInfo si)
        {
            int nScore = Convert.ToInt32(si.TodayScore);
            if (nScore > 0)
            {
                si.starCount = "0";
                si.moonCount = "0";
                si.sunCount = "0";
                si.goldCount = "0";
                si.diamondCount = "0";
                if (nScore >= 8)
                {
                    int _nDiamond = nScore / 2500;
                    si.diamondCount = _nDiamond.ToString();
                    nScore = nScore - _nDiamond * 2500;
                    int _nGold = nScore / 500;
                    si.goldCount = _nGold.ToString();
                    nScore = nScore - _nGold * 500;
                    int _nSun = nScore / 100;
                    si.sunCount = _nSun.ToString();
                    nScore = nScore - _nSun * 100;
                    int _nMoon = nScore / 20;
                    si.moonCount = _nMoon.ToString();
                    nScore = nScore - _nMoon * 20;
                    int _nStar = nScore / 4;
                    si.starCount = _nStar.ToString();
                }
                else
                {
                    si.starCount = "1";
                }
            }
            else
            {
                si.starCount = "0";
                si.moonCount = "0";
                si.sunCount = "0";
                si.goldCount = "0";
                si.diamondCount = "0";
            }

            // curScore takes the unparsed TodayScore string as it is.
            si.curScore = si.TodayScore;

            // TodayScore is parsed again because the tier split above reduced nScore to a
            // remainder.
            nScore = Convert.ToInt32(si.TodayScore);
            int nAllotteScore = Convert.ToInt32(si.TodayAllotteScore);

            // A target of 0, including a null TodayAllotteScore, gives a rate of 0 and so the
            // lowest color band, instead of the infinity or NaN the double division would produce.
            if (nAllotteScore == 0)
            {
                si.fScoreRate = 0;
            }
            else
            {
                // The rate is today's score over today's target. For example, 75 of a target of
                // 100 gives 0.75, which lands in the middle band.
                si.fScoreRate = nScore * 1.0 / nAllotteScore;
            }

            // Bands: below 0.6 takes the first color, from 0.6 up to but not including 0.9 the
            // second, and 0.9 or more the third, which includes rates above 1 when the target is
            // exceeded; a negative score falls in the first. All three colors are fully opaque,
            // and e.g. exactly 0.9 takes the third.
            if (si.fScoreRate < 0.6)
            {
                si.scoreColor = Color.FromArgb(0xff, 0xfe, 0x00, 0x00);

            }
            else if (si.fScoreRate < 0.9)
            {
                si.scoreColor = Color.FromArgb(0xff, 0xeb, 0xb7, 0x16);
            }
            else
            {
                si.scoreColor = Color.FromArgb(0xff, 0x56, 0xc4, 0x13);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the given name when there is at least one subscriber; with
        /// none the call does nothing.
        /// </summary>
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
