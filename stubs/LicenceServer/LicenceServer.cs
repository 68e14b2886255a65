// Stand-in for the licence server that WiRegister (CRegister) calls: the SerialService SOAP 1.1
// calls (document/literal, namespace http://tempuri.org/) at {address}/services/serialservice.asmx.
// It always refuses: GetServerPassphrase gives the public half of an RSA key generated at start,
// RemoteRegisterApp answers empty and RemoteUnregisterApp answers false.
// Standalone: LicenceServer.exe [port] (default 8731) listens on http://127.0.0.1:port/.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public class SerialServiceStub
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string publicKey;

        public SerialServiceStub(int port)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                publicKey = rsa.ToXmlString(false);
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return; // stopped
                    }
                    Answer(context);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                reader.ReadToEnd();
            }
            // SOAPAction is "http://tempuri.org/<operation>".
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            string result;
            if (context.Request.Url.AbsolutePath.ToLowerInvariant() != "/services/serialservice.asmx")
                result = null;
            else if (operation == "GetServerPassphrase")
                result = SecurityElement.Escape(publicKey);
            else if (operation == "RemoteRegisterApp")
                result = "";
            else if (operation == "RemoteUnregisterApp")
                result = "false";
            else
                result = null;

            HttpListenerResponse response = context.Response;
            if (result == null)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + operation + "Response xmlns=\"http://tempuri.org/\">"
                + "<" + operation + "Result>" + result + "</" + operation + "Result>"
                + "</" + operation + "Response></soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            SerialServiceStub server = new SerialServiceStub(port);
            server.Start();
            Console.WriteLine("Licence server stand-in (always refuses) on http://127.0.0.1:" + port + "/services/serialservice.asmx");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
