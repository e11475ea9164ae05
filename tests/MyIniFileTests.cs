/*
 * Checks MyIniFile on one INI string: section names come back with their brackets, items are read
 * per section by bare name, and single values are looked up by section and key.
 */
using System.Collections.Generic;
using Xunit;

public class MyIniFileTests
{
    /// <summary>
    /// Lines end in CR LF, which the parser needs, as the last test shows.
    /// </summary>
    const string Ini = "[Option]\r\nAssetsUrl=http://127.0.0.1:8000/\r\nVersionUrl=http://127.0.0.1:8000/v\r\n[Assets]\r\n_luascripts_1=abc,10\r\nbasic_uis_1=def,20\r\n";

    [Fact]
    public void ReadsSectionsItemsAndOneValue()
    {
        List<string> sections = new List<string>();
        MyIniFile.GetAllSections(Ini, ref sections);
        Assert.Equal(new[] { "[Option]", "[Assets]" }, sections);

        Dictionary<string, string> items = new Dictionary<string, string>();
        MyIniFile.GetAllSectionsItems(Ini, "Assets", ref items);
        Assert.Equal(2, items.Count);
        Assert.Equal("def,20", items["basic_uis_1"]);

        string value = null;
        MyIniFile.GetSectionsValue(Ini, "Option", "VersionUrl", ref value);
        Assert.Equal("http://127.0.0.1:8000/v", value);
        // A key absent from the named section overwrites value with an empty string instead of
        // leaving the earlier result.
        MyIniFile.GetSectionsValue(Ini, "Assets", "VersionUrl", ref value);
        Assert.Equal(string.Empty, value);
    }

    [Fact]
    public void ALineWithoutEqualsInTheSectionIsSkipped()
    {
        Dictionary<string, string> items = new Dictionary<string, string>();
        // A comment-style line without = inside Assets is not counted as an item.
        MyIniFile.GetAllSectionsItems(Ini.Replace("[Assets]\r\n", "[Assets]\r\n; bundles\r\n"), "Assets", ref items);
        Assert.Equal(2, items.Count);
    }

    [Fact]
    public void SplitsOnCarriageReturnOnly()
    {
        // Without CR line ends the whole file is one line, and no section starts.
        Dictionary<string, string> items = new Dictionary<string, string>();
        MyIniFile.GetAllSectionsItems(Ini.Replace("\r", string.Empty), "Assets", ref items);
        Assert.Empty(items);
    }
}
