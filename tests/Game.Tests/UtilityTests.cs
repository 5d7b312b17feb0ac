/*
 * Checks small helpers on fixed inputs: AString and AStringEx byte strings and their code page 936
 * conversion, ARectI edges and deflation, FilterHelper word masking and ABase.isEmpty.
 */
using Xunit;

public class UtilityTests
{
    [Fact]
    public void AStringAndARectFollowTheirByteAndEdgeRules()
    {
        Assert.Equal(3105, new AString("ab").GetHashCode());
        // StrLen counts bytes up to the first zero, so the trailing 0x63 is not counted.
        Assert.Equal(2, AString.StrLen(new byte[] { 0x61, 0x62, 0, 0x63 }));
        Assert.Equal(0, new AString("AB").CompareNoCase(new AString("ab").AnsiStr));
        Assert.Equal(-1, new AString("B").CompareNoCase(new AString("a").AnsiStr));
        Assert.Equal("ab", new AString(new AString(), new AString("ab")).ToString());
        Assert.Equal("", new AString().ToString());
#pragma warning disable CS0618
        Assert.Equal("ab", new AStringEx(new AStringEx("ab"), new AStringEx()).ToString());
        Assert.Equal("", new AStringEx().ToString());
#pragma warning restore CS0618

        ARectI rc = new ARectI(0, 0, 10, 10);
        Assert.True(rc.PtInRect(9, 9));
        // The right edge is exclusive: x 10 lies outside a rectangle from 0 to 10.
        Assert.False(rc.PtInRect(10, 0));
        // Deflate(2, 3) moves each side in by 2 horizontally and 3 vertically: (0, 0, 10, 10)
        // becomes (2, 3, 8, 7).
        rc.Deflate(2, 3);
        Assert.Equal(new ARectI(2, 3, 8, 7), rc);

        FilterHelper filter = new FilterHelper();
        filter.Init("bad,,evil");
        // The empty entry between commas masks nothing; each listed word becomes one star per
        // letter.
        Assert.Equal("so *** ****", filter.FilterString("so bad evil"));
        Assert.False(ABase.isEmpty(new Named()));
    }

    class Named
    {
        public string name = "x";
    }

    [Fact]
    public void ChineseTextGoesThroughCodePage936()
    {
        byte[] gbk = { 0xD6, 0xD0, 0xCE, 0xC4 };
        Assert.Equal(gbk, ACodingUtility.UTF8ToGB2312_Bytes("\u4E2D\u6587"));
        Assert.Equal(gbk, new AString("\u4E2D\u6587", false).AnsiStr);
        Assert.Equal("\u4E2D\u6587", AString.RefToBytes(gbk).UnicodeStr);
#pragma warning disable CS0618
        Assert.Equal("\u4E2D\u6587", AStringEx.RefToBytes(gbk).UnicodeStr);
#pragma warning restore CS0618
        // The cast path keeps only the low byte of each char.
        Assert.Equal(new byte[] { 0x2D, 0x87 }, new AString("\u4E2D\u6587").AnsiStr);
    }
}
