/*
 * Checks BMGlyph's kerning lookups and its Trim to a bounding rectangle.
 */
using Xunit;

public class BMGlyphTests
{
    [Fact]
    public void KerningPairsAreReplacedNotRepeated()
    {
        BMGlyph glyph = new BMGlyph();
        Assert.Equal(0, glyph.GetKerning(65));
        glyph.SetKerning(65, 3);
        glyph.SetKerning(66, -2);
        glyph.SetKerning(65, 5);
        Assert.Equal(5, glyph.GetKerning(65));
        Assert.Equal(-2, glyph.GetKerning(66));
        // Two ids leave four entries, so setting 65 again replaced its amount instead of adding
        // another pair.
        Assert.Equal(4, glyph.kerning.Count);
        Assert.Equal(0, glyph.GetKerning(0));
    }

    [Fact]
    public void TrimClipsToTheRectangle()
    {
        BMGlyph glyph = new BMGlyph { x = 2, y = 3, width = 10, height = 10 };
        // The x span 2..12 clipped to 4..9 gives x 4, width 5 and offsetX 2, while the y span
        // 3..13 already lies inside 1..20 and stays as it is.
        glyph.Trim(4, 1, 9, 20);
        Assert.Equal(4, glyph.x);
        Assert.Equal(5, glyph.width);
        Assert.Equal(2, glyph.offsetX);
        Assert.Equal(3, glyph.y);
        Assert.Equal(10, glyph.height);
    }
}
