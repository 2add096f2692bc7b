/*
 * Parses XML text (through System.Xml) into XMLNodes. read() returns a document node whose
 * children[0] is the top element.
 */
using System.Xml;

namespace DALTETEC.XML
{
    /// <summary>
    /// Turns XML text into a tree of XMLNodes through System.Xml: read loads the whole text, and
    /// Convert recurses through each element, copying its attributes and children, while other node
    /// kinds such as comments are skipped.
    /// </summary>
    public class XMLReader
    {
        public XMLNode read(string xmlText)
        {
            XmlDocument document = new XmlDocument();
            // LoadXml throws XmlException on malformed text, so read returns no partial tree.
            document.LoadXml(xmlText);
            XMLNode root = new XMLNode();
            root.tagName = "#document";
            root.children.Add(Convert(document.DocumentElement));
            return root;
        }

        private XMLNode Convert(XmlElement element)
        {
            XMLNode node = new XMLNode();
            node.tagName = element.Name;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                node.attributes[attribute.Name] = attribute.Value;
            }
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                {
                    node.children.Add(Convert((XmlElement)child));
                }
                else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                {
                    // Text split by child elements is joined, so "a<b/>c" gives cdata "ac" with b
                    // as a child.
                    node.cdata += child.Value;
                }
            }
            return node;
        }
    }
}
