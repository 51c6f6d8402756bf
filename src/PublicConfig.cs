using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Only static members are used, so the struct carries no instance state. Static fields are
    /// initialized once, in the order they are written, so a field must stay below every field it
    /// reads (LanguageSaveFile after LanguageDir, ImgTempDir after TempDir, RegProtocolExists after
    /// RegProtocolConfigPath). Moved above one of them, it would be built from null. The
    /// File.Exists checks also run only once, at that point.
    /// </summary>
    public struct PublicConfig
    {
        /// <summary>
        /// 随机数字符串
        /// </summary>
        public static string Random
        {
            // The invariant culture always formats the value with a '.' separator, so for ordinary
            // values the first two characters are "0." and get dropped. For example, 0.5123 gives
            // "5123". A result of exactly 0 formats as "0", which is shorter than two characters,
            // and Substring then throws.
            get { return PublicVar.Random.NextDouble().ToString(CultureInfo.InvariantCulture).Substring(2); }
        }
        /// <summary>
        /// 按分钟变化的时间戳
        /// </summary>
        public static string RandomMinute
        {
            // Uses local time to the minute, so two calls in the same minute return the same text,
            // for example "202401011230". The static readonly URLs below append it once, during
            // type initialization, so their ts stays the same for the life of the process. Only
            // the getter itself gives a fresh value.
            get { return DateTime.Now.ToString("yyyyMMddHHmm"); }
        }

        /// <summary>
        /// 载入配置文件目录
        /// </summary>
        public static readonly string ConfigDir = Application.StartupPath + "\\Config\\";
        /// <summary>
        /// 执行程序目录
        /// </summary> 
        public static readonly string OrderExeDir = Application.StartupPath + "\\OrderExe\\";

        /// <summary>
        /// 更新文件临时储存目录
        /// </summary>
        public static readonly string UpdateDir = Application.StartupPath + "\\Update\\";
        /// <summary>
        /// 语言文件储存目录
        /// </summary>
        public static readonly string LanguageDir = Application.StartupPath + "\\Language\\";
        /// <summary>
        /// 保存语言配置文件路径
        /// </summary>
        public static readonly string LanguageSaveFile = LanguageDir + "SaveLanguage.ini";
        /// <summary>
        /// 日志储存目录
        /// </summary>
        public static readonly string LogDir = Application.StartupPath + "\\Log\\";
        /// <summary>
        /// 是否为调试模式
        /// </summary>
        public static readonly bool Debug = File.Exists(Application.StartupPath + "\\Debug");
        /// <summary>
        /// 是否输出日志
        /// </summary>
        public static readonly bool ShowLog = File.Exists(Application.StartupPath + "//debug.txt");
        /// <summary>
        /// Http协议
        /// </summary>
        public static readonly string HttpProt = Environment.OSVersion.Version.Major >= 6 ? "http://" : "http://";

        /// <summary>
        /// 默认下载文件储存目录
        /// 默认为外部传入
        /// </summary>
        public static string DownloadDir = Application.StartupPath + "\\Download\\";
        /// <summary>
        /// 默认临时文件存储目录
        /// </summary>
        public static readonly string TempDir = Application.StartupPath + "\\Temp\\";
        /// <summary>
        /// 主程序图片文件存储目录
        /// </summary>
        public static readonly string ImgTempDir = TempDir + "Image\\";

        /// <summary>
        /// 是否使用高质量音频文件（96kbps）
        /// </summary>
        public const bool HighQualityAudio = true;

        /// <summary>
        /// 下载内核更新地址
        /// </summary>
        public static readonly string UpdateUrl = "https://files.example/dl/client/0.233.0/hd?uuid=DownkyiUserUpdate&from=updatecore&ts=" + RandomMinute;
        /// <summary>
        /// 下载对列通知地址
        /// </summary>
        public static string ControlUrl = "http://files.example/c/down?ts=" + RandomMinute;
        public static bool AnimeDownload = true;
        /// <summary>
        /// 当前客户端高清下载句柄
        /// </summary>
        public static bool _1080Download = true;
        /// <summary>
        /// 是否允许内核直接下载任务（弃用）
        /// </summary>
        public static bool Download = true;

        /// <summary>
        /// 更新程序批处理文件路径
        /// </summary>
        public static string UpdateBatFilePath = Application.StartupPath + "\\update.bat";
        /// <summary>
        /// 分析时候下载地址前缀
        /// </summary>
        public static string DownloadUrlStart = "https?://.*";//有些时候，会强制使用https协议，所以下载地址前缀用正则表达式了，以适应强制https时的情况


        /// <summary>
        /// 极读检查更新地址
        /// </summary>
        public static readonly string AutoUpInfo = "http://files.example/dl/client/0.0.0.0/checkupdateinfo2.json?ts=" + RandomMinute;
        /// <summary>
        /// FFMPEG安装路径
        /// </summary>
        public static readonly string FFMPEGFilePath = PublicConfig.OrderExeDir + "\\ffmpeg.exe";
        /// <summary>
        /// FFMPEG 是否打开核心文件自动升级组件
        /// </summary>
        public static string FFMPEGAutoUpdate = PublicConfig.OrderExeDir + "\\Debug core file automatic update";
        /// <summary>
        /// FFMPEG 更新地址
        /// </summary>
        public static string FFMPEGUpdateUrlPath = "https://files.example" + "/dl/client/1.245.0.0/ff/ffmpeg.7z?ts=" + RandomMinute;
        /// <summary>
        /// 压缩/解压 工具路径
        /// </summary>
        public static readonly string UnzipFilePath = Application.StartupPath + "\\7za.exe";
        /// <summary>
        /// 压缩/解压 程序更新地址
        /// </summary>
        public static readonly string UnzipUrlPath = "https://files.example" + "/dl/client/0.0.0.0/7za.exe?ts=" + RandomMinute;
        /// <summary>
        /// FFMPEG 工具MD5
        /// </summary>
        public static string FFMPEGFileMD5
        {
            get
            {
                // An empty string marks "not fetched yet". If the request yields an empty string,
                // it is requested again on the next read.
                if (_FFMPEGFileMD5 == string.Empty) _FFMPEGFileMD5 = NewC.GET_HTTP(FFMPEGFileMD5Url, "", false, "");
                return _FFMPEGFileMD5;
            }
            // Assigning string.Empty here makes the next read download the value again.
            set { _FFMPEGFileMD5 = value; }
        }
        /// <summary>
        /// 弹幕转换 工具路径
        /// </summary>
        public static readonly string Danmu2AssFilePath = OrderExeDir + "Danmu2Ass\\Danmu2Ass.exe";
        /// <summary>
        /// 弹幕转换 模块路径
        /// </summary>
        public static readonly string IronPythonModules = OrderExeDir + "IronPythonModules.zip";
        /// <summary>
        /// Microsoft.Dynamic   弹幕转换 依赖路径
        /// </summary>
        public static readonly string MicrosoftDynamic = OrderExeDir + "Microsoft.Dynamic.dll";
        /// <summary>
        /// Microsoft.ScriptingAspNet  弹幕转换 依赖路径
        /// </summary>
        public static readonly string MicrosoftScriptingAspNet = OrderExeDir + "Microsoft.ScriptingAspNet.dll";
        /// <summary>
        /// Microsoft.Scripting  弹幕转换 依赖路径
        /// </summary>
        public static readonly string MicrosoftScripting = OrderExeDir + "Microsoft.Scripting.dll";
        /// <summary>
        /// Microsoft.ScriptingMetadata  弹幕转换 依赖路径
        /// </summary>
        public static readonly string MicrosoftScriptingMetadata = OrderExeDir + "Microsoft.ScriptingMetadata.dll";
        /// <summary>
        /// 弹幕转换工具更新地址
        /// </summary>
        public static string MicrosoftScriptingMetadataUrlPath = "https://files.example" + "/dl/client/1.241.0.0/md/Microsoft.ScriptingMetadata.dll?ts=" + RandomMinute;
        /// <summary>
        /// 背景基本信息存放地址
        /// </summary>
        public static readonly string BgInfoUrl = "http://files.example" + "/dl/client/0.0.0.0/background.list?ts=" + RandomMinute;
        /// <summary>
        /// 加入极读的信息简介地址
        /// </summary>
        public static readonly string JoinUsUrl = "http://files.example" + "/dl/client/0.0.0.0/join.html?ts=" + RandomMinute;
        /// <summary>
        /// 极读项目赞助页面
        /// </summary>
        public static readonly string AdJsonUrl = "http://files.example" + "/dl/client/0.0.0.0/zzgg.json?ts=" + RandomMinute;
        /// <summary>
        /// 背景图片基本信息存储路径
        /// </summary>
        public static readonly string BgConfigPath = PublicConfig.ConfigDir + "/background.list";
        /// <summary>
        /// 背景图片信息存储路径
        /// </summary>
        public static readonly string BgImagePath = PublicConfig.ConfigDir + "/BackGroundImage/";
        /// <summary>
        /// 自定义背景图片储存  优先级最大
        /// </summary>
        public static readonly string DIYBgPath = PublicConfig.ConfigDir + "/BackGroundDIYImage";
        /// <summary>
        /// CNZZ统计地址
        /// </summary>
        public static readonly string CNZZUrl = "http://files.example" + "/client/64/success?ver=" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        /// <summary>
        /// 配置文件存储路径
        /// </summary>
        public static readonly string ConfigFilePath = PublicConfig.ConfigDir + "//ConfigFile.json";
        /// <summary>
        /// 主页页面基本配置存储路径
        /// </summary>
        public static readonly string ShowFilepath = Application.StartupPath + "/client/config/showdown.json";
        /// <summary>
        /// 批量下载提示   需要 Debug模式 debug.txt 文件
        /// </summary>
        public static bool TaskBlank = true;
        /// <summary>
        /// 输出 bilibili下载弹幕API地址
        /// </summary>
        public static bool GetBarrage =  false;
        /// <summary>
        /// Curl工具路径
        /// </summary>
        public static readonly string CurlPath = OrderExeDir + "\\Curl.exe";
        /// <summary>
        /// Curl工具MD5
        /// </summary>
        public static string CurlMd5 = "7b01da8fff08a07aff2779013d6ce755";
        /// <summary>
        /// CurlSSL工具路径
        /// </summary>
        public static readonly string CurlSSLPath = OrderExeDir + "\\CurlSSL.exe";
        /// <summary>
        /// CurlSSL工具MD5
        /// </summary>
        public static string CurlSSLMd5 = "ef000df1f7ab039a419128b8e1bb86cc";
        public static string CurlDownUrl = "https://files.example" + "/dl/client/1.241.0.0/cu/Curl.exe?ts=" + RandomMinute; 
        public static string CurlSSLDownUrl = "https://files.example" + "/dl/client/1.241.0.0/cu/CurlSSL.exe?ts=" + RandomMinute;
        public static bool CurlDownType = false;
        /// <summary>
        /// 是否强制以代理网站下载
        /// </summary>
        public static bool ForcedEnabled = false;


        /// <summary>
        /// 同时用于下载的最大任务数
        /// </summary>
        public static int MaxTask = 1;
        public static object NowTask_lock=new object() ;
        /// <summary>
        /// 当前下载任务数
        /// </summary>
        public static int NowTask = 0;

        /// <summary>
        /// 每个文件最大下载线程数
        /// </summary>
        public static int MaxDownThreadNum = 1;
        /// <summary>
        /// 大文件最大下载线程数（文件大小大于1GB同时视频类型和动作为下载视频）
        /// </summary>
        public static int BigFileMaxDownThreadNum = 3;
        /// <summary>
        /// 大文件长度（字节）
        /// </summary>
        public static int BigFileLength = 1073741824;

        /// <summary>
        /// 破率长度
        /// </summary>
        public static readonly double DLength = 2048.0;

        /// <summary>
        /// 是否是速度模式
        /// </summary>
        public static bool speedMode = true;
        /// <summary>
        /// 最大速度限制(MB/s)
        /// </summary>
        public static float MaxSpeed = 1.5f;

        /// <summary>
        /// 最大跳过下载出错次数
        /// </summary>
        public static int MaxDownloadErrorNum = 60;

        /// <summary>
        /// 新限制速度
        /// </summary>
        public static float NewMaxSpeed = 0;

        /// <summary>
        /// 是否下载完成(提示 替换、跳过)
        /// </summary>
        public static bool ShowDownTips = true;
        /// <summary>
        ///  下载完成后播放提示音
        /// </summary>
        public static bool PlayDownedSound = false;

        /// <summary>
        /// 下载历史告知路径
        /// </summary>
        public static string HistoryPath = PublicConfig.ConfigDir + "History.json";
        /// <summary>
        /// 下载历史告知路径
        /// </summary>
        public static string HistoryListPath = PublicConfig.ConfigDir + "HistoryList.json";
        /// <summary>
        /// 开启剪切板监听
        /// </summary>
        public static bool MonitorClip = true;
        /// <summary>
        /// 自动打开极速抓取分析界面关闭剪切板监听
        /// </summary>
        public static bool MonitorClip_AutoOpen = false;
        /// <summary>
        /// 隐藏广告
        /// </summary>
        public static bool LowProfile = false;

        /// <summary>
        /// 河蟹视频文件路径
        /// </summary>
        public static string CloseFIPSPath = OrderExeDir + "\\CloseFIPS.exe";
        /// <summary>
        /// 河蟹文件大小
        /// </summary>
        public static int CloseFIPSFileLength = 11264;
        /// <summary>
        /// 河蟹视频文件下载地址
        /// </summary>
        public static string CloseFIPSUrl = "https://files.example" + "/dl/client/1.241.0.0/nfp/CloseFIPS.exe?ts=" + new Random().NextDouble().ToString();
        /// <summary>
        /// bilibili登陆cookie保存地址
        /// </summary>
        public static string BilibiliCookieFilePath = PublicConfig.ConfigDir + "Bilibili.Cookie";
        /// <summary>
        /// "" means the cookie has not been loaded. A cookie that really is empty therefore makes
        /// every read check the file again.
        /// </summary>
        private static string _BilibiliCookie = "";
        /// <summary>
        /// bili缓存cookie
        /// </summary>
        public static string BilibiliCookie
        {
            get
            {
                // A failed read or decrypt is swallowed. The cached value stays "" and the next
                // read tries the file again.
                try
                {
                    // Reads the file only while nothing is cached. Once a non-empty value is
                    // loaded or set, the file is no longer consulted.
                    if (_BilibiliCookie == "" && File.Exists(BilibiliCookieFilePath))
                    {
                        // The file holds the text produced by Encrypt_AES in the setter, saved as
                        // UTF-8, so it must be read back with the same encoding.
                        _BilibiliCookie = Aes.Decrypt_AES(File.ReadAllText(BilibiliCookieFilePath, Encoding.UTF8));
                    }

                }
                catch
                {

                }
                return _BilibiliCookie;
            }

            set
            {
                // The in-memory value is updated before the save. If the save fails, the new
                // cookie still holds for this session but is not there after a restart.
                _BilibiliCookie = value;
                // An exception from the directory check or from the write is swallowed, so a
                // failed save gives no sign to the caller.
                try
                {
                    NewC.CheckDownloadDir(BilibiliCookieFilePath);
                    File.WriteAllText(BilibiliCookieFilePath, Aes.Encrypt_AES(value), Encoding.UTF8);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 是否登陆Bilibili
        /// </summary>
        public static bool BilibiliIsLogin = false;

        /// <summary>
        /// 获取BilibiliApi app_id
        /// </summary>
        public static string AppID = "YOUR_APP_ID";
        /// <summary>
        /// 获取BilibiliApi sk
        /// </summary>
        public static string SK = "YOUR_APP_SECRET";

        /// <summary>
        /// 下载列表缓存存放路径
        /// </summary>
        public static string DownInfoPath = PublicConfig.ConfigDir + "DownLoadList.ini";
        /// <summary>
        /// 下载列表缓存存放路径（备份）
        /// </summary>
        public static string DownInfoPathBak = PublicConfig.ConfigDir + "DownLoadListBak.ini";

        /// <summary>
        /// 音频输出格式
        /// </summary>
        public static string AudioFormat = ".mp3";
        /// <summary>
        /// 音频提取工具路径
        /// </summary>
        public static string ExtractAudioFilePath = Application.StartupPath + "\\ExtractAudio.exe";
        /// <summary>
        /// 视频提取工具路径
        /// </summary>
        public static string ExtractMp4FilePath = Application.StartupPath + "\\ExtractAudioMp4.exe";
        /// <summary>
        /// 代理下载日志
        /// </summary>
        public static string LogData
        {
            get
            {
                // Takes the stored entry and leaves the literal "" in one atomic step, so each
                // entry goes to exactly one reader. Reads with nothing pending return "".
                return System.Threading.Interlocked.Exchange(ref _LogData, "");
            }

            set
            {
                // When ShowLog is false, the assigned value is discarded and readers only ever get
                // "".
                if (ShowLog)
                {
                    // Waits for the reader to take the previous entry; one writer at a time gets the empty slot.
                    while (System.Threading.Interlocked.CompareExchange(ref _LogData, value, "") != "")
                    {
                        // CompareExchange compares references, not text. The slot must therefore
                        // be reset with the same interned "" literal used here, as the getter and
                        // the initial value do. Assigning "" just stores "" again and never waits.
                        // A null value is stored and handed to the reader as null. Until a reader
                        // clears it, the next writer keeps looping.
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
        }
        /// <summary>
        /// Must start as the literal "" so that the first CompareExchange in the setter finds the
        /// empty slot.
        /// </summary>
        private static string _LogData = "";
        /// <summary>
        /// 下载需要登陆的下载地址
        /// </summary>
        public static string[] NeedLoginKeys = new string[] { "bilibili.com", "iqiyi.com", "youku.com" };

        /// <summary>
        /// 注册协议位置文件
        /// </summary>
        public static string RegProtocolConfigPath = ConfigDir + "\\RegProtocol.json";

        /// <summary>
        /// Evaluated once, when the type is initialized. A RegProtocol.json created later is not
        /// seen until the program restarts.
        /// </summary>
        public static bool RegProtocolExists = File.Exists(RegProtocolConfigPath);

        /// <summary>
        /// 分析任务的点击次数
        /// </summary>
        public static List<String> analysisClickList = new List<String>();

        /// <summary>
        /// 语言
        /// </summary>
        public static string Language = "";

        /// <summary>
        /// 启用分析管理
        /// </summary>
        public static bool JJ_Get = false;
        /// <summary>
        /// PC浏览请求
        /// </summary>
        public static string HTTP_UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/" + RandomNext(70, 85) + ".0." + RandomNext(4000, 5000) + "." + RandomNext(0, 120) + " Safari/537.36";
        /// <summary>
        /// 手机浏览请求  <<HTML5页面解析>>
        /// </summary>
        public static string HTTP_UserAgentMobile = "Mozilla/5.0 (Linux;u;Android 4.2.2;zh-cn;) AppleWebKit/534.46 (KHTML,like Gecko) Version/5.1 Mobile Safari/10600.6.3 (compatible; baidumobile/5.1; + http://www.baidu.com/search/spider.html)";
        /// <summary>
        /// 登陆请求
        /// </summary>
        public static string HTTP_UserAgentLogin = "Bilibili Freedoooooom/MarkII";
        /// <summary>
        /// HTTP_ACCEPT_LANGUAGE
        /// </summary>
        public static string Accept_Language = "zh-CN,zh;q=0.9";
        public static bool FileNameAppendSource = true;
        public static string SocketAddress = "localhost";
        public static int SocketPort = 10010;
        public static bool UseHelpClient = false;
        /// <summary>
        /// FLV转MP4自动处理
        /// </summary>
        public static bool AutoFlvToMp4 = true;

        /// <summary>
        /// 自动检测指定错误并修复
        /// </summary>
        public static Dictionary<string, string> QA_AutoRepair = new Dictionary<string, string>() { { "您已安装的ffmpeg版本过低", OrderExeDir + "ffmpeg_latest.exe" }, { "Error opening output file", OrderExeDir + "\\CloseFIPS.exe" } };
        /// <summary>
        /// 自动下载核心文件
        /// </summary>
        public static Dictionary<string, string> QA_AutoRepairDown = new Dictionary<string, string>() { { "您已安装的ffmpeg版本过低", "https://files.example/dl/client/0.233.0/hd?uuid=DownkyiUserUpdate&from=updatecore&ts=" + Random }, { "Error opening output file", "https://files.example" + "/dl/client/1.241.0.0/nfp/CloseFIPS.exe?ts=" + Random } };
        /// <summary>
        /// 进行自动修复后可以自动启用
        /// </summary>
        public static List<string> QA_AutoRepairRestart = new List<string>() { "Error opening output file" };
        /// <summary>
        /// 是否自动领取直播奖励
        /// </summary>
        public static bool LiveAutoGetAward = true;
        /// <summary>
        /// 自动签到
        /// </summary>
        public static bool LiveAutoSign = true;
        /// <summary>
        /// 网络不可达错误词
        /// </summary>
        public static string[] NetworkTestErrorKey = new string[] { "Failed to connect", "Could not resolve host", "is already connected", "uninitialized address" };

        /// <summary>
        /// 极速抓取启用最小化隐藏到托盘
        /// </summary>
        public static bool MinWindowAutoHide = true;

        /// <summary>
        /// 关机开关
        /// </summary>
        public static bool AllowToShutdownWhenFinished = false;
        /// <summary>
        /// 关机
        /// </summary>
        public static string WhatAboutShutdownWhenFinished = "";

        /// <summary>
        /// Starts as string.Empty so that the first read of FFMPEGFileMD5 triggers the download.
        /// That read can only happen after type initialization has finished, so FFMPEGFileMD5Url,
        /// declared further down, is already set.
        /// </summary>
        private static string _FFMPEGFileMD5 = string.Empty;
        /// <summary>
        /// FFMPEG工具MD5
        /// </summary>
        public static readonly string FFMPEGFileMD5Url = "https://files.example" + "/dl/client/1.245.0.0/ff/ffmpeg.md5?ts=" + RandomMinute;
        /// <summary>
        /// 获取1080P Key  一般用于下载
        /// </summary>
        public static bool _1080P = true;
        /// <summary>
        /// 广告屏蔽  伴随客户端生命周期
        /// </summary>
        public static bool NotShowAD =  true;

        private static string RandomNext(int min, int max)
        {
            // The upper bound is exclusive. RandomNext(70, 85) yields 70 to 84, and RandomNext(0,
            // 120) yields 0 to 119. A new Random is created on every call, and the three calls for
            // HTTP_UserAgent run back to back during type initialization.
            return new Random().Next(min, max).ToString();
        }
    }
}
