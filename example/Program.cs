/*
 * Command-line front end: the first argument picks the tag, mask or decal tool, and each runs only
 * when the argument count matches exactly. A handled command returns 0. Anything else prints the
 * usage text to standard error and returns 1.
 */
using System;
using BRATETOR.TextureTag;
using BraroTor;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            if(command == "tag" && (args.Length == 2 || args.Length == 3))
            {
                TagData tag = new TagData(args[1]);
                Console.WriteLine(tag);
                if(args.Length == 3)
                {
                    // FindTexture returns null when the tag has no texture of that name, so the
                    // check below picks which message to print.
                    TextureDef tex = tag.FindTexture(args[2]);
                    Console.WriteLine(tex != null ? args[2] + " scale: " + tex.Scale : "no texture " + args[2] + " in the tag");
                }
                return 0;
            }
            if(command == "mask" && args.Length == 3)
            {
                TerrainMaskConverter converter = new TerrainMaskConverter();
                // The second argument is parsed as an integer and given to getLayerArray. The
                // usage text offers 4 or 8.
                converter.createAlphaMaps(args[1], converter.getLayerArray(int.Parse(args[2])));
                return 0;
            }
            if(command == "decal" && args.Length == 4)
            {
                new DecalCompositer().CompositeDecals(args[1], args[2], args[3]);
                return 0;
            }
            Console.Error.WriteLine("usage: Example tag <file> [texture] | mask <mask.bmp> <4|8> | decal <decal> <alpha> <diffuse>");
            return 1;
        }
    }
}
