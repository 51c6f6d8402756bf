/*
 * Converts Chinese characters to pinyin, either as full syllables or as first letters. The string
 * methods walk the input one char at a time and join the per-char results, and GetFirst(char)
 * keeps the first letter of what Get(char) returns. Get(char) encodes a char in gb2312 and turns
 * its two bytes into a negative code. It then resolves that code by a range search in the parallel
 * pyValue and pyName arrays, or by a lookup in the parallel tbName and tbPinYin arrays. Chars
 * outside the handled ranges come back unchanged, and unmatched chars inside them give an empty
 * string.
 */
using System;
using System.Text;

namespace Common
{
    /// <summary>
    /// 汉字转化为拼音的类
    /// </summary>
    public static partial class PinYinConverter
    {
        /// <summary>
        /// Get reads this as 12 blocks of 33 ascending values and returns pyName at the index it
        /// picks, so both arrays must be parallel and hold at least 396 entries.
        /// </summary>
        private static readonly int[] pyValue;
        private static readonly string[] pyName;
        /// <summary>
        /// tbName and tbPinYin are parallel: the pinyin of the character at tbName[i] is at tbPinYin[i].
        /// </summary>
        private static readonly string[] tbName;
        private static readonly string[] tbPinYin;

        /// <summary>
        /// 获得第一个汉字的首字母
        /// </summary>
        /// <param name="ch">汉字</param>
        /// <returns></returns>
        public static string GetFirst(char ch)
        {
            // An empty pinyin stays empty; otherwise only its first letter is kept, so a
            // non-Chinese char returns itself.
            string r = PinYinConverter.Get(ch);
            if (!string.IsNullOrEmpty(r))
                r = r.Substring(0, 1);
            return r;
        }

        /// <summary>
        /// 获得汉字字符串的首字母
        /// </summary>
        /// <param name="str">汉字字符串</param>
        /// <returns></returns>
        public static string GetFirst(string str)
        {
            if (string.IsNullOrEmpty(str))
                return String.Empty;
            // Unmatched Chinese chars add nothing, so the result can be shorter than the input.
            StringBuilder myStr = new StringBuilder(str.Length + 1);
            char[] chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; ++i)
                myStr.Append(PinYinConverter.GetFirst(chars[i]));
            return myStr.ToString();
        }
        /// <summary>
        /// 获得字符的拼音
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static string Get(char ch)
        {
            byte[] uniCode;
            int gbValue, start, pos;
            string r;

            // Chars up to 255, punctuation, separators and anything outside 19968 to 40869 are
            // returned as they are, without encoding.
            if (ch <= 255)
                r = ch.ToString();
            else if (char.IsPunctuation(ch) || char.IsSeparator(ch)
                || ch < 19968 || ch > 40869)
                r = ch.ToString();
            else
            {
                uniCode = System.Text.Encoding.GetEncoding("gb2312").GetBytes(ch.ToString());
                // One byte can't form the two-byte code, so the char is returned unchanged.
                if (uniCode.Length < 2)
                    return ch.ToString();
                // Reads the two bytes as a big-endian 16-bit value shifted below zero: bytes 0xB0
                // and 0xA1 give 45056 + 161 - 65536 = -20319, the lowest code accepted next.
                gbValue = uniCode[0] * 256 + uniCode[1] - 65536;
                if (gbValue > -2050 || gbValue < -20319)
                    r = ch.ToString();
                else if (gbValue <= -10247)
                {
                    // Stays empty if no block opens at or below the code.
                    r = String.Empty;
                    // Blocks are scanned from the last. The first block whose opening value is at
                    // most gbValue is then searched backwards for its last entry not above
                    // gbValue.
                    for (int i = 11; i >= 0; --i)
                    {
                        start = i * 33;
                        if (gbValue >= pyValue[start])
                        {
                            for (pos = start + 32; pos >= start; --pos)
                            {
                                if (pyValue[pos] <= gbValue)
                                {
                                    r = pyName[pos];
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Codes from -10246 to -2050 are matched by a linear search over tbName.
                    int Index = Array.IndexOf(tbName, ch.ToString());
                    r = Index != -1 ? tbPinYin[Index] : String.Empty;
                }
            }
            return r;
        }
        /// <summary>
        /// 获得字符串的拼音,如果有多个字符则是拼音连接起来的字符串.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Get(string str)
        {
            if (string.IsNullOrEmpty(str))
                return String.Empty;
            // Ten chars per input char is only a starting size; the builder grows if a longer
            // result needs it.
            StringBuilder myStr = new StringBuilder(str.Length * 10);
            char[] chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; ++i)
                myStr.Append(PinYinConverter.Get(chars[i]));
            return myStr.ToString();
        }
    }
}
