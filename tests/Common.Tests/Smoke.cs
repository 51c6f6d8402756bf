using Xunit;
namespace Common.Tests
{
    public class Smoke
    {
        [Fact]
        public void Md5() { Assert.Equal("900150983cd24fb0d6963f7d28e17f72", NewC.GetMd5("abc", false).ToLower()); Assert.Equal(System.Windows.Forms.Application.StartupPath, System.IO.Path.GetDirectoryName(typeof(Smoke).Assembly.Location)); }
    }
}
