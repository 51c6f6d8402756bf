/*
 * Provides static helpers for a downloader: HTTP GET and POST through RestSharp, resumable file
 * downloads through HttpWebRequest using a ".part" file, extraction of text between markers, MD5
 * hashing, TripleDES encryption, formatting of sizes and times, building of file names, registry
 * edits, and image conversion for WPF. Many public methods catch exceptions and return "", 0, null
 * or int.MaxValue instead of throwing. GET_HTTP and POST_HTTP wrap the private GETONLINE and
 * POSTONLINE in this way. The only shared mutable state is TempCache, a static dictionary of
 * content lengths used by GetFileLength. Settings such as the user agent, directories and debug
 * flag come from PublicConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Web;
using System.Threading;
using System.Net;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Drawing.Drawing2D;
using Mode;
using System.Windows;
using System.Windows.Media;
using Common.C;

namespace Common
{
    /// <summary>
    /// Every member is static, and TempCache is the only state kept between calls.
    /// </summary>
    public static class NewC
    {
        /// <summary>
        /// 发起get请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cookie"></param>
        /// <param name="retError">是否返回错误字符串</param>
        /// <param name="UserAgent"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GET_HTTP(string url, string cookie = "", bool retError = false, string UserAgent = "")
        {
            // The start time is taken before the try so that the finally block can log the elapsed
            // seconds after both success and failure, and only when PublicConfig.Debug is set.
            var time = DateTime.Now;
            try
            {
                return GETONLINE(url, cookie, UserAgent);
            }
            catch (Exception ex)
            {
                // A failure comes back either as the exception's full ToString text or as an empty
                // string, through the same string the caller reads as a response body.
                if (retError)
                {
                    return ex.ToString();
                }
                return "";
            }
            finally
            {
                if (PublicConfig.Debug)
                {
                    Debug.WriteLine(string.Format("Get {0} 耗时{1}", url, (DateTime.Now - time).TotalSeconds));
                }
            }
        }
        /// <summary>
        /// Uses the same catch-and-return pattern as GET_HTTP but without timing, and the caller
        /// must pass retError.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string POST_HTTP(string url, string PostData, string Cookie, bool retError)
        {
            try
            {
                return POSTONLINE(url, PostData, Cookie);
            }
            catch (Exception ex)
            {
                if (retError)
                {
                    return ex.ToString();
                }
                return "";
            }
        }
        /// <summary>
        /// Builds a new RestClient on every call with 15-second timeouts. An empty UserAgent falls
        /// back to PublicConfig.HTTP_UserAgent. Exceptions thrown here reach GET_HTTP's catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GETONLINE(object url, object cookie, string UserAgent = "")
        {
            // -----------------------
            // 根据URL发送GET类型请求
            //------------------------

            RestClient client = new RestClient(url.ToString()) { UserAgent = UserAgent != "" ? UserAgent : PublicConfig.HTTP_UserAgent, ReadWriteTimeout = 15000, Timeout = 15000 };

            // The Uri is parsed only to build the Referer, so a relative or malformed URL throws
            // UriFormatException here.
            Uri u = new Uri(url.ToString());
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("Cache-Control", "no-cache");
            request.AddHeader("Referer", u.Scheme + "://" + u.Host);
            // A null cookie throws NullReferenceException here. GET_HTTP's default of "" skips
            // parsing entirely.
            bool IsCookie = cookie.ToString() != "";

            if (IsCookie)
            {
                string[] t;
                // Accepts a cookie header string such as "a=1; b=2", split on ';' into "a=1" and "
                // b=2", then on '=' into a name and value that are both trimmed.
                foreach (var item in cookie.ToString().Split(';'))
                {
                    try
                    {
                        // Only the text between the first and second '=' becomes the value, so
                        // "k=a=b" sends k with value "a". An item with no '=' throws
                        // IndexOutOfRangeException at t[1] and is skipped by the empty catch.
                        t = item.Split('=');
                        // Items whose name contains '?' are skipped and not sent as cookies.
                        if (!t[0].Contains("?"))
                        {
                            request.AddCookie(t[0].Trim(), t[1].Trim());
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return client.Execute(request).Content;


        }
        /// <summary>
        /// Sends Data as the raw request body with no timeout or user agent set, and returns the
        /// response Content. The cookie string is parsed like GETONLINE's but without the '?'
        /// filter or the empty check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string POSTONLINE(object url, object Data, object cookie)
        {
            // -----------------------
            // 根据URL发送POST类型请求
            //------------------------
            RestClient restClient = new RestClient(url.ToString());
            RestRequest restRequest = new RestRequest() { Method = Method.POST };

            // Both the Content-Type header and the body parameter below use the name "data".
            restRequest.AddHeader("Content-Type", "data");
            restRequest.AddHeader("Cache-Control", "no-cache");
            // An empty cookie string splits into a single empty item. Its Split('=') has one
            // element, so keyValue[1] throws and the empty catch skips it.
            var temp = cookie.ToString().Split(';');
            foreach (var item in temp)
            {
                try
                {
                    string[] keyValue = item.Split('=');
                    restRequest.AddCookie(keyValue[0].Trim(), keyValue[1].Trim());
                }
                catch
                {

                }
            }
            restRequest.AddParameter("data", Data, ParameterType.RequestBody);

            return restClient.Execute(restRequest).Content;
        }

        #region String
        /// <summary>
        /// 获取中间文本 需定位
        /// </summary>
        /// <param name="shuju">原始文本</param>
        /// <param name="tou">头文本</param>
        /// <param name="wei">尾文本</param>
        /// <param name="pd">是否保留头尾文本 True保留</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string shuju, string tou, string wei, bool pd, int weiyi = 0)
        {
            // Cuts out the text from the first tou up to the first wei after it. Any failure, such
            // as a missing tou, turns into "".
            try
            {
                // Concatenating with "" turns a null input into "", so a null shuju reaches
                // IndexOf safely and then fails to find tou.
                shuju = "" + shuju + "";

                // Keeps everything from the first tou to the end. If tou is absent, IndexOf gives
                // -1 and Substring throws into the catch.
                var first = shuju.Substring(shuju.IndexOf(tou, StringComparison.Ordinal), shuju.Length - shuju.IndexOf(tou, StringComparison.Ordinal));
                // Example: shuju "a<b>x</b>c", tou "<b>", wei "</b>", weiyi 0. first is
                // "<b>x</b>c", wei is at index 4, and the length is 4+0+4=8, giving "<b>x</b>".
                // weiyi lengthens or shortens the cut past wei. If wei is absent, the length
                // becomes weiyi+wei.Length-1, which returns a short prefix of first.
                var o = first.Substring(0, first.IndexOf(wei, StringComparison.Ordinal) + weiyi + wei.Length);
                // With pd false, every occurrence of the markers is removed, not just the outer
                // ones, and the result is trimmed. In the example this gives "x".
                if (!pd)
                {
                    // The longer marker is removed first so that a shorter marker contained in it
                    // cannot break it. Example: with tou "ab" and wei "b", removing "b" first
                    // would leave a stray "a".
                    if (tou.Length >= wei.Length)
                    {
                        o = o.Replace(tou, "").Replace(wei, "").Trim();
                    }
                    else
                    {
                        o = o.Replace(wei, "").Replace(tou, "").Trim();
                    }
                }

                return o;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取倒数100%几率匹配（不推荐使用）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLastString(string data, string tou, string wei, bool pd, int weiyi)
        {
            // Same cut as GetString, but starts from the last tou. The end marker is still the
            // first wei after that point. Example: "<b>1</b><b>2</b>" with tou "<b>" and wei
            // "</b>" gives "<b>2</b>".
            try
            {
                data = "" + data + "";

                var first = data.Substring(data.LastIndexOf(tou, StringComparison.Ordinal), data.Length - data.LastIndexOf(tou, StringComparison.Ordinal));
                var o = first.Substring(0, first.IndexOf(wei, StringComparison.Ordinal) + weiyi + wei.Length);
                if (!pd)
                {
                    if (tou.Length >= wei.Length)
                    {
                        o = o.Replace(tou, "").Replace(wei, "").Trim();
                    }
                    else
                    {
                        o = o.Replace(wei, "").Replace(tou, "").Trim();
                    }
                }

                return o;
            }
            catch
            {
                return "";
            }
        }
        #endregion
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ConvertDateTimeInt(DateTime time)
        {
            // The 1970-01-01 base is shifted into local time so that subtracting it from a local
            // time gives seconds since the Unix epoch.
            DateTime baseDT = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan tsp = time - baseDT;
            // The cast truncates fractional seconds, and the result fits in an int only up to
            // 2147483647 seconds after the epoch.
            int mktime = (int)tsp.TotalSeconds;
            return mktime;
        }

        /// <summary>
        /// 时间戳转Datetime
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime GetTime(string timeStamp)
        {
            long ticks;
            TimeSpan toNow;
            DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies seconds by 10^7, the number of ticks per second.
            // Example: "10" gives 100000000 ticks, which is 10 seconds. Non-numeric text throws
            // FormatException, which is not caught here.
            ticks = long.Parse(timeStamp + "0000000");
            toNow = new TimeSpan(ticks);

            return dt.Add(toNow);
        }
        /// <summary>
        /// 获取文件版本
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetVer(string FilePath)
        {
            try
            {
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(FilePath);
                // Major and minor parts are joined as text, not added. Example: 2.13 gives "213",
                // and 21.3 also gives 213.
                var ver = v.FileMajorPart + "" + v.FileMinorPart;

                return Convert.ToInt32(ver);
            }
            catch
            {
                // Any failure, such as a missing file, returns int.MaxValue, which compares
                // greater than any version parsed above.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// MD5获取
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="retError"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMD5HashFromFile(string fileName, bool retError = false)
        {
            try
            {
                // FileStream(path, FileMode.Open) asks for read-write access, so a read-only or
                // locked file ends in the catch.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                var sb = new StringBuilder();
                foreach (var t in retVal)
                {
                    // Each byte becomes two lowercase hex digits, so the result is 32 characters.
                    sb.Append(t.ToString("x2"));
                }
                return sb.ToString();
            }
            catch
            {
                // With retError the original exception is rethrown with its stack intact.
                // Otherwise failure returns string.Empty.
                if (retError)
                {
                    throw;
                }
                return string.Empty;
            }

        }
        /// <summary>
        /// MD5获取
        /// </summary>
        /// <param name="str"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMd5(string str, bool code)
        {
            // With code true, the result is the 16 characters starting at index 8 of the
            // 32-character upper-case digest. Otherwise the full digest is returned in upper case.
            return code ? GetMd5(str).ToUpper().Substring(8, 16) : GetMd5(str).ToUpper();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMd5(string str)
        {
            // The text is hashed as UTF-8, and a null str throws from GetBytes.
            var bytes = Encoding.GetEncoding("utf-8").GetBytes(str);
            var md5 = new MD5CryptoServiceProvider();
            var md5Val = md5.ComputeHash(bytes);
            // Builds the lowercase hex string two characters per byte. GetMd5(str, code)
            // upper-cases it afterwards.
            var md5Str = md5Val.Aggregate(string.Empty, (current, val) => current + val.ToString("x2"));
            return md5Str;

        }
        /// <summary>
        /// 强制杀死进程
        /// </summary>
        /// <param name="Name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillProcess(string Name)
        {
            Process[] p = Process.GetProcesses();
            for (int i = 0; i < p.Length; i++)
            {
                Process process = p[i];

                try
                {
                    // The match is a case-insensitive substring test, so "note" also kills
                    // "notepad" and any other process whose name contains it. An empty Name
                    // matches every process.
                    if (process.ProcessName.ToLower().Contains(Name.ToLower()))
                    {
                        // Processes that cannot be killed or have already exited throw, and the
                        // empty catch skips them.
                        process.Kill();
                    }
                }
                catch
                {

                }
            }

        }
        /// <summary>
        /// 写入下载错误日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLog(int Av, double P, int Type, string Data)
        {

            // Retries once a second until the append succeeds or PublicVar.IsExit is set, so a
            // lasting failure keeps the calling thread in this loop.
            while (true)
            {
                if (PublicVar.IsExit)
                {
                    break;
                }
                try
                {
                    string url = System.Windows.Forms.Application.StartupPath + "/Record";
                    if (!Directory.Exists(url))//如果不存在 就创建
                    {
                        Directory.CreateDirectory(url);
                    }

                    // Each Av, Type and P gets its own file, e.g. Av 123, Type 1, P 2 gives
                    // "AV123_Type1_P2.log". P is formatted as a double in the current culture.
                    string files = url + string.Format("/AV{0}_Type{1}_P{2}.log", Av, Type, P);

                    // The format indexes are out of order on purpose: {1} is the time, {2} the
                    // data and {0} the newline, so each line reads "time ERROR:data".
                    File.AppendAllText(files, string.Format("{1} ERROR:{2}{0}", Environment.NewLine, DateTime.Now, Data));
                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }

            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <param name="maxError"></param>
        /// <param name="errorSleepTime"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DownFile(string url, string filePath, int maxError = 0, int errorSleepTime = 0)
        {
            // i counts failed attempts, and the loop runs while i<=maxError. So maxError 0 allows
            // one attempt and 2 allows three. When all attempts fail, the method returns without
            // an exception, and any ".part" file stays behind for a later call.
            int i = 0;
            // Creates the target's parent directory first so that the ".part" file can be opened.
            CheckDownloadDir(filePath);

            while (i <= maxError)
            {
                try
                {
                    var mHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    mHttpWebRequest.Method = "GET";
                    mHttpWebRequest.Headers.Set("Accept-Language", PublicConfig.Accept_Language);
                    mHttpWebRequest.UserAgent = PublicConfig.HTTP_UserAgent;
                    // The Referer is the requested URL itself.
                    mHttpWebRequest.Referer = url;
                    mHttpWebRequest.CookieContainer = new CookieContainer();
                    // Allows 120 seconds for each read or write on the stream. The overall request
                    // Timeout keeps its default.
                    mHttpWebRequest.ReadWriteTimeout = 120000;
                    // A part file left by an earlier attempt is resumed from its end; it is appended
                    // to only when the server answers with that range, and closed even when the
                    // transfer breaks off.
                    if (File.Exists(filePath + ".part")) mHttpWebRequest.AddRange(new FileInfo(filePath + ".part").Length);
                    // If the ".part" file is already complete, the requested range starts past the
                    // end. A 4xx answer then makes GetResponse throw WebException, which counts as
                    // a failed attempt.
                    using (var mHttpWebResponse = (HttpWebResponse)mHttpWebRequest.GetResponse())
                    {
                        using var os = new FileStream(filePath + ".part", mHttpWebResponse.StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create);
                        Stream reader = mHttpWebResponse.GetResponseStream();
                        byte[] bytes = new byte[10240];

                        if (reader != null)
                        {
                            // Copies the response in 10240-byte chunks until Read returns 0.
                            int length = reader.Read(bytes, 0, 10240);

                            while (length > 0)
                            {

                                os.Write(bytes, 0, length);
                                length = reader.Read(bytes, 0, 10240);
                            }
                        }
                        os.Close();
                        if (reader != null)
                        {
                            reader.Close();
                        }
                        mHttpWebResponse.Close();
                        mHttpWebRequest.Abort();
                    }
                    // The data moves to the final name only after the full body has been written.
                    // Copying with overwrite replaces any existing file, and the ".part" file is
                    // then removed.
                    File.Copy(filePath + ".part", filePath, true);
                    File.Delete(filePath + ".part");
                    // 执行成功，跳出循环。
                    break;
                }
                catch (Exception)
                {
                    // 总共计算执行次数
                    i++;
                    // errorSleepTime is in milliseconds, and the default of 0 retries at once.
                    Thread.Sleep(errorSleepTime);
                }
            }
        }

        /// <summary>
        /// 更改到GB2312编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToGB2312(string str)
        {
            //匹配出源码中所有 \uXXXX 形式的转义字符.
            MatchCollection mc = Regex.Matches(str, @"\\u([0-9a-f]{2})([0-9a-f]{2})", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            byte[] bts = new byte[2];
            //因中文字符串转为unicode编码后形式为: \u4ED6\u4EEC, 所以要再加个反斜线: \\u4ED6\\u4EEC 才能匹配
            foreach (Match m in mc)
            {
                bts[0] = byte.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);
                bts[1] = byte.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);

                //将所有的 Unicode源码两字节的顺序颠倒过来.
                //因为char转为byte时,会以一个字节来转换, \u4ED6此中文字符回转为两个byte{0x4E and 0xD6}
                //但代在内存中被存储时,却是以两个字节存储, 因此这里要先将\u4ED6颠倒成\u6E4D, 转为两个byte{0x6E and 0x4D},
                //这样通过Encoding.Unicode 读一个字节就能获取正确的中文字符值.
                str = str.Replace(m.ToString(), Encoding.Unicode.GetString(bts));
            }

            // Removes every "&#" after decoding, so the digits and ';' of numeric HTML entities
            // remain, e.g. "&#20013;" becomes "20013;".
            return str.Replace("&#", String.Empty);
        }


        /// <summary>
        /// 获取301
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Get302Url(string Url)
        {
            try
            {
                var mHttpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                mHttpWebRequest.Referer = Url;
                // With redirects turned off, a 301 or 302 response comes back as is and its
                // Location header can be read. A response without Location returns "", and any
                // exception also returns "".
                mHttpWebRequest.AllowAutoRedirect = false;
                var response = mHttpWebRequest.GetResponse();
                using (response)
                    return response.Headers["Location"] ?? "";
                
            }
            catch
            {
                return "";
            }
        }
        #region 解密加密
        /// <summary>
        /// MD5固定算法
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] MakeMD5(byte[] original)
        {
            // Returns the 16-byte MD5 digest. Encrypt and Decrypt use it as a two-key TripleDES
            // key.
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            byte[] keyhash = hashmd5.ComputeHash(original);
            hashmd5 = null;
            return keyhash;
        }

        /// <summary> 
        /// DES加密字符串,采用MD5    
        /// </summary>
        /// <param name="original">明文</param> 
        /// <param name="key">密码</param> 
        /// <returns>密文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Encrypt(byte[] original, byte[] key)
        {
            // The key is the MD5 of the given key bytes. In ECB mode with the provider's default
            // PKCS7 padding, the same key and plaintext always give the same ciphertext. The
            // output is padded up to a multiple of 8, so 5 bytes give 8 and 8 bytes give 16.
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider { Key = MakeMD5(key), Mode = CipherMode.ECB };
            return DES.CreateEncryptor().TransformFinalBlock(original, 0, original.Length);
        }

        /// <summary> 
        /// DES解密字符串,采用MD5     
        /// </summary>
        /// <param name="encrypted">密文</param> 
        /// <param name="key">密码</param> 
        /// <returns>明文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Decrypt(byte[] encrypted, byte[] key)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider { Key = MakeMD5(key), Mode = CipherMode.ECB };
            // A wrong key or truncated ciphertext usually fails the padding check with
            // CryptographicException, which is not caught here.
            return DES.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
        }
        /// <summary>
        /// 无key重载
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Encrypt(byte[] original)
        {
            // Uses the built-in key string encoded with Encoding.Default, and pairs with
            // Decrypt(byte[]) below. On .NET Framework that encoding is the machine's ANSI code
            // page.
            var keyArr = Encoding.Default.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");
            return Encrypt(original, keyArr);
        }

        /// <summary>
        /// 无key重载
        /// </summary>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Decrypt(byte[] encrypted)
        {
            // Uses the same built-in key and encoding as Encrypt(byte[]), so the two overloads
            // round-trip on one machine.
            var keyArr = Encoding.Default.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");
            return Decrypt(encrypted, keyArr);
        }


        /// <summary>
        /// 无需Code
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt(string original)
        {
            try
            {
                // Encrypt(string, string) already catches everything, so this outer catch rarely
                // runs. An error still comes back as exception text in the same string as
                // ciphertext.
                return Encrypt(original, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (Exception ex)
            {
                return "" + ex;
            }
        }

        /// <summary>
        /// 无需Code
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string original)
        {
            // Uses the built-in key, and decodes the plaintext with Encoding.Default to match
            // Encrypt(string).
            return Decrypt(original, "ENCRYPTION_KEY_PLACEHOLDER", Encoding.Default);

        }
        /// <summary>
        /// 无需Code
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string original, string key)
        {
            // Decodes the plaintext with Encoding.Default, as Encrypt(string, string) encoded it.
            return Decrypt(original, key, Encoding.Default);
        }

        /// <summary> 
        /// DES解密字符串
        /// </summary>
        /// <param name="original">密文</param> 
        /// <param name="encoding"></param>
        /// <returns>明文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string original, Encoding encoding)
        {
            // encoding applies only to turning the decrypted bytes into text. The key is always
            // encoded with Encoding.Default.
            return Decrypt(original, "ENCRYPTION_KEY_PLACEHOLDER", encoding);
        }

        /// <summary> 
        /// DES加密字符串
        /// </summary>
        /// <param name="original">明文</param> 
        /// <param name="key">密码</param> 
        /// <returns>密文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt(string original, string key)
        {
            try
            {
                //把字符串放到byte数组中
                byte[] originalBytes = Encoding.Default.GetBytes(original);
                //建立加密对象的密钥
                byte[] keyBytes = Encoding.Default.GetBytes(key);
                // Returns the ciphertext as Base64. Any exception, including a null original or
                // key, comes back as exception text instead of ciphertext.
                return Convert.ToBase64String(Encrypt(originalBytes, keyBytes));
            }
            catch (Exception ex)
            {
                return "" + ex;
            }
        }

        /// <summary> 
        /// DES解密字符串
        /// </summary>
        /// <param name="encrypted">密文</param> 
        /// <param name="key">密码</param>
        /// <param name="encoding"></param>
        /// <returns>明文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string encrypted, string key, Encoding encoding)
        {
            try
            {
                //把字符串放到byte数组中
                byte[] encryptedBytes = Convert.FromBase64String(encrypted);
                //建立加密对象的密钥
                byte[] keyBytes = Encoding.Default.GetBytes(key);
                // Bad Base64, a wrong key or bad padding all return "", so an empty plaintext and
                // a failure look the same.
                return encoding.GetString(Decrypt(encryptedBytes, keyBytes));
            }
            catch
            {
                return "";
            }
        }
        #endregion
        /// <summary>
        /// 格式化文件大小 B KB MB GB
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatSize(double len)
        {
            // Divides by 1024 while the value is at least 1024 and a larger unit is left, so GB is
            // the largest unit: 2 TiB becomes "2048 GB".
            var units = new string[] { "B", "KB", "MB", "GB" };
            var i = 0;

            while (i + 1 < units.Length && len >= 1024)
            {
                len /= 1024;
                i++;
            }

            // The value is not rounded, so 1536 gives "1.5 KB" and 1000000 gives "976.5625 KB".
            // The decimal separator follows the current culture.
            return $"{len} {units[i]}";
        }
        /// <summary>
        /// 获取干净文件名
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatFileName(string Name)
        {

            // Decodes HTML entities first so that encoded forbidden characters such as "&lt;"
            // become '<' and are removed below.
            var decoded = HttpUtility.HtmlDecode(Name);

            // These are the characters Windows does not allow in file names.
            var invalidChars = new string[] { "/", "\\", ":", "*", "?", "\"", "<", ">", "|" };

            var cleaned = invalidChars.Aggregate(decoded, (current, item) => current.Replace(item, ""));

            // Decodes a second time, so double-encoded text such as "&amp;amp;" ends up as "&".
            var ret = HttpUtility.HtmlDecode(cleaned);

            return ret;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFilePath(double P, string Name, string PName, int Av, string Extension, string dirPath = "")
        {
            // The '.' in the pattern is not escaped, so it matches any character: both "12.bat"
            // and "12xbat" blank PName.
            bool b = Regex.IsMatch(PName, "[0-9]{1,}.bat");
            if (b)
            {
                PName = "";
            }
            // Name is cut to 50 characters before cleaning, so the cleaned name can be shorter
            // than 50.
            if (Name != null && Name.Length > 50)
            {
                Name = Name.Substring(0, 50);
            }
            // A Name already contained in dirPath is dropped, so it is not repeated in the file
            // name. A null Name reaches Contains here and throws ArgumentNullException.
            if (dirPath != null && dirPath.Contains(Name))
            {
                Name = "";
            }
            Name = FormatFileName(Name);
            // PName is cut to 40 characters but is not cleaned here. GetFileName cleans it.
            bool bs = PName.Length > 40;
            if (bs)
            {
                PName = PName.Substring(0, 40);
            }
            // Example: dirPath "D:\dl", Name "Show", PName "Intro", P 2, Av 10, Extension "mp4".
            // GetFileName gives "ShowPIntro", so the path is "D:\dl\(ShowPIntro)(10).mp4". An
            // empty dirPath falls back to PublicConfig.DownloadDir.
            return string.Format(@"{0}\({1})({2}).{4}", string.IsNullOrEmpty(dirPath) ? PublicConfig.DownloadDir : dirPath, GetFileName(P, Name, PName), Av, P, Extension);
        }
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetFileLength(string Url)
        {
            HttpWebRequest p;
            WebResponse resp;
            long l;
            try
            {
                Uri u = new Uri(Url);
                // The cache key is only the URL's LocalPath, so URLs that differ only in host or
                // query share one entry.
                if (TempCache.ContainsKey(u.LocalPath))
                {
                    return TempCache[u.LocalPath];
                }
                p = (HttpWebRequest)HttpWebRequest.Create(Url);
                // Sends a fixed site Referer and 5-second timeouts with every length probe.
                p.Referer = "http://www.bilibili.com";
                p.Headers.Add("Accept-Language", PublicConfig.Accept_Language);
                p.UserAgent = PublicConfig.HTTP_UserAgent;
                p.Timeout = 5000;
                p.ReadWriteTimeout = 5000;

                resp = p.GetResponse();
                // ContentLength is -1 when the server sends no length, and that -1 is cached like
                // any other value.
                l = resp.ContentLength;
                p.Abort();
                resp.Close();
                // Only successful probes are cached. Failures return 0 and are probed again on the
                // next call.
                TempCache.Add(u.LocalPath, l);
            }
            catch
            {
                l = 0;
            }
            return l;
        }

        /// <summary>
        /// Only GetFileLength reads or adds entries, and nothing removes them, so cached lengths
        /// last for the process's lifetime.
        /// </summary>
        static readonly Dictionary<string, long> TempCache = new Dictionary<string, long>();

        /// <summary>
        /// 注册ed2k协议至IE
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RegProtocol()
        {
            try
            {
                // Creates HKEY_CLASSES_ROOT\ed2k\shell\open\command. The empty "URL Protocol"
                // value and the command "exe" "%1" make the shell start this executable with an
                // ed2k link as its argument.
                var classesRoot = Registry.ClassesRoot;
                var pd = classesRoot.CreateSubKey("ed2k");
                RegistryKey shell = null;
                if (pd != null)
                {
                    shell = pd.CreateSubKey("shell");
                }
                RegistryKey open = null;
                if (shell != null)
                {
                    open = shell.CreateSubKey("open");
                }
                RegistryKey register = null;
                if (open != null)
                {
                    register = open.CreateSubKey("command");
                }
                pd.SetValue("URL Protocol", "");
                dynamic su = System.Windows.Forms.Application.ExecutablePath;
                if (register != null)
                    register.SetValue("", string.Format(@"""{0}"" ""%1""", su));
                // Writing under HKEY_CLASSES_ROOT often needs elevated rights. Any failure is
                // caught and returns false.
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 判断FFMPEG环境是否就绪
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FfmpegIsReady()
        {

            // GetMD5HashFromFile returns "" for a missing or unreadable file, so this hash is
            // computed before the existence check below.
            string ver = NewC.GetMD5HashFromFile(PublicConfig.FFMPEGFilePath).ToUpper();

            if (!File.Exists(PublicConfig.FFMPEGFilePath))
            {
                return false;
            }

            // An existing file whose hash could not be read, for example because it is locked,
            // counts as ready.
            if (ver == "")
            {
                return true;
            }

            // Otherwise the file is ready only when its hash matches PublicConfig.FFMPEGFileMD5,
            // compared case-insensitively through ToUpper.
            return ver == PublicConfig.FFMPEGFileMD5.ToUpper();
        }
        /// <summary>
        /// 获取文件夹大小
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetDirLength(string dirPath)
        {
            return GetFileSize.GetDirectorySpace(dirPath);
        }
        /// <summary>
        /// 格式化文件大小 B KB MB GB
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatFileSize(long fileSize)
        {
            string result;
            //判断文件大小
            if (fileSize < 0)
            {
                // Negative sizes throw. Every non-negative size maps to exactly one unit below.
                throw new ArgumentOutOfRangeException("FileSize");
            }
            if ((fileSize < 1024))
            {
                // "{0:N}" adds group separators and two decimals in the current culture, e.g. 500
                // gives "500.00B" and 1536 gives "1.50KB". Sizes of 1 GiB and above stay in GB.
                result = string.Format("{0:N}B", ((double)(fileSize)));
            }
            else
            {
                if (((fileSize >= 1024) & (fileSize < 1048576)))
                {
                    result = string.Format("{0:N}KB", ((double)(fileSize)) / 1024);
                }
                else
                {
                    if (((fileSize >= 1048576) & (fileSize < 1073741824)))
                    {
                        result = string.Format("{0:N}MB", ((double)(fileSize)) / 1024 / 1024);
                    }
                    else
                    {
                        result = string.Format("{0:N}GB", ((double)(fileSize)) / 1024 / 1024 / 1024);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 获取指定范围随机数
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Get_Rand_Int(int startInt, int endInt)
        {
            // Each call gets a new Random seeded from the hash of a new Guid, so calls made in
            // quick succession do not share a time-based seed. startInt is included and endInt
            // excluded. Equal bounds return startInt, and startInt greater than endInt throws.
            var rand = new Random(Guid.NewGuid().GetHashCode());

            return rand.Next(startInt, endInt);
        }
        /// <summary>
        /// 下载地址
        /// </summary>
        /// <param name="Info"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileName(BiliPInfo Info)
        {
            // When Name does not contain PName, the result is "NamePPName". Otherwise Name gets a
            // "{P}P" prefix unless it already has one: P 3 with Name "Ep" gives "3PEp". An empty
            // PName always counts as contained.
            if (!Info.Name.Contains(Info.PName))
            {
                return Info.Name + "P" + Info.PName;
            }
            return Info.Name.StartsWith(Info.P + "P") ? Info.Name : Info.P + "P" + Info.Name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileName(double p, string name, string pName)
        {
            // Follows the same rule as the BiliPInfo overload, but cleans each part with
            // FormatFileName. p is formatted as a double, so 1.0 gives the prefix "1P".
            if (name.Contains(pName))
            {
                if (name.StartsWith(p + "P"))
                {
                    return FormatFileName(name);
                }
                return p + "P" + FormatFileName(name);
            }
            else
            {
                string na;
                if (name == "")
                {
                    // An empty name leaves only the cleaned pName. An empty pName never reaches
                    // this branch, because every string contains "".
                    na = FormatFileName(pName) ?? "";
                }
                else
                {
                    na = FormatFileName(name) + "P" + FormatFileName(pName);
                }

                return na;
            }


        }
        /// <summary>
        /// 依据是否过期返回不同文件地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTempFilePath(BiliPInfo Pinfo)
        {
            // Builds "<TempDir>\<Av>\<P>.<Cid>.<type>", with the Type enum name in lower case as
            // the extension.
            return string.Format(@"{0}\{1}\{2}.{3}.{4}", PublicConfig.TempDir, Pinfo.Av, Pinfo.P, Pinfo.Cid, Pinfo.Type.ToString().ToLower());
        }

        /// <summary>
        /// 获取城市所属省份
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProvinces(string name)
        {
            // Only these four regions are recognised, checked in this order. Any other name
            // returns "". A match passes the full region name to PinYinConverter.Get and returns
            // its result.
            if (name.Contains("黑龙江"))
            {
                name = PinYinConverter.Get("黑龙江省");
            }
            else if (name.Contains("内蒙古"))
            {
                name = PinYinConverter.Get("内蒙古自治区");
            }
            else if (name.Contains("宁夏"))
            {
                name = PinYinConverter.Get("宁夏回族自治区");
            }
            else if (name.Contains("新疆"))
            {
                name = PinYinConverter.Get("新疆维吾尔自治区");
            }
            else
            {
                name = "";
            }

            return name;
        }

        /// <summary>
        /// 从图片路径中读取图片生成相应的图片源ImageBrush
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageBrush ImageFileToImageBrush(string filePath, Stretch Stretch = Stretch.UniformToFill)
        {
            using (FileStream f = new FileStream(filePath, FileMode.Open))
            {
                BitmapImage b = new BitmapImage();
                b.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the file can be closed when the
                // using block ends. Freeze then lets the image be used from other threads.
                b.CacheOption = BitmapCacheOption.OnLoad;
                b.StreamSource = f;

                b.EndInit();
                b.Freeze();
                ImageBrush ib = new ImageBrush();

                ib.ImageSource = b;
                ib.Stretch = Stretch;
                return ib;
            }

        }


        /// <summary>
        /// 获取Dictionary值
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetDicValue(Dictionary<string, object> dic, string key)
        {
            // A missing key returns "" rather than null. A key stored with a null value still
            // returns null.
            return dic.ContainsKey(key) ? dic[key] : "";
        }
        /// <summary>
        /// 释放GetHbitmap所得的GDI位图句柄
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// 图片转换
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource ChangeBitmapToImageSource(Bitmap bitmap)
        {
            try
            {
                // GetHbitmap makes a separate GDI bitmap that the managed Bitmap does not own.
                // CreateBitmapSourceFromHBitmap copies its pixels, so the handle is deleted right
                // after. The caller's Bitmap is not disposed here, and any failure returns null.
                var hBitmap = bitmap.GetHbitmap();

                var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(hBitmap);
                return source;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 图片转换
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="delFile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource ChangeBitmapToImageSource(string filePath, bool delFile = true)
        {
            // Image.FromFile keeps the file locked until the Bitmap is disposed. Disposing it
            // below lets the optional delete succeed. Load errors are not caught.
            Bitmap bitmap = Image.FromFile(filePath) as Bitmap;

            IntPtr hBitmap = bitmap.GetHbitmap();

            ImageSource newSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);

            bitmap.Dispose();
            if (delFile)
            {
                try
                {
                    // When delFile is set, a failed delete is ignored and the converted image is
                    // still returned.
                    File.Delete(filePath);
                }
                catch
                {
                }
            }


            return newSource;
        }

        /// <summary>
        /// 是否在XP上运行(全部在XP上运行)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWinXPSystem()
        {
            // Returns true on every system without checking the operating system.
            return true;
        }



        /// <summary>
        /// 格式化秒为00:00:00
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatSecondToHHmmss(int second)
        {
            // Hours excludes whole days, so 90000 seconds (25 hours) formats as "01:00:00". 75
            // gives "01:15" and 5 gives "05".
            var ts = new TimeSpan(0, 0, second);
            string time;
            if (ts.Hours > 0)
            {
                time = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            }
            else if (ts.Minutes > 0)
            {
                time = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            }
            else
            {
                time = string.Format("{0:00}", ts.Seconds);
            }
            return time;
        }

        /// <summary>
        /// 获取B站图片
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="CutEllipse"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetBytesImage(string Url, bool CutEllipse = false)
        {
            try
            {
                var client = new RestClient(Url) { UserAgent = PublicConfig.HTTP_UserAgent, ReadWriteTimeout = 15000, Timeout = 15000 };
                var request = new RestRequest() { Method = Method.GET };
                // Sends a fixed site Referer. Any failure, including one while decoding, returns
                // null from the catch.
                request.AddHeader("Referer", "http://www.bilibili.com");
                var bytes = client.Execute(request).RawBytes;
                if (bytes == null)
                {
                    return new Bitmap(0, 0);
                }
                // The MemoryStream stays open because a GDI+ image read from a stream needs that
                // stream for its whole lifetime. The non-ellipse branch builds its Bitmap from the
                // same stream.
                var ms = new MemoryStream(bytes);
                var img = Image.FromStream(ms);
                if (CutEllipse)
                {
                    var size = new System.Drawing.Size(img.Width, img.Height);
                    //这个才是真正要截取的区域大小
                    var rect = new Rectangle(0, 0, img.Width, img.Height);

                    //创建一个空的Bitmap,宽高设置为你要截取的区域的宽高
                    var bmpOut = new Bitmap(size.Width, size.Height);

                    // The brush tiles the whole image at scale 1, since bmpOut has the same size.
                    // FillEllipse paints only the ellipse inside the full rectangle, so the
                    // corners stay transparent. A square image becomes a circle.
                    using (var g = Graphics.FromImage(bmpOut))
                    using (var brush = new TextureBrush(img, WrapMode.Clamp, rect))
                    {
                        brush.ScaleTransform((float)bmpOut.Width / (float)rect.Width, (float)bmpOut.Height / (float)rect.Height);
                        //消除锯齿
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.FillEllipse(brush, new Rectangle(System.Drawing.Point.Empty, size));
                    }


                    return bmpOut;
                }
                else
                {
                    // Decodes the stream a second time into a fresh Bitmap, and the img decoded
                    // above is not returned.
                    var map = new Bitmap(ms);
                    return map;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取B站图片
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileImage(string Url, bool CutEllipse = false)
        {
            // Unlike GetBytesImage, no Referer is sent and nothing is caught, so network and
            // decode errors reach the caller. Missing bytes return null.
            var client = new RestClient(Url) { UserAgent = PublicConfig.HTTP_UserAgent, ReadWriteTimeout = 15000, Timeout = 15000 };
            var tempPath = PublicConfig.TempDir + "/" + PublicConfig.Random;
            var request = new RestRequest() { Method = Method.GET };
            var da = client.Execute(request);
            var bytes = da.RawBytes;
            if (bytes == null)
            {
                return null;
            }
            using var ms = new MemoryStream(bytes);
            using var img = Image.FromStream(ms);

            if (CutEllipse)
            {

                var size = new System.Drawing.Size(img.Width, img.Height);
                //这个才是真正要截取的区域大小
                var rect = new Rectangle(0, 0, img.Width, img.Height);

                //创建一个空的Bitmap,宽高设置为你要截取的区域的宽高
                using var bmpOut = new Bitmap(size.Width, size.Height);

                using (var g = Graphics.FromImage(bmpOut))
                using (var brush = new TextureBrush(img, WrapMode.Clamp, rect))
                {
                    brush.ScaleTransform((float)bmpOut.Width / (float)rect.Width, (float)bmpOut.Height / (float)rect.Height);
                    //消除锯齿
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillEllipse(brush, new Rectangle(System.Drawing.Point.Empty, size));
                }

                // Image.Save(string) keeps the image's own format. A newly created bitmap has
                // none, so it is written as PNG, which keeps the transparent corners. The using
                // declarations dispose the images after the save.
                bmpOut.Save(tempPath);
                return tempPath;

            }
            else
            {
                img.Save(tempPath);
                return tempPath;
            }
        }
        /// <summary>
        /// 获取硬盘总大小
        /// </summary>
        /// <param name="str_HardDiskName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetHardDiskSpace(string str_HardDiskName)
        {
            // Only the first character is used, so "d:\foo" becomes "D:\", which is compared
            // exactly with each DriveInfo.Name.
            if (str_HardDiskName.Length > 1)
            {
                str_HardDiskName = str_HardDiskName.Substring(0, 1);

            }
            // When no drive matches, for example with an empty input that becomes ":\", the result
            // is int.MaxValue. A matched drive that is not ready throws from TotalSize.
            long totalSize = int.MaxValue;
            str_HardDiskName = str_HardDiskName.ToUpper() + ":\\";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                    totalSize = drive.TotalSize;
            }
            return totalSize;
        }
        /// <summary>
        /// 获取硬盘剩余空间
        /// </summary>
        /// <param name="str_HardDiskName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            if (str_HardDiskName.Length > 1)
            {
                str_HardDiskName = str_HardDiskName.Substring(0, 1);
            }
            // Follows the same drive-letter rule as GetHardDiskSpace. TotalFreeSpace counts all
            // free space and ignores per-user quotas, unlike AvailableFreeSpace.
            long freeSpace = int.MaxValue;
            str_HardDiskName = str_HardDiskName.ToUpper() + ":\\";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                    freeSpace = drive.TotalFreeSpace;
            }
            return freeSpace;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckDownloadDir(string filePath)
        {

            try
            {
                // FileInfo.Directory is the file's parent folder, and Create makes every missing
                // level. Errors are swallowed, so a failure only shows when the file is opened
                // later.
                var parentDir = new FileInfo(filePath).Directory;
                if (parentDir != null)
                {
                    if (!parentDir.Exists)
                    {
                        parentDir.Create();
                    }
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// 设置IE兼容性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIEVer()
        {
            try
            {

                // ProcessName has no extension, so ".exe" is appended: "app" becomes "app.exe",
                // the value name written under the key below.
                string exeName =
                    Process.GetCurrentProcess().ProcessName + ".exe";
                RegistryKey localMa = Registry.CurrentUser;
                RegistryKey registerItem = localMa.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", RegistryKeyPermissionCheck.ReadWriteSubTree);
                // When the key does not exist under HKEY_CURRENT_USER, the method returns without
                // creating it.
                if (registerItem == null) return;
                try
                {
                    registerItem.SetValue(exeName, 9999);
                    localMa.Close();
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
            catch
            {
            }



        }



        /// <summary>
        /// IMG转BASE64编码
        /// </summary>
        /// <param name="bmp">图片</param>
        /// <returns>base64编码</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBase64FromImage(Bitmap bmp)
        {




            string strbaser64;

            try
            {
                MemoryStream ms = new MemoryStream();

                // Re-encoding as JPEG loses quality and drops any alpha channel before the bytes
                // are Base64-encoded.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                strbaser64 = Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                // Any failure while saving or encoding is reported as a plain Exception with this
                // message.
                throw new Exception("BASE64编码失败");
            }
            return strbaser64;
        }

    }
}
