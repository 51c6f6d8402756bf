namespace Mode
{
    /// <summary>
    /// 下载任务信息
    /// </summary>
    public class JJDownInfo
    {
        public BiliPInfo Pinfo { get; set; }
    }
}
