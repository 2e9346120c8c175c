using YUtil.Util.StringUtil;
using Xunit;

namespace GameClient.Tests
{
    public class StringUtilityTests
    {
        [Fact]
        public void BreakLongString_InsertsSymbolWhereTheWidthRunsOver()
        {
            Assert.Equal("abcd\nef", StringUtility.BreakLongString("abcdef", 3, '\n'));
        }

        [Fact]
        public void BreakLongString_CountsChineseAsTwo()
        {
            Assert.Equal("中文\n字", StringUtility.BreakLongString("中文字", 3, '\n'));
        }
    }
}
