using System.IO;
using System.Xml;

namespace YLLibs
{
    /// <summary>
    /// Holds an XML settings file: loaded when it exists, else a new document with rootName as its
    /// root element.
    /// </summary>
    public class XMLKeyValue
    {
        private XmlDocument document = new XmlDocument();

        public XMLKeyValue(string file, string rootName)
        {
            if (File.Exists(file))
                document.Load(file);
            else
                document.AppendChild(document.CreateElement(rootName));
        }
    }
}
