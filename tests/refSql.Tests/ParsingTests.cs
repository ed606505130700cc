using Xunit;

namespace refSql.Tests
{
    public class ParsingTests
    {
        [Fact]
        public void GetIntFromString_ReadsDigitsAndFallsBack()
        {
            Assert.Equal(42, Parsing.GetIntFromString("42"));
            Assert.Equal(-1, Parsing.GetIntFromString("abc", -1));
        }
    }
}
