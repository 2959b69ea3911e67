using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// Reads panel replies: XML fragments such as &lt;RESULT ID="0"/&gt;, possibly several
    /// elements without a root and with other text around them.
    /// </summary>
    public class checkPannelResp
    {
        public checkPannelResp()
        {
        }

        /// <summary>
        /// The attribute of the first such element in the reply, "" when the element or the
        /// attribute is not there.
        /// </summary>
        public string readXmlAtt(string xml, string element, string attribute)
        {
            if (xml == null)
            {
                return "";
            }
            // The start tag of the element, quoted values may hold '>'.
            Match tag = Regex.Match(xml, "<" + Regex.Escape(element) + "(?=[\\s/>])(?:[^>\"']|\"[^\"]*\"|'[^']*')*>");
            if (!tag.Success)
            {
                return "";
            }
            string text = tag.Value;
            if (!text.EndsWith("/>"))
            {
                text = text.Substring(0, text.Length - 1) + "/>";
            }
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CheckCharacters = false;
                using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
                {
                    reader.MoveToContent();
                    string value = reader.GetAttribute(attribute);
                    return value ?? "";
                }
            }
            catch (XmlException)
            {
                return "";
            }
        }
    }
}
