/*
 * Keeps one teacher's classroom session in memory and talks to the server over HTTP on its behalf.
 * It fetches the school, grade and class tree and the teacher and subject list, then logs in with
 * class, teacher, subject and password to load students and textbooks, queueing downloads for
 * textbook files not yet on disk. Every server reply goes through CheckResponseXML, which turns it
 * into the envelope made by FormatReturnXML; callers then read root/status and compare it with
 * CErrorCode.NO_ERROR. Login resolves school, grade, term and names from the lists loaded earlier,
 * and the score and group methods work on the student list that login filled. Score changes are
 * packed into zip files of generated XML and uploaded either directly or through the upload queue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using WiLogWriter;

namespace WiDataCache
{
    /// <summary>
    /// Holds all session state in instance fields and is used through one instance per session;
    /// GetSchoolList and GetTeacherList should run before login, because login resolves names and
    /// IDs from the lists they fill.
    /// </summary>
    public class UIRequestApi
    {
        /// <summary>
        /// Base address that every request URL is built on by plain string joining.
        /// </summary>
        private string _ServerAddress;
        /// <summary>
        /// Set at login by GetSchoolID from the class tree; stays empty when the class is not found
        /// or the school list was never loaded.
        /// </summary>
        private string _SchoolID;
        /// <summary>
        /// Set by FindMatchClassID from the matched class entry and written into answer.xml as
        /// termId.
        /// </summary>
        private string _TermID;
        /// <summary>
        /// Grade fields are set as a side effect of FindMatchClassID when the class is found under
        /// a grade; otherwise they keep their previous values, or null before any match.
        /// </summary>
        private string _GradeID;
        /// <summary>
        /// The grade code, not the grade ID, is what the generated class.xml, exam.xml and
        /// answer.xml send as the grade id.
        /// </summary>
        private string _GradeCode;
        private string _GradeName;
        /// <summary>
        /// The login values are stored only after the server accepts a login, and the lazy reload
        /// methods send them again.
        /// </summary>
        private string _ClassID;
        private string _TeacherID;
        private string _TeacherName;
        private string _SubjectID;
        private string _SubjectName;
        /// <summary>
        /// Kept in clear form so that a reload can hash it again in GetStudentAndMaterial; only the
        /// hash is sent.
        /// </summary>
        private string _Password;

        /// <summary>
        /// A school, grade and class tree. GetSchoolList merges into it on every call and never
        /// clears it, and duplicate IDs are skipped at each level.
        /// </summary>
        private DCDataCollection _SchoolList;
        /// <summary>
        /// Teachers with their subjects as children. Each GetTeacherList call appends without
        /// clearing, so lookups return the first entry that matches.
        /// </summary>
        private DCDataCollection _TeacherList;
        /// <summary>
        /// Null until the first successful login, and again after ResetDataCache. Null makes the
        /// getters below try to reload, and most score and group methods refuse to run.
        /// </summary>
        private DCPupilCollection _PupilCollection;
        /// <summary>
        /// Holds only textbooks for the logged-in subject; rebuilt on every successful login.
        /// </summary>
        private DCMaterialCollection _MaterialCollection;

        /// <summary>
        /// 获取或者设置服务器地址
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return _ServerAddress;
            }
            set
            {
                // Only the stored string changes; lists already fetched from the earlier address
                // stay cached.
                if (_ServerAddress != value)
                {
                    _ServerAddress = value;
                }
            }
        }

        /// <summary>
        /// No request is made here. The address is joined directly with endpoint paths that begin
        /// with "/", so a trailing slash gives a doubled one.
        /// </summary>
        public UIRequestApi(string serverAddress)
        {
            _ServerAddress = serverAddress;
        }

        /// <summary>
        /// 保存cache数据信息
        /// </summary>
        public void SaveCacheData()
        {
            // Delegates to the static download queue. Material parsing below relies on
            // CDownLoadQueue.GetUrlLocalPath to reuse files it already knows about.
            CDownLoadQueue.SaveLocalFileUrlMap();
        }

        /// <summary>
        /// 重建本地数据存储
        /// </summary>
        public void ResetDataCache()
        {
            // Each collection is cleared before the field is nulled, so a caller still holding the
            // object from GetStudentCollection or GetMaterialCollection sees it emptied. The null
            // then forces the next getter call to ask the server again.
            if (_PupilCollection != null)
            {
                _PupilCollection.Clear();
                _PupilCollection = null;
            }

            if (_MaterialCollection != null)
            {
                _MaterialCollection.Clear();
                _MaterialCollection = null;
            }
        }

        /// <summary>
        /// 移除下载任务
        /// </summary>
        public void RemoveDownloadList()
        {
            // Called by login before new textbook downloads are queued for the new class.
            CDownLoadQueue.ClearDownloadList();
        }

        /// <summary>
        /// 清除本地数据
        /// </summary>
        public void ClearCacheData()
        {
            // Only files directly in the cache folder are deleted; subfolders and their files are
            // left in place.
            String dataCachePath = GetDataCachePath();
            if (Directory.Exists(dataCachePath) == true)
            {
                String[] filePaths = Directory.GetFiles(dataCachePath);
                foreach (String filePath in filePaths)
                {
                    try
                    {
                        // Clearing attributes first lets read-only files be deleted, since
                        // File.Delete throws on them. A failure is logged and the loop moves on to
                        // the next file.
                        File.SetAttributes(filePath, FileAttributes.Normal);
                        File.Delete(filePath);
                    }
                    catch (Exception err)
                    {
                        WriterLogs.WriteLogToTxt("UIRequestApi", "WiDataCache", "ClearCacheData", 1, err.Message, "");
                    }
                }
            }
        }

        /// <summary>
        /// 获取本地缓存目录
        /// </summary>
        /// <returns></returns>
        private String GetDataCachePath()
        {
            // Relies on BaseDirectory ending with a path separator; the same folder is used by
            // GetFileSavePath for downloads.
            return AppDomain.CurrentDomain.BaseDirectory + "DataCache";
        }

        #region 获取学校列表

        /// <summary>
        /// 获取学校班级XML
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        private String GetAttributeValue(String xmlString, String tag, String key, String value, String dest)
        {
            // Builds the XPath tag[@key='value'] and returns the named attribute of the first
            // match. For tag "List/Item", key "id", value "7" and dest "name", the query is
            // List/Item[@id='7']. Parse errors, missing nodes and missing attributes all give "".
            // Because the value is placed inside single quotes, a value that contains an
            // apostrophe breaks the query, and the swallowed exception then gives "".
            String destValue = "";
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the string
                // loads.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(xmlString);
                XmlNode xNode = xDoc.SelectSingleNode(tag + "[@" + key + "='" + value + "']");
                if (xNode != null && xNode.Attributes[dest] != null)
                {
                    destValue = xNode.Attributes[dest].Value;
                }
            }
            catch (Exception)
            {
            }

            return destValue;
        }

        /// <summary>
        /// 返回值转换为XML
        /// </summary>
        /// <param name="errorcode"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private String FormatReturnXML(String errorcode, String content = "")
        {
            // Callers load the result and read root/status, so RETURN_XML_DESC must place
            // errorcode there and content beside it.
            return String.Format(CErrorCode.RETURN_XML_DESC, errorcode, content);
        }

        /// <summary>
        /// 检查反馈数据
        /// </summary>
        /// <param name="strXml"></param>
        /// <param name="isWrite"></param>
        /// <param name="statusPath"></param>
        /// <param name="contentPath"></param>
        /// <param name="errcodePath"></param>
        /// <returns></returns>
        private String CheckResponseXML(String strXml, Boolean isWrite = true, String statusPath = "/info/header/status", String contentPath = "/info/body", String errcodePath = "/info/error/code")
        {
            // Starts as ERR_UNKNOWN so that every branch that finds nothing usable falls through
            // to that code. The server's own format is /info/header/status, /info/body and
            // /info/error/code; the other parameters allow other paths.
            String strResult = FormatReturnXML(CErrorCode.ERR_UNKNOWN, "");
            // Null or empty replies are not parsed.
            if (strXml == "" || strXml == null)
            {
                return strResult;
            }

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.LoadXml(strXml);

                // A reply that already has root/status is already in envelope form and is returned
                // unchanged.
                XmlNode xNode = xDoc.SelectSingleNode("root/status");
                if (xNode == null)
                {
                    if (xDoc.SelectSingleNode(statusPath) != null)
                    {
                        String status = xDoc.SelectSingleNode(statusPath).InnerText;
                        // The comparison ignores case, so "OK" and "ok" are both accepted.
                        if (status.ToLower() == "ok")
                        {
                            XmlNode bodyNode = xDoc.SelectSingleNode(contentPath);
                            // An ok status with no body element keeps ERR_UNKNOWN.
                            if (bodyNode != null)
                            {
                                // With isWrite false only the status code is returned and the body
                                // is dropped; PostFileToCloud uses this.
                                if (isWrite == true)
                                { strResult = FormatReturnXML(CErrorCode.NO_ERROR, bodyNode.OuterXml); }
                                else
                                { strResult = FormatReturnXML(CErrorCode.NO_ERROR, ""); }
                            }
                        }
                        else
                        {
                            XmlNode errNode = xDoc.SelectSingleNode(errcodePath);
                            if (errNode != null)
                            {
                                // Only server codes "002" and "003" are mapped. Any other code
                                // that is present keeps the starting ERR_UNKNOWN.
                                if (errNode.InnerText == "002")
                                { strResult = FormatReturnXML(CErrorCode.ERR_SERVER_PASSWORD, ""); }
                                else if (errNode.InnerText == "003")
                                { strResult = FormatReturnXML(CErrorCode.ERR_SERVER_LOGIN_PARAM, ""); }
                            }
                            else
                            {
                                strResult = FormatReturnXML(CErrorCode.ERR_UNKNOWN, "");
                            }
                        }
                    }
                    else
                    {
                        strResult = FormatReturnXML(CErrorCode.ERR_UNKNOWN, "");
                    }
                }
                else
                { strResult = strXml; }
            }
            catch (Exception err)
            {
                // Malformed server XML is logged and reported as a parse error rather than thrown.
                WriterLogs.WriteLogToTxt("CheckResponseXML", "WiDataCache", "UIRequestApi", 1, err.Message, "");
                strResult = FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION, "");
            }

            return strResult;
        }

        /// <summary>
        /// 获取学校列表
        /// </summary>
        /// <returns></returns>
        public String GetSchoolList()
        {
            // On success the raw body is replaced by the flattened SchoolList XML built from the
            // merged tree. On failure the error envelope from CheckResponseXML is returned as it
            // is.
            String strResult = "";
            String Url = _ServerAddress + "/learning/classroom/getClassRoom.so";

            // DoHttpRequest's reply is normalized first, so the LoadXml below always receives
            // either an envelope or an already-enveloped reply.
            strResult = CheckResponseXML(WiLearingApi.DoHttpRequest(Url));

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(strResult);

            XmlNode xNode = xDoc.SelectSingleNode("root/status");
            if (xNode != null && xNode.InnerText == CErrorCode.NO_ERROR)
            {
                // Created once and reused, so later calls merge new entries into existing ones by
                // ID.
                if (_SchoolList == null)
                { _SchoolList = new DCDataCollection(); }
                // The queries inside read //content/body/ClassList/Class, which means the server
                // body sits inside the envelope's content element.
                ParseClassRoomXML(_SchoolList, xDoc);
                strResult = FormatReturnXML(CErrorCode.NO_ERROR, ParseCollection2Xml(_SchoolList));
            }

            return strResult;
        }

        /// <summary>
        /// 将学校类转换成xml格式串
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private String ParseCollection2Xml(DCDataCollection collection)
        {
            // Builds nested School, Grade and Class elements with Id, Name and a code attribute,
            // where a null code becomes "". XAttribute throws on a null value, so a null ID or
            // name ends the whole build in the catch. The method then returns "", and
            // GetSchoolList still reports NO_ERROR with empty content.
            String XmlString = "";

            try
            {
                XElement xEle = new XElement("SchoolList",
                    from school in collection
                    select new XElement("School",
                        new XAttribute("Id", school.DataID),
                        new XAttribute("Name", school.ShowName),
                        new XAttribute("SchoolCode", school.DataCode == null ? "" : school.DataCode),
                        from grade in school.Children
                        select new XElement("Grade"
                            , new XAttribute("Id", grade.DataID)
                            , new XAttribute("Name", grade.ShowName)
                            , new XAttribute("GradeCode", grade.DataCode == null ? "" : grade.DataCode)
                            , from classItem in grade.Children
                              select new XElement("Class"
                                  , new XAttribute("Id", classItem.DataID)
                                  , new XAttribute("Name", classItem.ShowName)
                                  , new XAttribute("ClassCode", classItem.DataCode == null ? "" : classItem.DataCode))))
                        );
                // The result is XElement.ToString output, so it has indentation and no XML
                // declaration.
                XmlString = xEle.ToString();
            }
            catch (Exception err)
            {
                WriterLogs.WriteLogToTxt("ParseCollection2Xml", "WiDataCache", "UIRequestApi", 1, err.Message, "");
            }

            return XmlString;
        }

        /// <summary>
        /// 解析班级列表xml
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="xDoc"></param>
        private void ParseClassRoomXML(DCDataCollection dataList, XmlDocument xDoc)
        {
            // The server sends a flat list of Class elements, each carrying school, grade and
            // class attributes, and this method rebuilds a tree in three passes. The first pass
            // takes distinct schools, the second takes each school's distinct grades, and the
            // third takes each grade's distinct classes. For rows (S1,G1,C1), (S1,G1,C2) and
            // (S1,G2,C3), the tree becomes S1 → G1{C1,C2}, G2{C3}.
            if (dataList != null)
            {
                GetDataFromXmlByTag(dataList, xDoc, "schoolID", "schoolName", "schoolCode");

                for (int m = 0; m < dataList.Count; m++)
                {
                    // The school ID is put directly into the XPath predicate, so the grade pass
                    // only sees rows of that school.
                    GetDataFromXmlByTag(dataList[m].Children, xDoc, "gradeId", "gradeName", "gradeCode", "", "[@schoolID='" + dataList[m].DataID + "']");
                    for (int n = 0; n < dataList[m].Children.Count; n++)
                    {
                        // Only the class level reads termId; FindMatchClassID later copies it to
                        // _TermID.
                        GetDataFromXmlByTag(dataList[m].Children[n].Children, xDoc, "classID", "className", "classCode", "termId", "[@schoolID='" + dataList[m].DataID + "' and @gradeId='" + dataList[m].Children[n].DataID + "']");
                    }
                }
            }
        }

        /// <summary>
        /// 通过标签获取XML数据
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="xDoc"></param>
        /// <param name="idtag"></param>
        /// <param name="nametag"></param>
        /// <param name="condition"></param>
        private void GetDataFromXmlByTag(System.Collections.ObjectModel.ObservableCollection<DCDataInfo> dataList, XmlDocument xDoc, String idtag, String nametag, String codetag, String termtag = "", String condition = "")
        {
            // The condition, if any, is added as an XPath predicate to the fixed path, so an empty
            // condition scans every Class row.
            XmlNodeList nodeList = xDoc.SelectNodes("//content/body/ClassList/Class" + condition);
            foreach (XmlNode node in nodeList)
            {
                DCDataInfo dataInfo = new DCDataInfo();

                if (node.Attributes[idtag] != null)
                { dataInfo.DataID = node.Attributes[idtag].InnerText; }

                if (node.Attributes[nametag] != null)
                { dataInfo.ShowName = node.Attributes[nametag].InnerText; }

                if (node.Attributes[codetag] != null)
                { dataInfo.DataCode = node.Attributes[codetag].InnerText; }

                // termtag is empty for the school and grade passes, so TermID is set only on
                // classes.
                if (termtag != "" && node.Attributes[termtag] != null)
                { dataInfo.TermID = node.Attributes[termtag].InnerText; }

                // Rows repeat the same school and grade on every class. The first row with an ID
                // supplies its name, code and term, and later rows with that ID are ignored.
                if (CheckInCollection(dataList, dataInfo.DataID) == false)
                {
                    dataList.Add(dataInfo);
                }
            }
        }

        /// <summary>
        /// 检查班级是否存在
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="idstring"></param>
        /// <returns></returns>
        private Boolean CheckInCollection(System.Collections.ObjectModel.ObservableCollection<DCDataInfo> dataList, String idstring)
        {
            // Linear scan with ordinal string equality; a null ID matches another entry whose ID
            // is null.
            Boolean boolResult = false;

            for (int n = 0; n < dataList.Count; n++)
            {
                if (dataList[n].DataID == idstring)
                {
                    boolResult = true;
                    break;
                }
            }

            return boolResult;
        }
        #endregion

        #region 获取教师列表
        /// <summary>
        /// 获取教师列表
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        public String GetTeacherList(String classID)
        {
            // Unlike GetSchoolList, a success returns the checked envelope with the server body as
            // it came, not a rebuilt list.
            String strResult = "";
            // Only the empty string is rejected. A null classID passes this check and is joined
            // into the URL as nothing.
            if (classID == "")
            {
                return FormatReturnXML(CErrorCode.ERR_PARAMETER);
            }

            String Url = _ServerAddress + "/learning/classroom/getClassRoomTeacher.so?classID="+ classID;

            strResult = CheckResponseXML(WiLearingApi.DoHttpRequest(Url));

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(strResult);

            XmlNode xNode = xDoc.SelectSingleNode("root/status");
            if (xNode != null && xNode.InnerText == CErrorCode.NO_ERROR)
            {
                // Created once; each successful call appends that class's teachers to the same
                // list.
                if (_TeacherList == null)
                { _TeacherList = new DCDataCollection(); }

                ParseTeacherXML(_TeacherList, xDoc);
            }

            return strResult;
        }

        /// <summary>
        /// 解析教师列表XML
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="xDoc"></param>
        private void ParseTeacherXML(DCDataCollection dataList, XmlDocument xDoc)
        {
            // Each Teacher becomes one entry with its Subject elements as children. Entries are
            // added with no duplicate check, so calling for several classes can list the same
            // teacher more than once.
            if (dataList != null)
            {
                XmlNodeList nodeList = xDoc.SelectNodes("//content/body/TeacherList/Teacher");
                foreach (XmlNode tNode in nodeList)
                {
                    DCDataInfo dataInfo = new DCDataInfo();

                    if (tNode.Attributes["TeacherID"] != null)
                    { dataInfo.DataID = tNode.Attributes["TeacherID"].InnerText; }

                    if (tNode.Attributes["TeacherName"] != null)
                    { dataInfo.ShowName = tNode.Attributes["TeacherName"].InnerText; }

                    XmlNodeList childrenList = tNode.SelectNodes("SubjectList/Subject");
                    foreach (XmlNode sNode in childrenList)
                    {
                        DCDataInfo childItem = new DCDataInfo();
                        if (sNode.Attributes["SubjectID"] != null)
                        { childItem.DataID = sNode.Attributes["SubjectID"].InnerText; }

                        if (sNode.Attributes["SubjectName"] != null)
                        { childItem.ShowName = sNode.Attributes["SubjectName"].InnerText; }

                        dataInfo.Children.Add(childItem);
                    }

                    dataList.Add(dataInfo);
                }
            }
        }
        #endregion

        #region 登录
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="classID"></param>
        /// <param name="teacherID"></param>
        /// <param name="subjectID"></param>
        /// <returns></returns>
        public String login(String classID, String teacherID, String subjectID, String password)
        {
            // Empty strings are rejected here with ERR_PARAMETER. Nulls pass and are rejected in
            // GetStudentAndMaterial with ERR_SERVER_LOGIN_PARAM. The password may be empty or
            // null.
            if (classID == "" || teacherID == "" || subjectID == "")
            {
                return String.Format(CErrorCode.RETURN_XML_DESC, CErrorCode.ERR_PARAMETER, "");
            }

            // Drops queued downloads from any earlier session before this login queues its own
            // textbook files.
            RemoveDownloadList();
            return GetStudentAndMaterial(classID, teacherID, subjectID, password);
        }

        /// <summary>
        /// 获取班级学校
        /// </summary>
        /// <param name="datalist"></param>
        /// <param name="classID"></param>
        /// <returns></returns>
        private Boolean FindMatchClassID(System.Collections.ObjectModel.ObservableCollection<DCDataInfo> datalist, String classID)
        {
            // Depth-first recursive search. When a class ID matches, _TermID is taken from it. As
            // the recursion unwinds, the level whose child list held the match writes its own ID,
            // code and name into the grade fields. When GetSchoolID passes a school's grades, the
            // grade holding the class sets the grade fields. If no class matches, the fields keep
            // their old values.
            for (int m = 0; m < datalist.Count; m++)
            {
                if (datalist[m].DataID == classID)
                {
                    _TermID = datalist[m].TermID;
                    return true;
                }

                if (datalist[m].Children.Count > 0)
                {
                    if (FindMatchClassID(datalist[m].Children, classID) == true)
                    {
                        _GradeID = datalist[m].DataID;
                        _GradeCode = datalist[m].DataCode;
                        _GradeName = datalist[m].ShowName;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取班级对应的学校ID
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        private String GetSchoolID(String classID)
        {
            // Returns "" when the school list was never loaded or no school holds the class; in
            // that case FindMatchClassID has not updated grade or term either.
            String destSchool = "";
            if (_SchoolList != null)
            {
                for (int n = 0; n < _SchoolList.Count; n++)
                {
                    if (FindMatchClassID(_SchoolList[n].Children, classID) == true)
                    {
                        destSchool = _SchoolList[n].DataID;
                        break;
                    }
                }
            }
            return destSchool;
        }

        /// <summary>
        /// 检查教师ID的姓名
        /// </summary>
        /// <param name="teacherID"></param>
        /// <returns></returns>
        private String GetTeacherName(String teacherID)
        {
            // First match by ID; "" if the teacher list is empty or missing.
            String teachername = "";
            if (_TeacherList != null)
            {
                for (int n = 0; n < _TeacherList.Count; n++)
                {
                    if (_TeacherList[n].DataID == teacherID)
                    {
                        teachername = _TeacherList[n].ShowName;
                        break;
                    }
                }
            }
            return teachername;
        }

        /// <summary>
        /// 检查科目ID的名称
        /// </summary>
        /// <param name="subjectID"></param>
        /// <returns></returns>
        private string GetSubjectName(String subjectID)
        {
            // Searches the subjects of every cached teacher, not just the logged-in one, and
            // returns the first subject with that ID; "" if none.
            String subjectName = "";
            if (_TeacherList != null)
            {
                for (int n = 0; n < _TeacherList.Count; n++)
                {
                    if (_TeacherList[n].Children != null)
                    {
                        for (int m = 0; m < _TeacherList[n].Children.Count; m++)
                        {
                            if (_TeacherList[n].Children[m].DataID == subjectID)
                            {
                                return _TeacherList[n].Children[m].ShowName;
                            }
                        }
                    }
                }
            }
            return subjectName;
        }

        /// <summary>
        /// 保存登录参数
        /// </summary>
        /// <param name="classID"></param>
        /// <param name="teacherID"></param>
        /// <param name="subjectID"></param>
        private void UpdateLoginParam(String classID, String teacherID, String subjectID, String password)
        {
            // Called only after the server accepted the login. The raw IDs are stored first, and
            // the lookups then fill school, grade, term, teacher name and subject name from the
            // cached lists.
            _ClassID = classID;
            _TeacherID = teacherID;
            _SubjectID = subjectID;
            _Password = password;

            // Besides returning the school ID, this call sets _TermID and the grade fields through
            // FindMatchClassID.
            _SchoolID = GetSchoolID(_ClassID);
            _TeacherName = GetTeacherName(_TeacherID);
            _SubjectName = GetSubjectName(_SubjectID);
        }

        /// <summary>
        /// 获取学生和电子教材
        /// </summary>
        /// <param name="classID"></param>
        /// <param name="teacherID"></param>
        /// <param name="subjectID"></param>
        /// <returns></returns>
        private String GetStudentAndMaterial(String classID, String teacherID, String subjectID, String password)
        {
            // Before any login the stored fields are null, so lazy reloads from the getters stop
            // here and the collections stay null.
            if (classID == null || teacherID == null || subjectID == null)
            {
                return FormatReturnXML(CErrorCode.ERR_SERVER_LOGIN_PARAM, "");
            }

            String strResult;

            //计算密码的哈希值
            String md5Password = "";
            // The password is sent as lowercase hex MD5, 32 characters, where "x2" turns byte 0x0A
            // into "0a". A null password sends an empty Password value, while an empty string
            // sends the hash of no bytes.
            if (password != null)
            {
                System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create();
                byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
                for (int i = 0; i < data.Length; i++)
                { md5Password += data[i].ToString("x2"); }
            }

            String Url = _ServerAddress + "/learning/classroom/getStudentsAndTextBook.so?classID=" + classID + "&TeacherId=" + teacherID + "&Password=" + md5Password + "&SubjectID=" + subjectID;

            // The reply must be an envelope here; on failure the envelope from CheckResponseXML,
            // such as the password or parameter code, is what the caller gets.
            strResult = CheckResponseXML(WiLearingApi.DoHttpRequest(Url));
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(strResult);

            XmlNode xNode = xDoc.SelectSingleNode("root/status");
            // UpdateLoginParam must run before ExtractMaterialInf, because the material filter
            // compares each textbook with the new _SubjectID.
            if (xNode != null && xNode.InnerText == CErrorCode.NO_ERROR)
            {
                //获取登录参数信息
                UpdateLoginParam(classID, teacherID, subjectID, password);

                //获取学生信息
                XmlNodeList studentList = xDoc.GetElementsByTagName("Student");
                // GetElementsByTagName matches at any depth, so Student and TextBook elements are
                // found wherever the body places them.
                ExtractStudentInfo(studentList);

                //获取电子教材信息
                XmlNodeList materialList = xDoc.GetElementsByTagName("TextBook");
                ExtractMaterialInf(materialList);

                // Success returns an envelope with no content; the data is read later through the
                // getters.
                strResult = FormatReturnXML(CErrorCode.NO_ERROR, "");
            }
            return strResult;
        }

        /// <summary>
        /// 设置学生列表
        /// </summary>
        /// <param name="nodeList"></param>
        private void ExtractStudentInfo(XmlNodeList nodeList)
        {
            // The same collection object is kept and cleared rather than replaced. Each reload
            // creates new pupil objects, so any in-memory scores, score lists and groups from
            // before are discarded.
            if (_PupilCollection == null)
            { _PupilCollection = new DCPupilCollection(); }
            _PupilCollection.Clear();

            foreach (XmlNode node in nodeList)
            {
                DCPupilInfo pupilInfo = new DCPupilInfo();

                // Child elements that are missing leave the matching property at its default.
                if (node.SelectSingleNode("Account") != null)
                { pupilInfo.Account = node.SelectSingleNode("Account").InnerText; }

                if (node.SelectSingleNode("StudentName") != null)
                { pupilInfo.StudentName = node.SelectSingleNode("StudentName").InnerText; }

                if (node.SelectSingleNode("SeatNo") != null)
                { pupilInfo.SeatNo = node.SelectSingleNode("SeatNo").InnerText; }

                if (node.SelectSingleNode("UserId") != null)
                { pupilInfo.UserID = node.SelectSingleNode("UserId").InnerText; }

                _PupilCollection.Add(pupilInfo);
            }
        }
        #endregion

        #region 获取电子教材
        /// <summary>
        /// 获取文件储存路径
        /// </summary>
        /// <param name="extName"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private String GetFileSavePath(String extName = "", String fileName = "")
        {
            // Creates the cache folder on demand. With no fileName, the path is the folder plus a
            // random name plus extName. For a ".png" extension this gives something like
            // DataCache/abcd1234.xyz.png, because the random name already has its own dot and
            // extension.
            String filepath = "";
            String dataCachePath = GetDataCachePath();
            if (System.IO.Directory.Exists(dataCachePath) == false)
            {
                System.IO.Directory.CreateDirectory(dataCachePath);
            }

            if (fileName == "")
            {
                filepath = dataCachePath + "/" + GetRandomFileName() + extName;
            }
            else
            {
                filepath = dataCachePath + "/" + fileName;
            }

            return filepath;
        }

        /// <summary>
        /// 获取随机文件名
        /// </summary>
        /// <returns></returns>
        private String GetRandomFileName()
        {
            // Returns a random name of eight characters, a dot and three characters; it does not
            // create a file.
            return System.IO.Path.GetRandomFileName();
        }

        /// <summary>
        /// 获取资料信息集合
        /// </summary>
        /// <param name="nodeList"></param>
        private void ExtractMaterialInf(XmlNodeList nodeList)
        {
            // Rebuilds the material list from TextBook elements, keeping only those for the
            // logged-in subject. For the cover and each file, a URL that the download queue
            // already maps to a local path is marked Initialized. Otherwise a new random cache
            // path is assigned and a download is queued.
            if (_MaterialCollection == null)
            { _MaterialCollection = new DCMaterialCollection(); }
            _MaterialCollection.Clear();

            foreach (XmlNode node in nodeList)
            {
                // TextBooks with no SubjectID, or for another subject, are skipped entirely.
                if (node.SelectSingleNode("SubjectID") != null && node.SelectSingleNode("SubjectID").InnerText == _SubjectID)
                {
                    DCMaterialInfo materialInfo = new DCMaterialInfo();
                    if (node.SelectSingleNode("SubjectID") != null)
                    { materialInfo.SubjectID = node.SelectSingleNode("SubjectID").InnerText; }

                    if (node.SelectSingleNode("SubjectName") != null)
                    { materialInfo.SubjectName = node.SelectSingleNode("SubjectName").InnerText; }

                    if (node.SelectSingleNode("bookCode") != null)
                    { materialInfo.MaterialCode = node.SelectSingleNode("bookCode").InnerText; }

                    if (node.SelectSingleNode("bookName") != null)
                    { materialInfo.MaterialName = node.SelectSingleNode("bookName").InnerText; }

                    if (node.SelectSingleNode("coverPictureUrl") != null)
                    {
                        materialInfo.MaterialCoverUrl = node.SelectSingleNode("coverPictureUrl").InnerText;
                        String localPath = CDownLoadQueue.GetUrlLocalPath(materialInfo.MaterialCoverUrl);
                        // Null and empty both mean the URL has no known local copy.
                        if (localPath != null && localPath != "")
                        {
                            materialInfo.MaterialCoverPath = localPath;
                            materialInfo.MaterialStatus = (int)FileStatusEnum.Initialized;
                        }
                        else
                        {
                            // The extension is taken from the URL, so ".../cover.png" is saved as
                            // a random name ending in ".png". A new random path is made on each
                            // load until the queue reports the URL as known.
                            materialInfo.MaterialCoverPath = GetFileSavePath(Path.GetExtension(materialInfo.MaterialCoverUrl));
                            // The cover is queued as its own DCFileBase, which is not added to
                            // Children; its progress is therefore not in the file list, and
                            // MaterialStatus is set only when the cover was already cached.
                            CDownLoadQueue.Queue(new DCFileBase
                            {
                                FileUrl = materialInfo.MaterialCoverUrl,
                                FilePath = materialInfo.MaterialCoverPath
                            });
                        }
                    }
                    if (node.SelectSingleNode("ContentTypeCode") != null)
                    { materialInfo.MaterialType = node.SelectSingleNode("ContentTypeCode").InnerText; }

                    if (node.SelectSingleNode("ContentUrl") != null)
                    { materialInfo.MaterialContentURL = node.SelectSingleNode("ContentUrl").InnerText; }

                    // Each TextBookFile becomes a child entry. A file with no URL is still listed,
                    // but it gets no path and no download.
                    XmlNodeList fileNodeList = node.SelectNodes("TextBookFileList/TextBookFile");
                    foreach (XmlNode fileNode in fileNodeList)
                    {
                        DCFileBase fileInfo = new DCFileBase();

                        if (fileNode.SelectSingleNode("TextBookFileID") != null)
                        { fileInfo.FileID = fileNode.SelectSingleNode("TextBookFileID").InnerText; }

                        if (fileNode.SelectSingleNode("TextBookFileName") != null)
                        { fileInfo.FileName = fileNode.SelectSingleNode("TextBookFileName").InnerText; }

                        if (fileNode.SelectSingleNode("TextBookFileUrl") != null)
                        {
                            fileInfo.FileUrl = fileNode.SelectSingleNode("TextBookFileUrl").InnerText;
                            String localPath = CDownLoadQueue.GetUrlLocalPath(fileInfo.FileUrl);
                            if (localPath != null && localPath != "")
                            {
                                fileInfo.FilePath = localPath;
                                fileInfo.FileStatus = (int)FileStatusEnum.Initialized;
                            }
                            else
                            {
                                fileInfo.FilePath = GetFileSavePath(Path.GetExtension(fileInfo.FileUrl));
                                // The same object stored in Children is queued, so its status is
                                // shared with whatever the queue does to it.
                                CDownLoadQueue.Queue(fileInfo);
                            }
                        }

                        materialInfo.Children.Add(fileInfo);
                    }

                    _MaterialCollection.Add(materialInfo);
                }
            }
        }

        /// <summary>
        ///  获取学生列表
        /// </summary>
        /// <param name="?"></param>
        /// <returns></returns>
        public DCPupilCollection GetStudentCollection(Boolean isLoad = false)
        {
            // Returns the live collection. It is still null if no login has succeeded, because the
            // reload then stops at the null check in GetStudentAndMaterial. isLoad true reloads
            // and so resets in-memory scores.
            if (isLoad == true || _PupilCollection == null)
            {
                GetStudentAndMaterial(_ClassID, _TeacherID, _SubjectID, _Password);
            }
            return _PupilCollection;
        }

        /// <summary>
        /// 获取学生列表
        /// </summary>
        /// <param name="isLoad"></param>
        /// <returns></returns>
        public String GetStudentXML(Boolean isLoad = false)
        {
            // ERR_NODATA means the collection is null or serialization failed; an empty class
            // still serializes to an empty StudentList and returns NO_ERROR.
            String strXml = "";
            if (isLoad == true || _PupilCollection == null)
            {
                GetStudentAndMaterial(_ClassID, _TeacherID, _SubjectID, _Password);
            }

            strXml = StudentCollection2Xml(_PupilCollection);

            if (strXml != "")
            {
                strXml = FormatReturnXML(CErrorCode.NO_ERROR, strXml);
            }
            else
            {
                strXml = FormatReturnXML(CErrorCode.ERR_NODATA);
            }

            return strXml;
        }

        /// <summary>
        /// 将学生列表转换为XML类型
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private String StudentCollection2Xml(DCPupilCollection collection)
        {
            // Each pupil becomes a Student element with child elements; null string properties
            // become empty elements. Score and Group are written as their numeric text.
            String xmlString = "";

            try
            {
                if (collection != null)
                {
                    XElement xEle = new XElement("StudentList",
                            from pupil in collection
                            select new XElement("Student",
                                new XElement("Account", pupil.Account),
                                new XElement("Name", pupil.StudentName),
                                new XElement("SeatNo", pupil.SeatNo),
                                new XElement("UserID", pupil.UserID),
                                new XElement("Score", pupil.Score),
                                new XElement("Group", pupil.Group))
                           );
                    XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xEle);
                    xmlString = xdoc.ToString();
                }
            }
            catch (Exception err)
            {
                WriterLogs.WriteLogToTxt("StudentCollection2Xml", "WiDataCache", "UIRequestApi", 1, err.Message, "");
            }

            return xmlString;
        }

        /// <summary>
        /// 获取资料列表
        /// </summary>
        /// <returns></returns>
        public DCMaterialCollection GetMaterialCollection(Boolean isLoad = false)
        {
            // Same reload rule as GetStudentCollection; a reload also rebuilds the student list,
            // since both come from one request.
            if (isLoad == true || _MaterialCollection == null)
            {
                GetStudentAndMaterial(_ClassID, _TeacherID, _SubjectID, _Password);
            }
            return _MaterialCollection;
        }

        /// <summary>
        /// 获取资料列表
        /// </summary>
        /// <param name="isLoad"></param>
        /// <returns></returns>
        public String GetMaterialXML(Boolean isLoad = false)
        {
            // An empty MaterialList still counts as data, so ERR_NODATA appears only when the
            // collection is null or building the XML failed.
            String strXml = "";
            if (isLoad == true || _MaterialCollection == null)
            {
                GetStudentAndMaterial(_ClassID, _TeacherID, _SubjectID, _Password);
            }

            strXml = MaterialCollection2Xml(_MaterialCollection);

            if (strXml != "")
            {
                strXml = FormatReturnXML(CErrorCode.NO_ERROR, strXml);
            }
            else
            {
                strXml = FormatReturnXML(CErrorCode.ERR_NODATA);
            }
            return strXml;
        }

        /// <summary>
        /// 将储存类型转换为XML类型
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private String MaterialCollection2Xml(DCMaterialCollection collection)
        {
            // Each material lists its code, name, local cover path and files with ID, name, local
            // path and status, so callers read downloaded files from the cache paths rather than
            // the server URLs.
            String xmlString = "";

            try
            {
                if (collection != null)
                {
                    XElement xEle = new XElement("MaterialList",
                            from material in collection
                            select new XElement("Material",
                                new XElement("BookCode", material.MaterialCode),
                                new XElement("BookName", material.MaterialName),
                                new XElement("CoverPath", material.MaterialCoverPath),
                                new XElement("FileList",
                                    from file in material.Children
                                    select new XElement("File",
                                        new XElement("FileID", file.FileID),
                                        new XElement("FileName", file.FileName),
                                        new XElement("FilePath", file.FilePath),
                                        new XElement("FileStatus", file.FileStatus)
                                    )
                                )
                            )
                       );
                    xmlString = xEle.ToString();
                }
            }
            catch (Exception err)
            {
                WriterLogs.WriteLogToTxt("MaterialCollection2Xml", "WiDataCache", "UIRequestApi", 1, err.Message, "");
            }

            return xmlString;
        }
        #endregion

        /// <summary>
        /// 上传文件到云端
        /// </summary>
        /// <param name="classInfo"></param>
        /// <param name="zipPath"></param>
        /// <returns></returns>
        public String UploadFile2Cloud(String classInfo, String zipPath, Int32 type, Int32 publish = 2)
        {
            // Synchronous upload. If zipPath does not exist, the form is still posted with only
            // the text fields. The class time is local time in the form yyyy-MM-dd HH:mm:ss, and
            // the 30000 timeout replaces the longer default of PostFileToCloud.
            String Url = _ServerAddress + "/learning/classroom/activity/create.so";
            System.Collections.Specialized.NameValueCollection paramcollection = new System.Collections.Specialized.NameValueCollection();
            paramcollection.Add("type", type.ToString());
            paramcollection.Add("publish", publish.ToString());
            paramcollection.Add("classtime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            paramcollection.Add("classinfo", classInfo);

            DCPostFileCollection fileCollection = new DCPostFileCollection();
            if (System.IO.File.Exists(zipPath) == true)
            {
                DCPostFile fileItem = new DCPostFile();
                fileItem.KeyName = "classroomfile";
                fileItem.FilePath = zipPath;
                fileItem.FileType = "application/x-zip-compressed";
                fileCollection.Add(fileItem);
            }

            // Returns only a status envelope, because PostFileToCloud asks CheckResponseXML to
            // drop the body.
            return PostFileToCloud(Url, 30000, fileCollection, paramcollection);
        }

        /// <summary>
        /// 异步请求上传堂课内容
        /// </summary>
        /// <param name="classInfo"></param>
        /// <param name="zipPath"></param>
        /// <param name="type"></param>
        /// <param name="publish"></param>
        /// <returns></returns>
        public String AsyncUploadFile2Cloud(String classInfo, String sourcePath, int type, int publish = 2, Boolean delete = false)
        {
            //将上传路径压缩成ZIP文件
            String sourceZip = CompressFile2Zip(sourcePath, delete);

            //判断原件是否压缩成功
            if (sourceZip == "")
            {
                // Unlike most public methods here, this one returns a bare CErrorCode value, not
                // an envelope. NO_ERROR below only means the upload was queued.
                return CErrorCode.ERR_FILE_NOTFIND;
            }

            //设置上传路径
            String Url = _ServerAddress + "/learning/classroom/activity/create.so";
            System.Collections.Specialized.NameValueCollection paramcollection = new System.Collections.Specialized.NameValueCollection();
            paramcollection.Add("type", type.ToString());
            paramcollection.Add("publish", publish.ToString());
            paramcollection.Add("classtime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            paramcollection.Add("classinfo", classInfo);

            // The queue gets the zip path and form fields; the form is built when the call is
            // made, so classtime is the queueing time.
            CUpLoadQueue.Queue(new UploadParam
            {
                url = Url,
                fileKey = "classroomfile",
                filePath = sourceZip,
                keyCollection = paramcollection
            });
           
            return CErrorCode.NO_ERROR;
        }

        /// <summary>
        /// 将文件压缩成Zip
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="delete"></param>
        /// <returns></returns>
        private String CompressFile2Zip(String sourcePath, Boolean delete = false)
        {
            // Accepts a single file or a folder, and for a folder only its top-level files. The
            // zip is written into the source's own folder. For a folder such as C:\lesson, the
            // result is C:\lesson\ab12cd34.zip. An unknown path returns "" without logging.
            String sourceDir = "";
            String[] SourceList;
            if (System.IO.File.Exists(sourcePath))
            {
                sourceDir = Path.GetDirectoryName(sourcePath);
                SourceList = new[] { sourcePath };
            }
            else if (System.IO.Directory.Exists(sourcePath))
            {
                sourceDir = sourcePath;
                // The file list is read before the zip exists, so the new archive is not packed
                // into itself.
                SourceList = Directory.GetFiles(sourcePath);
            }
            else { return ""; }

            String zipFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".zip";
            String zipPath;
            // Avoids a doubled backslash when the folder already ends in one, such as a drive root
            // like C:\.
            if (sourceDir.LastIndexOf("\\") == (sourceDir.Length - 1))
            {
                zipPath = sourceDir + zipFileName;
            }
            else
            {
                zipPath = sourceDir + "\\" + zipFileName;
            };
            try
            {
                // Create mode fails if a file with the random name already exists, which then ends
                // in the catch and returns "".
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(zipPath, System.IO.Compression.ZipArchiveMode.Create))
                {
                    foreach (String sourceItem in SourceList)
                    {
                        archive.CreateEntryFromFile(sourceItem, Path.GetFileName(sourceItem));
                        // Sources are deleted one by one right after being added. If a later entry
                        // throws, the files already added are gone from disk and the method
                        // returns "".
                        if (delete)
                        {
                            File.SetAttributes(sourceItem, FileAttributes.Normal);
                            File.Delete(sourceItem);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriterLogs.WriteLogToTxt("CompressFile2Zip", "WiDataCache", "v1.00", 1, err.Message, "");
                zipPath = "";
            }

            return zipPath;
        }

        /// <summary>
        /// Post到云端
        /// </summary>
        /// <param name="httpURL"></param>
        /// <param name="timeOut"></param>
        /// <param name="fileList"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private String PostFileToCloud(String httpURL, int timeOut = 120000, DCPostFileCollection fileList = null, System.Collections.Specialized.NameValueCollection param = null)
        {
            // Rejects empty addresses and any scheme other than http or https before a request is
            // made.
            if (httpURL == "" || (httpURL.StartsWith(@"http://") == false && httpURL.StartsWith(@"https://") == false))
            {
                return FormatReturnXML(CErrorCode.ERR_SERVER_ADDRESS_ISNULL);
            }
            return CheckResponseXML(WiLearingApi.HttpPostData(httpURL, timeOut, fileList, param), false);
        }

        #region 学生分数

        /// <summary>
        /// 检查是否为数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int SafeParseScore(String value, int defaultvalue = 0)
        {
            // TryParse writes 0 to result on failure, so the default must be set again. "12" gives
            // 12, while "12.5", "" and "abc" give defaultvalue. Group IDs are parsed with this
            // too.
            Int32 result = defaultvalue;
            Boolean boolResult = Int32.TryParse(value, out result);
            if (boolResult == false)
            {
                result = defaultvalue;
            }

            return result;
        }

        /// <summary>
        /// 检查随堂测验ID是否已经上传
        /// </summary>
        /// <param name="scorelist"></param>
        /// <param name="signcode"></param>
        /// <returns></returns>
        private Boolean CheckSignCodeExsit(System.Collections.ObjectModel.ObservableCollection<DCScoreBase> scorelist, String signcode)
        {
            // A null score list counts as no match; the comparison is exact string equality on the
            // sign code.
            if (scorelist != null)
            {
                for (int n = 0; n < scorelist.Count; n++)
                {
                    if (scorelist[n].SignCode == signcode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 更新学生分数
        /// </summary>
        /// <param name="account"></param>
        /// <param name="score"></param>
        private void UpdateStudentScore(String account, Int32 score, String signcode = "", Int32 source = 0, String datetime = "")
        {
            // An empty datetime becomes today as yyyy-MM-dd; stored dates in this form are what
            // GetStudentScoreDetail filters on. Every change both adds to the running Score and
            // records a DCScoreBase, so the total equals the sum of the recorded entries.
            String setDateTime = datetime;
            if (setDateTime == "")
            {
                setDateTime = DateTime.Now.ToString("yyyy-MM-dd");
            }

            //为所有学生加分
            if (account == "" && source == 0)
            {
                // An empty account with source 0 gives every student the score. With two students
                // and score 2, each total rises by 2 and each gets one new entry.
                for (int m = 0; m < _PupilCollection.Count; m++)
                {
                    DCScoreBase scoreItem = new DCScoreBase();
                    scoreItem.SignCode = signcode;
                    scoreItem.Source = source;
                    scoreItem.DateTime = setDateTime;
                    scoreItem.Score = score;

                    _PupilCollection[m].Score += score;
                    _PupilCollection[m].ScoreList.Add(scoreItem);
                }
                return;
            }

            
            // Otherwise only the first student with this account is updated; an unknown account
            // changes nothing. _PupilCollection must not be null, and the public callers check
            // that.
            for (int m = 0; m < _PupilCollection.Count; m++)
            {
                if (_PupilCollection[m].Account == account)
                {
                    //防止加重复的随堂测验分数
                    if (source == 1 && CheckSignCodeExsit(_PupilCollection[m].ScoreList, signcode))
                    {
                        return;
                    }

                    DCScoreBase scoreItem = new DCScoreBase();
                    scoreItem.SignCode = signcode;
                    scoreItem.Source = source;
                    scoreItem.DateTime = setDateTime;
                    scoreItem.Score = score;

                    _PupilCollection[m].Score += score;
                    _PupilCollection[m].ScoreList.Add(scoreItem);

                    break;
                }
            }
        }

        /// <summary>
        /// 设置学生加分接口
        /// </summary>
        /// <param name="scoreXml"></param>
        /// <returns></returns>
        public String SetStudentScore(String scoreXml, String signcode = "", Int32 source = 0, String datetime = "")
        {
            // Expects ItemList/Item elements holding Account and Score. Items with no account are
            // skipped, and scores that do not parse count as 0.
            String strResult = FormatReturnXML(CErrorCode.ERR_UNKNOWN, "");
            if (_PupilCollection == null)
            {
                return FormatReturnXML(CErrorCode.ERR_NO_STUDENT);
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.LoadXml(scoreXml);
            }
            catch (Exception)
            {
                return FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION, "");
            }

            XmlNodeList itemList = xDoc.SelectNodes("ItemList/Item");
            foreach (XmlNode itemNode in itemList)
            {
                String settingAccount = "";
                Int32 settingScore = 0;
                // The date is worked out per item, but for a given call every item gets the same
                // value.
                String settingDateTime = datetime;
                if (settingDateTime == "")
                { settingDateTime = DateTime.Now.ToString("yyyy-MM-dd"); }

                if (itemNode.SelectSingleNode("Account") != null)
                { settingAccount = itemNode.SelectSingleNode("Account").InnerText; }

                if (itemNode.SelectSingleNode("Score") != null)
                { settingScore = SafeParseScore(itemNode.SelectSingleNode("Score").InnerText); }

                if (settingAccount != "")
                {
                    UpdateStudentScore(settingAccount, settingScore, signcode, source, settingDateTime);
                }
            }

            // The same XML is also packed and queued for upload. The result of that call is not
            // checked, so NO_ERROR is returned even if packing failed.
            AsyncUploadScore2Cloud(scoreXml);

            return FormatReturnXML(CErrorCode.NO_ERROR);
        }

        /// <summary>
        /// 日期格式转换
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        private String SafeParseDateTime(String dateString)
        {
            // Normalizes any parsable date to yyyy-MM-dd, dropping a time part. Text that does not
            // parse becomes today. Parsing uses the current culture.
            String destdate = DateTime.Now.ToString("yyyy-MM-dd");
            DateTime tmpdate;
            Boolean isSuccess = DateTime.TryParse(dateString, out tmpdate);
            if (isSuccess)
            {
                destdate = tmpdate.ToString("yyyy-MM-dd");
            }
            return destdate;
        }

        /// <summary>
        /// 从excel文件中导入学生随堂测验结果数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public String ImportStudentScore(String filePath, String vclassName = "", String vsubjectName = "")
        {

            // Reads the spreadsheet through CExcelHelper, which returns the rows and also the
            // option, date, class name and subject name through ref parameters. Column 1 is used
            // as the account, column 2 as the name and column 3 as the score.
            if (_PupilCollection == null)
            {
                return FormatReturnXML(CErrorCode.ERR_NO_STUDENT);
            }

            Int32 returnValue = 0;
            String option = "";
            String takeDate = "";
            String className = "";
            String subjectName = "";
            DataTable importData = CExcelHelper.ImportExcelFile(filePath, ref returnValue, ref option, ref takeDate, ref className, ref subjectName);

            // Any code other than the three failure codes is treated as success.
            switch (returnValue)
            {
                case CErrorCode.IFAILED:
                    return FormatReturnXML(CErrorCode.ERR_FAILED);                
                case CErrorCode.INOTFIND:
                    return FormatReturnXML(CErrorCode.ERR_FILE_NOTFIND);             
                case CErrorCode.IEXCEPTION:
                    return FormatReturnXML(CErrorCode.ERR_FILE_EXCEPTION);
                default:
                    //日期格式转换
                    takeDate = SafeParseDateTime(takeDate);

                    // The class and subject checks apply only when the caller passes a name to
                    // compare; an empty argument skips the check.
                    if(vclassName!="" && vclassName!=className)
                    {
                        return FormatReturnXML(CErrorCode.ERR_CLASS_NOMATE);//班级不符合
                    }
                    if(vsubjectName!="" && vsubjectName!=subjectName)
                    {
                        return FormatReturnXML(CErrorCode.ERR_SUBJECT_NOMATE);//科目不符合
                    }

                    for (int n = 0; n < importData.Rows.Count;n++ )
                    {
                        String account = importData.Rows[n][1].ToString();
                        Int32 score = SafeParseScore(importData.Rows[n][3].ToString());
                        // Rows go in as source 1 with the option as the sign code, which is how
                        // UpdateStudentScore blocks repeated imports for the same student.
                        UpdateStudentScore(account, score, option, 1, takeDate);
                    }

                    // Every row is uploaded, including accounts not found in the current class.
                    UploadImportScore(importData);

                    return FormatReturnXML(CErrorCode.NO_ERROR);
                    
            }
        }

        /// <summary>
        /// 将导入数据上传云端
        /// </summary>
        /// <param name="importData"></param>
        private void UploadImportScore(DataTable importData)
        {
            // Builds ItemList text by hand. Account and name are escaped for XML, and the score
            // goes through the same parsing as the local update. A row ("a1", "Ann", "5") gives
            // <Item><Account>a1</Account><Name>Ann</Name><Score>5</Score></Item>.
            String strFormat = "<Item><Account>{0}</Account><Name>{1}</Name><Score>{2}</Score></Item>";
            String ItemList = "<ItemList>";

            for (int n = 0; n < importData.Rows.Count; n++)
            {
                ItemList += String.Format(strFormat, System.Security.SecurityElement.Escape(importData.Rows[n][1].ToString()), System.Security.SecurityElement.Escape(importData.Rows[n][2].ToString()), SafeParseScore(importData.Rows[n][3].ToString()));
            }

            ItemList += "</ItemList>";
            // The upload result is ignored here, matching SetStudentScore.
            AsyncUploadScore2Cloud(ItemList);
        }

        /// <summary>
        /// 学生随堂测验结果导出到excel文件
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="className"></param>
        /// <param name="subjectName"></param>
        /// <returns></returns>
        public Int32 ExportStudentScore(String savePath, String className = "", String subjectName = "",
            String codeLabel = "", String dateLabel = "", String classLabel = "", String subjectLabel = "", String indexLabel = "", String stuNoLabel = "", String nameLabel = "", String scoreLabel = "")
        {
            // Returns CErrorCode integer values, not an envelope. The student collection is passed
            // as it is, even when it is null, and exceptions become IEXCEPTION.
            Int32 result = CErrorCode.IFAILED;
            try
            {
                result = CExcelHelper.ExportExcelFile(savePath, _PupilCollection, className, subjectName, codeLabel, dateLabel, classLabel, subjectLabel, indexLabel, stuNoLabel, nameLabel, scoreLabel);

            }
            catch (Exception err)
            {
                WriterLogs.WriteLogToTxt("ExportStudentScore", "WiDataCache", "WiLearningApi", 1, err.Message, "");
                result = CErrorCode.IEXCEPTION;
            }

            return result;
        }

        /// <summary>
        /// 获取学生指定日期的分数详情
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="Date"></param>
        /// <returns></returns>
        public String GetStudentScoreDetail(String Account , String Date)
        {
            // Produces one ScoreList for each student with this account, listing quiz type (the
            // Source value) and score. An empty Date returns every entry; otherwise the date must
            // equal the stored yyyy-MM-dd text exactly. With no student list the result is "", not
            // an envelope.
            String strXml = "";

            try
            {
                if (_PupilCollection != null)
                {
                    XElement xEle = new XElement("root",
                            from pupil in _PupilCollection
                            where pupil.Account == Account
                            select new XElement("ScoreList",
                                from score in pupil.ScoreList
                                where Date == "" || score.DateTime == Date
                                select new XElement("item",
                                    new XElement("quizType", score.Source),
                                    new XElement("score", score.Score))
                           ));
                    strXml = FormatReturnXML(CErrorCode.NO_ERROR,xEle.ToString());
                }
            }
            catch (Exception err)
            {
                strXml = FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION);
                WriterLogs.WriteLogToTxt("GetStudentScoreDetail", "WiDataCache", "UIRequestApi", 1, err.Message, "");
            }

            return strXml;
        }

        /// <summary>
        /// 更新学生分组
        /// </summary>
        /// <param name="account"></param>
        /// <param name="Group"></param>
        private void UpdateStudentGroup(String account, Int32 Group)
        {
            // Only the first student with the account is changed; unknown accounts are ignored.
            for (int m = 0; m < _PupilCollection.Count; m++)
            {
                if (_PupilCollection[m].Account == account)
                {
                    _PupilCollection[m].Group = Group;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置学生分组并返回结果
        /// </summary>
        /// <param name="groupXml"></param>
        /// <returns></returns>
        public String SetStudentGroup(String groupXml)
        {
            // Takes one Group element as the document root, with a GroupID and any number of
            // Account children. For
            // <Group><GroupID>2</GroupID><Account>a1</Account><Account>a2</Account></Group>,
            // students a1 and a2 get group 2.
            if (_PupilCollection == null)
            {
                return FormatReturnXML(CErrorCode.ERR_NO_STUDENT);
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.LoadXml(groupXml);
            }
            catch (Exception)
            {
                // A parse failure returns the bare code, not an envelope as the other failure
                // paths do.
                return CErrorCode.ERR_XML_PARSE_EXCEPTION;
            }

            // A path relative to the document node matches only the root element, so at most one
            // group is applied per call.
            XmlNodeList groupList = xDoc.SelectNodes("Group");
            foreach (XmlNode groupNode in groupList)
            {
                Int32 settingGroup = 0;
                if (groupNode.SelectSingleNode("GroupID") != null)
                { settingGroup = SafeParseScore(groupNode.SelectSingleNode("GroupID").InnerText); }

                XmlNodeList accountList = groupNode.SelectNodes("Account");
                foreach (XmlNode item in accountList)
                {
                    UpdateStudentGroup(item.InnerText, settingGroup);
                }
            }
            return FormatReturnXML(CErrorCode.NO_ERROR);
        }
        #endregion

        /// <summary>
        /// 返回分组之后的分组列表
        /// </summary>
        /// <returns></returns>
        public String GetStudentByGroup()
        {
            // Lists the distinct Group values in order of first appearance, each with its
            // students. Students never placed in a group share the default value and come out as
            // one group. With no student list the result is "".
            String strXml = "";

            try
            {
                if (_PupilCollection != null)
                {
                    XElement xEle = new XElement("root",
                            from g in _PupilCollection.Select(pupil => pupil.Group).Distinct()
                            select new XElement("GroupList",
                                new XElement("id",g),
                                new XElement("StudentList",
                                    from pupil in _PupilCollection
                                    where pupil.Group == g
                                    select new XElement("Student",
                                        new XElement("Account",pupil.Account),
                                        new XElement("StudentName", pupil.StudentName),
                                        new XElement("Score", pupil.Score),
                                        new XElement("SeatNo", pupil.SeatNo))
                                )
                           ));
                    strXml = FormatReturnXML(CErrorCode.NO_ERROR, xEle.ToString());
                }
            }
            catch (Exception err)
            {
                strXml = FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION);
                WriterLogs.WriteLogToTxt("GetStudentByGroup", "WiDataCache", "UIRequestApi", 1, err.Message, "");
            }

            return strXml;
        }

        #region 组织上传数据的xml
        /// <summary>
        /// 获取上传数据的目录
        /// </summary>
        /// <returns></returns>
        private String GetUploadTempPath()
        {
            // Created on demand next to the application; the zip files for score uploads are built
            // here.
            String installpath = AppDomain.CurrentDomain.BaseDirectory + "Upload";
            if (Directory.Exists(installpath) == false)
            {
                Directory.CreateDirectory(installpath);
            }

            return installpath;
        }

        /// <summary>
        /// 创建对应于当前堂课的class.xml二进制
        /// </summary>
        /// <param name="stuXml"></param>
        /// <returns></returns>
        private XDocument CreateClassXml(XElement stuXml)
        {
            // The eight session fields must all be set, which requires a successful login with the
            // school list loaded. Otherwise an empty XDocument with no root is returned. Each Item
            // in stuXml must have an Account element; if one lacks it, the element lookup throws
            // and the caller's catch turns the whole zip into "".
            XDocument xDoc = new XDocument(); 
            if (_SchoolID != null && _TeacherID != null && _TeacherName != null && _SubjectID != null && _SubjectName != null && _GradeCode != null && _GradeName != null && _ClassID != null)
            {
            XElement xEle = new XElement("ClassInfo",
                    new XElement("school", new XAttribute("id", _SchoolID)),
                    new XElement("teacher", new XAttribute("account", _TeacherID), new XAttribute("userName", _TeacherName)), 
                    new XElement("course", new XAttribute("id", _SubjectID), new XAttribute("name", _SubjectName)),
                    new XElement("grade", new XAttribute("id", _GradeCode), new XAttribute("name", _GradeName)),
                    new XElement("groupList", 
                        new XElement("group", 
                            new XAttribute("id", _ClassID),
                            from item in stuXml.Elements("Item")
                            select new XElement("student",
                                new XAttribute("account", item.Element("Account").Value),
                                new XAttribute("UserName", item.Element("Name") == null || item.Element("Name").Value == null ? "" : item.Element("Name").Value)
                            ))));
             xDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xEle);
            }
            return xDoc;
        }

        /// <summary>
        /// 创建对应于当前堂课的exam.xml二进制
        /// </summary>
        /// <param name="examXml"></param>
        /// <returns></returns>
        private XDocument CreateExamXml(String examXml = "")
        {
            // A fixed template of one exam, one kind, one question type and two questions scored
            // 100 and 1. Only the subject name, subject ID and grade code change with the session.
            // A null subject name or ID makes XAttribute throw, which GetExamZipFileName catches.
            XElement xEle = new XElement("exam",
                        new XAttribute("description", ""),
                        new XAttribute("answerCostTime", "0"),
                        new XAttribute("score", "100"),
                        new XAttribute("materialVersionName", ""),
                        new XAttribute("materialVersionId", "VER132"),
                        new XAttribute("examType", "3"),//随堂测试
                        new XAttribute("subjectName", _SubjectName),
                        new XAttribute("subjectId", _SubjectID),
                        new XAttribute("gradeId", _GradeCode),
                        new XAttribute("examName", "随堂测验附加分"),
                        new XAttribute("examId", ""),
                        new XElement("examKind",
                            new XAttribute("description", ""),
                            new XAttribute("score", "100"),
                            new XAttribute("kindNo", "1"),
                            new XElement("examQuestionType",
                                new XAttribute("description", "附加分"),
                                new XAttribute("score", "100"),
                                new XAttribute("questionTypeNo", "1"),
                                new XElement("examQuestion",
                                    new XAttribute("score", "100"),
                                    new XAttribute("questionId", ""),
                                    new XAttribute("questionOrder", "1"),
                                    new XAttribute("questionNo", "1"),
                                    new XAttribute("examQuestionId", ""),
                                    new XElement("question",
                                        new XAttribute("description", ""),
                                        new XAttribute("score", "100"),
                                        new XAttribute("estimateTime", ""),
                                        new XAttribute("diagnose", ""),
                                        new XAttribute("listen", ""),
                                        new XAttribute("answer", ""),
                                        new XAttribute("answerContent", ""),
                                        new XAttribute("questionContentNoHtml", ""),
                                        new XAttribute("questionContent", "总分"),
                                        new XAttribute("avgScore", ""),
                                        new XAttribute("stepScore", ""),
                                        new XAttribute("questionDifficulty", "3"),
                                        new XAttribute("questionTypeName", ""),
                                        new XAttribute("questionTypeId", "05"),
                                        new XAttribute("questionType", "05")
                                    )
                                ),
                                new XElement("examQuestion",
                                    new XAttribute("score", "1"),
                                    new XAttribute("questionId", ""),
                                    new XAttribute("questionOrder", "2"),
                                    new XAttribute("questionNo", "2"),
                                    new XAttribute("examQuestionId", ""),
                                    new XElement("question",
                                        new XAttribute("description", ""),
                                        new XAttribute("score", "1"),
                                        new XAttribute("estimateTime", ""),
                                        new XAttribute("diagnose", ""),
                                        new XAttribute("listen", ""),
                                        new XAttribute("answer", ""),
                                        new XAttribute("answerContent", ""),
                                        new XAttribute("questionContentNoHtml", ""),
                                        new XAttribute("questionContent", "附加分"),
                                        new XAttribute("avgScore", ""),
                                        new XAttribute("stepScore", ""),
                                        new XAttribute("questionDifficulty", "3"),
                                        new XAttribute("questionTypeName", ""),
                                        new XAttribute("questionTypeId", "05"),
                                        new XAttribute("questionType", "05")
                                        )
                                    )
                                )
                            )
                    );
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xEle);
            return xDoc;
        }

        /// <summary>
        /// 创建对应于当前堂课的answer.xml二进制
        /// </summary>
        /// <param name="stuXml"></param>
        /// <returns></returns>
        private XDocument CreateAnswerXml(XElement stuXml)
        {
            // A header with school, grade code, term and class, then one testUser for each Item.
            // Each Item's Score becomes both the user score and the score of the single answer to
            // question 1. Any null header field, or an Item missing Account or Score, throws
            // inside GetAnswerZipFileName and gives "".
            XElement xEle = new XElement("testUserList",
                new XElement("examinfo", 
                    new XAttribute("schoolId", _SchoolID),
                    new XAttribute("gradeId", _GradeCode),
                    new XAttribute("termId", _TermID),
                    new XAttribute("classId", _ClassID)),
                        from item in stuXml.Elements("Item")
                        select new XElement("testUser",
                            new XAttribute("endAnswerTime", ""),
                            new XAttribute("startAnswerTime", ""),
                            new XAttribute("teacherNote", ""),
                            new XAttribute("userScore", item.Element("Score").Value),
                            new XAttribute("userName", item.Element("Name") == null || item.Element("Name").Value == null ? "" : item.Element("Name").Value),
                            new XAttribute("account", item.Element("Account").Value),
                            new XElement("userAnswerList",
                                new XElement("userAnswer",
                                    new XAttribute("teacherNote", ""),
                                    new XAttribute("answerScore", item.Element("Score").Value),
                                    new XAttribute("answerStatus", "0"),
                                    new XAttribute("answerCostTime", "10"),
                                    new XAttribute("userAnswer", ""),
                                    new XAttribute("questionNo", "1"),
                                    new XAttribute("parentNo", "1")
                                )
                            ))
                        );
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xEle);
            return xDoc;
        }

        /// <summary>
        /// 保存UTF8无BOM编码的XML
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="xml"></param>
        private void SaveXmlWithFormatUTF8NotBom(String savePath, XDocument xml)
        {
            // UTF8Encoding(false) writes no byte-order mark; the file is overwritten, and a line
            // break is added after the document.
            using (StreamWriter stream = new StreamWriter(savePath, false, new UTF8Encoding(false)))
            {
                xml.Save(stream);
                stream.WriteLine();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath"></param>
        private void DeleteFileInPath(String filePath)
        {
            // Errors are ignored, so a temp file that cannot be deleted is simply left in the
            // upload folder.
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 获取Exam的压缩包
        /// </summary>
        /// <param name="studentXml"></param>
        /// <returns></returns>
        private String GetExamZipFileName(XElement studentXml)
        {
            // Writes exam.xml and class.xml to random temp names, packs them under those fixed
            // entry names, and deletes the temp files. Any exception returns "", which the upload
            // methods treat as a failure to build the files; temp files written before the failure
            // stay behind.
            String filename = "";

            //获取上传文件临时目录
            String installpath = GetUploadTempPath() + "\\";

            //创建随机文件名，防止冲突
            String examStr = Path.GetRandomFileName();
            String classStr = Path.GetRandomFileName();

            try
            {
                //创建exam.xml和class.xml
                String examPath = installpath + examStr+ ".xml";
                String classPath = installpath + classStr + ".xml";
                // Removing the random extension gives a name like ab12cd34.zip.
                String ZipFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".zip";
                String ZipFilePath = installpath + ZipFileName;

                //保存为UTF-8 无BOM的xml文件
                SaveXmlWithFormatUTF8NotBom(examPath,CreateExamXml());
                SaveXmlWithFormatUTF8NotBom(classPath,CreateClassXml(studentXml));

                //创建ZIP文件
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(ZipFilePath, System.IO.Compression.ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(examPath, "exam.xml");
                    archive.CreateEntryFromFile(classPath, "class.xml");
                }

                //删除xml文件
                DeleteFileInPath(examPath);
                DeleteFileInPath(classPath);

                filename = ZipFilePath;
            }
            catch (Exception) 
            {
            }

            return filename;
        }

        /// <summary>
        /// 获取Answer的压缩包
        /// </summary>
        /// <param name="studentXml"></param>
        /// <returns></returns>
        private String GetAnswerZipFileName(XElement studentXml)
        {
            // Same pattern as GetExamZipFileName but with a single answer.xml entry. It reads the
            // same Item elements, so both zips describe the same students.
            String filename = "";

            //获取上传文件临时目录
            String installpath = GetUploadTempPath() + "\\";

            //创建随机文件名，防止冲突
            String answerStr = Path.GetRandomFileName();

            try
            {
                //创建answer.xml
                String answerPath = installpath + answerStr + ".xml";
                String ZipFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".zip";
                String ZipFilePath = installpath + ZipFileName;
                
                //保存为UTF-8 无BOM的xml文件
                SaveXmlWithFormatUTF8NotBom(answerPath, CreateAnswerXml(studentXml));
                

                //创建ZIP文件
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(ZipFilePath, System.IO.Compression.ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(answerPath, "answer.xml");
                }

                //删除xml文件
                DeleteFileInPath(answerPath);

                filename = ZipFilePath;
            }
            catch (Exception) 
            {
            }

            return filename;
        }

        /// <summary>
        /// 将学生分数上传到云平台
        /// </summary>
        /// <param name="scoreXml">
        /// <root>
        /// <Item>
        /// <Account></Account>
        /// <Name></Name>
        /// <Score></Score>
        /// </Item>
        /// <Item>
        /// <Account></Account>
        /// <Name></Name>
        /// <Score></Score>
        /// </Item>
        /// </root>
        /// </param>
        /// <returns></returns>
        public String UploadStudentScore(String scoreXml)
        {
            // Synchronous two-step upload that returns bare codes. The exam zip goes first. Only
            // if it succeeds is the exam zip deleted and a value taken from the reply's content to
            // fill activityId, and the answer zip is uploaded after that. Any failed step returns
            // ERR_FAILED. The score XML is read through its root element, whatever that element is
            // named.
            XDocument sourcedoc;
            try
            {
                sourcedoc = XDocument.Parse(scoreXml);
            }
            catch (Exception)
            {
                return FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION);
            }

            //获取导出文件所在目录
            String examPath = GetExamZipFileName(sourcedoc.Root);
            // Both zips are built before anything is sent, so a missing session field stops the
            // upload early.
            String answerPath = GetAnswerZipFileName(sourcedoc.Root);

            //判断是否成功创建上传文件
            if (examPath == "" || answerPath == "")
            {
                return CErrorCode.ERR_FILE_NOTFIND;//"生成上传文件失败";
            }

            //获取服务器地址
            String examUrl = _ServerAddress + "/paperservice/cloudservice/paper/importExam.so";

            System.Collections.Specialized.NameValueCollection parammetercollection = new System.Collections.Specialized.NameValueCollection();
            parammetercollection.Add("examType", "2");//随堂测验
            UploadParam examParam = new UploadParam();
            examParam.url = examUrl;
            examParam.fileKey = "exam";
            examParam.filePath = examPath;
            examParam.keyCollection = parammetercollection;

            String answerUrl = _ServerAddress + "/assessmentservice/cloudservice/assessmentservice/importDorvoRaAnswerXml.so";
            System.Collections.Specialized.NameValueCollection answerparammetercollection = new System.Collections.Specialized.NameValueCollection();
            // A placeholder key; it is filled from the exam reply before the answer upload.
            answerparammetercollection.Add("activityId", "");
            UploadParam answerParam = new UploadParam();
            answerParam.url = answerUrl;
            answerParam.fileKey = "Answer";
            answerParam.filePath = answerPath;
            answerParam.keyCollection = answerparammetercollection;

            //上传Exam.zip
            String strResult = WiLearingApi.UpLoadFile(examParam.url, examParam.fileKey, examParam.filePath, examParam.keyCollection, null);
            XDocument xDoc = XDocument.Parse(strResult);
            XElement statusEle = xDoc.Element("root").Element("status");
            if (statusEle != null && statusEle.Value == CErrorCode.NO_ERROR)
            {              
                //删除已经创建的exam.zip文件
                if (System.IO.File.Exists(examParam.filePath))
                {
                    System.IO.File.Delete(examParam.filePath);
                }

                //创建堂课
                XElement contentEle = xDoc.Element("root").Element("content");
                // CUpLoadQueue.GetUploadResultValue pulls the value from the exam reply's content
                // element.
                answerParam.keyCollection["activityId"] = CUpLoadQueue.GetUploadResultValue(contentEle);

                //上传answer
                strResult = WiLearingApi.UpLoadFile(answerParam.url, answerParam.fileKey, answerParam.filePath, answerParam.keyCollection, null);

                xDoc = XDocument.Parse(strResult);
                XElement answerEle = xDoc.Element("root").Element("status");
                if (answerEle != null && answerEle.Value == CErrorCode.NO_ERROR)
                {
                    return CErrorCode.NO_ERROR;
                }
            }

            return CErrorCode.ERR_FAILED;
        }

        /// <summary>
        /// 将学生分数上传到云平台
        /// </summary>
        /// <param name="scoreXml">
        /// <root>
        /// <Item>
        /// <Account></Account>
        /// <Name></Name>
        /// <Score></Score>
        /// </Item>
        /// <Item>
        /// <Account></Account>
        /// <Name></Name>
        /// <Score></Score>
        /// </Item>
        /// </root>
        /// </param>
        /// <returns></returns>
        public String AsyncUploadScore2Cloud(String scoreXml)
        {
            // Builds the same two zips as UploadStudentScore but sends nothing itself. The answer
            // upload is linked as nextParam of the exam upload, and only the exam upload is
            // queued. NO_ERROR means queued, not sent.
            XDocument sourcedoc;
            try
            {
                sourcedoc = XDocument.Parse(scoreXml);
            }
            catch (Exception)
            {
                return FormatReturnXML(CErrorCode.ERR_XML_PARSE_EXCEPTION);
            }

            //获取导出文件所在目录
            String examPath = GetExamZipFileName(sourcedoc.Root);
            String answerPath = GetAnswerZipFileName(sourcedoc.Root);

            //判断是否成功创建上传文件
            if (examPath == "" || answerPath == "")
            {
                return CErrorCode.ERR_FILE_NOTFIND;//"生成上传文件失败";
            }

            //获取服务器地址
            String examUrl = _ServerAddress + "/paperservice/cloudservice/paper/importExam.so";

            System.Collections.Specialized.NameValueCollection parammetercollection = new System.Collections.Specialized.NameValueCollection();
            parammetercollection.Add("examType", "2");//随堂测验
            UploadParam examParam = new UploadParam();
            examParam.url = examUrl;
            examParam.fileKey = "exam";
            examParam.filePath = examPath;
            examParam.keyCollection = parammetercollection;

            String answerUrl = _ServerAddress + "/assessmentservice/cloudservice/assessmentservice/importDorvoRaAnswerXml.so";
            System.Collections.Specialized.NameValueCollection answerparammetercollection = new System.Collections.Specialized.NameValueCollection();
            // activityId starts empty here; the synchronous version fills this key from the exam
            // reply before uploading the answer.
            answerparammetercollection.Add("activityId", "");
            UploadParam answerParam = new UploadParam();
            answerParam.url = answerUrl;
            answerParam.fileKey = "Answer";
            answerParam.filePath = answerPath;
            answerParam.keyCollection = answerparammetercollection;
            // The link carries the answer upload along with the exam upload in a single queue
            // entry.
            examParam.nextParam = answerParam;

            //异步上传文件
            CUpLoadQueue.Queue(examParam);
            return CErrorCode.NO_ERROR;
        }
 

        #endregion
    }
}
