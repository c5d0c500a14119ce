/*
 * Xunit tests for BraroTor: point3 arithmetic, the terrain mask converter's corner weights, layer
 * lists and alpha-map files, and the decal compositer's blending and file cleanup. The helpers
 * build the fixtures: TempDir makes an isolated folder for each test, WriteBmp writes small
 * bitmaps whose rows repeat given colours, and Pixel reads colours back from the top row.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BraroTor;
using Xunit;

public class BraroTorTests
{
    private static string TempDir(string name)
    {
        // The random middle folder keeps runs apart, while the last folder name is chosen by the
        // test, such as one containing a dot.
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// The image width is the number of colours given. For example, height 2 with four colours
    /// gives a 4 by 2 image with identical rows.
    /// </summary>
    private static void WriteBmp(string file, PixelFormat format, int height, params Color[] row)
    {
        using(Bitmap bitmap = new Bitmap(row.Length, height, format))
        {
            for(int y = 0; y < height; y++)
                for(int i = 0; i < row.Length; i++)
                    bitmap.SetPixel(i, y, row[i]);
            bitmap.Save(file, ImageFormat.Bmp);
        }
    }

    private static Color Pixel(string file, int x)
    {
        // Disposing the bitmap releases the file, so later steps can overwrite or delete it.
        using(Bitmap bitmap = new Bitmap(file))
            return bitmap.GetPixel(x, 0);
    }

    [Fact]
    public void Point3Arithmetic()
    {
        point3 a = new point3(1f, 2f, 3f);
        point3 b = new point3(4f, 8f, 6f);
        Assert.Equal(new[] { 5f, 10f, 9f }, Xyz(a + b));
        Assert.Equal(new[] { 3f, 4f, 5f }, Xyz(a + 2f));
        Assert.Equal(new[] { -3f, -6f, -3f }, Xyz(a - b));
        Assert.Equal(new[] { 0f, 1f, 2f }, Xyz(a - 1f));
        // A scalar on the left also works per component: 1 - (1,2,3) is (0,-1,-2).
        Assert.Equal(new[] { 0f, -1f, -2f }, Xyz(1f - a));
        Assert.Equal(new[] { 4f, 16f, 18f }, Xyz(a * b));
        Assert.Equal(new[] { 2f, 4f, 6f }, Xyz(a * 2f));
        Assert.Equal(new[] { 4f, 4f, 2f }, Xyz(b / a));
        Assert.Equal(new[] { 2f, 4f, 3f }, Xyz(b / 2f));
        // Dot sums the component products: 1·4 + 2·8 + 3·6 = 38.
        Assert.Equal(38f, point3.Dot(a, b));
    }

    private static float[] Xyz(point3 p)
    {
        return new[] { p.x, p.y, p.z };
    }

    [Fact]
    public void GetAlphaWeighsEachCorner()
    {
        TerrainMaskConverter converter = new TerrainMaskConverter();
        int[] layers = { 1, 2, 3, 4, 5, 6, 7, 8 };
        // Each corner of the unit cube puts the whole weight on a single entry: (1,0,0) on the
        // eighth and (0,1,1) on the seventh.
        Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1f }, converter.getAlpha(new point3(1f, 0f, 0f), layers));
        Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f }, converter.getAlpha(new point3(0f, 1f, 1f), layers));
        // At the centre all eight weights are equal at 0.125, one eighth each.
        float[] mid = converter.getAlpha(new point3(0.5f, 0.5f, 0.5f), layers);
        Assert.All(mid, w => Assert.Equal(0.125f, w));
    }

    [Fact]
    public void LayerArrays()
    {
        TerrainMaskConverter converter = new TerrainMaskConverter();
        // Four layers give three entries and eight give seven.
        Assert.Equal(new[] { 3, 5, 7 }, converter.getLayerArray(4));
        Assert.Equal(new[] { 3, 5, 7, 2, 4, 6, 8 }, converter.getLayerArray(8));
    }

    [Fact]
    public void CreateAlphaMapsWritesOneGreyLayerPerColour()
    {
        string mask = Path.Combine(TempDir("mask"), "mask.bmp"), mask32 = Path.Combine(TempDir("mask32"), "mask.bmp");
        // Eight colours, one pixel each, so pixel x should show up only in layer x + 1, and the
        // last colour, black, in none.
        Color[] colours = { Color.Blue, Color.Lime, Color.Cyan, Color.White, Color.Yellow, Color.Magenta, Color.Red, Color.Black };
        WriteBmp(mask, PixelFormat.Format24bppRgb, 1, colours);
        TerrainMaskConverter converter = new TerrainMaskConverter();
        converter.createAlphaMaps(mask, converter.getLayerArray(8));
        // A 32-bit mask, named without its folder from inside it.
        WriteBmp(mask32, PixelFormat.Format32bppArgb, 1, colours);
        // The working directory is switched so the bare file name resolves inside the mask's
        // folder. The finally block restores it so other tests are unaffected.
        string cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.GetDirectoryName(mask32));
        try { converter.createAlphaMaps("mask.bmp", converter.getLayerArray(8)); }
        finally { Directory.SetCurrentDirectory(cwd); }
        foreach(string dir in new[] { Path.GetDirectoryName(mask), Path.GetDirectoryName(mask32) })
            for(int layer = 0; layer < 7; layer++)
            {
                // Layer files are written beside the mask, named from its base name plus _LayerN.
                string file = Path.Combine(dir, "mask_Layer" + (layer + 1) + ".bmp");
                using(Bitmap bitmap = new Bitmap(file))
                {
                    Assert.Equal(PixelFormat.Format24bppRgb, bitmap.PixelFormat);
                    for(int x = 0; x < colours.Length; x++)
                    {
                        Color c = bitmap.GetPixel(x, 0);
                        int expected = x == layer ? 255 : 0;
                        Assert.Equal(new[] { expected, expected, expected }, new int[] { c.R, c.G, c.B });
                    }
                }
            }
    }

    [Fact]
    public void CompositeDecalsBlendsByAlphaAndCleansUp()
    {
        string dir = TempDir("art.v2");
        string decal = Path.Combine(dir, "decal.bmp"), alpha = Path.Combine(dir, "alpha.bmp"), diffuse = Path.Combine(dir, "diffuse");
        // A stale file left in the temp root must be removed by the composite run.
        string temp = Path.Combine(Path.GetTempPath(), "TerrainBake_diffuse_TempFile");
        File.WriteAllText(temp, "left by a failed run");
        Color paint = Color.FromArgb(200, 100, 50), ground = Color.FromArgb(10, 20, 30);
        WriteBmp(decal, PixelFormat.Format24bppRgb, 1, paint, paint, paint);
        // Only the blue channel of the alpha image seems to act as the weight: blue 255 gives the
        // decal, blue 0 gives the diffuse even with red and green at 255, and blue 128 gives 10 +
        // (200 − 10)·128/255 ≈ 105 for red.
        WriteBmp(alpha, PixelFormat.Format32bppArgb, 1, Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 0), Color.FromArgb(0, 0, 128));
        WriteBmp(diffuse, PixelFormat.Format24bppRgb, 1, ground, ground, ground);
        new DecalCompositer().CompositeDecals(decal, alpha, diffuse);
        Assert.Equal(paint.ToArgb(), Pixel(diffuse, 0).ToArgb());
        Assert.Equal(ground.ToArgb(), Pixel(diffuse, 1).ToArgb());
        Assert.Equal(Color.FromArgb(105, 60, 40).ToArgb(), Pixel(diffuse, 2).ToArgb());
        // After compositing, the decal and alpha inputs and the temp file are all gone.
        Assert.False(File.Exists(decal));
        Assert.False(File.Exists(alpha));
        Assert.False(File.Exists(temp));
        // A decal narrower than the diffuse leaves the rest of each row alone.
        WriteBmp(decal, PixelFormat.Format24bppRgb, 2, paint, paint, paint, paint);
        WriteBmp(alpha, PixelFormat.Format24bppRgb, 2, Color.Blue, Color.Blue, Color.Blue, Color.Blue);
        WriteBmp(diffuse, PixelFormat.Format24bppRgb, 2, ground, ground, ground, ground, ground);
        new DecalCompositer().CompositeDecals(decal, alpha, diffuse);
        Assert.Equal(paint.ToArgb(), Pixel(diffuse, 3).ToArgb());
        Assert.Equal(ground.ToArgb(), Pixel(diffuse, 4).ToArgb());
    }
}
