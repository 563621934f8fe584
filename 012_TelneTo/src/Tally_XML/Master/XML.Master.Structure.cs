/*
 * Root ENVELOPE element of the master import XML, carrying the HEADER and BODY that XmlSerializer
 * writes as child elements.
 */
using System.Xml.Serialization;

namespace TelneTo.Tally_XML.Master
{
    [XmlRoot(ElementName = "ENVELOPE")]
    public class ENVELOPE
    {
        [XmlElement(ElementName = "HEADER")]
        public HEADER HEADER { get; set; }

        [XmlElement(ElementName = "BODY")]
        public BODY BODY { get; set; }
    }
}
