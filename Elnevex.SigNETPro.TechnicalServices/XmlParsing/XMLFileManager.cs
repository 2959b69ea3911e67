using System.Xml;

namespace Elnevex.SigNETPro.TechnicalServices.XmlParsing
{
    /// <summary>
    /// Reads and updates attributes of the elements of one XML settings or configuration file.
    /// </summary>
    public class XMLFileManager
    {
        private string _path;
        private XmlDocument _document = new XmlDocument();

        public XMLFileManager(string path)
        {
            _path = path;
            _document.Load(path);
        }

        /// <summary>
        /// The attribute of the index-th element of that name, or null past the last element or
        /// when the element has no such attribute.
        /// </summary>
        public string XMLFileReader(string element, string attribute, int index)
        {
            XmlElement node = _document.GetElementsByTagName(element)[index] as XmlElement;
            return (node != null && node.HasAttribute(attribute)) ? node.GetAttribute(attribute) : null;
        }

        /// <summary>
        /// The valueAttribute of the first element of that name whose keyAttribute is keyValue.
        /// </summary>
        public string XMLFileReader(string element, string keyAttribute, string keyValue, string valueAttribute)
        {
            XmlElement node = Find(element, keyAttribute, keyValue);
            return (node != null && node.HasAttribute(valueAttribute)) ? node.GetAttribute(valueAttribute) : null;
        }

        public bool UpdateAttribute(string element, string attribute, string value)
        {
            return Update(_document.GetElementsByTagName(element)[0] as XmlElement, attribute, value);
        }

        public bool UpdateAttribute(string element, string keyAttribute, string keyValue, string valueAttribute, string value)
        {
            return Update(Find(element, keyAttribute, keyValue), valueAttribute, value);
        }

        public void removeAll()
        {
            _document.RemoveAll();
        }

        private XmlElement Find(string element, string keyAttribute, string keyValue)
        {
            foreach (XmlElement node in _document.GetElementsByTagName(element))
            {
                if (node.GetAttribute(keyAttribute) == keyValue)
                {
                    return node;
                }
            }
            return null;
        }

        private bool Update(XmlElement node, string attribute, string value)
        {
            if (node == null)
            {
                return false;
            }
            node.SetAttribute(attribute, value);
            try
            {
                _document.Save(_path);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
