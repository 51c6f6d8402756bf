namespace Mode
{
    /// <summary>
    /// 广告信息
    /// </summary>
    public class Ad
    {
    }
}
