using Xunit;

public class BuildTests
{
    [Fact]
    public void XorCodecIsPresent()
    {
        Assert.NotNull(typeof(XorCodec));
    }
}
