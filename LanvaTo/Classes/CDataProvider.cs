/*
 * Holds the classroom client's shared state in static fields and moves data between it, a native
 * library reached through CInvokeDll, the WiDataCache client in uiRequest, and small XML files.
 * Lists such as students, groups, grades and materials are cleared and refilled in place, so pages
 * bound to those instances see each reload. School, grade and teacher entries keep their child XML
 * in strXML, which the grade, class and subject readers parse next. Quiz replies arrive as XML
 * strings and are tallied into answer counts, ratios, error rates and dispersion. Within this
 * class only GetSchoolList creates uiRequest, so it must run before the methods that call through
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Holds the app's shared static state, including the selected ids, student, group and quiz
    /// lists. Every page reads and changes the same instances.
    /// </summary>
    class CDataProvider
    {
        /// <summary>
        /// These are one bit per answer letter, A to F. MASK_Y and MASK_N reuse the values 1 and 2
        /// for a separate yes/no meaning.
        /// </summary>
        public const int MASK_A = 1;
        public const int MASK_B = 2;
        public const int MASK_C = 4;
        public const int MASK_D = 8;
        public const int MASK_E = 16;
        public const int MASK_F = 32;
        public const int MASK_Y = 1;
        public const int MASK_N = 2;

        public static bool bLocal = false;
        public static CSchoolCollection schoolCollection = new CSchoolCollection();
        /// <summary>
        /// The grade, class, teacher and subject lists are cleared and refilled in place by
        /// GetGradeList, GetClassList, GetTeacherList and GetSubjectList. A page holding one of
        /// these instances therefore sees each reload without taking a new reference.
        /// </summary>
        public static CSchoolCollection gradeCollection = new CSchoolCollection();
        public static CSchoolCollection classCollection = new CSchoolCollection();
        public static CSchoolCollection teacherCollection = new CSchoolCollection();
        public static CSchoolCollection subjectCollection = new CSchoolCollection();
        /// <summary>
        /// The roster built by GetStudentList. GetSubjectiveAnswerList and GetTempGroupList treat a
        /// server student number as a 1-based position here, so the list must keep the order it was
        /// built in. GetGroupList sorts or shuffles copies and leaves this order alone.
        /// </summary>
        public static CStudentCollection studentCollection = new CStudentCollection();
        /// <summary>
        /// Filled here by AddToSelectedStudentCollection, which either appends to the selection or
        /// replaces it.
        /// </summary>
        public static CStudentCollection selectedStudentCollection = new CStudentCollection();
        public static CMaterialCollection materialCollection = new CMaterialCollection();
        public static CHomeworkCollection homeworkCollection = new CHomeworkCollection();


        public static CStationCollection stationCollection = new CStationCollection();
        /// <summary>
        /// One shared phrase list. NewChatList clears it in place, LoadTeacherInfo fills it, and
        /// SaveTeacherInfo writes its editable entries. GetStudent hands this same instance to
        /// every student, so any change shows for all of them at once.
        /// </summary>
        public static CChatCollection chatCollection = new CChatCollection();
        public static CUploadCollection uploadCollection = new CUploadCollection();

        /// <summary>
        /// Filled by GetDisplayCollection from a station's device XML and searched by name in
        /// GetImageCollectionList.
        /// </summary>
        public static CDisplayCollection displayList = new CDisplayCollection();

        /// <summary>
        /// Starts null and is created by GetSchoolList.
        /// </summary>
        public static WiDataCache.UIRequestApi uiRequest = null;

        public static string deviceScreenListInfo = "";

        /// <summary>
        /// Holds whichever group set was loaded last, local from GetTempGroupList or system from
        /// GetFixedGroupList, since both clear and refill this same instance.
        /// GetSubjectiveAnswerListByGroup finds groups here by position, so it depends on one of
        /// those loads having run.
        /// </summary>
        public static CGroupCollection groupCollection = new CGroupCollection();
        /// <summary>
        /// Filled by AddToSelectedGroupCollection under the same append-or-replace rule as the
        /// student selection.
        /// </summary>
        public static CGroupCollection selectedGroupCollection = new CGroupCollection();

        public static string strUUID;
        /// <summary>
        /// strServer through strPowerGUID are the settings that LoadDorvoRaXMLFile reads and both
        /// SaveDorvoRaXMLFile overloads write, together with CommonData.randomVal. The empty
        /// strings are the values in use until a settings file has been read.
        /// </summary>
        public static string strServer = "";
        public static string strSchoolID = "";
        public static string strGradeID = "";
        public static string strClassID = "";
        public static string strTeacherID = "";
        public static string strSubjectID = "";
        public static string strPassword = "";
        public static string strPowerGUID = "";
        /// <summary>
        /// The grade name and the school, grade and class codes are read by SaveToUpload, which
        /// describes the class by code rather than by id.
        /// </summary>
        public static string strGrade = "";
        public static string strSchoolCode = "";
        public static string strGradeCode = "";
        public static string strClassCode = "";

        public static string strWebURL;

        /// <summary>
        /// strSubject and strTeacher supply the display names that SaveToUpload puts beside the
        /// subject id and the teacher account.
        /// </summary>
        public static string strSubject;
        public static string strTeacher;
        public static string strClass;

        public static string strStationName;
        public static string strStationVersion;
        /// <summary>
        /// The index is a letter's offset from 'A' (or from '1' in number mode), so 0 to 5 are the
        /// only valid positions.
        /// </summary>
        public static int[] MaskList = new int[] { MASK_A, MASK_B, MASK_C, MASK_D, MASK_E, MASK_F };

        public static bool bQuizFromClassMaker = false;
        public static string strQuizPath = "";
        /// <summary>
        /// Rebuilt by LoadQuizFromClassMaker. Its nQuizNumber ends up equal to the number of items
        /// actually loaded.
        /// </summary>
        public static CQuizClassMakerCollection quizClassMakerCollection = new CQuizClassMakerCollection();

        public static string schoolWP;
        public static string schoolLP;
        /// <summary>
        /// The login copies of schoolWP and schoolLP, taken by the six-argument SaveDorvoRaXMLFile
        /// at the moment a login selection is stored.
        /// </summary>
        public static string loginSchoolWP;
        public static string loginSchoolLP;
        public static string loginStationID;

        /// <summary>
        /// One generator shared by every Shuffle call. Random instances created in quick succession
        /// with the default seed can repeat their sequences on .NET Framework, and a single
        /// instance avoids that.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Reads the mode number from Mode.type next to the executable. As a side effect it sets
        /// CommonData.msgTitle to match, so calling it also updates the message title. The file
        /// must be XML whose root element is mode. A missing file gives 1, while text that is not a
        /// whole number makes Convert.ToInt32 throw, because nothing here catches it.
        /// </summary>
        public static int GetModeType()
        {
            int nType = 1;
            XmlDocument doc = new XmlDocument();
            string strPath = AppDomain.CurrentDomain.BaseDirectory + "Mode.type";
            if (File.Exists(strPath))
            {
                doc.Load(strPath);
                // A path of plain mode on the document matches only when mode is the root element.
                // A nested mode element is not found, and the default stays.
                XmlNode node = doc.SelectSingleNode("mode");

                if (node != null)
                {
                    nType = Convert.ToInt32(node.InnerText);
                }
            }

            // A mode of 0 selects the Emark title. A missing file keeps the default mode, 1.
            if (nType == 0)
                CommonData.msgTitle = CommonData.AP_Emark_Name;
            else
                CommonData.msgTitle = CommonData.AP_Name;

            return nType;
        }

        /// <summary>
        /// Restores the persisted settings into the static fields. Each element is looked up by
        /// path and is optional, so the different element order of the two save overloads does not
        /// matter. A file that lacks some elements leaves those fields as they were.
        /// </summary>
        public static void LoadDorvoRaXMLFile()
        {
            string strSavePath = CommonData.GetSaveDataDirectory();
            strSavePath += "\\" + CommonData.DorvoRaPad_XML_File;

            // A missing or unreadable file is ignored, and the fields keep their current values.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strSavePath);
                XmlNode node = doc.SelectSingleNode("root/server");

                if (node != null)
                {
                    strServer = node.InnerText;
                }

                node = doc.SelectSingleNode("root/schoolid");

                if (node != null)
                {
                    strSchoolID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/gradeid");

                if (node != null)
                {
                    strGradeID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/classid");

                if (node != null)
                {
                    strClassID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/teacherid");

                if (node != null)
                {
                    strTeacherID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/subjectid");

                if (node != null)
                {
                    strSubjectID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/password");

                if (node != null)
                {
                    strPassword = node.InnerText;
                }

                node = doc.SelectSingleNode("root/powerGUID");

                if (node != null)
                {
                    strPowerGUID = node.InnerText;
                }

                node = doc.SelectSingleNode("root/random");

                if (node != null)
                {
                    // random is read last. If its text is not a number, Convert.ToInt32 throws
                    // only after every other field has been set, and the catch below swallows the
                    // exception.
                    CommonData.randomVal = Convert.ToInt32(node.InnerText);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the current settings, overwriting the whole file. Unlike the loader it has no try
        /// block, so a write failure such as a missing save directory throws to the caller.
        /// </summary>
        public static void SaveDorvoRaXMLFile()
        {
            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("root");

            doc.AppendChild(root);

            XmlElement item = doc.CreateElement("server");

            item.InnerText = strServer;

            root.AppendChild(item);

            item = doc.CreateElement("schoolid");

            item.InnerText = strSchoolID;

            root.AppendChild(item);

            item = doc.CreateElement("gradeid");

            item.InnerText = strGradeID;

            root.AppendChild(item);

            item = doc.CreateElement("classid");

            item.InnerText = strClassID;

            root.AppendChild(item);

            item = doc.CreateElement("teacherid");

            item.InnerText = strTeacherID;

            root.AppendChild(item);

            item = doc.CreateElement("subjectid");

            item.InnerText = strSubjectID;

            root.AppendChild(item);

            item = doc.CreateElement("password");

            item.InnerText = strPassword;

            root.AppendChild(item);

            item = doc.CreateElement("powerGUID");

            item.InnerText = strPowerGUID;

            root.AppendChild(item);

            item = doc.CreateElement("random");

            // randomVal is written through ToString, so LoadDorvoRaXMLFile can read it back with
            // Convert.ToInt32.
            item.InnerText = CommonData.randomVal.ToString();

            root.AppendChild(item);

            string strSavePath = CommonData.GetSaveDataDirectory();
            strSavePath += "\\" + CommonData.DorvoRaPad_XML_File;

            doc.Save(strSavePath);
        }

        /// <summary>
        /// Fills the shared chatCollection with one teacher's phrases from ChatInfo.xml, in a
        /// folder named after teacherID under the save directory. The folder is created here when
        /// it is missing, and SaveTeacherInfo needs that folder before it can write.
        /// </summary>
        public static void LoadTeacherInfo(string teacherID)
        {
            // The phrase list is cleared first, so a new or empty teacher folder leaves it empty.
            NewChatList();

            string strSavePath = CommonData.GetSaveDataDirectory();
            strSavePath += "\\" + teacherID;

            // A new teacher folder cannot hold saved phrases yet, so loading stops here.
            if (!Directory.Exists(strSavePath))
            {
                Directory.CreateDirectory(strSavePath);
                return;
            }

            strSavePath += "\\ChatInfo.xml";

            if (!File.Exists(strSavePath))
                return;


            // A file that does not parse is ignored. The list was already cleared, so the teacher
            // then starts with no phrases.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strSavePath);
                XmlNodeList nodeList = doc.SelectNodes("root/chatInfo");

                int nItemNum = nodeList.Count;
                // Each chatInfo element becomes one phrase, in file order, and only its text is
                // used.
                for (int i = 0; i < nItemNum; i++)
                {
                    XmlNode item = nodeList.Item(i);

                    CChatInfo ci = new CChatInfo();
                    ci.strContent = item.InnerText;
                    // Loaded phrases are marked editable, so the next save writes them back.
                    ci.bEditable = true;
                    // bShowDelete starts false for every loaded phrase.
                    ci.bShowDelete = false;
                    chatCollection.Add(ci);
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Rewrites the teacher's ChatInfo.xml from chatCollection, replacing the whole file. It
        /// does not create the folder. LoadTeacherInfo does, so it is expected to have run for the
        /// same teacherID first, because XmlDocument.Save throws when the folder is missing.
        /// </summary>
        public static void SaveTeacherInfo(string teacherID)
        {
            string strSavePath = CommonData.GetSaveDataDirectory();
            strSavePath += "\\" + teacherID;

            strSavePath += "\\ChatInfo.xml";

            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("root");

            doc.AppendChild(root);

            // Collection order becomes file order, so LoadTeacherInfo reads the phrases back in
            // the same order.
            int nItemNum = chatCollection.Count;
            for (int i = 0; i < nItemNum; i++)
            {
                CChatInfo ci = chatCollection.ElementAt(i);

                // Only editable phrases are saved. The others are not written to the file.
                if (ci.bEditable)
                {
                    XmlElement item = doc.CreateElement("chatInfo");

                    item.InnerText = ci.strContent;

                    root.AppendChild(item);
                }
            }

            doc.Save(strSavePath);
        }

        /// <summary>
        /// Stores a new login selection in the id fields and then writes the settings file. It
        /// writes the same elements as the parameterless overload, in a different order. strServer
        /// and strPowerGUID keep their current values.
        /// </summary>
        public static void SaveDorvoRaXMLFile(string schoolid, string gradeid, string classid,
            string teacherid, string subjectid, string password)
        {
            // The login copies are taken from the current school values before the file is
            // written.
            loginSchoolWP = schoolWP;
            loginSchoolLP = schoolLP;

            // The fields change before the write, so they hold the new values even if doc.Save
            // below throws.
            strSchoolID = schoolid;
            strGradeID = gradeid;
            strClassID = classid;
            strTeacherID = teacherid;
            strSubjectID = subjectid;
            strPassword = password;

            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("root");

            doc.AppendChild(root);

            XmlElement item = doc.CreateElement("schoolid");

            item.InnerText = strSchoolID;

            root.AppendChild(item);

            item = doc.CreateElement("gradeid");

            item.InnerText = strGradeID;

            root.AppendChild(item);

            item = doc.CreateElement("classid");

            item.InnerText = strClassID;

            root.AppendChild(item);

            item = doc.CreateElement("teacherid");

            item.InnerText = strTeacherID;

            root.AppendChild(item);

            item = doc.CreateElement("subjectid");

            item.InnerText = strSubjectID;

            root.AppendChild(item);

            item = doc.CreateElement("password");

            item.InnerText = strPassword;

            root.AppendChild(item);

            item = doc.CreateElement("powerGUID");

            item.InnerText = strPowerGUID;

            root.AppendChild(item);

            item = doc.CreateElement("server");

            item.InnerText = strServer;

            root.AppendChild(item);

            item = doc.CreateElement("random");
            item.InnerText = CommonData.randomVal.ToString();
            root.AppendChild(item);

            string strSavePath = CommonData.GetSaveDataDirectory();
            strSavePath += "\\" + CommonData.DorvoRaPad_XML_File;

            doc.Save(strSavePath);
        }

        public static void AddPowerSln() 
        {
            if (!string.IsNullOrEmpty(strPowerGUID))
            {
                string strType = strPowerGUID;
            }
        }

        /// <summary>
        /// Fills si from the first studentInfo entry the native library returns for id, and ignores
        /// any further entries. Each field is set only when its element exists, so a missing
        /// element leaves the earlier value. A null si or an empty reply returns with si unchanged.
        /// </summary>
        public static void GetStudent(int id, CStudentInfo si)
        {
            if (si == null)
                return;

            IntPtr ptr = CInvokeDll.ID_getStudentList(id);
            // Marshal.PtrToStringAuto reads the pointer as a UTF-16 string on Windows. A null
            // pointer gives null, which the empty check below treats as no data.
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("studentList/studentInfo");

            // The reply is expected to hold at least one studentInfo entry, because node is used
            // without a null check.
            XmlNode node = nodeList.Item(0);

            XmlNode contentNode = node.SelectSingleNode("id");
            if (contentNode != null)
            {
                si.id = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("studentid");
            if (contentNode != null)
            {
                si.studentID = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("name");
            if (contentNode != null)
            {
                si.Name = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("score");
            if (contentNode != null)
            {
                si.Score = contentNode.InnerText;

                // nStudentID is not set in this method, so the key below uses whatever value si
                // already carries.
                int nScore = Convert.ToInt32(si.Score);
                // The score becomes a sort key: the score times 10000 plus (100 - nStudentID).
                // With a score of 12 and nStudentID 5 the key is 120095. Equal scores then rank
                // the lower nStudentID higher. The score order holds only while nStudentID stays
                // between 0 and 100, so the tie part can never reach the next score step.
                si.nScore = nScore * 10000 + (100 - si.nStudentID);
            }

            contentNode = node.SelectSingleNode("allottedscore");
            if (contentNode != null)
            {
                si.AllotteScore = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("todayscore");
            if (contentNode != null)
            {
                si.TodayScore = contentNode.InnerText;

                int nScore = Convert.ToInt32(si.TodayScore);
                // Today's score uses the same key as the total score. A today score of 3 with
                // nStudentID 40 gives 30060.
                si.nTodayScore = nScore * 10000 + (100 - si.nStudentID);
            }

            contentNode = node.SelectSingleNode("todayallottedscore");
            if (contentNode != null)
            {
                si.TodayAllotteScore = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("systemgroup");
            if (contentNode != null)
            {
                si.SysGroup = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("localgroup");
            if (contentNode != null)
            {
                si.TempGroup = contentNode.InnerText;
            }

            contentNode = node.SelectSingleNode("online");
            if (contentNode != null)
            {
                // Only the exact text 1 counts as online. Any other value, including an empty one,
                // counts as offline.
                if (contentNode.InnerText == "1")
                {
                    si.bOnline = true;
                }
                else
                {
                    si.bOnline = false;
                }
            }

            contentNode = node.SelectSingleNode("lock");
            if (contentNode != null)
            {
                // lock and upgrade must be whole numbers when present. Other text makes
                // Convert.ToInt32 throw, and the exception leaves this method.
                si.nLockStatus = Convert.ToInt32(contentNode.InnerText);
            }

            contentNode = node.SelectSingleNode("upgrade");
            if (contentNode != null)
            {
                si.nUpgrade = Convert.ToInt32(contentNode.InnerText);
            }
            contentNode = node.SelectSingleNode("avatarurl");
            if (contentNode != null)
            {
                // The avatar is kept only for online students. This relies on the online element
                // being read above.
                if (si.bOnline)
                    si.HeadURL = contentNode.InnerText;
                else
                    si.HeadURL = "";
            }

            // These conversions run whether or not the score elements were present.
            // Convert.ToInt32 turns a null string into 0, but empty or non-numeric text throws.
            int nScoreValue = Convert.ToInt32(si.Score);
            int nAllottedScore = Convert.ToInt32(si.AllotteScore);
            // The rate is the score over the allotted score, 0 when nothing is allotted. A score
            // of 85 of 100 gives 0.85.
            si.fScoreRate = nAllottedScore == 0 ? 0 : (nScoreValue * 1.00) / nAllottedScore;
            // Today's rate is worked out the same way. A score of 3 against an allotment of 4
            // gives 0.75, and an allotment of 0 gives 0.
            nScoreValue = Convert.ToInt32(si.TodayScore);
            nAllottedScore = Convert.ToInt32(si.TodayAllotteScore);
            si.fTodayScoreRate = nAllottedScore == 0 ? 0 : (nScoreValue * 1.00) / nAllottedScore;
            si.bEditMode = false;

            // Saving phrases is turned off once six or more phrases exist.
            if (chatCollection.Count >= 6)
                si.canSaveChat = false;
            else
                si.canSaveChat = true;

            // Every student shares the single chatCollection instance rather than a copy.
            si.chatList = chatCollection;

            // The achievement is recomputed last, after every score field has been updated.
            CStudentInfo.GetAchievementFromScore(si);
        }

        /// <summary>
        /// Empties the shared phrase list in place and returns that same instance, so every student
        /// whose chatList points to it sees the list empty too.
        /// </summary>
        public static CChatCollection NewChatList()
        {
            chatCollection.Clear();

            return chatCollection;
        }

        /// <summary>
        /// Refreshes the scores of students already in the roster from the cache, matching each
        /// pupil to a student by comparing id with UserID. Pupils with no match are skipped, and
        /// students with no matching pupil keep their values. The roster is not reordered, and the
        /// nested loop makes pupils times students comparisons.
        /// </summary>
        public static CStudentCollection UpdateStudentsScore()
        {
            int nStudentNum = 0;
            WiDataCache.DCPupilCollection studentCol = uiRequest.GetStudentCollection(false);
            nStudentNum = studentCol.Count;

            for (int i = 0; i < nStudentNum; i++)
            {
                WiDataCache.DCPupilInfo pupil = studentCol.ElementAt(i);

                for (int j = 0; j < studentCollection.Count; j++)
                {
                    CStudentInfo si = studentCollection.ElementAt(j);
                    if (si.id == pupil.UserID)
                    {
                        // This stores the plain server score, not the sort key built in
                        // GetStudent. It also clears the pending delta.
                        si.nScore = pupil.Score;
                        si.Score = pupil.Score.ToString();
                        si.nAddScore = 0;

                        CStudentInfo.GetAchievementFromScore(si);
                        // Matching stops at the first student with this id, so when ids are
                        // duplicated only the first such student is updated.
                        break;
                    }
                }
            }

            return studentCollection;
        }

        /// <summary>
        /// Builds the roster from the cache in the cache's order, which is the order the
        /// position-based readers rely on.
        /// </summary>
        public static CStudentCollection GetStudentList()
        {
            // The list is rebuilt from scratch, and every student starts out online.
            if (studentCollection.Count > 0)
            {
                studentCollection.Clear();
            }

            int nStudentNum = 0;
            WiDataCache.DCPupilCollection studentCol = uiRequest.GetStudentCollection(false);
            nStudentNum = studentCol.Count;

            for (int i = 0; i < nStudentNum; i++)
            {
                CStudentInfo si = new CStudentInfo();

                WiDataCache.DCPupilInfo pupil = studentCol.ElementAt(i);
                si.id = pupil.UserID;
                si.studentID = pupil.Account;
                // Convert.ToInt16 throws for a seat number that does not fit in 16 bits. seatID is
                // the text of the converted number, not the original value.
                si.nSeatID = Convert.ToInt16(pupil.SeatNo);
                si.seatID = si.nSeatID.ToString();
                si.Name = pupil.StudentName;
                si.strPinyin = chs2py.chs2pyConvert(si.Name);
                // nScore holds the plain score here, as in UpdateStudentsScore, not the sort key
                // that GetStudent builds.
                si.nScore = pupil.Score;
                si.Score = pupil.Score.ToString();
                si.nAddScore = 0;
                si.HeadURL = pupil.AvatarPath;
                si.bOnline = true;

                CStudentInfo.GetAchievementFromScore(si);

                studentCollection.Add(si);
            }

            return studentCollection;
        }

        /// <summary>
        /// Builds the random picker's list from the roster in its current order. An empty roster
        /// gives a lone root element.
        /// </summary>
        public static string GenerateRandomSelectionXML()
        {
            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("root");

            doc.AppendChild(root);

            // Seat numbers become the ids in the random-selection list.
            int count = studentCollection.Count;
            for (int i = 0; i < count; i++)
            {
                CStudentInfo si = studentCollection.ElementAt(i);

                XmlElement item = doc.CreateElement("item");

                XmlElement id = doc.CreateElement("id");
                id.InnerText = si.seatID;

                XmlElement name = doc.CreateElement("name");
                name.InnerText = si.Name;

                XmlElement uri = doc.CreateElement("url");
                uri.InnerText = si.HeadURL;

                item.AppendChild(id);
                item.AppendChild(name);
                item.AppendChild(uri);

                root.AppendChild(item);
            }

            return doc.InnerXml;
        }
        /// <summary>
        /// Builds a picker list of numbered entries in place of names. An nCount of 0 or less gives
        /// a lone root element. An nCount of 3 gives entries 1, 2 and 3, with the number as both id
        /// and name.
        /// </summary>
        public static string GenerateRandomSelectionXMLForEmark(int nCount)
        {
            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("root");

            doc.AppendChild(root);

            for (int i = 0; i < nCount; i++)
            {
                XmlElement item = doc.CreateElement("item");

                XmlElement id = doc.CreateElement("id");
                // Placeholder entries are numbered from 1 to nCount and have no avatar.
                id.InnerText = (i + 1).ToString();

                XmlElement name = doc.CreateElement("name");
                name.InnerText = (i + 1).ToString();

                XmlElement uri = doc.CreateElement("url");
                uri.InnerText = "";

                item.AppendChild(id);
                item.AppendChild(name);
                item.AppendChild(uri);

                root.AppendChild(item);
            }

            return doc.InnerXml;
        }



        public static void ModifyStudentScore(CStudentInfo si, int score)
        {
            // nAddScore adds up the change since the last save, and only that delta is sent.
            si.nScore += score;
            // Example: a student at 10 given +3 and then -1 shows 12 with nAddScore 2, and
            // SaveStudentScore sends only the 2.
            si.Score = si.nScore.ToString();
            si.nAddScore += score;
        }

        /// <summary>
        /// Applies the same change to every roster student. Group lists built in this class hold
        /// these same objects, so group members show the change as well.
        /// </summary>
        public static void ModifyStudentScore(int score)
        {
            int nCount = studentCollection.Count;
            for (int i = 0; i < nCount; i++)
            {
                CStudentInfo si = studentCollection.ElementAt(i);
                si.nScore += score;
                si.Score = si.nScore.ToString();
                si.nAddScore += score;
            }
        }

        /// <summary>
        /// Sends every pending score change in a single request, clearing each change as it is
        /// written. Students are keyed by studentID, their account, not by id.
        /// </summary>
        public static void SaveStudentScore()
        {
            int nCount = 0;

            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("ItemList");

            doc.AppendChild(root);

            bool bDetect = false;

            nCount = studentCollection.Count;
            for (int i = 0; i < nCount; i++)
            {
                CStudentInfo si = studentCollection.ElementAt(i);
                // Only students with a pending change are sent. The server call is skipped when
                // nobody changed.
                if (si.nAddScore != 0)
                {
                    bDetect = true;
                    XmlElement item = doc.CreateElement("Item");

                    XmlElement account = doc.CreateElement("Account");
                    account.InnerText = si.studentID;

                    XmlElement score = doc.CreateElement("Score");
                    score.InnerText = si.nAddScore.ToString();

                    item.AppendChild(account);
                    item.AppendChild(score);

                    root.AppendChild(item);

                    // The delta is cleared once it is written, so the next save does not send it
                    // again.
                    si.nAddScore = 0;
                }
            }

            // The request is made once, after the loop, with the XML and fixed empty and zero
            // arguments. Nothing here looks at what it returns.
            if (bDetect)
                uiRequest.SetStudentScore(doc.InnerXml, "", 0, "");
        }

        /// <summary>
        /// Builds a new set of groupNum groups from the roster, split by score or at random.
        /// groupNum must be at least 1 when nType is 1 or 2, because GenerateGroupList divides the
        /// roster size by it.
        /// </summary>
        public static CGroupCollection GetGroupList(int nType, int groupNum)
        {
            CGroupCollection gList = new CGroupCollection();

            // Group ids run from "1" to groupNum. Any nType other than 1 or 2 returns the groups
            // empty.
            for (int i = 0; i < groupNum; i++)
            {
                CGroupInfo gi = new CGroupInfo();
                gi.GroupID = (i + 1).ToString();
                gi.nH = 110;
                gList.Add(gi);
            }

            if (nType == 1) //按成绩分组
            {
                // The sort is ascending, so group 1 gets the lowest scores.
                var collectionSortByScore = from s in studentCollection orderby s.nScore select s;
                // OrderBy is stable, so equal nScore values keep roster order. nScore may hold a
                // plain score or GetStudent's sort key, depending on which method set it last, and
                // the order follows that value.
                GenerateGroupList<CStudentInfo>(gList, collectionSortByScore, groupNum);
            }
            else if (nType == 2)//随机分组
            {
                // Shuffle works on a copy, so the roster order that the position-based readers
                // need stays as it was.
                IEnumerable<CStudentInfo> randomCollection = Shuffle<CStudentInfo>(studentCollection);
                GenerateGroupList<CStudentInfo>(gList, randomCollection, groupNum);
            }
            return gList;
        }

        /// <summary>
        /// Passes the path, class and subject, along with the localized column labels from the
        /// resources, to ExportStudentScore and returns its integer result as is.
        /// </summary>
        public static int GenerateScoreList(string path, string classname, string subject)
        {
            return uiRequest.ExportStudentScore(path, classname, subject, LanvaTo.Properties.Resources.strCodeLabel, LanvaTo.Properties.Resources.strDateLabel, LanvaTo.Properties.Resources.strClassLabel, LanvaTo.Properties.Resources.strSubjectLabel, LanvaTo.Properties.Resources.strIndexLabel, LanvaTo.Properties.Resources.strStuNoLabel, LanvaTo.Properties.Resources.strNameLabel, LanvaTo.Properties.Resources.strScoreLabel);
        }

        /// <summary>
        /// Forwards to the cache's import and returns its text as is. studentCollection is not
        /// reloaded here, so the roster shows the imported scores only after a later reload.
        /// </summary>
        public static string ImportStudentScore(string path, string classname, string subject)
        {
            return uiRequest.ImportStudentScore(path, classname, subject);
        }

        public static void GenerateGroupList<T>(CGroupCollection groupList, IEnumerable<T> sList, int gNum)
        {
            // Group sizes come from studentCollection.Count, not from sList. Each group gets Count
            // / gNum students, and the first Count % gNum groups get one more. With 23 students in
            // 5 groups that is 5, 5, 5, 4, 4. sList must hold the same number of items as
            // studentCollection, or ElementAt runs past its end.
            int nItemNumPerGroup = studentCollection.Count / gNum;
            int nRemainderNum = studentCollection.Count % gNum;

            int nGroupIndex = 0;
            int nCurNum = 0;
            // With 23 students in 5 groups the remainder is 3, so group 0 starts with 5 students.
            if (nGroupIndex < nRemainderNum)
                nCurNum = nItemNumPerGroup + 1;
            else
                nCurNum = nItemNumPerGroup;

            int nFilledNum = nCurNum;

            // sList.Count() is evaluated on each pass. For a LINQ query such as the score
            // ordering, this runs the query again each time.
            for (int i = 0; i < sList.Count();)
            {
                // groupList must hold at least as many groups as get filled, or ElementAt throws.
                // With 3 students in 5 groups, the first three groups get one student each, and
                // the loop ends with i at 3 before the empty groups are reached.
                CGroupInfo gi = groupList.ElementAt(nGroupIndex);
                for (int j = 0; j < nCurNum; j++)
                {
                    // Items are cast to CStudentInfo whatever T is. A sequence of any other type
                    // gives null here, and the next line fails.
                    CStudentInfo si = sList.ElementAt(i + j) as CStudentInfo;
                    // Every grouped student gets bAnswer set to true, as the local and fixed group
                    // loaders also do.
                    si.bAnswer = true;
                    gi.studentList.Add(si);
                }

                nFilledNum = nCurNum;
                nGroupIndex++;
                if (nGroupIndex < nRemainderNum)
                    nCurNum = nItemNumPerGroup + 1;
                else
                    nCurNum = nItemNumPerGroup;


                // Move past the students of the group just filled. nCurNum has already been
                // changed to the size of the next group.
                i = i + nFilledNum;
            }
        }

        /// <summary>
        /// Each position swaps with a random index at or after it. The input sequence itself
        /// is left unchanged, because the work is done on a new array.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source)
        {
            T[] swap = source.ToArray();
            for (int i = 0; i < swap.Length; i++)
            {
                // rnd.Next(i, Length) returns a value from i to Length - 1, so r may equal i and
                // an item can stay where it is. Drawing only from the untouched tail is what gives
                // every order the same chance.
                int r = rnd.Next(i, swap.Length);
                T temp = swap[i];
                swap[i] = swap[r];
                swap[r] = temp;
            }
            // The array is returned as the sequence, so an empty source gives an empty result.
            return swap;
        }

        /// <summary>
        /// Recomputes each student's achievement from the current score and returns the shared
        /// roster itself, not a copy.
        /// </summary>
        public static CStudentCollection GetStudentScoreList()
        {
            int nCount = studentCollection.Count;
            for (int i = 0; i < nCount; i++)
            {
                CStudentInfo si = studentCollection.ElementAt(i);

                CStudentInfo.GetAchievementFromScore(si);
            }

            return studentCollection;
        }

        /// <summary>
        /// Returns a new collection that holds the same student objects whose bOnline is true.
        /// Right after GetStudentList every student is online, so the result then matches the
        /// roster.
        /// </summary>
        public static CStudentCollection GetOnlineStudentList()
        {
            CStudentCollection sc = new CStudentCollection();
            int nCount = studentCollection.Count();
            for (int i = 0; i < nCount; i++)
            {
                CStudentInfo si = studentCollection.ElementAt(i);
                if (si.bOnline)
                {
                    sc.Add(si);
                }
            }

            return sc;
        }

        /// <summary>
        /// Reads per-group answers for one item into the matching groups of groupCollection and
        /// returns the groups whose answer is not empty. A group missing from the reply keeps its
        /// earlier answer, and a reply without additioninfo leaves the earlier track and background
        /// in place.
        /// </summary>
        public static CGroupCollection GetSubjectiveAnswerListByGroup(int tokenID, int itemID, int studentID, CQuizInfo qInfo)
        {
            CGroupCollection ac = new CGroupCollection();

            int nGroupQuiz = 0;
            // Query type 1 is for system groups and 2 is for local groups.
            if (qInfo.bSystemGroup)
            {
                nGroupQuiz = 1;
            }
            else
            {
                nGroupQuiz = 2;
            }
            IntPtr ptr = CInvokeDll.ID_getGroupQuizResult(tokenID, itemID, studentID, nGroupQuiz);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return ac;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("root/item");

            int nCount = nodeList.Count;
            // Results beyond the number of known groups are ignored.
            if (nCount > groupCollection.Count)
            {
                nCount = groupCollection.Count;
            }
            for (int i = 0; i < nCount; i++)
            {
                XmlNode item = nodeList.Item(i);
                XmlNode contentNode = item.SelectSingleNode("groupid");
                string strItem = contentNode.InnerText;
                // groupid is 1-based and is used as a position in groupCollection. Group 3 is
                // element 2.
                int nIndex = Convert.ToInt32(strItem);
                nIndex--;
                // A groupid outside the range 1 to groupCollection.Count makes ElementAt throw.
                CGroupInfo gi = groupCollection.ElementAt(nIndex);

                contentNode = item.SelectSingleNode("answer");
                gi.strAnswer = contentNode.InnerText;

                XmlNode additionItem = item.SelectSingleNode("additioninfo/track");
                if (additionItem != null)
                {
                    gi.strAdditionTrack = additionItem.InnerText;
                }

                additionItem = item.SelectSingleNode("additioninfo/background");
                if (additionItem != null)
                {
                    gi.strAdditionBg = additionItem.InnerText;
                }

                // A group with an empty answer still has strAnswer overwritten with the empty
                // text, but it is not added to the result.
                if (gi.strAnswer.Length > 0)
                {
                    gi.bAnswer = true;
                    ac.Add(gi);
                }
            }

            return ac;
        }

        /// <summary>
        /// Reads each student's answer for one item into the roster entry at the reply's student
        /// position, and returns the students whose answer is not empty. The answer text is stored
        /// in AnswerURL.
        /// </summary>
        public static CStudentCollection GetSubjectiveAnswerList(int tokenID, int itemID, int studentID, CQuizInfo qInfo)
        {
            CStudentCollection ac = new CStudentCollection();

            IntPtr ptr = CInvokeDll.ID_getQuizResult(tokenID, itemID, studentID);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return ac;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("root/item");


            int nCount = nodeList.Count;
            for (int i = 0; i < nCount; i++)
            {
                XmlNode item = nodeList.Item(i);
                XmlNode contentNode = item.SelectSingleNode("studentid");
                string strItem = contentNode.InnerText;
                int nIndex = Convert.ToInt32(strItem);
                nIndex--;
                // studentid is 1-based and is used as a position in studentCollection, not matched
                // against id. The collection must keep the order the server numbers students in.
                CStudentInfo si = studentCollection.ElementAt(nIndex);

                contentNode = item.SelectSingleNode("answer");
                si.AnswerURL = contentNode.InnerText;

                XmlNode additionItem = item.SelectSingleNode("additioninfo/track");
                if(additionItem != null)
                {
                    si.strAdditionTrack = additionItem.InnerText;
                }

                additionItem = item.SelectSingleNode("additioninfo/background");
                if (additionItem != null)
                {
                    si.strAdditionBg = additionItem.InnerText;
                }
                // Students with an empty answer are still updated, to empty text, but they are
                // left out of the result.
                if (si.AnswerURL.Length > 0)
                {
                    si.bAnswer = true;
                    ac.Add(si);
                }
            }

            return ac;
        }

        /// <summary>
        /// Tallies the group answers for one item into distinct entries, with the most common first
        /// and a blank entry last. Each entry records its count, a comma-separated list of group
        /// labels and its share of all replies. For example, replies A, B, A and blank give A with
        /// 2 at 50.0%, then B with 1 at 25.0%, then the blank entry with 1 at 25.00%.
        /// </summary>
        public static CAnswerCollection GetGroupAnswerList(int tokenID, int itemID, int groupID, CQuizInfo qInfo)
        {
            int nAnswerCount = 0;

            CAnswerCollection ac = new CAnswerCollection();
            ac.quizInfo = qInfo;

            ac.nCurIndex = itemID;

            int nGroupQuiz = 0;
            if (qInfo.bSystemGroup)
            {
                nGroupQuiz = 1;
            }else
            {
                nGroupQuiz = 2;
            }
            IntPtr ptr = CInvokeDll.ID_getGroupQuizResult(tokenID, itemID, groupID, nGroupQuiz);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return ac;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("root/item");

            nAnswerCount = nodeList.Count;

            CAnswerCollection acTmpList = new CAnswerCollection();

            CAnswerInfo blankInfo = new CAnswerInfo();

            // The list of distinct answers is searched linearly for each reply, so the work grows
            // with the number of replies times the number of distinct answers.
            for (int i = 0; i < nAnswerCount; i++)
            {
                XmlNode item = nodeList.Item(i);
                string strAnswer = "";

                XmlNode contentNode = item.SelectSingleNode("answer");
                // For true/false quizzes, "1" and "0" become T and F. Any other value counts as a
                // blank answer.
                if (qInfo.nQuizType == 3)
                {
                    if (contentNode.InnerText == "1")
                    {
                        strAnswer = "T";
                    }
                    else if (contentNode.InnerText == "0")
                    {
                        strAnswer = "F";
                    }
                    else
                    {
                        strAnswer = "";
                    }
                }
                else
                {
                    strAnswer = contentNode.InnerText;
                }

                contentNode = item.SelectSingleNode("groupid");
                string strId = contentNode.InnerText;
                string strMember = "";
                // Each member label is the group id followed by a space and a tab.
                strMember = string.Format("{0} \t", strId);


                CAnswerInfo result = null;
                for (int j = 0; j < acTmpList.Count; j++)
                {
                    CAnswerInfo ai = acTmpList.ElementAt(j);
                    // Answers are grouped by exact text here. Unlike the mask logic, "AB" and "BA"
                    // become separate entries.
                    if (ai.Answer == strAnswer)
                    {
                        result = ai;
                        break;
                    }
                }

                if (result == null)
                {
                    if (strAnswer == "")
                    {
                        blankInfo.nCount++;
                        if (blankInfo.nCount > 1)
                            blankInfo.strMember += ", " + strMember;
                        else
                        {
                            blankInfo.strMember += strMember;
                        }
                    }
                    else
                    {
                        CAnswerInfo ai = new CAnswerInfo();
                        ai.Answer = strAnswer;
                        ai.nCount++;
                        // nIndex records the order in which the distinct answers were first seen,
                        // 0 for the first. It stays unchanged by the count sort below.
                        ai.nIndex = acTmpList.Count;
                        if (ai.nCount > 1)
                            ai.strMember += ", " + strMember;
                        else
                        {
                            ai.strMember += strMember;
                        }

                        acTmpList.Add(ai);
                    }
                }
                else
                {
                    result.nCount++;
                    result.strMember += ", " + strMember;
                }
            }

            if (ac.Count > 0)
            {
                ac.Clear();
            }
            for (int i = 0; i < acTmpList.Count; i++)
            {
                CAnswerInfo ai = acTmpList.ElementAt(i);

                float f1 = ai.nCount;
                float f2 = nAnswerCount;

                // nAnswerCount counts every reply, blanks included, so the entry ratios together
                // with the blank ratio add up to 100% apart from rounding. Each entry comes from
                // at least one reply, so this is never a division by zero.
                float fD = f1 / f2;

                // Group ratios use one decimal place. 1 of 3 shows as 33.3%, while the other lists
                // show 33.33%.
                ai.Ratio = string.Format("{0:P1}", fD);

                int nCount = ac.Count;
                bool bInsert = false;

                for (int j = 0; j < nCount; j++)
                {
                    CAnswerInfo comVal = ac.ElementAt(j);
                    // This is a descending insertion by count, so the most common answer comes
                    // first. Equal counts keep the order in which they were first seen.
                    if (ai.nCount > comVal.nCount)
                    {
                        ac.Insert(j, ai);
                        bInsert = true;
                        break;
                    }
                }
                if (!bInsert)
                {
                    ac.Add(ai);
                }
            }
            if (blankInfo.nCount > 0)
            {
                // The blank-answer entry always gets nIndex 15 and is added after the sorted
                // answers.
                blankInfo.nIndex = 15;
                float f1 = blankInfo.nCount;
                float f2 = nAnswerCount;
                float fD = f1 / f2;
                // The blank entry uses {0:P}, the culture's default percent digits, not the one
                // decimal used for the group answers above.
                blankInfo.Ratio = string.Format("{0:P}", fD);
                ac.Add(blankInfo);
            }

            return ac;
        }

        /// <summary>
        /// Tallies the student answers for one item the same way GetGroupAnswerList does, with
        /// three differences. Members are student names, each non-blank entry also collects the
        /// students' numbers in stuList, and ratios use the culture's default percent digits. For
        /// example, four students answering B, B, C and blank give B with 2 at 50.00%, then C, then
        /// the blank entry.
        /// </summary>
        public static CAnswerCollection GetAnswerList(int tokenID, int itemID, int studentID, CQuizInfo qInfo)
        {
            int nAnswerCount = 0;

            CAnswerCollection ac = new CAnswerCollection();
            ac.nCurIndex = itemID;
            ac.quizInfo = qInfo;

            IntPtr ptr = CInvokeDll.ID_getQuizResult(tokenID, itemID, studentID);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return ac;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("root/item");

            nAnswerCount = nodeList.Count;

            CAnswerCollection acTmpList = new CAnswerCollection();

            CAnswerInfo blankInfo = new CAnswerInfo();

            for (int i = 0; i < nAnswerCount; i++)
            {
                XmlNode item = nodeList.Item(i);
                string strAnswer = "";

                XmlNode contentNode = item.SelectSingleNode("answer");
                if (qInfo.nQuizType == 3)
                {
                    if (contentNode.InnerText == "1")
                    {
                        strAnswer = "T";
                    }
                    else if (contentNode.InnerText == "0")
                    {
                        strAnswer = "F";
                    }
                    else
                    {
                        strAnswer = "";
                    }
                }
                else
                {
                    strAnswer = contentNode.InnerText;
                }

                contentNode = item.SelectSingleNode("name");
                string strMember = contentNode.InnerText;

                contentNode = item.SelectSingleNode("studentid");
                // studentid must fit in 16 bits, or Convert.ToInt16 throws.
                int nStudentID = Convert.ToInt16(contentNode.InnerText);


                CAnswerInfo result = null;
                for (int j = 0; j < acTmpList.Count; j++)
                {
                    CAnswerInfo ai = acTmpList.ElementAt(j);
                    if (ai.Answer == strAnswer)
                    {
                        result = ai;
                        break;
                    }
                }

                if (result == null)
                {
                    if (strAnswer == "")
                    {
                        // A blank answer adds the student's name to the blank entry, but no
                        // student number is added to its stuList.
                        blankInfo.nCount++;
                        if (blankInfo.nCount > 1)
                            blankInfo.strMember += ", " + strMember;
                        else
                        {
                            blankInfo.strMember += strMember;
                        }
                    }
                    else
                    {
                        CAnswerInfo ai = new CAnswerInfo();
                        ai.Answer = strAnswer;
                        ai.nCount++;
                        ai.nIndex = acTmpList.Count;
                        if (ai.nCount > 1)
                            ai.strMember += ", " + strMember;
                        else
                        {
                            ai.strMember += strMember;
                        }

                        ai.stuList.Add(nStudentID);

                        acTmpList.Add(ai);
                    }
                }
                else
                {
                    result.nCount++;
                    result.strMember += ", " + strMember;
                    result.stuList.Add(nStudentID);
                }
            }

            if (ac.Count > 0)
            {
                ac.Clear();
            }
            for (int i = 0; i < acTmpList.Count; i++)
            {
                CAnswerInfo ai = acTmpList.ElementAt(i);

                float f1 = ai.nCount;
                float f2 = nAnswerCount;

                float fD = f1 / f2;

                ai.Ratio = string.Format("{0:P}", fD);

                int nCount = ac.Count;
                bool bInsert = false;

                for (int j = 0; j < nCount; j++)
                {
                    CAnswerInfo comVal = ac.ElementAt(j);
                    // Only a strictly greater count moves an entry ahead. With counts 2, 3 and 2
                    // seen in that order, the result is 3, 2, 2, and the two 2s keep their
                    // first-seen order.
                    if (ai.nCount > comVal.nCount)
                    {
                        ac.Insert(j, ai);
                        bInsert = true;
                        break;
                    }
                }
                if (!bInsert)
                {
                    ac.Add(ai);
                }
            }
            if (blankInfo.nCount > 0)
            {
                blankInfo.nIndex = 15;
                float f1 = blankInfo.nCount;
                float f2 = nAnswerCount;
                float fD = f1 / f2;
                blankInfo.Ratio = string.Format("{0:P}", fD);
                ac.Add(blankInfo);
            }

            return ac;
        }

        /// <summary>
        /// Tallies one item exactly as GetAnswerList does, except that the true/false test uses the
        /// ClassMaker item's nType. ac.quizInfo is left unset because no CQuizInfo is passed in
        /// here.
        /// </summary>
        public static CAnswerCollection GetAnswerListForClassMaker(int tokenID, int itemID, int studentID, CQuizClassMakerInfo qi)
        {
            int nAnswerCount = 0;

            CAnswerCollection ac = new CAnswerCollection();
            ac.nCurIndex = itemID;

            IntPtr ptr = CInvokeDll.ID_getQuizResult(tokenID, itemID, studentID);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return ac;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("root/item");

            nAnswerCount = nodeList.Count;

            CAnswerCollection acTmpList = new CAnswerCollection();

            CAnswerInfo blankInfo = new CAnswerInfo();

            for (int i = 0; i < nAnswerCount; i++)
            {
                XmlNode item = nodeList.Item(i);
                string strAnswer = "";

                XmlNode contentNode = item.SelectSingleNode("answer");
                if (qi.nType == 3)
                {
                    if (contentNode.InnerText == "1")
                    {
                        strAnswer = "T";
                    }
                    else if (contentNode.InnerText == "0")
                    {
                        strAnswer = "F";
                    }
                    else
                    {
                        strAnswer = "";
                    }
                }
                else
                {
                    strAnswer = contentNode.InnerText;
                }

                contentNode = item.SelectSingleNode("name");
                string strMember = contentNode.InnerText;

                contentNode = item.SelectSingleNode("studentid");
                int nStudentID = Convert.ToInt16(contentNode.InnerText);


                CAnswerInfo result = null;
                for (int j = 0; j < acTmpList.Count; j++)
                {
                    CAnswerInfo ai = acTmpList.ElementAt(j);
                    if (ai.Answer == strAnswer)
                    {
                        result = ai;
                        break;
                    }
                }

                if (result == null)
                {
                    if (strAnswer == "")
                    {
                        blankInfo.nCount++;
                        if (blankInfo.nCount > 1)
                            blankInfo.strMember += ", " + strMember;
                        else
                        {
                            blankInfo.strMember += strMember;
                        }
                    }
                    else
                    {
                        CAnswerInfo ai = new CAnswerInfo();
                        ai.Answer = strAnswer;
                        ai.nCount++;
                        ai.nIndex = acTmpList.Count;
                        if (ai.nCount > 1)
                            ai.strMember += ", " + strMember;
                        else
                        {
                            ai.strMember += strMember;
                        }

                        ai.stuList.Add(nStudentID);

                        acTmpList.Add(ai);
                    }
                }
                else
                {
                    result.nCount++;
                    result.strMember += ", " + strMember;
                    result.stuList.Add(nStudentID);
                }
            }

            if (ac.Count > 0)
            {
                ac.Clear();
            }
            for (int i = 0; i < acTmpList.Count; i++)
            {
                CAnswerInfo ai = acTmpList.ElementAt(i);

                float f1 = ai.nCount;
                float f2 = nAnswerCount;

                float fD = f1 / f2;

                ai.Ratio = string.Format("{0:P}", fD);

                int nCount = ac.Count;
                bool bInsert = false;

                for (int j = 0; j < nCount; j++)
                {
                    CAnswerInfo comVal = ac.ElementAt(j);
                    if (ai.nCount > comVal.nCount)
                    {
                        ac.Insert(j, ai);
                        bInsert = true;
                        break;
                    }
                }
                if (!bInsert)
                {
                    ac.Add(ai);
                }
            }
            if (blankInfo.nCount > 0)
            {
                blankInfo.nIndex = 15;
                float f1 = blankInfo.nCount;
                float f2 = nAnswerCount;
                float fD = f1 / f2;
                blankInfo.Ratio = string.Format("{0:P}", fD);
                ac.Add(blankInfo);
            }

            return ac;
        }

        /// <summary>
        /// Fetches one group's answer for an item, with the query type passed in by the caller, and
        /// stores it on gi. When the reply is empty it clears the answer fields and returns false.
        /// Only the first item's answer is read.
        /// </summary>
        public static bool GetAnswerByGroup(int tokenID, int itemID, CGroupInfo gi, int nGroupQuiz)
        {
            int nGroup = Convert.ToInt32(gi.GroupID);
            IntPtr ptr = CInvokeDll.ID_getGroupQuizResult(tokenID, itemID, nGroup, nGroupQuiz);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
            {
                // An empty reply clears the earlier answer so stale data is not shown.
                gi.strAnswer = "";
                gi.strAdditionTrack = "";
                gi.strAdditionBg = "";
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);

            XmlNode item = doc.SelectSingleNode("root/item/answer");

            gi.strAnswer = item.InnerText;

            // Track and background are replaced only when present, so a reply without them keeps
            // the values from an earlier fetch.
            XmlNode additionItem = doc.SelectSingleNode("root/item/additioninfo/track");
            if (additionItem != null)
            {
                gi.strAdditionTrack = additionItem.InnerText;
            }

            additionItem = doc.SelectSingleNode("root/item/additioninfo/background");
            if (additionItem != null)
            {
                gi.strAdditionBg = additionItem.InnerText;
            }

            return true;
        }

        /// <summary>
        /// Fetches one student's answer for an item, using si.id converted to a number as the key.
        /// GetSubjectiveAnswerList places replies by roster position instead. An empty reply clears
        /// the answer fields and returns false.
        /// </summary>
        public static bool GetAnswerByStudent(int tokenID, int itemID, CStudentInfo si)
        {
            // si.id must hold a whole number. Other text makes Convert.ToInt32 throw.
            int nStudent = Convert.ToInt32(si.id);
            IntPtr ptr = CInvokeDll.ID_getQuizResult(tokenID, itemID, nStudent);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
            {
                si.AnswerURL = "";
                si.strAdditionTrack = "";
                si.strAdditionBg = "";
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);

            XmlNode item = doc.SelectSingleNode("root/item/answer");

            si.AnswerURL = item.InnerText;
            XmlNode additionItem = doc.SelectSingleNode("root/item/additioninfo/track");
            if (additionItem != null)
            {
                si.strAdditionTrack = additionItem.InnerText;
            }

            additionItem = doc.SelectSingleNode("root/item/additioninfo/background");
            if (additionItem != null)
            {
                si.strAdditionBg = additionItem.InnerText;
            }

            return true;
        }

        /// <summary>
        /// The group form of the single fetch. The query type comes from gi.bSysGroup rather than
        /// from a parameter, and the answer goes into gi.strAnswer.
        /// </summary>
        public static bool GetAnswerByStudent(int tokenID, int itemID, CGroupInfo gi)
        {
            // The group query takes type 1 for a system group and 2 for a local group.
            int nGroup = Convert.ToInt32(gi.GroupID);
            IntPtr ptr = CInvokeDll.ID_getGroupQuizResult(tokenID, itemID, nGroup, gi.bSysGroup ? 1 : 2);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
            {
                gi.strAnswer = "";
                gi.strAdditionTrack = "";
                gi.strAdditionBg = "";
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);

            XmlNode item = doc.SelectSingleNode("root/item/answer");

            gi.strAnswer = item.InnerText;

            XmlNode additionItem = doc.SelectSingleNode("root/item/additioninfo/track");
            if (additionItem != null)
            {
                gi.strAdditionTrack = additionItem.InnerText;
            }

            additionItem = doc.SelectSingleNode("root/item/additioninfo/background");
            if (additionItem != null)
            {
                gi.strAdditionBg = additionItem.InnerText;
            }

            return true;
        }

        /// <summary>
        /// Replaces groupCollection with the local groups from the native library. Each group's
        /// name is its id, and members are taken from the roster by position and marked bAnswer.
        /// The collection is cleared first, so an empty reply leaves no groups.
        /// </summary>
        public static CGroupCollection GetTempGroupList()
        {
            if (groupCollection.Count > 0)
            {
                groupCollection.Clear();
            }

            IntPtr ptr = CInvokeDll.ID_getLocalGroup();
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return groupCollection;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("GroupList/groups");
            int nCount = nodeList.Count;

            for (int j = 0; j < nCount; j++)
            {
                XmlNode item = nodeList.Item(j);

                CGroupInfo gi = new CGroupInfo();
                gi.bSysGroup = false;

                XmlNode contentNode = item.SelectSingleNode("groupid");
                // A group without a groupid stops parsing. The groups read so far stay in the
                // collection.
                if (contentNode == null)
                    return groupCollection;

                string strItem = contentNode.InnerText;
                gi.GroupID = strItem;

                // The name is just the id text, so group 3 is named 3.
                gi.GroupName = string.Format("{0}", strItem);


                contentNode = item.SelectSingleNode("score");
                if (contentNode != null)
                {
                    // The score is kept as text and left unset when the element is missing.
                    gi.GroupScore = contentNode.InnerText;
                }

                XmlNodeList studentNodeList = item.SelectNodes("students/id");
                int nStuCount = studentNodeList.Count;
                for (int k = 0; k < nStuCount; k++)
                {
                    XmlNode contentStu = studentNodeList.Item(k);
                    String strId = contentStu.InnerText;
                    // Local group members are also taken by 1-based position in studentCollection.
                    int nIndex = Convert.ToInt32(strId);
                    nIndex--;
                    // Every member id must be between 1 and the roster size, or ElementAt throws.
                    CStudentInfo si = studentCollection.ElementAt(nIndex);
                    si.bAnswer = true;

                    XmlElement xe = contentStu as XmlElement;
                    string strLeader = xe.GetAttribute("leader");
                    // Only leader="1" sets bLeader. Other members are not reset, so a bLeader set
                    // by an earlier load stays true. Unlike the fixed groups, no default leader is
                    // chosen here.
                    if (!string.IsNullOrEmpty(strLeader) && strLeader == "1")
                    {
                        si.bLeader = true;
                    }

                    gi.studentList.Add(si);
                }

                groupCollection.Add(gi);
            }

            return groupCollection;
        }

        /// <summary>
        /// Replaces groupCollection with the system groups. Members are matched by studentID, a
        /// leader is chosen when none is marked, and bHot is set when a group has members. Unlike
        /// the local groups, GroupName is not set here.
        /// </summary>
        public static CGroupCollection GetFixedGroupList()
        {
            if (groupCollection.Count > 0)
            {
                groupCollection.Clear();
            }

            IntPtr ptr = CInvokeDll.ID_getSystemGroup();
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return groupCollection;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("GroupList/groups");
            int nCount = nodeList.Count;

            for (int j = 0; j < nCount; j++)
            {
                XmlNode item = nodeList.Item(j);

                CGroupInfo gi = new CGroupInfo();
                gi.bSysGroup = true;

                bool bLeaderDetect = false;

                XmlNode contentNode = item.SelectSingleNode("groupid");
                // A group without a groupid stops parsing and keeps the groups read so far, as in
                // GetTempGroupList.
                if (contentNode == null)
                    return groupCollection;

                string strItem = contentNode.InnerText;
                gi.GroupID = strItem;

                contentNode = item.SelectSingleNode("score");
                if (contentNode != null)
                {
                    gi.GroupScore = contentNode.InnerText;
                }

                XmlNodeList nodeStudentList = item.SelectNodes("students/id");

                int nStudentNum = nodeStudentList.Count;

                for (int i = 0; i < nStudentNum; i++)
                {
                    XmlNode studentNode = nodeStudentList.Item(i);
                    String id = studentNode.InnerText;

                    XmlElement xe = studentNode as XmlElement;
                    string strLeader = xe.GetAttribute("leader");
                    if (!string.IsNullOrEmpty(strLeader) && strLeader == "1")
                    {
                        // The leader mark is noted before the roster match. If the only leader="1"
                        // id has no match, no member is made leader, not even by the default
                        // below.
                        bLeaderDetect = true;
                    }

                    // Fixed group members are matched by studentID, not by position. Unknown ids
                    // are skipped.
                    IEnumerable<CStudentInfo> tsi = from c in studentCollection where c.studentID == id select c;

                    if (tsi != null)
                    {
                        // The query itself is never null. An id with no roster match shows up as
                        // FirstOrDefault returning null, and when studentIDs are duplicated only
                        // the first such student is used.
                        CStudentInfo si = tsi.FirstOrDefault();
                        if (si != null)
                        {
                            si.bAnswer = true;
                            if (!string.IsNullOrEmpty(strLeader) && strLeader == "1")
                            {
                                si.bLeader = true;
                            }
                            gi.studentList.Add(si);
                        }

                    }
                }

                // A group with no matched students is not marked hot.
                if (gi.studentList.Count == 0)
                {
                    gi.bHot = false;
                }
                else
                {
                    gi.bHot = true;
                }

                // When no member is marked as leader, the first member found becomes leader.
                if (!bLeaderDetect && gi.studentList.Count > 0)
                {
                    CStudentInfo si = gi.studentList.ElementAt(0);
                    si.bLeader = true;
                }

                groupCollection.Add(gi);
            }

            return groupCollection;
        }

        /// <summary>
        /// Asks the server at strAddress for the school list and returns it in a new collection,
        /// each school carrying its own child XML for GetGradeList. An empty reply gives an empty
        /// list with nError at its starting value.
        /// </summary>
        public static CSchoolCollection GetSchoolList(string strAddress)
        {
            CSchoolCollection sList = new CSchoolCollection();
            // A new client is made when none exists or when its ServerAddress differs from
            // strServer, ignoring case. Otherwise the existing client, with its cache, is reused.
            if (uiRequest == null)
            {
                uiRequest = new WiDataCache.UIRequestApi(strAddress);
            }
            else if (String.Compare(uiRequest.ServerAddress, strServer, true) != 0)
            {
                uiRequest = new WiDataCache.UIRequestApi(strAddress);
            }

            string strResult = uiRequest.GetSchoolList();

            if (string.IsNullOrEmpty(strResult))
            {
                return sList;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            // The reply must contain root/status, because node is read without a null check.
            XmlNode node = doc.SelectSingleNode("root/status");
            // Status "0" means success. Any other status is kept as nError and the list stays
            // empty.
            if (node.InnerText == "0")
            {
                // The leading // finds School elements under a SchoolList at any depth.
                XmlNodeList nodeList = doc.SelectNodes("//SchoolList/School");
                int nCount = nodeList.Count;
                for (int i = 0; i < nCount; i++)
                {
                    XmlNode item = nodeList.Item(i);
                    XmlElement xe = item as XmlElement;
                    string strId = xe.GetAttribute("Id");
                    string strName = xe.GetAttribute("Name");
                    string strCode = xe.GetAttribute("SchoolCode");
                    CSchoolInfo csi = new CSchoolInfo();
                    csi.strID = strId;
                    csi.strName = strName;
                    csi.strCode = strCode;
                    // strXML wraps the school's child elements so that GetGradeList can read them
                    // later.
                    csi.strXML = "<root>" + item.InnerXml + "</root>";
                    sList.Add(csi);

                }
            }
            else
            {
                // The status must fit in 16 bits for Convert.ToInt16.
                sList.nError = Convert.ToInt16(node.InnerText);
            }

            return sList;
        }

        /// <summary>
        /// Forwards to the cache client, so uiRequest must already exist.
        /// </summary>
        public static void ResetData()
        {
            uiRequest.ResetDataCache();
        }

        /// <summary>
        /// Describes the current class as ClassInfo XML built from the login fields. It hands that
        /// XML, with the file path and type, to the cache's asynchronous upload, and nothing here
        /// waits for the upload.
        /// </summary>
        public static void SaveToUpload(string path, int type)
        {
            XmlDocument doc = new XmlDocument();

            doc.CreateXmlDeclaration("1.0", "utf-8", "");

            //创建根节点
            XmlElement root = doc.CreateElement("ClassInfo");

            doc.AppendChild(root);

            //学校信息
            XmlElement schoolItem = doc.CreateElement("school");
            // School, grade and class are given by code, while teacher and course are given by id,
            // together with the teacher and subject names.
            schoolItem.SetAttribute("id", strSchoolCode);
            root.AppendChild(schoolItem);

            XmlElement teacherItem = doc.CreateElement("teacher");
            teacherItem.SetAttribute("account", strTeacherID);
            teacherItem.SetAttribute("userName", strTeacher);
            root.AppendChild(teacherItem);

            XmlElement courseItem = doc.CreateElement("course");
            courseItem.SetAttribute("id", strSubjectID);
            courseItem.SetAttribute("name", strSubject);
            root.AppendChild(courseItem);

            XmlElement gradeItem = doc.CreateElement("grade");
            gradeItem.SetAttribute("id", strGradeCode);
            gradeItem.SetAttribute("name", strGrade);

            root.AppendChild(gradeItem);


            XmlElement groupList = doc.CreateElement("groupList");
            root.AppendChild(groupList);

            XmlElement classItem = doc.CreateElement("group");
            classItem.SetAttribute("id", strClassCode);
            groupList.AppendChild(classItem);

            uiRequest.AsyncUploadFile2Cloud(doc.InnerXml, path, type, 2, false);
        }

        /// <summary>
        /// Parses a school's strXML from GetSchoolList into the shared gradeCollection, clearing it
        /// first. //Grade finds Grade elements at any depth, and each grade keeps its own child XML
        /// for GetClassList.
        /// </summary>
        public static CSchoolCollection GetGradeList(string strXML)
        {
            if (gradeCollection.Count > 0)
            {
                gradeCollection.Clear();
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXML);
            XmlNodeList nodeList = doc.SelectNodes("//Grade");
            int nCount = nodeList.Count;
            for (int i = 0; i < nCount; i++)
            {
                XmlNode item = nodeList.Item(i);

                XmlElement xeTmp = item as XmlElement;
                string strId = xeTmp.GetAttribute("Id");
                string strName = xeTmp.GetAttribute("Name");
                string strCode = xeTmp.GetAttribute("GradeCode");
                CSchoolInfo csi = new CSchoolInfo();
                csi.strID = strId;
                csi.strName = strName;
                csi.strCode = strCode;
                // A grade's own child elements are kept the same way for reading its classes.
                csi.strXML = "<root>" + item.InnerXml + "</root>";
                gradeCollection.Add(csi);
            }

            return gradeCollection;
        }

        /// <summary>
        /// Parses a grade's strXML into the shared classCollection, clearing it first. Classes are
        /// the last level, so no strXML is kept for them.
        /// </summary>
        public static CSchoolCollection GetClassList(string strXML)
        {
            if (classCollection.Count > 0)
            {
                classCollection.Clear();
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXML);
            XmlNodeList nodeList = doc.SelectNodes("//Class");
            int nCount = nodeList.Count;
            for (int i = 0; i < nCount; i++)
            {
                XmlNode item = nodeList.Item(i);

                XmlElement xeTmp = item as XmlElement;
                string strId = xeTmp.GetAttribute("Id");
                string strName = xeTmp.GetAttribute("Name");
                string strCode = xeTmp.GetAttribute("ClassCode");
                CSchoolInfo csi = new CSchoolInfo();
                csi.strID = strId;
                csi.strName = strName;
                csi.strCode = strCode;
                classCollection.Add(csi);
            }

            return classCollection;
        }

        /// <summary>
        /// Asks the server for the teachers under id and fills the shared teacherCollection,
        /// clearing it first. Status handling matches GetSchoolList, and each teacher keeps its
        /// child XML for GetSubjectList.
        /// </summary>
        public static CSchoolCollection GetTeacherList(string id)
        {
            if (teacherCollection.Count > 0)
            {
                teacherCollection.Clear();
            }

            string strResult = uiRequest.GetTeacherList(id);

            if (string.IsNullOrEmpty(strResult))
            {
                return teacherCollection;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNode node = doc.SelectSingleNode("root/status");
            if (node.InnerText == "0")
            {
                XmlNodeList nodeList = doc.SelectNodes("//TeacherList/Teacher");
                int nCount = nodeList.Count;
                for (int i = 0; i < nCount; i++)
                {
                    XmlNode item = nodeList.Item(i);
                    XmlElement xe = item as XmlElement;
                    string strId = xe.GetAttribute("TeacherID");
                    string strName = xe.GetAttribute("TeacherName");
                    CSchoolInfo csi = new CSchoolInfo();
                    csi.strID = strId;
                    csi.strName = strName;
                    csi.strXML = "<root>" + item.InnerXml + "</root>";
                    teacherCollection.Add(csi);

                }
            }
            else
            {
                teacherCollection.nError = Convert.ToInt16(node.InnerText);
            }

            return teacherCollection;
        }

        /// <summary>
        /// Parses a teacher's strXML into the shared subjectCollection, clearing it first. Subjects
        /// carry only an id and a name.
        /// </summary>
        public static CSchoolCollection GetSubjectList(string strXML)
        {
            if (subjectCollection.Count > 0)
            {
                subjectCollection.Clear();
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strXML);
            XmlNodeList nodeList = doc.SelectNodes("//Subject");
            int nCount = nodeList.Count;
            for (int i = 0; i < nCount; i++)
            {
                XmlNode item = nodeList.Item(i);

                XmlElement xeTmp = item as XmlElement;
                string strId = xeTmp.GetAttribute("SubjectID");
                string strName = xeTmp.GetAttribute("SubjectName");
                CSchoolInfo csi = new CSchoolInfo();
                csi.strID = strId;
                csi.strName = strName;
                subjectCollection.Add(csi);
            }

            return subjectCollection;
        }

        /// <summary>
        /// Logs in through the cache and returns the reply's status text unchanged. 0 is the
        /// success status the list readers here check for.
        /// </summary>
        public static string Login(string classID, string teacherID, string subjectID, string pswd)
        {
            string strResult = uiRequest.login(classID, teacherID, subjectID, pswd);

            if (string.IsNullOrEmpty(strResult))
            {
                // An empty reply is reported as status "10003", like a server status code.
                return "10003";
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNode node = doc.SelectSingleNode("root/status");

            return node.InnerText;
        }

        /// <summary>
        /// With bClear the selection becomes just si. Otherwise si is appended even when it is
        /// already there, so the same student can appear twice.
        /// </summary>
        public static void AddToSelectedStudentCollection(CStudentInfo si, Boolean bClear)
        {
            if (bClear)
                selectedStudentCollection.Clear();

            selectedStudentCollection.Add(si);
        }

        /// <summary>
        /// Groups follow the same rule: bClear replaces the selection, and otherwise gi is
        /// appended, duplicates included.
        /// </summary>
        public static void AddToSelectedGroupCollection(CGroupInfo gi, Boolean bClear)
        {
            if (bClear)
            {
                selectedGroupCollection.Clear();
            }
            selectedGroupCollection.Add(gi);
        }

        /// <summary>
        /// Lists one student's score entries for the calendar day of dt, labels each entry by quiz
        /// type and gives its score a sign. Any status other than 0, or an empty reply, gives an
        /// empty list.
        /// </summary>
        public static CQuestionCollection GetScoreDetailByStudent(DateTime dt, CStudentInfo si)
        {
            CQuestionCollection qList = new CQuestionCollection();
            // The "u" format gives a date, a space, then the time. The text before the space is
            // the date sent to the server.
            string strDateTime = String.Format("{0:u}", dt);
            // The u pattern does not convert dt to UTC, so the day sent is dt's own calendar day.
            int nIndex = strDateTime.IndexOf(" ");
            string strDate = strDateTime.Substring(0, nIndex);
            string strResult = uiRequest.GetStudentScoreDetail(si.studentID, strDate);
            if (string.IsNullOrEmpty(strResult))
                return qList;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNode node = doc.SelectSingleNode("root/status");
            if (node.InnerText == "0")
            {
                XmlNodeList nodeList = doc.SelectNodes("//ScoreList/item");
                int nCount = nodeList.Count;
                for (int i = 0; i < nCount; i++)
                {
                    XmlNode item = nodeList.Item(i);
                    CQuestionInfo qi = new CQuestionInfo();

                    XmlNode contentNode = item.SelectSingleNode("quizType");
                    string strType = contentNode.InnerText;
                    qi.nQuizType = Convert.ToInt32(strType);
                    // Quiz type 0 gets one label, and every other type gets the other.
                    if (qi.nQuizType == 0)
                    {
                        qi.strQuizTypeName = LanvaTo.Properties.Resources.btnExtraCredit;
                    }
                    else
                    {
                        qi.strQuizTypeName = LanvaTo.Properties.Resources.btnImportScroeList;
                    }

                    contentNode = item.SelectSingleNode("score");
                    string strScore = contentNode.InnerText;
                    qi.nScore = Convert.ToInt32(strScore);
                    // Zero and positive scores get a leading "+", so zero shows as "+0".
                    if (qi.nScore >= 0)
                        qi.strScore = "+" + strScore;
                    else
                        qi.strScore = strScore;

                    qList.Add(qi);
                }
            }

            return qList;
        }

        /// <summary>
        /// Rebuilds the shared materialCollection from the cache, clearing it first. Each material
        /// gets a new file list with one entry per child file, and each file's status picks its
        /// icon.
        /// </summary>
        public static CMaterialCollection GetMaterialList()
        {
            if (materialCollection.Count > 0)
            {
                materialCollection.Clear();
            }

            WiDataCache.DCMaterialCollection mCol = uiRequest.GetMaterialCollection(false);
            if (mCol.Count == 0)
                return materialCollection;

            int nCount = mCol.Count;

            for (int i = 0; i < nCount; i++)
            {
                WiDataCache.DCMaterialInfo mattmp = mCol.ElementAt(i);

                CMaterialInfo ci = new CMaterialInfo();
                ci.fileList = new ObservableCollection<CMaterialFileInfo>();
                ci.name = mattmp.MaterialName;
                ci.nStatus = mattmp.MaterialStatus;
                ci.coverURL = mattmp.MaterialCoverUrl;
                ci.coverPath = mattmp.MaterialCoverPath;

                int nFileCount = mattmp.Children.Count;

                for (int j = 0; j < nFileCount; j++ )
                {
                    WiDataCache.DCFileBase tmpFileBase = mattmp.Children.ElementAt(j);

                    CMaterialFileInfo tmpFileInfo = new CMaterialFileInfo();

                    tmpFileInfo.fileURL = tmpFileBase.FileUrl;
                    tmpFileInfo.name = tmpFileBase.FileName;
                    tmpFileInfo.filePath = tmpFileBase.FilePath;
                    tmpFileInfo.nStatus = tmpFileBase.FileStatus;
                    // File status 2 means complete and 0 or 1 means downloading. Any other value
                    // shows the failure icon.
                    if(tmpFileInfo.nStatus == 2)
                    {
                        tmpFileInfo.statusIcon = "pack://application:,,,./Assets/material_complete.png";
                    }
                    else if(tmpFileInfo.nStatus == 0 || tmpFileInfo.nStatus == 1)
                    {
                        tmpFileInfo.statusIcon = "pack://application:,,,./Assets/material_download.png";
                    }
                    else
                    {
                        tmpFileInfo.statusIcon = "pack://application:,,,./Assets/material_fail.png";
                    }

                    ci.fileList.Add(tmpFileInfo);
                }

                materialCollection.Add(ci);
            }


            return materialCollection;
        }

        /// <summary>
        /// Rebuilds the shared homeworkCollection from the native list, asking for type 0 when
        /// bHomework is true and type 1 when it is false. Entries are split into today, yesterday,
        /// this week and earlier sections. Each section opens with a header entry whose nTag is 0
        /// to 3, and every entry carries its section's nTag.
        /// </summary>
        public static CHomeworkCollection GetHomeworkList(bool bHomework)
        {
            if (homeworkCollection.Count > 0)
            {
                homeworkCollection.Clear();
            }

            int nType = 0;

            if (bHomework)
            {
                nType = 0;
            }
            else
            {
                nType = 1;
            }

            int nHomeworkNum = 0;
            IntPtr ptr = CInvokeDll.ID_getHomeworkList(-1, nType);

            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return homeworkCollection;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("HomeworkList/Content");
            nHomeworkNum = nodeList.Count;

            // One flag per section makes sure each header is added only once.
            bool bToday = false;
            bool bYesterday = false;
            bool bThisWeek = false;
            bool bBeforeThisWeek = false;

            int nRow = 0;
            int nSectionTag = 0;

            for (int i = 0; i < nHomeworkNum; i++)
            {
                CHomeworkInfo hi = new CHomeworkInfo();
                XmlNode item = nodeList.Item(i);

                XmlElement xe = item as XmlElement;
                hi.strDatetime = xe.GetAttribute("DateTime");

                DateTime pdt;
                // If parsing fails, pdt is DateTime.MinValue, so the entry falls into the
                // before-this-week section.
                DateTime.TryParseExact(hi.strDatetime, "yyyy-MM-ddTHH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out pdt);
                hi.dtHomewrok = pdt;

                // A section header is added the first time an entry of that section appears.
                // Entries are expected to arrive grouped by section, or a section's items scatter
                // after its header.
                bool bT = IsToday(pdt);
                bool bYts = IsYesterday(pdt);
                bool bTw = IsThisWeek(pdt);
                if (bT)
                {
                    if (!bToday)
                    {
                        bToday = true;
                        CHomeworkInfo header = new CHomeworkInfo();
                        header.bHeader = true;
                        header.nBGType = 0;
                        header.nTag = 0;
                        nSectionTag = 0;
                        homeworkCollection.Add(header);
                        // Row shading restarts at each new section, so the first row under a
                        // header is always type 1.
                        nRow = 0;
                    }
                }
                else if (bYts)
                {
                    if (!bYesterday)
                    {
                        bYesterday = true;
                        CHomeworkInfo header = new CHomeworkInfo();
                        header.bHeader = true;
                        header.nBGType = 0;
                        header.nTag = 1;
                        nSectionTag = 1;
                        homeworkCollection.Add(header);
                        nRow = 0;
                    }
                }
                else if (bTw)
                {
                    if (!bThisWeek)
                    {
                        bThisWeek = true;
                        CHomeworkInfo header = new CHomeworkInfo();
                        header.bHeader = true;
                        header.nBGType = 0;
                        header.nTag = 2;
                        nSectionTag = 2;
                        homeworkCollection.Add(header);
                        nRow = 0;
                    }
                }
                else
                {
                    if (!bBeforeThisWeek)
                    {
                        bBeforeThisWeek = true;
                        CHomeworkInfo header = new CHomeworkInfo();
                        header.bHeader = true;
                        header.nBGType = 0;
                        header.nTag = 3;
                        nSectionTag = 3;
                        homeworkCollection.Add(header);
                        nRow = 0;
                    }
                }


                // Id, Name, Type and Source are read as text, and GetAttribute gives empty text
                // for any that are missing.
                hi.homeworkID = xe.GetAttribute("Id");
                hi.homeworkName = xe.GetAttribute("Name");
                hi.type = xe.GetAttribute("Type");
                hi.homeworkURL = xe.GetAttribute("Source");
                hi.nTag = nSectionTag;
                // Example: entries dated today, today and then yesterday give a header, rows of
                // type 1 and 2, another header, and then a row of type 1.
                nRow++;
                // Rows alternate between type 1 on odd positions and type 2 on even positions
                // within a section.
                if (nRow % 2 == 0)
                    hi.nBGType = 2;
                else
                    hi.nBGType = 1;
                XmlNodeList nodeOwnerList = item.SelectNodes("Owner");
                // Example: owners A, B and C with statuses 0, 2 and 1 give unsubmitted A, C and
                // submitted B.
                foreach (XmlNode itemOwner in nodeOwnerList)
                {
                    XmlElement xeOwner = itemOwner as XmlElement;
                    string strStatus = xeOwner.GetAttribute("Status");
                    string strName = xeOwner.GetAttribute("Name");
                    // Owner status 0 or 1 counts as not submitted. Any other value counts as
                    // submitted.
                    if (strStatus == "0" || strStatus == "1")
                    {
                        if (string.IsNullOrEmpty(hi.homeworkUnsubmitted))
                        {
                            hi.homeworkUnsubmitted = hi.homeworkUnsubmitted + strName;
                        }
                        else
                        {
                            hi.homeworkUnsubmitted = hi.homeworkUnsubmitted + ", " + strName;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(hi.homeworkSubmitted))
                        {
                            hi.homeworkSubmitted = hi.homeworkSubmitted + strName;
                        }
                        else
                        {
                            hi.homeworkSubmitted = hi.homeworkSubmitted + ", " + strName;
                        }
                    }

                }

                homeworkCollection.Add(hi);
            }

            return homeworkCollection;
        }

        /// <summary>
        /// Tells whether someDate falls between Monday 00:00 of the current UTC week and the end of
        /// that week's Sunday.
        /// </summary>
        public static bool IsThisWeek(DateTime someDate)
        {
            DateTime utcNow = DateTime.UtcNow;

            // DayOfWeek is 0 for Sunday, and the week starts on Monday at midnight. On a
            // Wednesday (3) weekBegin is two days back, on a Sunday six.
            int todayNumber = Convert.ToInt32(utcNow.DayOfWeek.ToString("d")); //今天是星期几

            DateTime weekBegin = utcNow.Date.AddDays(-((todayNumber + 6) % 7)); //这个周起始时间

            TimeSpan ts = someDate - weekBegin;

            // ts.Days truncates, so any moment before the following Monday at midnight still
            // passes, and dates later in the current week count too.
            if(ts.Ticks >= 0 && ts.Days < 7)
            {
                // Today and yesterday are left out here, so the four homework sections never
                // overlap.
                if(IsToday(someDate))
                {
                    return false;
                }

                if (IsYesterday(someDate))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tells whether someDate is on the current UTC calendar day.
        /// </summary>
        public static bool IsToday(DateTime someDate)
        {
            // The short-date round trip drops the time, so only calendar days are compared. The
            // current date is taken in UTC, while someDate is used as given.
            DateTime dtNow = Convert.ToDateTime(DateTime.UtcNow.ToShortDateString());

            DateTime ds = Convert.ToDateTime(someDate.ToShortDateString());

            TimeSpan ts = dtNow - ds;

            // Both sides are at midnight, so ts.Days is a whole-day difference. A future date
            // gives a negative count and is neither today nor yesterday.
            if(ts.Days == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tells whether someDate is exactly one calendar day before the current UTC date, using
        /// the same short-date round trip as IsToday.
        /// </summary>
        public static bool IsYesterday(DateTime someDate)
        {
            DateTime dtNow = Convert.ToDateTime(DateTime.UtcNow.ToShortDateString());

            DateTime ds = Convert.ToDateTime(someDate.ToShortDateString());

            TimeSpan ts = dtNow - ds;

            if (ts.Days == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets answerInfo's error rate, the share of answers that do not match strCorrectAnswer,
        /// and turns on bShowError. True/false items compare answer text, and other items compare
        /// letter sets as masks. answerTypeList is expected in the form GetAnswerResultList builds.
        /// </summary>
        public static void CaculateDisperse(CQuizInfo qi, string strCorrectAnswer, CAnswerResultInfo answerInfo)
        {
            if (qi.nQuizType == 3)
            {
                int nCount = 0;
                int nED = 0;

                int nACount = answerInfo.answerTypeList.Count;
                for (int i = 0; i < nACount; i++)
                {
                    CAnswerResultType art = answerInfo.answerTypeList.ElementAt(i);
                    // answerTypeList holds T and F here, plus N/A when someone left the item
                    // blank. strCorrectAnswer must therefore be T or F to match, and blank answers
                    // always count as wrong.
                    if (art.strAnswer != strCorrectAnswer)
                    {
                        nED += art.nAnswerCount;
                    }
                    nCount += art.nAnswerCount;
                }

                double fED = nED;
                double fCount = nCount;

                // The error rate is the share of answers whose text differs from the correct one.
                // With no answers recorded, 0.0 / 0.0 gives NaN.
                answerInfo.nErrorRate = fED / fCount;

                answerInfo.bShowError = true;
            }
            else
            {
                Int32 correctValue = 0;
                char[] cValue = strCorrectAnswer.ToCharArray();
                for (int i = 0; i < cValue.Count(); i++)
                {
                    // Each answer letter maps to one bit, with A to F as bits 0 to 5. "AC" gives 1
                    // | 4 = 5, so a correct answer is compared as a set of letters, not as a
                    // string. A letter past F resets the value to 0, but later letters in the same
                    // string are still ORed in. In number mode '1' to '6' map as A to F do.
                    int nOffset = qi.bNumber ? cValue[i] - '1' : cValue[i] - 'A';
                    // A character below 'A', or below '1' in number mode, gives a negative offset,
                    // which MaskList cannot index.
                    if (nOffset > 5)
                    {
                        correctValue = 0;
                    }
                    else
                        correctValue |= MaskList[nOffset];
                }

                int nCount = 0;
                int nED = 0;

                int nACount = answerInfo.answerTypeList.Count;
                for (int i = 0; i < nACount; i++)
                {
                    CAnswerResultType art = answerInfo.answerTypeList.ElementAt(i);
                    // The N/A bucket has mask 0, so it never equals a non-zero correct mask, and
                    // blanks count as wrong.
                    if (art.nAnswerMask != correctValue)
                    {
                        nED += art.nAnswerCount;
                    }
                    nCount += art.nAnswerCount;
                }

                // Example: with correct answer AC, 6 students choosing AC, 3 choosing A and 1
                // blank give 4 wrong out of 10, an error rate of 0.4.
                double fED = nED;
                double fCount = nCount;

                // Here an answer is wrong when its mask is not exactly the correct mask. So a
                // partial choice such as "A" against "AC" counts as wrong.
                answerInfo.nErrorRate = fED / fCount;

                answerInfo.bShowError = true;
            }
        }

        /// <summary>
        /// Builds one result entry per quiz item that has reply data. Each entry groups the answers
        /// by choice set, or into T and F for true/false items, and gives each group its share. The
        /// groups are listed from least to most common with the blanks last, and the entry records
        /// how unevenly the answers spread.
        /// </summary>
        public static CAnswerResultCollection GetAnswerResultList(int nToken, CQuizInfo qzInfo)
        {
            CAnswerResultCollection acrc = new CAnswerResultCollection();
            acrc.quizInfo = qzInfo;
            // Questions with no result data are left out, so strIndex may skip numbers.
            for (int i = 0; i < qzInfo.nQuizNumber; i++)
            {
                // Items are numbered from 1. A student id of -1 asks for the results of every
                // student.
                IntPtr ptr = CInvokeDll.ID_getQuizResult(nToken, i + 1, -1);
                string strResult = Marshal.PtrToStringAuto(ptr);

                if (!string.IsNullOrEmpty(strResult))
                {
                    CAnswerResultInfo ari = new CAnswerResultInfo();
                    ari.bTrueFalse = qzInfo.nQuizType == 3;
                    ari.strIndex = (i + 1).ToString();

                    List<CAnswerResultType> artlist = new List<CAnswerResultType>();

                    CAnswerResultType art = new CAnswerResultType();
                    // art is this item's bucket for blank answers. It is created for every item
                    // but added to the list only when someone left the item blank.
                    art.strAnswer = "N/A";

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(strResult);
                    XmlNodeList nodeList = doc.SelectNodes("root/item");

                    int nItemCount = nodeList.Count;

                    for (int j = 0; j < nItemCount; j++)
                    {
                        XmlNode item = nodeList.Item(j);
                        XmlNode contentNode = item.SelectSingleNode("answer");
                        string strAnswer = contentNode.InnerText;

                        contentNode = item.SelectSingleNode("name");
                        string strName = contentNode.InnerText;

                        contentNode = item.SelectSingleNode("studentid");
                        int nStudentID = Convert.ToInt16(contentNode.InnerText);

                        if (qzInfo.nQuizType == 3)
                        {
                            // The True and False buckets are made on the first item only. Index 0
                            // is always T and index 1 is always F, and the branches below rely on
                            // that.
                            if (artlist.Count == 0)
                            {
                                CAnswerResultType tArt = new CAnswerResultType();
                                tArt.strAnswer = "T";
                                artlist.Add(tArt);

                                CAnswerResultType fArt = new CAnswerResultType();
                                fArt.strAnswer = "F";
                                artlist.Add(fArt);
                            }

                            if (strAnswer == "1")
                            {
                                CAnswerResultType tArt = artlist.ElementAt(0);
                                tArt.nAnswerCount++;
                            }
                            else if (strAnswer == "0")
                            {
                                CAnswerResultType fArt = artlist.ElementAt(1);
                                fArt.nAnswerCount++;
                            }
                            else //客观题答案为空
                            {
                                art.nAnswerCount++;
                            }
                        }
                        else
                        {
                            Int32 answerValue = 0;
                            if (string.IsNullOrEmpty(strAnswer))
                            {
                                // A blank answer goes into the shared N/A bucket with mask 0. It
                                // is not merged into artlist.
                                art.nAnswerMask = answerValue;
                                art.nAnswerCount++;
                                continue;
                            }
                            char[] cValue = strAnswer.ToCharArray();
                            for (int k = 0; k < cValue.Count(); k++)
                            {
                                // Each character must map to an offset from 0 to 5, that is A to F
                                // or 1 to 6, because MaskList has six entries.
                                int nOffset = 0;
                                if (qzInfo.bNumber)
                                {
                                    // In number mode '1' maps to bit 0. "13" gives the same mask,
                                    // 5, as "AC" does in letter mode.
                                    nOffset = cValue[k] - '1';
                                }
                                else
                                {
                                    nOffset = cValue[k] - 'A';
                                }
                                // Repeated characters OR the same bit again, so "AAB" counts as
                                // the same answer as "AB".
                                answerValue |= MaskList[nOffset];
                            }

                            bool bDetect = false;

                            CAnswerResultType cart = null;

                            //查询结果中是否有此答案结果记录
                            for (int k = 0; k < artlist.Count; k++)
                            {
                                // The loop does not stop at a match. This is harmless only because
                                // each mask is added to artlist once, through the !bDetect branch.
                                cart = artlist.ElementAt(k);
                                if (cart.nAnswerMask == answerValue)
                                {
                                    bDetect = true;
                                    //增加一个统计值
                                    cart.nAnswerCount++;
                                    cart.stuList.Add(nStudentID);
                                }
                            }

                            //没有此记录就新建一个
                            if (!bDetect)
                            {
                                CAnswerResultType newArt = new CAnswerResultType();
                                // The first student's text becomes the label, so if BA arrives
                                // before AB, the shared mask-3 entry is shown as BA.
                                newArt.strAnswer = strAnswer;
                                newArt.nAnswerMask = answerValue;
                                newArt.nAnswerCount = 1;
                                newArt.stuList.Add(nStudentID);

                                artlist.Add(newArt);
                            }
                        }
                    }

                    double fMean = 0;

                    double fD = 0;
                    double fItemCount = nItemCount;
                    // For true/false items, T and F both count as kinds even when one drew no
                    // answers. If the reply has no items, nAnswerCount stays 0 and fMean is NaN.
                    int nAnswerCount = artlist.Count;

                    // The N/A bucket counts as one more answer kind only when someone left the
                    // item blank.
                    if (art.nAnswerCount > 0)
                        nAnswerCount++;

                    // fMean is the mean count per answer kind. For example, 30 answers spread
                    // over 3 kinds gives 10.
                    fMean = fItemCount / nAnswerCount;


                    string strResult1 = "";


                    // Each kind is measured against fMean and placed into answerTypeList in count
                    // order.
                    for (int j = 0; j < artlist.Count; j++)
                    {
                        CAnswerResultType tmpart = artlist.ElementAt(j);

                        float f1 = tmpart.nAnswerCount;
                        float f2 = nItemCount;
                        float f3 = f1 / f2;

                        // The ratio is measured against every submitted item, blanks included. 3
                        // of 8 shows as 37.50%.
                        tmpart.strRatio = String.Format("{0:P}", f3);

                        if (string.IsNullOrWhiteSpace(tmpart.strAnswer))
                        {
                            tmpart.strAnswer = "N/A";
                        }

                        // This adds the squared gap between each kind's count and the mean. With
                        // counts 20, 5 and 5 around a mean of 10, the sum is 100 + 25 + 25 = 150.
                        fD += (fMean - tmpart.nAnswerCount) * (fMean - tmpart.nAnswerCount);

                        //sort by number
                        int nCount = ari.answerTypeList.Count;

                        if (nCount == 0)
                        {
                            ari.answerTypeList.Add(tmpart);
                        }
                        else
                        {
                            bool bInsert = false;

                            for (int k = 0; k < nCount; k++)
                            {
                                CAnswerResultType comArt = ari.answerTypeList.ElementAt(k);
                                // This is an ascending insertion by count. An entry goes after any
                                // entries with an equal count, so ties keep the order in which the
                                // answers were first seen.
                                if (tmpart.nAnswerCount < comArt.nAnswerCount)
                                {
                                    ari.answerTypeList.Insert(k, tmpart);
                                    bInsert = true;
                                    break;
                                }
                            }
                            if (!bInsert)
                            {
                                ari.answerTypeList.Add(tmpart);
                            }
                        }
                    }
                    // The blank bucket also adds to the squared-gap sum, because it was counted as
                    // a kind above.
                    if (art.nAnswerCount > 0)
                    {
                        float f1 = art.nAnswerCount;
                        float f2 = nItemCount;
                        float f3 = f1 / f2;

                        art.strRatio = String.Format("{0:P}", f3);

                        fD += (fMean - art.nAnswerCount) * (fMean - art.nAnswerCount);

                        // The N/A bucket is always appended last, after the sorted answers,
                        // whatever its count.
                        ari.answerTypeList.Add(art);
                    }

                    // This gives the variance over the kinds. 150 / 3 = 50.
                    fD = fD / nAnswerCount;

                    // This gives the standard deviation. The square root of 50 is about 7.07.
                    fD = System.Math.Sqrt(fD);

                    if (qzInfo.nQuizType == 3)
                    {
                        // True/false items always report zero dispersion, whatever the spread.
                        ari.nDisperseRate = 0.0;
                    }
                    else
                    {

                        // Dispersion is the standard deviation divided by the mean. 7.07 / 10 is
                        // about 0.71. Higher values mean the answers cluster on fewer choices.
                        ari.nDisperseRate = fD / fMean;
                    }

                    ari.strResult = strResult1;
                    acrc.Add(ari);
                }
            }

            return acrc;
        }

        /// <summary>
        /// Rebuilds the shared uploadCollection from the native upload list, keeping only the
        /// failed entries. Status must be a whole number that fits in 16 bits, or Convert.ToInt16
        /// throws.
        /// </summary>
        public static CUploadCollection GetUploadList()
        {
            if (uploadCollection.Count > 0)
            {
                uploadCollection.Clear();
            }

            IntPtr ptr = CInvokeDll.ID_getUploadQuizList(null);
            string strResult = Marshal.PtrToStringAuto(ptr);

            if (string.IsNullOrEmpty(strResult))
                return uploadCollection;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);
            XmlNodeList nodeList = doc.SelectNodes("QuizList/Content");

            int nItemNum = nodeList.Count;


            for (int i = 0; i < nItemNum; i++)
            {
                CUploadInfo ui = new CUploadInfo();
                XmlNode item = nodeList.Item(i);

                XmlElement xe = item as XmlElement;
                ui.strSubject = xe.GetAttribute("Subject");
                ui.strTime = xe.GetAttribute("DateTime");

                string strStatus = xe.GetAttribute("Status");
                ui.nStatus = Convert.ToInt16(strStatus);

                ui.bCheck = false;
                // Only entries with a failed upload status are added to the list. Status 0 and
                // status 1 entries are read and then dropped.
                if (ui.nStatus == 0) //未上传
                {
                    ui.strStatus = "";
                }
                else if (ui.nStatus == 1) //已上传
                {
                    ui.bCheck = true;
                }
                else //上传失败
                {
                    uploadCollection.Add(ui);
                }
            }

            return uploadCollection;
        }

        /// <summary>
        /// Loads a ClassMaker answer file into quizClassMakerCollection. The file gives the source,
        /// the count and, for each item, its index, type, answer mode, correct answer and total
        /// score. Any failure is swallowed.
        /// </summary>
        public static void LoadQuizFromClassMaker(bool bAnMode, string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strPath);
                // The previous quiz is cleared only after the file loads, so a file that does not
                // parse keeps the old quiz; an item that fails to read ends the load there.
                quizClassMakerCollection.Clear();
                quizClassMakerCollection.nCurIndex = 0;

                XmlNode node = doc.SelectSingleNode("answerinfo/source");
                quizClassMakerCollection.strQuizFile = node.InnerText;

                node = doc.SelectSingleNode("answerinfo/num");
                // num must be a 16-bit number. It is overwritten at the end by the count of items
                // actually loaded.
                quizClassMakerCollection.nQuizNumber = Convert.ToInt16(node.InnerText);

                XmlNodeList nodeList = doc.SelectNodes("answerinfo/item");

                int nCount = nodeList.Count;

                for (int i = 0; i < nCount; i++)
                {
                    XmlNode item = nodeList.Item(i);
                    CQuizClassMakerInfo qi = new CQuizClassMakerInfo();

                    XmlNode tmpNode = item.SelectSingleNode("index");
                    qi.nIndex = Convert.ToInt16(tmpNode.InnerText);

                    tmpNode = item.SelectSingleNode("type");

                    // A type longer than one character marks a number-answer item, and its first
                    // character gives the quiz type. An asmode element, when present, overrides
                    // bNumber.
                    if (tmpNode.InnerText.Length > 1)
                    {
                        qi.bNumber = true;
                        string tmpStr = tmpNode.InnerText.Substring(0, 1);//首字符是题型
                        // Example: a type of 21 gives nType 2 with bNumber true, while a type of 2
                        // gives nType 2 and leaves bNumber as the new item has it.
                        qi.nType = Convert.ToInt16(tmpStr);
                    }
                    else
                        qi.nType = Convert.ToInt16(tmpNode.InnerText);

                    tmpNode = item.SelectSingleNode("asmode");

                    if (tmpNode != null)
                    {
                        // asmode 0 turns number mode off, and any other value turns it on.
                        if (tmpNode.InnerText == "0")
                            qi.bNumber = false;
                        else
                            qi.bNumber = true;
                    }

                    tmpNode = item.SelectSingleNode("ans");
                    qi.correctAnswer = tmpNode.InnerText;

                    tmpNode = item.SelectSingleNode("total");
                    qi.strScore = tmpNode.InnerText;

                    quizClassMakerCollection.Add(qi);
                }

                // The count read from num is replaced by the number of items actually loaded.
                quizClassMakerCollection.nQuizNumber = quizClassMakerCollection.Count;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds the shared displayList from the station's DisplayList XML, one entry per
        /// Display, named by its DeviceName. The list is cleared first, so empty device info gives
        /// an empty list.
        /// </summary>
        public static CDisplayCollection GetDisplayCollection(CStationInfo stationInfo)
        {
            displayList.Clear();

            if (string.IsNullOrEmpty(stationInfo.strDeviceInfo))
                return displayList;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(stationInfo.strDeviceInfo);
                // Displays are read only from Display elements directly under the DisplayList
                // root.
                XmlNodeList nodeList = doc.SelectNodes("DisplayList/Display");
                int nCount = nodeList.Count;
                for (int i = 0; i < nCount; i++)
                {
                    XmlNode item = nodeList.Item(i);
                    CDisplayInfo di = new CDisplayInfo();
                    XmlElement xe = (item as XmlElement);
                    string strDeviceName = xe.GetAttribute("DeviceName");

                    di.strDisplayName = strDeviceName;

                    displayList.Add(di);
                }
            }
            catch (Exception)
            {
                // Displays parsed before the failure stay in displayList.
                return displayList;
            }

            return displayList;
        }

        /// <summary>
        /// Returns the image list of the first display whose name matches exactly, or of a fresh
        /// CDisplayInfo when none matches.
        /// </summary>
        public static ObservableCollection<string> GetImageCollectionList(string strDisplayName)
        {
            CDisplayInfo currentDI = new CDisplayInfo();
            // An unknown display name returns the image list of a new, empty CDisplayInfo.
            for (int i = 0; i < displayList.Count; i++)
            {
                var di = displayList.ElementAt(i);
                if (di.strDisplayName == strDisplayName)
                {
                    currentDI = di;
                    break;
                }
            }

            return currentDI.imageList;
        }

        /// <summary>
        /// Builds the launch list from XMLConfig.xml beside the executable. Each item's id is
        /// looked up as a resource name to get its display name.
        /// </summary>
        public static CLaunchCollection GetLaunchList()
        {
            CLaunchCollection lc = new CLaunchCollection();

            string strConfigurationFile = AppDomain.CurrentDomain.BaseDirectory + "XMLConfig.xml";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strConfigurationFile);
                XmlNodeList nodeList = doc.SelectNodes("root/RCList/item");

                int nCount = nodeList.Count;

                for (int i = 0; i < nCount; i++)
                {
                    XmlNode nodeItem = nodeList.Item(i);
                    XmlElement xeTmp = nodeItem as XmlElement;

                    CLaunchInfo li = new CLaunchInfo();

                    string strName = xeTmp.GetAttribute("id");
                    // A ResourceManager is created for every item, and GetString returns null for
                    // an id that has no matching resource.
                    System.Resources.ResourceManager rm = new ResourceManager("LanvaTo.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
                    
                    li.strName = rm.GetString(strName);

                    // Only the text 0 makes bParam false. A missing attribute reads as empty text
                    // and gives true.
                    if (xeTmp.GetAttribute("bParam") == "0")
                    {
                        li.bParam = false;
                    }
                    else
                    {
                        li.bParam = true;
                    }
                    li.strAppName = xeTmp.GetAttribute("appName");
                    li.strParam = xeTmp.GetAttribute("param");
                    li.strPackageName = xeTmp.GetAttribute("packageName");

                    lc.Add(li);
                }
            }
            catch (Exception)
            {
                // A missing or bad config file returns null, not an empty list.
                return null;
            }


            return lc;
        }

        public static void SetScreensDataSource(string screenXml)
        {
            UpdateScreensDataSource(screenXml);
        }

        public static void UpdateScreensDataSource(string screenXml)
        {
        }
    }
}
