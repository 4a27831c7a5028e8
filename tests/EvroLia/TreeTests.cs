using Xunit;

namespace Tests.EvroLia;

public class SmokeTests
{
    [Fact]
    public void Runs() => Assert.True(true);
}
