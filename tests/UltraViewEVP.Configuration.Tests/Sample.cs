namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The sample configuration, examples/configuration.xml, with its files found beside the tests.
    /// </summary>
    internal static class Sample
    {
        /// <summary>
        /// Loads the sample, changed by the given edit.
        /// </summary>
        /// <param name="edit">Changes to make, or null.</param>
        /// <returns>The configuration's XML.</returns>
        internal static string Load(Action<XmlDocument> edit = null)
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, "examples", "configuration.xml"));
            foreach (XmlNode directory in document.SelectNodes("//DirectoryPath"))
            {
                directory.InnerText = Path.Combine(AppContext.BaseDirectory, directory.InnerText);
            }

            if (edit != null)
            {
                edit(document);
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Sets the text of the first node at a path.
        /// </summary>
        /// <param name="document">The configuration.</param>
        /// <param name="xpath">Path of the node.</param>
        /// <param name="text">The new text.</param>
        internal static void Set(XmlDocument document, string xpath, string text)
        {
            document.SelectSingleNode(xpath).InnerText = text;
        }

        /// <summary>
        /// Removes the first node at a path.
        /// </summary>
        /// <param name="document">The configuration.</param>
        /// <param name="xpath">Path of the node.</param>
        internal static void Remove(XmlDocument document, string xpath)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            node.ParentNode.RemoveChild(node);
        }
    }
}
