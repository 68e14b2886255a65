using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using SchoolServer;
using WiDataCache;
using Xunit;

namespace WiDataCache.Tests
{
    /// <summary>The jobs of UIRequestApi, in the order LanvaTo's CDataProvider calls them, against the school server stand-in.</summary>
    public class UIRequestApiTests
    {
        internal static readonly Server server = new Server();

        internal static string Status(string reply)
        {
            return XElement.Parse(reply).Element("status").Value;
        }

        private static UIRequestApi LogIn(string subjectID = "MATH", string password = "123456")
        {
            // Login is only called after the school and teacher lists have been fetched; the stub
            // accepts it only if the Password sent is the MD5 hex of the teacher's stored
            // password.
            UIRequestApi api = new UIRequestApi(server.Address);
            api.GetSchoolList();
            api.GetTeacherList("C701");
            Assert.Equal("0", Status(api.login("C701", "T01", subjectID, password)));
            return api;
        }

        internal static void WaitFor(Func<bool> done)
        {
            // At most 100 checks 100 ms apart, about ten seconds; the final assert calls done once
            // more, so a success that comes late still passes.
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        private static string ZipEntry(byte[] zip, string name)
        {
            // Reads one entry as text; an upload that is not a zip or lacks the entry makes this
            // throw, so callers filter on FileField first.
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
            using (StreamReader reader = new StreamReader(archive.GetEntry(name).Open()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void GetSchoolList_GivesSchoolsGradesAndClasses()
        {
            // The stub sends a flat ClassList with the school and grade repeated on every class;
            // the test expects them regrouped into one School holding Grade and Class elements.
            XElement reply = XElement.Parse(new UIRequestApi(server.Address).GetSchoolList());

            Assert.Equal("0", reply.Element("status").Value);
            XElement school = reply.Descendants("School").Single();
            Assert.Equal("SCH1", (string)school.Attribute("Id"));
            Assert.Equal("100001", (string)school.Attribute("SchoolCode"));
            Assert.Equal(new[] { "C701", "C702" }, school.Elements("Grade").First(g => (string)g.Attribute("Id") == "G7").Elements("Class").Select(c => (string)c.Attribute("Id")));
            Assert.Equal("0801", (string)school.Descendants("Class").Single(c => (string)c.Attribute("Id") == "C801").Attribute("ClassCode"));
        }

        [Fact]
        public void GetTeacherList_GivesTheClassTeachersAndSubjects()
        {
            XElement reply = XElement.Parse(new UIRequestApi(server.Address).GetTeacherList("C701"));

            Assert.Equal("0", reply.Element("status").Value);
            XElement teacher = reply.Descendants("Teacher").First();
            Assert.Equal("T01", (string)teacher.Attribute("TeacherID"));
            Assert.Equal(new[] { "MATH", "PHYS" }, teacher.Descendants("Subject").Select(s => (string)s.Attribute("SubjectID")));
            Assert.Equal(2, reply.Descendants("Teacher").Count());
        }

        [Fact]
        public void Login_LoadsRosterAndTextbooks()
        {
            UIRequestApi api = LogIn();

            Assert.Equal(new[] { "张三", "李四", "王五" }, api.GetStudentCollection().Select(p => p.StudentName));
            Assert.Equal("U0702", api.GetStudentCollection()[1].UserID);
            // The stub returns only the textbooks of the signed-in subject, here a single MATH
            // book with one file.
            DCMaterialInfo book = api.GetMaterialCollection().Single();
            Assert.Equal("B-MATH-7", book.MaterialCode);
            Assert.Equal("F1", book.Children.Single().FileID);
        }

        [Fact]
        public void Login_Refused()
        {
            UIRequestApi api = new UIRequestApi(server.Address);
            api.GetSchoolList();
            api.GetTeacherList("C701");

            // Each refusal has its own code: the stub's fail 002 for a wrong password is expected
            // as 10006, and its 003 for a subject the teacher does not teach as 10004; an empty
            // teacher ID is expected as 20000.
            Assert.Equal("10006", Status(api.login("C701", "T01", "MATH", "wrong")));
            Assert.Equal("10004", Status(api.login("C701", "T01", "CHN", "123456")));
            Assert.Equal("20000", Status(api.login("C701", "", "MATH", "123456")));
        }

        [Fact]
        public void Reload_ReplacesRosterAndTextbooks()
        {
            UIRequestApi api = LogIn();
            // Reloading and signing in again must replace the roster and textbooks; appending
            // would give 6 students and 2 books.
            api.GetStudentXML(true);
            Assert.Equal("0", Status(api.login("C701", "T01", "MATH", "123456")));

            Assert.Equal(3, api.GetStudentCollection(true).Count);
            Assert.Single(api.GetMaterialCollection());
        }

        [Fact]
        public void SubjectItem_NamesTheChangedProperty()
        {
            DCSubjectInfo item = new DCSubjectInfo();
            List<string> names = new List<string>();
            // Names are collected in the order the events fire.
            item.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            item.TeacherID = "T01";
            item.TeacherName = "张老师";

            Assert.Equal(new[] { "TeacherID", "TeacherName" }, names);
        }

        [Fact]
        public void TextbookFile_IsDownloadedIntoTheCache()
        {
            DCFileBase file = LogIn().GetMaterialCollection().Single().Children.Single();

            // Initialized is the state a finished download reaches; the expected text has LF line
            // ends, so the bytes must be saved exactly as served.
            WaitFor(() => file.FileStatus == (int)FileStatusEnum.Initialized);
            Assert.Equal("第一章 有理数\n1.1 正数和负数\n", File.ReadAllText(file.FilePath));
        }

        [Fact]
        public void TextbookFile_MissingOnTheServerEndsInError()
        {
            // The PHYS textbook names a file missing on the server, which the stub answers with
            // 404, so the file must end in Error rather than stay pending.
            DCFileBase file = LogIn("PHYS").GetMaterialCollection().Single().Children.Single();

            WaitFor(() => file.FileStatus == (int)FileStatusEnum.Error);
        }

        [Fact]
        public void ScoreChange_UploadsExamThenAnswerForItsActivity()
        {
            UIRequestApi api = LogIn();

            // The score goes into the second student at once; the exam and answer are uploaded in
            // the background.
            Assert.Equal("0", Status(api.SetStudentScore("<ItemList><Item><Account>s0702</Account><Score>7</Score></Item></ItemList>")));

            Assert.Equal(7, api.GetStudentCollection()[1].Score);
            // The attribute text must match exactly, including order and the empty userName.
            Func<Upload> answer = () => server.Uploads.FirstOrDefault(u => u.FileField == "Answer" && ZipEntry(u.File, "answer.xml").Contains("userScore=\"7\" userName=\"\" account=\"s0702\""));
            WaitFor(() => answer() != null);
            // The stub accepts an answer only for an activity id given to an importExam.so upload,
            // so finding the answer proves the exam went first; that exam must be the only one
            // with this id.
            Upload exam = server.Uploads.Single(u => u.ActivityId == answer().ActivityId && u.FileField == "exam");
            Assert.Contains("subjectName=\"数学\"", ZipEntry(exam.File, "exam.xml"));
            Assert.Contains("<group id=\"C701\">", ZipEntry(exam.File, "class.xml"));
        }

        [Fact]
        public void ClassRecord_IsUploadedWithItsClassInfo()
        {
            string folder = Path.Combine(Path.GetTempPath(), "widatacache-" + Guid.NewGuid().ToString("N"));
            string record = Path.Combine(Directory.CreateDirectory(folder).FullName, "record.ink");
            File.WriteAllText(record, "strokes");
            string classInfo = "<ClassInfo><school id=\"100001\" /></ClassInfo>";

            // The call returns a bare 0, not XML, once the record is queued; the upload itself
            // happens later.
            Assert.Equal("0", LogIn().AsyncUploadFile2Cloud(classInfo, record, 1));

            Func<Upload> upload = () => server.Uploads.FirstOrDefault(u => u.FileField == "classroomfile" && ZipEntry(u.File, "record.ink") == "strokes");
            WaitFor(() => upload() != null);
            Assert.Equal(classInfo, upload().Fields["classinfo"]);
            Assert.Equal("1", upload().Fields["type"]);
            // classtime is read as local time and must fall within the last five minutes.
            Assert.InRange(DateTime.Parse(upload().Fields["classtime"]), DateTime.Now.AddMinutes(-5), DateTime.Now);
        }

        [Fact]
        public void ClassRecord_UnreadableFileIsNotQueued()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "widatacache-" + Guid.NewGuid().ToString("N"))).FullName;
            string record = Path.Combine(folder, "record.ink");
            File.WriteAllText(record, "strokes");

            // The only file in the folder is held with FileShare.None, so it cannot be read and
            // the call is expected to return 30000.
            using (new FileStream(record, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Equal("30000", LogIn().AsyncUploadFile2Cloud("<ClassInfo />", folder, 1));
        }

        [Fact]
        public void ScoreAndGroup_BeforeLoginGive30002()
        {
            UIRequestApi api = new UIRequestApi(server.Address);

            // Before any login, both calls are expected to answer 30002.
            Assert.Equal("30002", Status(api.SetStudentScore("<ItemList><Item><Account>s0701</Account><Score>1</Score></Item></ItemList>")));
            Assert.Equal("30002", Status(api.SetStudentGroup("<Group><GroupID>1</GroupID><Account>s0701</Account></Group>")));
        }

        [Fact]
        public void ScoreDetail_ListsTheScoresOfThatDate()
        {
            UIRequestApi api = LogIn();
            // Two scores for one student on two dates; the detail for the first date must list
            // exactly one item, the 3, so the 4 of the next day is left out.
            api.SetStudentScore("<ItemList><Item><Account>s0703</Account><Score>3</Score></Item></ItemList>", "", 0, "2026-03-02");
            api.SetStudentScore("<ItemList><Item><Account>s0703</Account><Score>4</Score></Item></ItemList>", "", 0, "2026-03-03");

            XElement detail = XElement.Parse(api.GetStudentScoreDetail("s0703", "2026-03-02"));

            Assert.Equal("3", detail.Descendants("item").Single().Element("score").Value);
            Assert.Equal("0", detail.Descendants("item").Single().Element("quizType").Value);
        }

        [Fact]
        public void Grouping_ListsStudentsByGroup()
        {
            UIRequestApi api = LogIn();

            // Each call sets one group; the listing keeps the accounts in the order they were
            // given.
            Assert.Equal("0", Status(api.SetStudentGroup("<Group><GroupID>1</GroupID><Account>s0701</Account><Account>s0703</Account></Group>")));
            api.SetStudentGroup("<Group><GroupID>2</GroupID><Account>s0702</Account></Group>");

            XElement groups = XElement.Parse(api.GetStudentByGroup());
            Assert.Equal(new[] { "s0701", "s0703" }, groups.Descendants("GroupList").Single(g => g.Element("id").Value == "1").Descendants("Account").Select(a => a.Value));
            Assert.Equal("s0702", groups.Descendants("GroupList").Single(g => g.Element("id").Value == "2").Descendants("Account").Single().Value);
        }

        [Fact]
        public void ExportStudentScore_WritesTheSheet()
        {
            UIRequestApi api = LogIn();
            api.SetStudentScore("<ItemList><Item><Account>s0701</Account><Score>9</Score></Item></ItemList>");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");

            // Needs Excel installed, as the sheet is read back through its COM interop. The last
            // four header arguments fill row 3, one per column, with column 5 empty; row 4 holds
            // the first student, with sequence number and score read back as text.
            Assert.Equal(1, api.ExportStudentScore(path, "七年级1班", "数学", "编号", "日期", "班级", "科目", "序号", "学号", "姓名", "分数"));

            Microsoft.Office.Interop.Excel.Worksheet sheet = new Microsoft.Office.Interop.Excel.Application().Workbooks.Open(path).Worksheets[1];
            Assert.Equal("七年级1班", sheet.Cells[2, 3].Text);
            Assert.Equal(new object[] { "序号", "学号", "姓名", "分数", null }, Enumerable.Range(1, 5).Select(c => sheet.Cells[3, c].Value2));
            Assert.Equal(new object[] { "1", "s0701", "张三", "9", null }, Enumerable.Range(1, 5).Select(c => sheet.Cells[4, c].Value2));
        }

        [Fact]
        public void ServerDown_Gives10003()
        {
            UIRequestApi api = new UIRequestApi("http://127.0.0.1:9");

            // Nothing is expected to listen on this loopback port, so both the list call and the
            // login should answer 10003.
            Assert.Equal("10003", Status(api.GetSchoolList()));
            Assert.Equal("10003", Status(api.login("C701", "T01", "MATH", "123456")));
        }

        [Fact]
        public void MalformedReply_Gives10005()
        {
            // An address that leads to a plain file: every request gets its text back.
            UIRequestApi api = new UIRequestApi(server.Address + "/files/math7-ch1.txt?");

            // The file text is not the XML these calls expect, so each is expected to answer
            // 10005.
            Assert.Equal("10005", Status(api.GetSchoolList()));
            Assert.Equal("10005", Status(api.GetTeacherList("C701")));
        }
    }
}
