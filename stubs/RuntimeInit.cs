// Stand-in for the obfuscator's start-up hook (called by Language.InitializeRuntime); it does nothing.
namespace LGhDNtnqWfGyu5rAX7
{
    internal static class T2CB1UuTDSBTYundJ9
    {
        internal static void O7bFSpuzpPN4g()
        {
        }
    }
}
