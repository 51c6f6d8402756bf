using System.Collections.Generic;

namespace Common.lang
{
    /// <summary>
    /// Holds the Traditional Chinese (Hong Kong) table as a single static dictionary, built once
    /// per AppDomain on first access to the class. Its texts are not in this source, so it starts
    /// empty.
    /// </summary>
    public static class Zh_hk
    {
        public static Dictionary<string, string> Default = new Dictionary<string, string>()
        {
        };
    }
}
