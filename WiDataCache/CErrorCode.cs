/*
 * Holds the status codes shared by the download and upload queues. String codes travel in
 * callbacks and result XML and are grouped by range: small values for general outcomes, 1xxxx for
 * server and login, 2xxxx for parameters and 3xxxx for file resources. A separate integer scale
 * and a lookup that turns a code into display text complete it.
 */
using System;

namespace WiDataCache
{
    public class CErrorCode
    {

        /// <summary>
        /// Format string with {0} as the status and {1} as the content; it yields the
        /// root/status/content shape that CUpLoadQueue.DoUploadAction parses, where a status equal
        /// to NO_ERROR means success.
        /// </summary>
        public const string RETURN_XML_DESC =@"<root><status>{0}</status><content>{1}</content></root>";

        //互联互通状态代码
        //-1数据未获得
        public const string ERR_FAILED = "-1";

        //0没有错误
        public const string NO_ERROR = "0";

        //1服务器端返回错误操作
        public const string ERR_RETURN = "1";

        //2未知错误
        public const string ERR_UNKNOWN = "2";

        ////////////////////////////////////////////////////////////
        ///10000 - 19999 

        //10001 服务器端地址为空
        public const string ERR_SERVER_ADDRESS_ISNULL = "10001";

        //10002 登录超时请重试 
        public const string ERR_SERVER_LOGIN_FAILED = "10002";

        //10003 http网络传输异常
        public const string ERR_SERVER_HTTP_EXCEPTION = "10003";

        //10004 登录过程中器具数据有误
        public const string ERR_SERVER_LOGIN_PARAM = "10004";

        //10005 XML解析错误
        public const string ERR_XML_PARSE_EXCEPTION = "10005";

        //10006 登录口令错误
        public const string ERR_SERVER_PASSWORD = "10006";

        //10010 班级匹配失败
        public const string ERR_CLASS_NOMATE = "10010";

        //10011 科目匹配失败
        public const string ERR_SUBJECT_NOMATE = "10011";

        //10012  请求返回数据没有资源
        public const string ERR_NODATA = "10012";

        ////////////////////////////////////////////////////////////
        ///20000 - 29999   

        //20000 参数无效
        public const string ERR_PARAMETER = "20000";

        ////////////////////////////////////////////////////////////
        ///30000 - 39999  资源下载错误等

        //30000 文件资源丢失
        public const string ERR_FILE_NOTFIND = "30000";

        //30001 文件资源异常
        public const string ERR_FILE_EXCEPTION = "30001";


        //30002 下载成绩时，没有找到学生
        public const string ERR_NO_STUDENT = "30002";

        /// <summary>
        /// Integer outcome codes on their own scale; they are neither the string codes above nor
        /// FileStatusEnum values.
        /// </summary>
        public const int IFAILED = -1;
        public const int INOTFIND = 0;
        public const int ISUCCESS = 1;
        public const int IEXCEPTION = 2;

        /// <summary>
        /// Only ERR_UNKNOWN has its own text; every other code, NO_ERROR and null included, falls
        /// to the default label, so a new message needs a new case.
        /// </summary>
        public static string GetErrorCultureString(string ErrorString)
        {
            String strResult = "";
            switch (ErrorString)
            {
                case CErrorCode.ERR_UNKNOWN:
                    strResult = "未知错误";
                    break;
                default:
                    strResult = "其他";
                    break;
            }

            return strResult;
        }
    }
}
