using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StoreStartLogsInAndReachesHomeWithTheUsersFigures()
        {
            using (var game = new GameSession().ToHome())
            {
                string home = game.Show();
                Assert.Contains("<Home>", home);
                Assert.Contains("goldNumber \"50000\"", home);
                Assert.Contains("stoneNumber \"3000\"", home);
            }
        }
    }
}
