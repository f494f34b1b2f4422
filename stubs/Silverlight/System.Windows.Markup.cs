// Stands in for Silverlight (System.Windows.Markup): reads markup as XML and keeps it; nothing is
// built from it, since nothing is drawn.
using System;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        /// <summary>Malformed text throws XmlException; a DataTemplate root gives a DataTemplate
        /// holding the text.</summary>
        public static object Load(string xaml)
        {
            XElement root = XElement.Parse(xaml);
            if (root.Name.LocalName != "DataTemplate")
            {
                throw new NotSupportedException("The stand-in reads only DataTemplate markup, not " + root.Name.LocalName);
            }
            return new DataTemplate { Text = xaml };
        }
    }
}
