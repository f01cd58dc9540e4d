using Xunit;

public class LibraryTests
{
    [Fact]
    public void MD5Hash_GetAndVerify()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Hash.Get("abc"));
        Assert.True(MD5Hash.Verify("abc", "900150983CD24FB0D6963F7D28E17F72"));
    }
}
