using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Elnevex.SigNETPro.Business.Expand
{
    /// <summary>
    /// Reads the bit-map definitions from BitMaps.xml beside the assembly: one BITMAP element per
    /// processor (element, subElement, attribute) holding its BIT labels, lowest bit first.
    /// </summary>
    public class XmlBitMapParser
    {
        public List<Processor> GetBitMapsFromXml()
        {
            List<Processor> processors = new List<Processor>();
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), "BitMaps.xml"));
            foreach (XmlElement bitMap in document.GetElementsByTagName("BITMAP"))
            {
                Processor processor = new Processor();
                processor.Element = bitMap.GetAttribute("element");
                processor.SubElement = bitMap.GetAttribute("subElement");
                processor.Attribute = bitMap.GetAttribute("attribute");
                foreach (XmlElement bit in bitMap.GetElementsByTagName("BIT"))
                {
                    processor.AddBitMap(bit.GetAttribute("label"));
                }
                processors.Add(processor);
            }
            return processors;
        }
    }
}
