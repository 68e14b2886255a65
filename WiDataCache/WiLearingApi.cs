/*
 * Static helpers that talk to an HTTP server and report results as status XML strings built by
 * CreatErrorDesc from CErrorCode values. DoHttpRequest fetches a URL and returns the parsed XML,
 * and HttpPostData posts files and fields as multipart/form-data and returns the raw reply.
 * UpLoadFile streams a single file with progress callbacks and passes the reply through
 * CheckResponseXML, which maps the server's status and error nodes to CErrorCode descriptions.
 * DownLoadFile saves a response body to disk and reports progress. Both upload methods put the
 * form fields in the query string through GetHttpParamUrl as well as in the body; caught
 * exceptions are logged through WriterLogs and turned into error descriptions instead of being
 * rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using WiLogWriter;

namespace WiDataCache
{
    /// <summary>
    /// Holds no fields, so every method is a static, stateless call that shares nothing between
    /// calls.
    /// </summary>
    class WiLearingApi
    {
        /*****************************************************httpApi定义*****************************************************/

        /// <summary>
        /// 生成状态描述的xml字符串
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private static string CreatErrorDesc(string errorCode, string content = "")
        {
            // The content is put into the template as it is, without escaping, so callers pass XML
            // fragments such as a node's OuterXml to nest them in the result.
            return string.Format(CErrorCode.RETURN_XML_DESC, errorCode,content);
        }
        /// <summary>
        /// 验证 URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool IsURL(string url)
        {
            // IsMatch succeeds when any part of the input matches, because the pattern has no
            // anchors, so text before or after a URL does not stop the check.
            Regex r = new Regex(@"(?<url>http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?)");
            return r.IsMatch(url);
        }

        private static bool CheckUrlValid(string httpurl)
        {
            if (httpurl != null && httpurl != "" && IsURL(httpurl) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 发起http访问
        /// </summary>
        /// <param name="strHttpUrl"></param>
        /// <returns>返回一个Xml字符串</returns>
        public static string DoHttpRequest(string strHttpUrl)
        {
            string strContent;
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading the reply does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;

            // An invalid URL throws here, before the try block, so that exception reaches the
            // caller instead of becoming an error description.
            Uri objUrl = new Uri(strHttpUrl);
            System.Net.HttpWebRequest httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(objUrl);
            httpRequest.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            httpRequest.UserAgent = @"Mozilla/5.0 (Windows NT 5.2; rv:6.0.2) Gecko/20100101 Firefox/6.0.2";
            httpRequest.Headers.Add("Accept-Language", "zh-cn,zh;q=0.5");
            httpRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            // Only gzip is decompressed automatically, although the Accept-Encoding header also
            // offers deflate.
            httpRequest.AutomaticDecompression = System.Net.DecompressionMethods.GZip;
            httpRequest.Headers.Add("Accept-Charset", "GB2312,utf-8;q=0.7,*;q=0.7");
            httpRequest.KeepAlive = false;
            // A timeout of -1 means the request waits without limit for the server.
            httpRequest.Timeout = -1;

            System.Net.HttpWebResponse httpResponse = null;
            try
            {
                httpResponse = (System.Net.HttpWebResponse)httpRequest.GetResponse();
                System.IO.Stream stm = httpResponse.GetResponseStream();
                // Loading the reply into an XmlDocument checks that it is well-formed XML; the
                // returned string is the re-serialized OuterXml, not the raw bytes.
                xmlDoc.Load(stm);
                strContent = xmlDoc.OuterXml;
            }
            catch (System.Net.WebException e)
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
                WriterLogs.WriteLogToTxt("DoHttpRequest", "WiDataCache", "WiLearningApi", 1, e.Message);
                // Network and HTTP status failures both end up here and are returned as the same
                // HTTP exception code; other exception types are not caught and reach the caller.
                strContent = CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
            }
            catch (XmlException e)
            {
                // A reply that arrives but is not valid XML gives the parse error code instead.
                WriterLogs.WriteLogToTxt("DoHttpRequest", "WiDataCache", "WiLearningApi", 1, e.Message);
                strContent = CreatErrorDesc(CErrorCode.ERR_XML_PARSE_EXCEPTION, "");
            }
            finally
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
            }
            return strContent;
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeOut"></param>
        /// <param name="fileList"></param>
        /// <returns></returns>
        public static string HttpPostData(string url, int timeOut, DCPostFileCollection fileList, NameValueCollection strKeyDict)
        {
            string strHtml;
            MemoryStream stream = new MemoryStream();

            // The fields go into the query string here and are written again as form parts below,
            // so the server receives them in both places.
            Uri objUrl = new Uri(GetHttpParamUrl(url, strKeyDict));
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(objUrl);

            // The boundary comes from the clock's tick count in hex, so it differs between calls;
            // it only has to stay out of the file bytes and field values.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");//分隔符
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] boundarybytesend = System.Text.Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");

            webrequest.Method = "POST";
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            // Each file becomes one part: the boundary line, a header with the field name, file
            // name and content type, the raw file bytes, then CRLF. With no files, only the key
            // fields and the closing boundary are sent.
            if (fileList != null && fileList.Count > 0)
            {
                for (int i = 0; i < fileList.Count; i++)
                {
                    string formdataTemplate = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", fileList[i].KeyName, Path.GetFileName(fileList[i].FilePath), fileList[i].FileType);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formdataTemplate);
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    stream.Write(formitembytes, 0, formitembytes.Length);

                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    // A file that is missing or cannot be read throws here, outside any try block,
                    // so the exception reaches the caller.
                    FileStream fileStream = new FileStream(fileList[i].FilePath, FileMode.Open, FileAccess.Read);
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        stream.Write(buffer, 0, bytesRead);
                    }
                    fileStream.Close();
                    stream.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
                }
            }

            // Every file part and every key field ends with CRLF, so each following boundary,
            // the closing one included, starts on a line of its own.
            string stringKeyHeader = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
            if (strKeyDict != null)
            {
                foreach (byte[] formitembytes in from string key in strKeyDict.Keys
                                                 select string.Format(stringKeyHeader, key, strKeyDict[key])
                                                     into keyStrData select Encoding.UTF8.GetBytes(keyStrData))
                {
                    stream.Write(formitembytes, 0, formitembytes.Length);
                }
            }
            //写入文件头分隔符  
            stream.Write(boundarybytesend, 0, boundarybytesend.Length);
            //写入HTTP请求报文长度，此参数必须
            webrequest.ContentLength = stream.Length;
            //写入请求数据  
            Stream requeststream = webrequest.GetRequestStream();
            // The whole body is built in memory first so that ContentLength is known before any
            // byte is sent; it is then copied from the start of the buffer into the request
            // stream.
            stream.Position = 0;
            byte[] bodyBytes = new byte[stream.Length];
            stream.Read(bodyBytes, 0, bodyBytes.Length);
            stream.Close();
            requeststream.Write(bodyBytes, 0, bodyBytes.Length);
            requeststream.Close();

            try
            {
                //获取响应信息
                HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse();
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                {
                    // The reply is decoded as UTF-8 whatever charset the server declares, and it
                    // is returned as it is, without going through CheckResponseXML.
                    strHtml = sr.ReadToEnd();
                }
                //关闭
                stream.Close();
                response.Close();
                webrequest.Abort();
                return strHtml;
            }
            catch (Exception e)
            {
                // Any failure while getting or reading the reply is logged and returned as the
                // HTTP exception code.
                stream.Close();
                WriterLogs.WriteLogToTxt("HttpPostData", "WiDataCache", "WiLearningApi", 1, e.Message);
                return CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
            }
        }

        /// <summary>
        /// Builds url?k1=v1&amp;k2=v2 from the collection in key order, with each value URL-encoded
        /// and the keys as they are. A null or empty collection gives back the URL unchanged.
        /// </summary>
        private static string GetHttpParamUrl(string url, NameValueCollection strKeys)
        {
            string strKeyParam = "";
            if (strKeys != null)
            {
                foreach (string strKeyParamTemp in from string key in strKeys.Keys
                                                   select string.Format("{0}={1}", key, Uri.EscapeDataString(strKeys[key] ?? "")))
                {
                    if (strKeyParam != "")
                    {
                        strKeyParam += "&";
                    }
                    strKeyParam += strKeyParamTemp;
                }
            }

            string httpUrl = url;
            if (strKeyParam != "")
            {
                httpUrl = url + "?" + strKeyParam;
            }
            return httpUrl;
        }

        /// <summary>
        /// 对返回的xml的数据检查
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        public static string CheckResponseXML(string strXml, string statusPath = "/info/header/status", string contentPath = "/info/body", string errcodePath = "/info/error/code")
        {
            // The result starts as the unknown-error code, so any branch below that sets nothing
            // returns that code.
            string strOutPut = CreatErrorDesc(CErrorCode.ERR_UNKNOWN, "");
            if (strXml == "" || strXml == null)
            {
                return strOutPut;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(strXml);
                // When a root/status node exists, none of the branches below run and the
                // unknown-error code is returned.
                XmlNode oSta = xmlDoc.SelectSingleNode("root/status");
                if (oSta == null)
                {
                    if (xmlDoc.SelectSingleNode(statusPath) != null)
                    {
                        string sta = xmlDoc.SelectSingleNode(statusPath).InnerText;
                        // The status is compared case-insensitively. For example,
                        // <info><header><status>OK</status></header><body>x</body></info> gives
                        // NO_ERROR with "<body>x</body>" nested as the content.
                        if (sta.ToLower() == "ok")
                        {
                            XmlNode conNode = xmlDoc.SelectSingleNode(contentPath);
                            if (conNode != null)
                            {
                                strOutPut = CreatErrorDesc(CErrorCode.NO_ERROR, conNode.OuterXml);
                            }
                            else
                            {
                                strOutPut = CreatErrorDesc(CErrorCode.NO_ERROR, "");
                            }
                        }
                        else
                        {
                            XmlNode errNode = xmlDoc.SelectSingleNode(errcodePath);
                            if (errNode != null)
                            {
                                // Only error codes "002" and "003" are mapped. Any other code
                                // leaves the unknown-error result set at the start.
                                if (errNode.InnerText == "002")
                                {
                                    //需要删除资源的情况
                                    strOutPut = CreatErrorDesc(CErrorCode.ERR_SERVER_PASSWORD, "");
                                }
                                //用户验证不通过的情况
                                else if (errNode.InnerText == "003")
                                {
                                    strOutPut = CreatErrorDesc(CErrorCode.ERR_SERVER_LOGIN_PARAM, "");
                                }
                            }
                            else
                            {
                                strOutPut = CreatErrorDesc(CErrorCode.ERR_UNKNOWN, "");
                            }
                        }
                    }
                    else
                    {
                        strOutPut = CreatErrorDesc(CErrorCode.ERR_UNKNOWN, "");
                    }
                }
            }
            catch (Exception e)
            {
                WriterLogs.WriteLogToTxt("CheckResponseXML", "WiDataCache", "WiLearningApi", 1, e.Message);
                // Malformed XML, as well as any other exception from the lookups, gives the parse
                // error code.
                strOutPut = CreatErrorDesc(CErrorCode.ERR_XML_PARSE_EXCEPTION, "");
            }
            return strOutPut;
        }
        /*****************************************************httpApi定义*****************************************************/

        /*****************************************************上传下载文件API定义*****************************************************/
        /// <summary>
        /// 实现HTTP文件上传
        /// </summary>
        /// <param name="url">文件上传的URL</param>
        /// <param name="fileKey">后台对应的字段</param>
        /// <param name="filePath">要上传文件的本地路径</param>
        /// <param name="strKeys">要上传的字符字段</param>
        /// <param name="callBack">文件上传回调</param>
        /// <returns></returns>
        public static string UpLoadFile(string url, string fileKey, string filePath, NameValueCollection strKeys, LoadingCallBack callBack = null)
        {
            string strHtml;
            MemoryStream stream = new MemoryStream();

            // As in HttpPostData, the fields go into the query string and into the body.
            Uri objUrl = new Uri(GetHttpParamUrl(url, strKeys));
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(objUrl);

            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");//分隔符
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] boundarybytesend = System.Text.Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");

            webrequest.Method = "POST";
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            // Without write buffering, ContentLength has to be known before GetRequestStream is
            // called, which is why the total below is worked out first.
            webrequest.AllowWriteStreamBuffering = false;
            webrequest.KeepAlive = false;
            webrequest.Timeout = -1;

            //写入字段  
            string stringKeyHeader = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
            if (strKeys != null)
            {
                foreach (byte[] formitembytes in from string key in strKeys.Keys
                                                 select string.Format(stringKeyHeader, key, strKeys[key])
                                                     into keyStrData select Encoding.UTF8.GetBytes(keyStrData))
                {
                    stream.Write(formitembytes, 0, formitembytes.Length);
                }
            }

            //写入文件  
            string fileKeyHeader = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", fileKey, Path.GetFileName(filePath));
            byte[] fileheaderbytes = System.Text.Encoding.UTF8.GetBytes(fileKeyHeader);

            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // The total must equal the bytes actually written: boundary, file header, file
            // content, field parts, then the closing boundary. For example, 120 bytes of fields,
            // 60 bytes of boundary, 90 of header, a 1000-byte file and 62 bytes of closing
            // boundary give 1332.
            long totallen = stream.Length + boundarybytes.Length + fileheaderbytes.Length + fileStream.Length + boundarybytesend.Length;
            webrequest.ContentLength = totallen;
            Stream requeststream;
            try
            {
                requeststream = webrequest.GetRequestStream();
            }
            catch (Exception e)
            {
                fileStream.Close();
                WriterLogs.WriteLogToTxt("UpLoadFile", "WiDataCache", "WiLearningApi", 1, e.Message);
                return CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
            }

            // The buffer is at most 4096 bytes. A 10,000-byte file is read in chunks of 4096, 4096
            // and 1808, with a progress callback after each. An empty file gives a zero-length
            // buffer, and the first read returns 0.
            int bufferLength = (int)Math.Min(4096, fileStream.Length);
            //定义缓冲区
            byte[] buffer = new byte[bufferLength];
            //实际读取的字节数
            int size = 0;
            //已发送的总字节数
            long sendbyte = 0;


            // The progress count starts with the part header, so the first callback reports those
            // bytes before any file data.
            sendbyte += boundarybytes.Length + fileheaderbytes.Length;
            requeststream.Write(boundarybytes, 0, boundarybytes.Length);
            requeststream.Write(fileheaderbytes, 0, fileheaderbytes.Length);
            if (callBack != null)
            {
                callBack(null, sendbyte, totallen, CErrorCode.NO_ERROR);
            }
            //数据一写入一边返回
            try
            {
                // Each callback receives null as its first argument and reports bytes sent so far
                // against the full request length.
                while ((size = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    sendbyte += size;
                    requeststream.Write(buffer, 0, size);
                    if (callBack != null)
                    {
                        callBack(null, sendbyte, totallen, CErrorCode.NO_ERROR);
                    }
                }
            }
            catch(Exception  e)
            {
                fileStream.Close();
                requeststream.Close();
                WriterLogs.WriteLogToTxt("UpLoadFile", "WiDataCache", "WiLearningApi", 1, e.Message);
                return CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
            }

            fileStream.Close();

            // The buffered field parts are written only after the file, in one write and with one
            // progress callback.
            stream.Position = 0;
            byte[] fieldBytes = new byte[stream.Length];
            sendbyte += fieldBytes.Length;
            stream.Read(fieldBytes, 0, fieldBytes.Length);
            requeststream.Write(fieldBytes, 0, fieldBytes.Length);
            if (callBack != null)
            {
                callBack(null, sendbyte, totallen, CErrorCode.NO_ERROR);
            }
            stream.Close();

            // After the closing boundary the count equals totallen, so the last callback reports
            // 100 percent.
            sendbyte += boundarybytesend.Length;
            requeststream.Write(boundarybytesend, 0, boundarybytesend.Length);
            if (callBack != null)
            {
                callBack(null, sendbyte, totallen, CErrorCode.NO_ERROR);
            }

            try
            {
                //获取响应信息
                HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse();
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                {
                    strHtml = sr.ReadToEnd();
                }
                //关闭
                requeststream.Close();
                response.Close();
                webrequest.Abort();
                // Unlike HttpPostData, the reply is passed through CheckResponseXML, so the caller
                // gets a status description instead of the raw body.
                return CheckResponseXML(strHtml);
            }
            catch (Exception e)
            {
                requeststream.Close();
                WriterLogs.WriteLogToTxt("UpLoadFile", "WiDataCache", "WiLearningApi", 1, e.Message);
                return CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileSavePath"></param>
        /// <returns></returns>
        public static string DownLoadFile(string url, string fileSavePath, object obj = null, LoadingCallBack callBack = null)
        {
            // This method returns the bare CErrorCode value on success or when the URL check
            // fails, but a full description built by CreatErrorDesc when a WebException occurs.
            string strOutPut = CErrorCode.ERR_UNKNOWN;

            // A string that fails the URL check skips the request entirely and returns the
            // unknown-error code.
            if (IsURL(url) == true)
            {
                Uri objUrl = new Uri(url);
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(objUrl);
                FileStream writeStream = null;

                try
                {
                    httpRequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                    HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    Stream stm = httpResponse.GetResponseStream();
                    writeStream = new FileStream(fileSavePath, FileMode.Create);
                    byte[] arrayBytes = new byte[8192];
                    int bytesRead = 0;
                    long numRead = 0;
                    //对于一些http的URL来说我们可以这么获取文件总大小  
                    long total = httpResponse.ContentLength;
                    //然后从服务器端获取文件流  
                    bytesRead = stm.Read(arrayBytes, 0, arrayBytes.Length);
                    // numRead counts the first chunk before the loop, so each callback reports all
                    // bytes written so far, including the current chunk. For example, reads of
                    // 8192 and 3000 bytes report 8192 and then 11192.
                    numRead = bytesRead;
                    while (bytesRead > 0)
                    {
                        //写入目标流  
                        writeStream.Write(arrayBytes, 0, bytesRead);
                        //为用户自定义回调函数传递参数  
                        if (callBack != null)
                        {
                            callBack(obj, numRead, total, CErrorCode.NO_ERROR);
                        }
                        //继续读取文件流  
                        bytesRead = stm.Read(arrayBytes, 0, arrayBytes.Length);
                        numRead += bytesRead;
                    }
                    writeStream.Close();
                    stm.Close();
                    // Success only requires that the file exists; its size is not compared with
                    // the Content-Length.
                    if (File.Exists(fileSavePath) == true)
                    {
                        strOutPut = CErrorCode.NO_ERROR;
                    }
                }
                catch (WebException e)
                {
                    if (callBack != null)
                    {
                        // A failed download reports zero progress and the HTTP exception code
                        // through the callback, with the same object passed to the progress calls.
                        callBack(obj, 0, 0, CErrorCode.ERR_SERVER_HTTP_EXCEPTION);
                    }
                    WriterLogs.WriteLogToTxt("DownLoadFile", "WiDataCache", "WiLearningApi", 1, e.Message);
                    return CreatErrorDesc(CErrorCode.ERR_SERVER_HTTP_EXCEPTION, "");
                }
                finally
                {
                    // Only WebException is caught, so I/O errors from creating or writing the file
                    // reach the caller; this block still closes the file stream in that case.
                    if (writeStream != null)
                        writeStream.Close();
                }
            }
            return strOutPut;
        }
        /*****************************************************上传下载文件API定义*****************************************************/
    }
}
