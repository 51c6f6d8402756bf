// Stand-in for the obfuscator's hook that FormatMp4's constructor calls: a partial method with no
// body, so the call compiles away.
namespace Common.ffmpeg
{
    public partial class FormatMp4
    {
        static partial void InitializeRuntime(FormatMp4 instance);
    }
}
