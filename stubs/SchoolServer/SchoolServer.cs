// Stand-in for the school server that WiDataCache talks to (the real one can't be had here), written from what
// WiLearingApi and UIRequestApi send and parse. It loads schools, classes, teachers, students and textbooks from
// SchoolData/school.xml, serves the files that data names, and keeps the uploads it receives (Uploads, and the
// files in SchoolData/received). Standalone: SchoolServer.exe [port] [data file], at http://127.0.0.1:<port>.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace SchoolServer
{
    /// <summary>One multipart POST as received.</summary>
    public class Upload
    {
        public string Path;
        public NameValueCollection Fields = new NameValueCollection();
        public string FileField;
        public string FileName;
        public byte[] File;
        /// <summary>The activity id given to this upload, or the one an answer was sent for.</summary>
        public string ActivityId;
    }

    public class Server : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly HttpListener listener = new HttpListener();
        private readonly XElement data;
        private readonly string dataDir;
        private int lastActivity;

        public string Address { get; }
        public ConcurrentQueue<Upload> Uploads { get; } = new ConcurrentQueue<Upload>();

        public Server(int port = 0, string dataFile = null)
        {
            dataFile = Path.GetFullPath(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SchoolData", "school.xml"));
            data = XElement.Load(dataFile);
            dataDir = Path.GetDirectoryName(dataFile);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 8090, args.Length > 1 ? args[1] : null);
            Console.WriteLine("School server stand-in at " + server.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                int status = 200;
                byte[] body;
                try { body = Answer(context.Request, ref status); }
                catch (Exception ex) { status = 500; body = Encoding.UTF8.GetBytes(ex.Message); }
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerRequest request, ref int status)
        {
            string path = request.Url.AbsolutePath;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            NameValueCollection q = request.QueryString;
            XElement reply;
            if (request.HttpMethod == "POST")
                reply = Receive(request, name);
            else if (path == "/")
                return Encoding.UTF8.GetBytes("school server stand-in");
            else if (name == "getClassRoom.so")
                reply = Ok(new XElement("ClassList", data.Descendants("Class").Select(c => new XElement("Class",
                    Attr("schoolID", c.Parent.Parent, "id"), Attr("schoolName", c.Parent.Parent, "name"), Attr("schoolCode", c.Parent.Parent, "code"),
                    Attr("gradeId", c.Parent, "id"), Attr("gradeName", c.Parent, "name"), Attr("gradeCode", c.Parent, "code"),
                    Attr("classID", c, "id"), Attr("className", c, "name"), Attr("classCode", c, "code"), Attr("termId", c, "term")))));
            else if (name == "getClassRoomTeacher.so")
                reply = Teachers(q["classID"]);
            else if (name == "getStudentsAndTextBook.so")
                reply = StudentsAndTextBooks(q["classID"], q["TeacherId"], q["SubjectID"], q["Password"]);
            else if (data.Descendants().Attributes().Any(a => a.Value == path.TrimStart('/')) && File.Exists(Path.Combine(dataDir, path.TrimStart('/'))))
                return File.ReadAllBytes(Path.Combine(dataDir, path.TrimStart('/')));
            else
                reply = null;
            if (reply == null)
            {
                status = 404;
                return new byte[0];
            }
            return Encoding.UTF8.GetBytes(reply.ToString());
        }

        private static XAttribute Attr(string name, XElement from, string attribute)
        {
            return new XAttribute(name, (string)from.Attribute(attribute));
        }

        private static XElement Ok(params XElement[] body)
        {
            return new XElement("info", new XElement("header", new XElement("status", "ok")), new XElement("body", body));
        }

        // 002: wrong password; 003: the class, teacher, subject or activity is not known.
        private static XElement Fail(string code)
        {
            return new XElement("info", new XElement("header", new XElement("status", "fail")), new XElement("error", new XElement("code", code)));
        }

        private XElement Class(string classID)
        {
            return data.Descendants("Class").FirstOrDefault(c => (string)c.Attribute("id") == classID);
        }

        private XElement Teachers(string classID)
        {
            XElement cls = Class(classID);
            if (cls == null)
                return Fail("003");
            return Ok(new XElement("TeacherList", cls.Elements("Teacher").Select(t => new XElement("Teacher",
                Attr("TeacherID", t, "id"), Attr("TeacherName", t, "name"),
                new XElement("SubjectList", t.Elements("Subject").Select(s => new XElement("Subject", Attr("SubjectID", s, "id"), Attr("SubjectName", s, "name"))))))));
        }

        private XElement StudentsAndTextBooks(string classID, string teacherID, string subjectID, string md5Password)
        {
            XElement cls = Class(classID);
            XElement teacher = cls?.Elements("Teacher").FirstOrDefault(t => (string)t.Attribute("id") == teacherID);
            XElement subject = teacher?.Elements("Subject").FirstOrDefault(s => (string)s.Attribute("id") == subjectID);
            if (subject == null)
                return Fail("003");
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes((string)teacher.Attribute("password")));
            if (!string.Equals(string.Concat(hash.Select(b => b.ToString("x2"))), md5Password, StringComparison.OrdinalIgnoreCase))
                return Fail("002");
            return Ok(new XElement("StudentList", cls.Elements("Student").Select(s => new XElement("Student",
                    new XElement("Account", (string)s.Attribute("account")), new XElement("StudentName", (string)s.Attribute("name")),
                    new XElement("SeatNo", (string)s.Attribute("seat")), new XElement("UserId", (string)s.Attribute("userId"))))),
                new XElement("TextBookList", data.Elements("TextBook").Where(b => (string)b.Attribute("subject") == subjectID).Select(b => new XElement("TextBook",
                    new XElement("SubjectID", subjectID), new XElement("SubjectName", (string)subject.Attribute("name")),
                    new XElement("bookCode", (string)b.Attribute("code")), new XElement("bookName", (string)b.Attribute("name")),
                    new XElement("coverPictureUrl", Address + "/" + (string)b.Attribute("cover")),
                    new XElement("ContentTypeCode", (string)b.Attribute("type")), new XElement("ContentUrl", Address + "/" + (string)b.Attribute("content")),
                    new XElement("TextBookFileList", b.Elements("File").Select(f => new XElement("TextBookFile",
                        new XElement("TextBookFileID", (string)f.Attribute("id")), new XElement("TextBookFileName", (string)f.Attribute("name")),
                        new XElement("TextBookFileUrl", Address + "/" + (string)f.Attribute("path")))))))));
        }

        // create.so and importExam.so start an activity and answer its id; an answer must name a known activity.
        private XElement Receive(HttpListenerRequest request, string name)
        {
            Upload upload = new Upload { Path = request.Url.AbsolutePath };
            MemoryStream raw = new MemoryStream();
            request.InputStream.CopyTo(raw);
            string boundary = "--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9);
            foreach (string part in Latin1.GetString(raw.ToArray()).Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0)
                    continue;
                string head = part.Substring(0, split), content = part.Substring(split + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                string field = Regex.Match(head, "; name=\"([^\"]*)\"").Groups[1].Value;
                Match file = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (file.Success)
                {
                    upload.FileField = field;
                    upload.FileName = Path.GetFileName(Encoding.UTF8.GetString(Latin1.GetBytes(file.Groups[1].Value)).Replace('\\', '/'));
                    upload.File = Latin1.GetBytes(content);
                }
                else
                    upload.Fields[field] = Encoding.UTF8.GetString(Latin1.GetBytes(content)).TrimEnd('\r', '\n');
            }

            XElement reply;
            if (name == "importDorvoRaAnswerXml.so")
            {
                upload.ActivityId = upload.Fields["activityId"] ?? request.QueryString["activityId"];
                if (!Uploads.Any(u => u.ActivityId == upload.ActivityId && u.Path.EndsWith("/importExam.so")))
                    return Fail("003");
                reply = Ok();
            }
            else if (name == "create.so" || name == "importExam.so")
            {
                upload.ActivityId = (++lastActivity).ToString();
                reply = Ok(new XElement("activity", new XAttribute("id", upload.ActivityId)));
            }
            else
                return null;
            Uploads.Enqueue(upload);
            if (upload.File != null)
            {
                string received = Directory.CreateDirectory(Path.Combine(dataDir, "received")).FullName;
                File.WriteAllBytes(Path.Combine(received, Uploads.Count + "-" + upload.FileName), upload.File);
            }
            Console.WriteLine("{0} {1} {2}", upload.Path, upload.FileName, string.Join(" ", upload.Fields.AllKeys.Select(k => k + "=" + upload.Fields[k])));
            return reply;
        }
    }
}
