using Xunit;

namespace UnitTests
{
    /// <summary>
    /// xUnit creates a fresh instance of this class for every Fact, so fields never carry state
    /// from one case to another.
    /// </summary>
    public class UnitTest1
    {
        /// <summary>
        /// A Fact passes unless its body throws.
        /// </summary>
        [Fact]
        public void TestIfApiRespodsToCorrectInput()
        {
        }

        //out of range tests
        [Fact]
        public void TestOutOfRangeInputTextLength()
        {
        }

        [Fact]
        public void TestOutOfRangeInputNullText()
        {
        }
        [Fact]
        public void TestOutOfRangeInputCreativityMax()
        {
        }
        [Fact]
        public void TestOutOfRangeInputCreativityLeast()
        {
        }
        [Fact]
        public void TestOutOfRangeInputResponseCountMax()
        {
        }
        [Fact]
        public void TestOutOfRangeInputResponseCountLeast()
        {
        }
    }
}
