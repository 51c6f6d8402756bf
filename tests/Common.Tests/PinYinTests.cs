using Xunit;

namespace Common.Tests
{
    /// <summary>Job 9: pinyin of Chinese text, its initials, and of some provinces.</summary>
    public class PinYinTests
    {
        [Fact]
        public void LevelOneWordsGiveCapitalisedSyllables()
        {
            Assert.Equal("ZhongGuo", PinYinConverter.Get("中国"));
            // The first and the last run of the level-1 block, at both ends of the twelve blocks.
            Assert.Equal("AZuo", PinYinConverter.Get("啊座"));
            Assert.Equal("AoBa", PinYinConverter.Get("澳八"));
        }

        [Fact]
        public void LevelTwoCharactersComeFromTheirTable()
        {
            Assert.Equal("Chu", PinYinConverter.Get('亍'));
            Assert.Equal("Zha", PinYinConverter.Get('齄'));
        }

        [Fact]
        public void OtherCharactersPassThrough()
        {
            Assert.Equal("ab1，Zhong c!", PinYinConverter.Get("ab1，中 c!"));
            Assert.Equal("", PinYinConverter.Get(""));
            // Outside GB2312: kept as it is.
            Assert.Equal("丂", PinYinConverter.Get("丂"));
        }

        [Fact]
        public void GetFirstGivesInitials()
        {
            Assert.Equal("ZG", PinYinConverter.GetFirst("中国"));
            Assert.Equal("Z1a", PinYinConverter.GetFirst("中1a"));
            Assert.Equal("C", PinYinConverter.GetFirst('亍'));
            Assert.Equal("", PinYinConverter.GetFirst(""));
        }

        [Fact]
        public void ProvincesGiveTheirFullPinyin()
        {
            Assert.Equal("HeiLongJiangSheng", NewC.GetProvinces("黑龙江"));
            Assert.Equal("NeiMengGuZiZhiQu", NewC.GetProvinces("内蒙古"));
            Assert.Equal("", NewC.GetProvinces("北京"));
        }
    }
}
