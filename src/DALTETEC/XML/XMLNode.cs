/*
 * One element of a parsed XML text: tag name, attributes, child elements in document order
 * and its own text. Attributes are read as text or converted, with a default for missing ones.
 */
using System.Collections.Generic;
using System.Globalization;

namespace DALTETEC.XML
{
    public class XMLNode
    {
        public string tagName;
        public Dictionary<string, string> attributes = new Dictionary<string, string>();
        public List<XMLNode> children = new List<XMLNode>();
        /// <summary>
        /// The text and CDATA directly inside the element.
        /// </summary>
        public string cdata = "";

        public string GetAttributeAsString(string name, string defaultValue = null)
        {
            string value;
            return attributes.TryGetValue(name, out value) ? value : defaultValue;
        }

        public int GetAttributeAsInt(string name, int defaultValue = 0)
        {
            string value;
            return attributes.TryGetValue(name, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public float GetAttributeAsFloat(string name, float defaultValue = 0f)
        {
            string value;
            return attributes.TryGetValue(name, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        /// <summary>
        /// "true" (any case) and "1" read as true.
        /// </summary>
        public bool GetAttributeAsBool(string name, bool defaultValue = false)
        {
            string value;
            if (!attributes.TryGetValue(name, out value))
            {
                return defaultValue;
            }
            return "1" == value || "true" == value.ToLowerInvariant();
        }
    }
}
