/*
 * Appends one tab-separated record per call to a daily log file named after the current date.
 * WriteLogToTxt resolves the target folder through GetValidLogSavePath, which falls back to a
 * folder under the user's application data directory. It then writes a timestamp, the caller's
 * fields and a type label. No state is kept between calls: each call opens, appends to and closes
 * the file on its own.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;

namespace WiLogWriter
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class WriterLogs
    {

        /// <summary>
        /// 获取日志储存默认路径
        /// </summary>
        private static string GetLogDefaultSavePath()
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // The default folder is named after the executing assembly, so each assembly using
            // this class gets its own folder; the parts are joined with a backslash.
            folderPath = folderPath + "\\" + assemblyName;

            if (!Directory.Exists(folderPath))
            {
                // CreateDirectory also creates any missing parent folders, so the returned folder
                // exists once this method returns.
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// 判断目录是否有效，无效时返回默认路径
        /// </summary>
        private static string GetValidLogSavePath(string path)
        {
            var res = path;
            // An empty or nonexistent folder falls back to the default, as does null because
            // Directory.Exists returns false for it; a given folder is never created here.
            if ((path == "") || (!Directory.Exists(path)))
            {
                res = GetLogDefaultSavePath();
            }

            return res;
        }

        /// <summary>
        /// 返回日志类型名称
        /// </summary>
        private static string GetLogTypeDesc(int type)
        {
            string res = "UnKnow";
            // Types 0 to 3 map to fixed labels; any other value keeps UnKnow.
            switch (type)
            {
                case 0:
                    res = "条件不符";
                    break;
                case 1:
                    res = "发生异常";
                    break;
                case 2:
                    res = "系统调试";
                    break;
                case 3:
                    res = "其他类型";
                    break;
            }
            return res;
        }

        /// <summary>
        /// 返回当前日期字符
        /// </summary>
        private static string GetDatatimeString(int type=0)
        {
            string res = "";

            DateTime dtNow = DateTime.Now;
            // Type 0 gives the record timestamp as yyyy-MM-dd HH:mm:ss on a 24-hour clock, type 1
            // gives only yyyy-MM-dd for the file name, and any other value gives the digits run
            // together as yyyyMMddHHmmss.
            switch (type)
            {
                case 0:
                    res = string.Format("{0:d4}-{1:d2}-{2:d2} {3:d2}:{4:d2}:{5:d2}",
                                            dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, dtNow.Second);
                    break;

                case 1:
                    res = string.Format("{0:d4}-{1:d2}-{2:d2}",
                                            dtNow.Year, dtNow.Month, dtNow.Day);
                    break;

                default:
                    res = string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}",
                                            dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, dtNow.Second);
                    break;
            }
                        
            return res;
        }

        /// <summary>
        /// 写入日志到文件
        /// </summary>
        public static void WriteLogToTxt(string action,string productName,string productVersion, int type, string context, string logSavePath="")
        {
            // Any exception, such as a locked file or denied access, is caught and ignored, so a
            // failed write is not reported to the caller.
            try
            {
                // Using the date as the file name gives one file per calendar day, so every call
                // on the same date appends to the same file.
                string logFilePath = GetValidLogSavePath(logSavePath)+@"\"+GetDatatimeString(1)+ ".log";

                // The true argument opens the file in append mode and creates it if it is absent.
                StreamWriter SW = new StreamWriter(logFilePath, true, Encoding.UTF8);
                SW.Write(GetDatatimeString()); SW.Write('\t');
                SW.Write(action); SW.Write('\t');
                SW.Write(productName); SW.Write('\t');
                SW.Write(productVersion); SW.Write('\t');
                SW.Write(GetLogTypeDesc(type)); SW.Write('\t');
                // Fields are written exactly as given, and each record ends with CRLF.
                SW.Write(context); SW.Write("\r\n");
                SW.Flush();
                SW.Close();
                SW.Dispose();
            }
            catch (Exception)
            {
            }

        }
    }
}
