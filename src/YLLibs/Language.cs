/*
 * Strings from an XML language file: the root element holds a Strings element, whose child
 * elements are the keys, and one element a window, named after the window's class, whose child
 * elements are Title and the names of the window's elements.
 */
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace YLLibs
{
    public class Language
    {
        private XElement root;
        private XElement fallbackRoot;

        public Language(string file, string fallbackFile)
        {
            root = Load(file);
            fallbackRoot = Load(fallbackFile);
        }

        private static XElement Load(string file)
        {
            try
            {
                return XDocument.Load(file).Root;
            }
            catch
            {
                return null;
            }
        }

        private static XElement Section(XElement languageRoot, string name)
        {
            return languageRoot == null ? null : languageRoot.Element(name);
        }

        /// <summary>
        /// The string from the file, else from the fallback file, else the key itself.
        /// </summary>
        public string this[string key]
        {
            get
            {
                XElement item = Section(Section(root, "Strings"), key) ?? Section(Section(fallbackRoot, "Strings"), key);
                return item == null ? key : item.Value;
            }
        }

        /// <summary>
        /// Sets the window's Title, and the Header, Content or Text of each named element, from the
        /// file's entries for the window's class.
        /// </summary>
        public void ReplaceWindowStrings(Window window)
        {
            XElement section = Section(root, window.GetType().Name) ?? Section(fallbackRoot, window.GetType().Name);
            if (section == null)
                return;

            foreach (XElement item in section.Elements())
            {
                string name = item.Name.LocalName;
                if (name == "Title")
                {
                    window.Title = item.Value;
                    continue;
                }

                object element = window.FindName(name);
                if (element == null)
                    continue;

                PropertyInfo property = element.GetType().GetProperty("Header") ?? element.GetType().GetProperty("Content") ?? element.GetType().GetProperty("Text");
                if (property != null)
                    property.SetValue(element, item.Value);
            }
        }
    }
}
