using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootsToTheTitle()
        {
            World.BootToTitle();
        }
    }
}
