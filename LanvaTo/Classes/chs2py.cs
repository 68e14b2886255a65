using System.Text;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Pinyin initials of a Chinese name, for sorting by name. The first level of GB2312 is in
    /// pinyin order, so each initial starts at a fixed code; other characters are kept.
    /// </summary>
    public static class chs2py
    {
        private static readonly int[] codeStart = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string initials = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private static readonly Encoding gb2312 = Encoding.GetEncoding("gb2312");

        public static string chs2pyConvert(string strName)
        {
            if (string.IsNullOrEmpty(strName))
                return "";

            StringBuilder sb = new StringBuilder();
            foreach (char ch in strName)
            {
                byte[] bytes = gb2312.GetBytes(ch.ToString());
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                char letter = ch;
                for (int i = 0; i < initials.Length; i++)
                {
                    if (code >= codeStart[i] && code < codeStart[i + 1])
                    {
                        letter = initials[i];
                        break;
                    }
                }
                sb.Append(letter);
            }
            return sb.ToString();
        }
    }
}
