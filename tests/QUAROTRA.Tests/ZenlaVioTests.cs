using Xunit;
namespace QUAROTRA.Tests
{
    public class ZenlaVioTests
    {
        [Fact]
        public void Smoke() { Assert.True(true); }
    }
}
