/*
 * Tests for TagData reading a texture tag XML file: the folder holding the file gives Level, the
 * name cave_TextureTag.xml gives MapFile "cave", and each child of the root becomes a texture
 * whose size attribute is its Scale.
 */
using System.Globalization;
using System.IO;
using BRATETOR.TextureTag;
using Xunit;

public class TextureTagTests
{
    private static string WriteTag(string xml)
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "forest");
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "cave_TextureTag.xml");
        File.WriteAllText(file, xml);
        return file;
    }

    [Fact]
    public void ReadsLevelMapAndTexturesInOrder()
    {
        string file = WriteTag("<textures><rock size=\"2.5\"/><grass size=\"1\"/></textures>");
        TagData tag = new TagData(file);
        Assert.Equal(file, tag.Filename);
        Assert.Equal("forest", tag.Level);
        Assert.Equal("cave", tag.MapFile);
        Assert.Equal(new[] { "rock", "grass" }, System.Array.ConvertAll(tag.Textures, t => t.Name));
        Assert.Equal(new[] { 2.5f, 1f }, System.Array.ConvertAll(tag.Textures, t => t.Scale));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator, so "2.5" must still read as 2.5.
        // The finally block restores the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal(2.5f, new TagData(file).Textures[0].Scale); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void FindTextureGivesFirstOfNameOrNull()
    {
        // With a duplicate name the first match wins, and an unknown name gives null.
        TagData tag = new TagData(WriteTag("<textures><rock size=\"2\"/><grass size=\"1\"/><rock size=\"3\"/></textures>"));
        Assert.Equal(2f, tag.FindTexture("rock").Scale);
        Assert.Null(tag.FindTexture("sand"));
    }

    [Fact]
    public void ToStringListsTexturesOnlyWhenThereAreSome()
    {
        string file = WriteTag("<textures><rock size=\"2.5\"/></textures>");
        // Lines are joined with CRLF and each texture is tab-indented. Without textures, the
        // Textures line is left out and there is no trailing line break.
        Assert.Equal("Filename:" + file + "\r\nLevel:forest\r\nMap File:cave\r\nTextures:\r\n\tName:rock Scale:2.5\r\n", new TagData(file).ToString());
        file = WriteTag("<textures/>");
        Assert.Equal("Filename:" + file + "\r\nLevel:forest\r\nMap File:cave", new TagData(file).ToString());
    }
}
