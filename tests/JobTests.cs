using Xunit;

namespace Tests
{
    public class JobTests
    {
        [Fact]
        public void ClassicLevelIsWonByMoves()
        {
            var run = Play.Classic();
            run.Moves("right", "right", "right", "right", "right");
            run.Run("wait 2");
            Assert.Contains("text BasePoint: Base Points: +100", Play.Look);
        }
    }
}
