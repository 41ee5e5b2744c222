using Focus.Masters.BL;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The AI setup's three-letter codes: a 1-based number written in base 26 with A for 0.
    /// </summary>
    public class AITests
    {
        [Fact]
        public void NumbersBecomeThreeLetterCodesThatCarryAndWrap()
        {
            var objAI = new AI(0);
            Assert.Equal("AAA", objAI.GetAlphabetFromBase10(1));
            Assert.Equal("AAZ", objAI.GetAlphabetFromBase10(26));
            Assert.Equal("ABA", objAI.GetAlphabetFromBase10(27));
            Assert.Equal("BBA", objAI.GetAlphabetFromBase10(703));
            Assert.Equal("ZZZ", objAI.GetAlphabetFromBase10(17576));
            Assert.Equal("AAA", objAI.GetAlphabetFromBase10(17577));
        }
    }
}
