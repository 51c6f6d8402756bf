// Stand-in for the obfuscator's start-up hook (called by Language.InitializeRuntime); it does nothing.
namespace Obfuscation
{
    internal static class RuntimeInit
    {
        internal static void Initialize()
        {
        }
    }
}
