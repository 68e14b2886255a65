/*
 * Checks that chs2pyConvert gives the pinyin initial of each Chinese character and keeps Latin
 * letters and digits, so that ordinal sorting of its results orders names by those initials.
 */
using System;
using System.Linq;
using LanvaTo.Classes;
using Xunit;

namespace LanvaTo.Tests
{
    public class Chs2pyTests
    {
        [Fact]
        public void Chs2pyConvert_GivesPinyinInitialsSoNamesSortByPinyin()
        {
            Assert.Equal("ZS", chs2py.chs2pyConvert("张三"));
            Assert.Equal("OY", chs2py.chs2pyConvert("欧阳"));
            // Letters and digits are kept; a missing name sorts first.
            Assert.Equal("Tom2", chs2py.chs2pyConvert("Tom2"));
            Assert.Equal("", chs2py.chs2pyConvert(null));

            string[] names = { "王五", "张三", "安然", "李四", "陈一" };
            string[] sorted = names.OrderBy(n => chs2py.chs2pyConvert(n), StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "安然", "陈一", "李四", "王五", "张三" }, sorted);
        }
    }
}
