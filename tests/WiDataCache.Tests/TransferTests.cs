using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SchoolServer;
using WiDataCache;
using Xunit;
using static WiDataCache.Tests.UIRequestApiTests;

namespace WiDataCache.Tests
{
    /// <summary>The download and upload queues and the transfers of WiLearingApi, against the school server stand-in.</summary>
    public class TransferTests
    {
        // Its own server, so that these uploads are not among those UIRequestApiTests looks through.
        private static readonly Server server = new Server();

        // The program creates the cache folder at sign-in, before anything is queued; the download
        // worker saves its URL map there.
        public TransferTests()
        {
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "DataCache");
        }

        private static string TempFile(string name, string text)
        {
            // A new GUID-named folder per file lets names such as queued.zip repeat across tests
            // and still reach the server unchanged.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        // WiLearingApi is internal to WiDataCache.
        private static object Api(string method, params object[] args)
        {
            // Whatever the method throws comes back wrapped in TargetInvocationException.
            return typeof(CDownLoadQueue).Assembly.GetType("WiDataCache.WiLearingApi").GetMethod(method).Invoke(null, args);
        }

        [Fact]
        public void DownloadQueue_GoesOnAfterARelativeUrl()
        {
            // This relative URL cannot be fetched; the test passes only if the worker still
            // finishes the full URL queued after it.
            DCFileBase relative = new DCFileBase { FileUrl = "files/math7-ch1.txt", FilePath = Path.GetTempFileName() };
            DCFileBase file = new DCFileBase { FileUrl = server.Address + "/files/math7-ch1.txt", FilePath = Path.GetTempFileName() };

            CDownLoadQueue.Queue(relative);
            CDownLoadQueue.Queue(file);

            WaitFor(() => file.FileStatus == (int)FileStatusEnum.Initialized);
        }

        [Fact]
        public void UploadQueue_GoesOnAfterARelativeUrl()
        {
            string zip = TempFile("queued.zip", "record");
            NameValueCollection keys = new NameValueCollection { { "type", "1" } };

            // The same holds for uploads: only the second entry can reach the server, and it must
            // not be held up by the first.
            CUpLoadQueue.Queue(new UploadParam { url = "learning/classroom/activity/create.so", fileKey = "classroomfile", filePath = zip, keyCollection = keys });
            CUpLoadQueue.Queue(new UploadParam { url = server.Address + "/learning/classroom/activity/create.so", fileKey = "classroomfile", filePath = zip, keyCollection = keys });

            WaitFor(() => server.Uploads.Any(u => u.FileName == "queued.zip"));
        }

        [Fact]
        public void UrlMap_EntryWithoutUrlIsSaved()
        {
            // The entry has no url attribute; it is loaded through the private ParseXmlToList and
            // saved again, and the test passes as long as neither call throws.
            string map = TempFile("datacache.db", "<root><File filepath=\"\" /></root>");
            typeof(CDownLoadQueue).GetMethod("ParseXmlToList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { map });

            CDownLoadQueue.SaveLocalFileUrlMap();
        }

        [Fact]
        public void HttpPostData_FilesWithoutKeysArriveWhole()
        {
            DCPostFileCollection files = new DCPostFileCollection
            {
                new DCPostFile { KeyName = "first", FilePath = TempFile("first.txt", "one\r\n"), FileType = "text/plain" },
                new DCPostFile { KeyName = "second", FilePath = TempFile("second.txt", "two\r\n"), FileType = "text/plain" }
            };

            Assert.Equal("ok", XElement.Parse((string)Api("HttpPostData", server.Address + "/learning/classroom/activity/create.so", 30000, files, null)).Descendants("status").Single().Value);

            // The stub strips one CRLF before each boundary, so the trailing CRLF of second.txt
            // survives only if the client puts its own line break between the file bytes and the
            // boundary. The stub keeps only the last file part of a post, which is why second.txt
            // is the one checked.
            Assert.Equal("two\r\n", Encoding.ASCII.GetString(server.Uploads.Single(u => u.FileName == "second.txt").File));
        }

        [Fact]
        public void UpLoadFile_ServerDownGives10003AndReleasesTheFile()
        {
            string zip = TempFile("exam.zip", "exam");

            // Nothing is expected to listen on this loopback port, so the upload cannot connect.
            Assert.Equal("10003", Status((string)Api("UpLoadFile", "http://127.0.0.1:9/paper/importExam.so", "exam", zip, new NameValueCollection { { "examType", "2" } }, null)));

            // An exclusive open throws IOException while UpLoadFile still holds the zip.
            new FileStream(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void DownLoadFile_DroppedConnectionReleasesTheFile()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Serves one request: it promises 100 bytes, sends only the 10 of first part, then
            // resets the connection.
            new Thread(() =>
            {
                using (Socket client = listener.AcceptSocket())
                {
                    client.Receive(new byte[4096]);
                    client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\nfirst part"));
                    Thread.Sleep(300);
                    // Closing with no linger resets the connection mid-body.
                    client.LingerState = new LingerOption(true, 0);
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            string path = Path.GetTempFileName();

            try
            {
                // Whether the reset surfaces as an exception is left open; only the file handle is
                // checked afterwards.
                Api("DownLoadFile", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/files/a.txt", path, null, null);
            }
            catch (TargetInvocationException)
            {
            }

            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }
    }
}
