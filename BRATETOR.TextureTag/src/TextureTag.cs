/*
 * Loads a texture tag XML file into a list of named texture scales, along with facts taken from
 * the file's path. TagData's constructor gets the full path, the level (the parent folder's name)
 * and the map name from the file name, then reads the XML and builds one TextureDef for each child
 * element of a top-level "textures" element. Each TextureDef takes its name from the element's tag
 * and its scale from that element's size attribute. FindTexture then looks textures up by name,
 * and ToString renders everything as text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;



namespace BRATETOR.TextureTag
{
    public class TextureDef
    {
        /// <summary>
        /// Compiled once and shared, so every parse reuses the same relative path to the current
        /// element's size attribute.
        /// </summary>
        private static readonly XPathExpression xPathSizeAttr = XPathExpression.Compile("@size");

        private string mName;
        private float mScale;



        public string Name
        {
            get { return mName; }
        }


        public float Scale
        {
            get { return mScale; }
        }



        public TextureDef(string _name, float _scale)
        {
            mName = _name;
            mScale = _scale;
        }


        public TextureDef(XPathNavigator navigator)
        {
            Parse(navigator);
        }


        private void Parse(XPathNavigator navigator)
        {
            XPathNodeIterator xiter = navigator.Select(xPathSizeAttr);
            // Current only refers to the size attribute after this first MoveNext.
            xiter.MoveNext();
            string attr = xiter.Current.Value;

            // The name is the element's own tag, so <grass size="2"/> gives the name "grass" and
            // the scale 2.
            mName = navigator.Name;
            // The scale is read with the invariant culture, so 1.5 reads the same everywhere.
            mScale = Convert.ToSingle(attr, CultureInfo.InvariantCulture);
        }
    }



    public class TagData
    {
        /// <summary>
        /// Evaluated from the document root, so it matches child elements of a top-level "textures"
        /// element; any other root element yields an empty texture array.
        /// </summary>
        private static readonly XPathExpression xPathRootTextures = XPathExpression.Compile("textures/*");

        private string mFilename = null;
        private string mLevel = null;
        private string mMapFile = null;
        private TextureDef[] mTextures = null;



        public string Filename
        {
            get { return mFilename; }
        }


        public string Level
        {
            get { return mLevel; }
        }


        public string MapFile
        {
            get { return mMapFile; }
        }


        public TextureDef[] Textures
        {
            get { return mTextures; }
        }



        public TagData(string filename)
        {
            mFilename = Path.GetFullPath(filename);
            // For levels/Dock/Dock_TextureTag.xml, Level is "Dock", and MapFile, the name with
            // "_TextureTag" removed, is also "Dock".
            DirectoryInfo dir = Directory.GetParent(filename);
            mLevel = dir.Name;

            // get the map file
            mMapFile = Path.GetFileNameWithoutExtension(filename).Replace("_TextureTag","");


            // The file is reopened by its full path and disposed once parsing ends, even if
            // parsing throws.
            using(StreamReader reader = new StreamReader(Filename))
            {
                parse(reader);
            }
        }


        public TextureDef FindTexture(string name)
        {
            foreach(TextureDef tex in mTextures)
            {
                // The comparison is culture-aware and case-sensitive, and the first match in file
                // order wins when names repeat.
                if(string.Compare(tex.Name, name) == 0)
                {
                    return tex;
                }
            }

            // Returns null when no texture has that name.
            return null;
        }


        public override string ToString()
        {
            string strText = "Filename:" 
                          + mFilename 
                          + "\r\nLevel:" 
                          + mLevel 
                          + "\r\nMap File:" 
                          + mMapFile;

            // The texture section is left out entirely when the file defined none.
            if(Textures.Count() > 0)
            {
                strText += "\r\nTextures:\r\n";
                foreach(TextureDef tex in Textures)
                {
                    // Scale is formatted with the current culture here, unlike parsing, which uses
                    // the invariant culture.
                    strText += "\tName:" + tex.Name + " Scale:" + tex.Scale + "\r\n";
                }
            }
            return strText;
        }


        private void parse(StreamReader stream)
        {
            XmlDocument document = new XmlDocument();
            // A null resolver keeps the load from fetching external DTDs or entities.
            document.XmlResolver = null;
            document.Load(stream);

            XPathNavigator navigator = document.CreateNavigator();

            XPathNodeIterator xiter = navigator.Select(xPathRootTextures);
            mTextures = new TextureDef[xiter.Count];

            while(xiter.MoveNext())
            {
                TextureDef tex = new TextureDef(xiter.Current);
                // CurrentPosition is 1-based, so subtracting one fills slots 0 to Count-1 in
                // document order.
                mTextures[xiter.CurrentPosition-1] = tex;
            }
        }

    }
}
