using Xunit;

public class SmokeTests
{
    [Fact]
    public void StartExitsCleanly() => Assert.Equal(0, Start.Program.Main(new string[0]));
}
