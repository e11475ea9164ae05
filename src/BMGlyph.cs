using UnityEngine;
using System.Collections.Generic;

//数据结构参考：http://www.angelcode.com/products/bmfont/doc/file_format.html

[System.Serializable]
public class BMGlyph
{
	public int index;
	public int x, y, width, height;
	public int offsetX, offsetY;
	public int advance;
	public int channel;
	public List<int> kerning; // Pairs of values: previous char, kerning amount, previous char, kerning amount, etc.
	
	public BMGlyph ()
	{
	}
	
	/// <summary>
	/// Returns the stored amount for previousChar. Returns 0 when there is no list, when
	/// previousChar is 0, or when no pair matches.
	/// </summary>
	public int GetKerning (int previousChar)
	{
		if ((kerning != null) && (previousChar != 0)) {
			for (int i = 0, imax = kerning.Count; i < imax; i += 2) {
				if (kerning [i] == previousChar)
					return kerning [i + 1];
			}
		}
		return 0;
	}
	
	public void SetKerning (int previousChar, int amount)
	{
		if (kerning == null)
			kerning = new List<int> ();
		
		// An existing pair gets its amount replaced, so each previous char appears at most once in
		// the list.
		for (int i = 0; i < kerning.Count; i += 2) {
			if (kerning [i] == previousChar) {
				kerning [i + 1] = amount;
				return;
			}
		}
		
		kerning.Add (previousChar);
		kerning.Add (amount);
	}

    /// <summary>
    /// Trim the glyph, making it match the specified rectangle.
    /// </summary>
    /// <param name="xMin">Min x (left) value of the rectangle.</param>
    /// <param name="yMin">Minimum y (top) value of the rectangle.</param>
    /// <param name="xMax">Max x (right) value of the rectangle.</param>
    /// <param name="yMax">The maximum y (bottom) value of the rectangle.</param>
    public void Trim(int xMin, int yMin, int xMax, int yMax)
    {
        // The right and bottom edges are taken before x and y move. Example: x=2, width=10,
        // xMin=4, xMax=9 gives x=4, width=8, offsetX+2; the edge 12 exceeds 9, so width becomes 5.
        int right = x + width;
        int bottom = y + height;

        if (x < xMin)
        {
            int offset = xMin - x;
            x += offset;
            width -= offset;
            offsetX += offset;
        }

        if (y < yMin)
        {
            int offset = yMin - y;
            y += offset;
            height -= offset;
            offsetY += offset;
        }

        if (right > xMax) width -= right - xMax;
        if (bottom > yMax) height -= bottom - yMax;
    }
}
